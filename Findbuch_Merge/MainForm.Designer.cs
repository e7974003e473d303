using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Findbuch_Merge
{
    partial class MainForm
    {
        private System.Windows.Forms.Button btnOpenFrom;
        private System.Windows.Forms.Button btnOpenTo;
        private System.Windows.Forms.Button btnMerge;
        private System.Windows.Forms.TextBox tbFrom;
        private System.Windows.Forms.TextBox tbTo;
        private System.Windows.Forms.OpenFileDialog ofd1;
        private System.Windows.Forms.OpenFileDialog ofd2;
        

        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        ///  Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }


        /// <summary>
        ///  This method is required for Windows Forms designer support.
        ///  Do not change the method contents inside the source code editor. The Forms designer might
        ///  not be able to load this method if it was changed manually.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnOpenFrom = new System.Windows.Forms.Button();
            this.btnOpenTo = new System.Windows.Forms.Button();
            this.btnMerge = new System.Windows.Forms.Button();
            this.tbFrom = new System.Windows.Forms.TextBox();
            this.tbTo = new System.Windows.Forms.TextBox();
            this.ofd1 = new System.Windows.Forms.OpenFileDialog();
            this.ofd2 = new System.Windows.Forms.OpenFileDialog();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.cbUnitType = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // btnOpenFrom
            // 
            this.btnOpenFrom.Location = new System.Drawing.Point(468, 26);
            this.btnOpenFrom.Name = "btnOpenFrom";
            this.btnOpenFrom.Size = new System.Drawing.Size(75, 23);
            this.btnOpenFrom.TabIndex = 0;
            this.btnOpenFrom.Text = "Öffnen";
            this.btnOpenFrom.UseVisualStyleBackColor = true;
            this.btnOpenFrom.Click += new System.EventHandler(this.BtnOpenFromClick);
            // 
            // btnOpenTo
            // 
            this.btnOpenTo.Location = new System.Drawing.Point(468, 73);
            this.btnOpenTo.Name = "btnOpenTo";
            this.btnOpenTo.Size = new System.Drawing.Size(75, 23);
            this.btnOpenTo.TabIndex = 1;
            this.btnOpenTo.Text = "Öffnen";
            this.btnOpenTo.UseVisualStyleBackColor = true;
            this.btnOpenTo.Click += new System.EventHandler(this.BtnOpenToClick);
            // 
            // btnMerge
            // 
            this.btnMerge.Location = new System.Drawing.Point(468, 124);
            this.btnMerge.Name = "btnMerge";
            this.btnMerge.Size = new System.Drawing.Size(75, 23);
            this.btnMerge.TabIndex = 2;
            this.btnMerge.Text = "Verarbeiten";
            this.btnMerge.UseVisualStyleBackColor = true;
            this.btnMerge.Click += new System.EventHandler(this.BtnMergeClick);
            // 
            // tbFrom
            // 
            this.tbFrom.Location = new System.Drawing.Point(123, 26);
            this.tbFrom.Name = "tbFrom";
            this.tbFrom.Size = new System.Drawing.Size(327, 20);
            this.tbFrom.TabIndex = 3;
            // 
            // tbTo
            // 
            this.tbTo.Location = new System.Drawing.Point(123, 73);
            this.tbTo.Name = "tbTo";
            this.tbTo.Size = new System.Drawing.Size(327, 20);
            this.tbTo.TabIndex = 4;
            // 
            // ofd1
            // 
            this.ofd1.FileName = "openFileDialog1";
            // 
            // ofd2
            // 
            this.ofd2.FileName = "openFileDialog2";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(12, 26);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(100, 23);
            this.label1.TabIndex = 5;
            this.label1.Text = "Quell-Findbuch";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(12, 73);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(100, 23);
            this.label2.TabIndex = 6;
            this.label2.Text = "Ziel-Findbuch";
            // 
            // cbUnitType
            // 
            this.cbUnitType.FormattingEnabled = true;
            this.cbUnitType.Location = new System.Drawing.Point(301, 124);
            this.cbUnitType.Name = "cbUnitType";
            this.cbUnitType.Size = new System.Drawing.Size(149, 21);
            this.cbUnitType.TabIndex = 7;
            this.cbUnitType.Visible = false;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(592, 178);
            this.Controls.Add(this.cbUnitType);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.tbTo);
            this.Controls.Add(this.tbFrom);
            this.Controls.Add(this.btnMerge);
            this.Controls.Add(this.btnOpenTo);
            this.Controls.Add(this.btnOpenFrom);
            this.Name = "MainForm";
            this.Text = "Findbuch Merge";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private ComboBox cbUnitType;
    }
}
