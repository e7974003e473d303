/*
 * Drives the Findbuch_Merge main form without showing it, reaching its private fields and methods
 * by reflection. Open sets the chosen files and unit type, and Merge presses the merge button
 * while a timer collects and closes the message boxes. Fixtures are written to fresh temp files,
 * so each test can read the target back after the merge. They mix EAD and SAFT finding aids, so
 * records match either by identifier or by shelf mark.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using Findbuch_Merge;
using Xunit;

namespace Tests
{
    public class MainFormTests
    {
        /// <summary>
        /// Source records: the first has an untyped unitid A 1 plus an alt one, the second only
        /// typed unitids, alt B 2 and old Y. Each daogrp is what a merge copies.
        /// </summary>
        const string EadSource = @"<ead xmlns=""urn:isbn:1-931666-22-9""><archdesc><dsc>
<c><did><unitid>A 1</unitid><unitid type=""alt"">X</unitid></did><daogrp><daodesc>Scan A</daodesc></daogrp></c>
<c><did><unitid type=""alt"">B 2</unitid><unitid type=""old"">Y</unitid></did><daogrp><daodesc>Scan B</daodesc></daogrp></c>
</dsc></archdesc></ead>";
        /// <summary>
        /// Target records: A 1 with identifier g1, an untyped B 2, and A 1 typed signatur.
        /// </summary>
        const string EadTarget = @"<ead xmlns=""urn:isbn:1-931666-22-9""><archdesc><dsc>
<c><did><unitid identifier=""g1"">A 1</unitid></did></c>
<c><did><unitid>B 2</unitid></did></c>
<c><did><unitid type=""signatur"">A 1</unitid></did></c>
</dsc></archdesc></ead>";
        /// <summary>
        /// The Sachakte has ID g1 but shelf mark Z 9, which no target carries, so Scan G can reach
        /// a target only through its identifier.
        /// </summary>
        const string SaftSource = @"<Findmittel>
<Sachakte ID=""g1""><Signatur>Z 9</Signatur><altübform><Form>Scan G</Form></altübform></Sachakte>
<Urkunde><Signatur>A 1</Signatur><altübform><Form>Scan U</Form></altübform></Urkunde>
<Karte><Signatur>B 2</Signatur><altübform><Form>Scan K</Form></altübform></Karte>
</Findmittel>";
        const string SaftTarget = @"<Findmittel><Sachakte ID=""g1""><Signatur>A 1</Signatur></Sachakte><Sachakte><Signatur>B 2</Signatur></Sachakte></Findmittel>";

        static readonly Dictionary<string, string> Files = new Dictionary<string, string>
        {
            { "EAD", EadSource }, { "EADTarget", EadTarget }, { "SAFT", SaftSource }, { "SAFTTarget", SaftTarget }
        };

        static string Write(string xml)
        {
            // A GUID name keeps every call on its own file.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            File.WriteAllText(path, xml);
            return path;
        }

        static object Call(MainForm form, string method, params object[] args)
        {
            // Invoke wraps any exception the called method throws in a TargetInvocationException.
            return typeof(MainForm).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, args);
        }

        static T Get<T>(MainForm form, string field)
        {
            return (T)typeof(MainForm).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        // Sets what BtnOpenFromClick / BtnOpenToClick set after the file dialog.
        static void Open(MainForm form, string path, bool source, string unitType = "Signatur")
        {
            Get<TextBox>(form, source ? "tbFrom" : "tbTo").Text = path;
            FMType type = (FMType)Call(form, "ReadFileType", path);
            typeof(MainForm).GetField(source ? "fmFrom" : "fmTo", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, type);
            // Only an EAD source fills the unit type list, with Signatur first and then the unitid
            // types read from the file. For SAFT sources unitType is not used.
            if (source && type == FMType.EAD)
            {
                ComboBox cb = Get<ComboBox>(form, "cbUnitType");
                cb.Items.Add("Signatur");
                cb.Items.AddRange(((List<string>)Call(form, "ReadAllSignaturesEAD", path)).ToArray());
                cb.SelectedItem = unitType;
            }
        }

        // Presses "Verarbeiten" and returns the texts of the message boxes it showed, closing them.
        static List<string> Merge(MainForm form)
        {
            var shown = new List<string>();
            var timer = new Timer { Interval = 200 };
            // The form timer ticks on the UI thread, so it fires only while a modal box pumps
            // messages inside BtnMergeClick. Every open form other than the main one is taken as
            // such a box.
            timer.Tick += (s, e) =>
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f != form).ToList())
                {
                    shown.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                    box.Close();
                }
            };
            timer.Start();
            try
            {
                Call(form, "BtnMergeClick", form, EventArgs.Empty);
            }
            finally
            {
                // Disposing stops the timer, so it cannot close forms in later tests.
                timer.Dispose();
            }
            return shown;
        }

        // The copied node's text of each record of the target, in document order.
        static string Copied(string path)
        {
            // One entry per c or Sachakte record, joined by |, each the concatenated text of its
            // daogrp or altübform children. A record with none gives an empty entry, as in Scan
            // A||Scan A. Matching on local names makes the namespace irrelevant.
            return string.Join("|", XDocument.Load(path).Descendants()
                .Where(e => e.Name.LocalName == "c" || e.Name.LocalName == "Sachakte")
                .Select(e => string.Concat(e.Elements().Where(n => n.Name.LocalName == "daogrp" || n.Name.LocalName == "altübform").Select(n => n.Value))));
        }

        /// <summary>
        /// With Signatur, both A 1 targets get Scan A, and with alt only B 2 matches. From SAFT,
        /// the g1 record gets Scan G by identifier rather than Scan U by its A 1, B 2 gets Scan K,
        /// and the signatur-typed A 1 stays empty.
        /// </summary>
        [Theory]
        [InlineData("EAD", "EADTarget", "Signatur", "Scan A||Scan A")]
        [InlineData("EAD", "EADTarget", "alt", "|Scan B|")]
        [InlineData("EAD", "SAFTTarget", "Signatur", "Scan A|")]
        [InlineData("SAFT", "EADTarget", null, "Scan G|Scan K|")]
        [InlineData("SAFT", "SAFTTarget", null, "Scan G|Scan K")]
        public void Merge_CopiesNodesByIdentifierElseShelfMark(string source, string target, string unitType, string expected)
        {
            string from = Write(Files[source]), to = Write(Files[target]);
            using (var form = new MainForm())
            {
                Open(form, from, true, unitType);
                Open(form, to, false);

                // Exactly one box is expected, the completion message.
                Assert.Equal(new[] { "Verarbeitung beendet!" }, Merge(form));
            }
            Assert.Equal(expected, Copied(to));
        }

        [Fact]
        public void OpenedFiles_TypeAndUnitidTypesAreRead()
        {
            using (var form = new MainForm())
            {
                Assert.Equal(FMType.EAD, Call(form, "ReadFileType", Write(EadSource)));
                Assert.Equal(FMType.SAFT, Call(form, "ReadFileType", Write(SaftTarget)));
                // An ead root without the EAD namespace is not recognised.
                Assert.Equal(FMType.Error, Call(form, "ReadFileType", Write("<ead/>")));
                // The types come back distinct and in document order: alt appears twice in the
                // source but is listed once.
                Assert.Equal(new List<string> { "alt", "old" }, Call(form, "ReadAllSignaturesEAD", Write(EadSource)));
            }
        }

        [Fact]
        public void Merge_SourceOfNoKnownType_WritesNothingOfEarlierSource()
        {
            string to = Write(SaftTarget);
            using (var form = new MainForm())
            {
                // A first merge leaves the form with an earlier source loaded before the unknown
                // one is opened.
                Open(form, Write(SaftSource), true);
                Open(form, Write(SaftTarget), false);
                Merge(form);
                Open(form, Write("<ead/>"), true);
                Open(form, to, false);

                // No message box at all is shown for a source of type Error.
                Assert.Empty(Merge(form));
            }
            // Comparing raw text checks that the file was not rewritten at all, not even
            // reformatted.
            Assert.Equal(SaftTarget, File.ReadAllText(to));
        }

        [Fact]
        public void Merge_MissingFile_WarnsAndWritesNothing()
        {
            string from = Write(SaftSource), to = Write(SaftTarget);
            using (var form = new MainForm())
            {
                Open(form, from, true);
                Open(form, to, false);
                // Deleting the source after it was opened leaves the form pointing at a missing
                // path.
                File.Delete(from);

                Assert.Equal(new[] { "Bitte prüfen Sie, ob die ausgewählten Dateien existieren!" }, Merge(form));
            }
            Assert.Equal(SaftTarget, File.ReadAllText(to));
        }
    }
}
