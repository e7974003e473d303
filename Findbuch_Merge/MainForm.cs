/*
 * Merges link nodes (daogrp or altübform) from a source finding aid into a target finding aid,
 * where each file is in EAD or SAFT format, and then overwrites the target. Picking a file detects
 * its format with ReadFileType; for an EAD source it also fills the combo box with the unitid type
 * values, so the user chooses which shelf-mark type to match. On merge, ReadFromEAD or
 * ReadFromSaft fills the two shared dictionaries. WriteToEAD or WriteToSaft then loads the target
 * into the shared doc and looks up each record by identifier first and by shelf mark second.
 * CloseProgress saves the target if anything was appended.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using METS;

namespace Findbuch_Merge
{
    // Enum für die unterschiedlichen FM-Typen
    public enum FMType { EAD, SAFT, Other, Error }


    public partial class MainForm : Form
    {
        #region "Deklarationen / Dimensions"

        /// <summary>
        /// Lookup by shelf mark and by identifier, filled by ReadFromEAD or ReadFromSaft and
        /// cleared at the start of each merge; the first record wins on duplicate keys.
        /// </summary>
        private Dictionary<string, Values> dictSig = new Dictionary<string, Values>();
        private Dictionary<string, Values> dictGUID = new Dictionary<string, Values>();
        /// <summary>
        /// Target document loaded by WriteToEAD or WriteToSaft, then saved and set to null by
        /// CloseProgress, so a write method must run before CloseProgress.
        /// </summary>
        private System.Xml.XmlDocument doc;
        private METS.Konverter clsKonv;

        /// <summary>
        /// Set by a write method when at least one node was appended; CloseProgress saves the
        /// target only while it is true.
        /// </summary>
        private bool blChange = false;
        /// <summary>
        /// Formats detected when a file is picked. fmFrom becomes Error when the source dialog
        /// returns an empty name, while fmTo keeps its earlier value in that case.
        /// </summary>
        private FMType fmFrom, fmTo;

        #endregion

        public MainForm()
        {
            //
            // The InitializeComponent() call is required for Windows Forms designer support.
            //
            InitializeComponent();
            cbUnitType.Visible = false;
        }

        private void BtnOpenFromClick(object sender, EventArgs e)
        {
            OpenFileDialog o = new OpenFileDialog();

            o.Filter = "XML Dateien (*.xml)|*.xml";
            o.FilterIndex = 1;
            o.Multiselect = false;
            o.ShowDialog();

            // The dialog result is not checked: cancelling leaves FileName empty, which clears the
            // text box and sets fmFrom to Error. For an EAD source the box lists "Signatur" first,
            // standing for unitids without a type, then each distinct type value, with the first
            // entry selected; ReadFromEAD and WriteToEAD match against this selection.
            this.tbFrom.Text = o.FileName;
            fmFrom = tbFrom.Text != string.Empty ? ReadFileType(tbFrom.Text) : FMType.Error;
            List<string> Signatures = new List<string>();
            if (tbFrom.Text != string.Empty) {
                if (fmFrom == FMType.EAD) {
                    cbUnitType.Items.Clear();
                    cbUnitType.Visible = true;
                    Signatures = ReadAllSignaturesEAD(tbFrom.Text);
                    cbUnitType.Items.Clear();
                    cbUnitType.Items.Add("Signatur");
                    foreach (string st in Signatures) {
                        cbUnitType.Items.Add(st);
                    }
                    cbUnitType.SelectedIndex = 0;
                }
                else {
                    // For any other format the box is hidden and emptied, so SelectedItem is null
                    // during the merge.
                    cbUnitType.Visible = false;
                    cbUnitType.Items.Clear();
                }
            }
            o.Dispose();
        }


        private void BtnOpenToClick(object sender, EventArgs e)
        {
            OpenFileDialog o = new OpenFileDialog();

            o.Filter = "XML Dateien (*.xml)|*.xml";
            o.FilterIndex = 1;
            o.Multiselect = false;
            o.ShowDialog();

            this.tbTo.Text = o.FileName;
            // Unlike the source, the format is re-read only for a non-empty name.
            if (tbTo.Text != string.Empty)
            {
                fmTo = ReadFileType(tbTo.Text);
            }

            o.Dispose();
        }

        /// <summary>
        /// Returns the distinct values of the type attribute of the unitids below each did element,
        /// in first-seen order; unitids without a type add nothing. For types a, b, a the result is
        /// [a, b]. A load or parse failure propagates to the caller.
        /// </summary>
        private List<string> ReadAllSignaturesEAD(string strPathXML) {


            XmlDocument xmlread = new XmlDocument();
            XDocument xml;
            List<string> lsSigType = new List<string>();

            try {
                xmlread.Load(strPathXML);
                // The file is read into an XmlDocument first and then copied into an XDocument
                // through a navigator over it.
                xml = XDocument.Load(xmlread.CreateNavigator().ReadSubtree());

                int iCountSig = 0;
                string strUnitidType;

                XAttribute attrUnitid;

                IXPathNavigable navigable = xml.CreateNavigator();

                // Regel zum Auslesen der XML Namespaces und bearbeiten Von "string xmlns ="...
                XPathNavigator navigator = navigable.CreateNavigator();
                // Namespaces are read at the first element, the root, including all in scope
                // there.
                navigator.MoveToFollowing(XPathNodeType.Element);

                IDictionary<string, string> ns = navigator.GetNamespacesInScope(XmlNamespaceScope.All);
                XmlNamespaceManager nsmgr = new XmlNamespaceManager(navigator.NameTable);
                foreach (KeyValuePair<string, string> attribute in ns) {

                    if (attribute.Key == "" && attribute.Value == "urn:isbn:1-931666-22-9") { //Basiswert Von EAD ist diese NameSpace, die kommt leider immer: "xlmns="
                        nsmgr.AddNamespace("ead", attribute.Value);       //Namespace "xlmns=" muss einen Namen/Shortcut bekommen. 
                    }
                    else {
                        nsmgr.AddNamespace(attribute.Key, attribute.Value);

                    }
                }

                // Vergeben des indifizierten Namespaces
                XNamespace defaultns;
                // Names are compared in the namespace bound to the prefix ead when the file
                // declares one, otherwise in the root's default namespace; with neither, names
                // without a namespace are matched.
                if (ns.ContainsKey("ead")) {
                    defaultns = ns["ead"];        // Für die Weiterverarbeitung wird das NameSpace "ead" vergeben, um es abfragbar zu machen. 

                }

                else {
                    defaultns = xml.Root.GetDefaultNamespace();
                } 
                //  Ende Regelbereich Namespaces


                nsmgr.AddNamespace(defaultns.NamespaceName, defaultns.NamespaceName);

                foreach (XElement element in xml.Descendants()) {
                    iCountSig = 0;
                    if (element.Name == defaultns + "did") {

                        // Descendants reaches unitids at any depth below the did, not only its
                        // direct children.
                        var lsUnitIDs =                     // Sucht alle Elemente in <did>, nur für den aktuellen Pfad
                                element.Descendants(defaultns + "unitid").ToList();
                        iCountSig = lsUnitIDs.Count();


                        // Auslesen der Signaturen, sofern welche gefunden werden, andernfalls weiter machen
                        if (iCountSig != 0) {


                            foreach (XElement item in lsUnitIDs) {

                                strUnitidType = "";
                                
                                attrUnitid = item.Attribute("type");
                                
                                if (attrUnitid != null) {
                                    strUnitidType = attrUnitid.Value;
                                    if (!lsSigType.Contains(strUnitidType)) {
                                        lsSigType.Add(strUnitidType);
                                    }
                                }


                            }
                        }
                    }
                    
                }


            }
            catch (Exception) {

                throw;
            }
            return lsSigType;
        }

        /// <summary>
        /// Both paths must name existing files; otherwise only a message is shown. The source is
        /// read before the target is written because the write methods look records up in the
        /// dictionaries that the read methods fill. A format of Other or Error on either side skips
        /// that step silently, so an unrecognized target is left unchanged.
        /// </summary>
        private void BtnMergeClick(object sender, EventArgs e)
        {
            bool blFromExists = false, blToExists = false;

            blFromExists = CheckIfFileExists(tbFrom.Text);
            blToExists = CheckIfFileExists(tbTo.Text);

            if ((blFromExists) & (blToExists)) {
                // Each merge starts with empty lookups, so a source of no known type leaves no records
                // of an earlier source behind.
                dictGUID.Clear();
                dictSig.Clear();
                switch (fmFrom) {
                    case FMType.EAD:
                        ReadFromEAD();
                        break;
                    case FMType.SAFT:
                        ReadFromSaft();
                        break;
                    case FMType.Other:
                        break;
                    case FMType.Error:
                        break;
                    default:
                        throw new Exception("Invalid value for FMType");
                }

                switch (fmTo) {
                    case FMType.EAD:
                        WriteToEAD();
                        break;
                    case FMType.SAFT:
                        WriteToSaft();
                        break;
                    case FMType.Other:
                        break;
                    case FMType.Error:
                        break;
                    default:
                        throw new Exception("Invalid value for FMType");
                }
            }
            else {
                MessageBox.Show("Bitte prüfen Sie, ob die ausgewählten Dateien existieren!");
            }
        }

        public XmlDocument ReadFileToDoc(string strXMLName)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(strXMLName);
            return doc;
        }

        /// <summary>
        /// Returns the file's root as a standalone XElement: MoveToContent moves the reader past
        /// the declaration and other leading nodes to the root, and the result is re-parsed from
        /// its string form.
        /// </summary>
        public XElement ReadFileToElement(string strXMLName)
        {
            XDocument xDoc;
            XmlDocument doc2 = ReadFileToDoc(strXMLName);
            using (XmlNodeReader nr = new XmlNodeReader(doc2))
            {
                nr.MoveToContent();
                xDoc = XDocument.Load(nr);
            }
            XElement xElement = XElement.Parse(xDoc.ToString());
            return xElement;
        }

        /// <summary>
        /// Builds one Values per did element of the source, holding its direct unitid children and
        /// the daogrp beside it under the same parent, or an empty daogrp placeholder when there is
        /// none. Because every stored entry has a METSNode, the write methods can treat a null
        /// METSNode as not found.
        /// </summary>
        private void ReadFromEAD()
        {
            //https://msdn.microsoft.com/de-de/library/bb549020(v=vs.110).aspx

            // Read XML-File to Linq and XDocument (for Readig)
            XElement xElement = ReadFileToElement(tbFrom.Text);

            List<XElement> Signatures = new List<XElement>();

            clsKonv = new Konverter();
            // Konvertieren des XDoc in XML Element mit Fremdklasse des Namespace
            XmlDocument doc = ReadFileToDoc(tbFrom.Text);
            // Konverter supplies the element tree and the namespace; every name below is compared
            // in that namespace.
            XDocument xdoc = clsKonv.ToXDocument(doc);
            xElement = clsKonv.XDocumentToXElement(xdoc);
            XNamespace ns = clsKonv.GetNameSpaces(xdoc, ReadFileToDoc(tbFrom.Text));

            // Select "did"-Node 
            var result = from el in xElement.DescendantsAndSelf()
                         where el.Name == ns + "did"

                         select new Values
                         {
                             LsSignatures = el.Elements(ns + "unitid") != null ? el.Elements(ns + "unitid").ToList() : Signatures,

                             METSNode = el.Parent.Element(ns + "daogrp") != null ? el.Parent.Element(ns + "daogrp") : new XElement(ns + "daogrp", ""),
                             GUID = ""
                         };

            // The query is deferred and runs during this loop.
            foreach (Values v in result) {

                Values vElements = v;
                // Only entries with a non-empty Signature get an identifier from ReadGUIDFromEAD,
                // and only a non-empty identifier is stored in dictGUID.
                if (vElements.Signature != null && vElements.Signature != string.Empty) {
                    vElements.GUID = ReadGUIDFromEAD(vElements.Signature, xElement);
                }



                if (vElements.GUID != string.Empty)
                {
                    if (!dictGUID.ContainsKey(vElements.GUID))
                    {
                        dictGUID.Add(vElements.GUID, vElements);
                    }
                }

                // Each unitid text becomes a key if it fits the selection. An untyped unitid
                // counts only while "Signatur" is selected, and a typed one only when its type
                // equals the selected text, case-sensitive. With "Signatur" selected, an untyped
                // unitid "A 1" is keyed and one with type="x" is skipped.
                foreach (XElement st in vElements.LsSignatures) {

                    XAttribute attrType = st.Attribute("type");
                    if (attrType == null && cbUnitType.SelectedItem.ToString() == "Signatur" || (attrType != null && attrType.Value == cbUnitType.SelectedItem.ToString())) {
                        if (!dictSig.ContainsKey(st.Value)) {
                            dictSig.Add(st.Value, vElements);
                        }

                    }
                }
            }

        }

        /// <summary>
        /// Reads SAFT records, whose element names carry no namespace. A record without Signatur
        /// gets the empty string as its key, so of several such records only the first is kept. A
        /// missing altübform becomes an empty placeholder, and a missing ID becomes an empty
        /// identifier that is not stored.
        /// </summary>
        private void ReadFromSaft()
        {
            XElement xElement = ReadFileToElement(tbFrom.Text);

            // Select Archivalieneebenen (ACHTUNG!! Hier können weitere Ebenen kommen, je nachdem was in den Dokumenten ausgelesen wird
            // Only these four record levels are read; other levels in the source contribute
            // nothing.
            var result = from el in xElement.DescendantsAndSelf()
                         where el.Name == "Sachakte" || el.Name == "Fallakte" || el.Name == "Urkunde" || el.Name == "Karte"

                         select new Values
                         {
                             Signature = (el.Element("Signatur")) != null ? el.Element("Signatur").Value : "",
                             METSNode = (el.Element("altübform")) != null ? el.Element("altübform") : new XElement("altübform", ""),
                             GUID = el.Attribute("ID") != null ? el.Attribute("ID").Value : ""
                         };

            foreach (Values v in result)
            {
                Values vElements = v;

                if (!dictSig.ContainsKey(vElements.Signature))
                {
                    dictSig.Add(vElements.Signature, vElements);
                }

                if (vElements.GUID != string.Empty)
                {
                    if (!dictGUID.ContainsKey(vElements.GUID))
                    {
                        dictGUID.Add(vElements.GUID, vElements);
                    }
                }
            }

        }

        /// <summary>
        /// Returns the identifier attribute of the unitid child whose text equals the signature,
        /// matching names without a namespace. With several matches the last one wins; with none
        /// the result is empty.
        /// </summary>
        private string ReadGUIDFromEAD(string strSignature, XElement xElem) {

            string result = "";

            var guRes = (from el in xElem.DescendantsAndSelf()
                         where el.Element("unitid").Value == strSignature

                         select new Values
                         {
                             GUID = el.Element("unitid").Attribute("identifier").Value != null ? el.Element("unitid").Attribute("identifier").Value : ""
                         });

            foreach (var i in guRes) {
                result = i.GUID;
            }

            return result;
        }
        
        /// <summary>
        /// For each Signatur element of the target, the parent's ID is tried in dictGUID first,
        /// then the element's text in dictSig. A found node is copied under the parent only when it
        /// has text content, so empty placeholders are skipped. Existing nodes are not replaced, so
        /// merging twice appends the node twice.
        /// </summary>
        private void WriteToSaft()
        {
            blChange = false;
            XmlElement root;

            XmlNodeList Signaturen;
            doc = new XmlDocument();
            doc.Load(tbTo.Text);
            root = doc.DocumentElement;
            Signaturen = root.GetElementsByTagName("Signatur");

            foreach (XmlNode node in Signaturen)
            {
                XmlNode sigparent = node.ParentNode;
                string nodeSignatur;
                string strGUID = "";

                // A fresh Values has a null METSNode, which marks a record as not found.
                Values vSearch = new Values();

                if (sigparent.Attributes != null && sigparent.Attributes["ID"] != null) {
                    strGUID = sigparent.Attributes["ID"].Value;
                }

                if (strGUID != "" && strGUID != string.Empty ) {
                    if (dictGUID.ContainsKey(strGUID)) {
                        vSearch = dictGUID[strGUID];
                    }
                }

                // GUID nicht gefunden, dann suche per Signatur
                nodeSignatur = node.InnerText;
                if (vSearch.METSNode == null) {
                    if (nodeSignatur != string.Empty) {
                        if (dictSig.ContainsKey(nodeSignatur)) {
                            vSearch = dictSig[nodeSignatur];
                        }
                    }
                }

                if (vSearch.METSNode != null) {
                    if (vSearch.METSNode.Value != string.Empty) {
                        // xElementToXmlNode builds the node in its own document, so it must be
                        // imported into doc before it can be appended.
                        XmlNode nTmp = doc.ImportNode(this.xElementToXmlNode(vSearch.METSNode), true);
                        sigparent.AppendChild(nTmp);
                        blChange = true;
                    }
                }

            }

            CloseProgress();
        }

        /// <summary>
        /// Uses the same lookup order as WriteToSaft for each unitid in the EAD namespace, with its
        /// identifier attribute as the key. The found node is appended to the unitid's grandparent,
        /// which is the parent of its did when the unitid sits directly in a did. It is appended
        /// only if it has child elements, so an empty daogrp placeholder is skipped.
        /// </summary>
        private void WriteToEAD()
        {
            blChange = false;

            XmlAttribute attrSigType;
            XmlNode nodeBestand;

            doc = new XmlDocument();
            doc.Load(tbTo.Text);
            var nsmgr = new XmlNamespaceManager(doc.NameTable);
            nsmgr.AddNamespace("ead", "urn:isbn:1-931666-22-9");
            XmlElement root = doc.DocumentElement;

            // Search for "unitid"
            XmlNodeList Signaturen = root.SelectNodes("descendant::ead:unitid", nsmgr);

            foreach (XmlNode node in Signaturen) {
                string nodeSignatur;
                string strGUID = "";

                attrSigType = node.Attributes["type"];

                Values vSearch = new Values();
                nodeBestand = node.ParentNode.ParentNode;

                if (node.Attributes["identifier"] != null) {
                    strGUID = node.Attributes["identifier"].Value;
                }

                // GUID gefunden?
                if (strGUID != "" && strGUID != string.Empty) {
                    if (dictGUID.ContainsKey(strGUID)) {
                        vSearch = dictGUID[strGUID];
                    }
                }

                // GUID nicht gefunden, dann suche per Signatur

                nodeSignatur = node.InnerText;
                if (vSearch.METSNode == null) {
                    if (nodeSignatur != string.Empty && attrSigType != null) {
                        // A typed target unitid matches only if its type equals the selected type
                        // ignoring case (none is selected for a SAFT source); an untyped one
                        // matches by text alone.
                        if (dictSig.ContainsKey(nodeSignatur) && attrSigType.Value.ToUpper() == Convert.ToString(cbUnitType.SelectedItem).ToUpper()) {
                            vSearch = dictSig[nodeSignatur];
                        }
                    }
                    else if(nodeSignatur != string.Empty) {
                            if (dictSig.ContainsKey(nodeSignatur))
                            {
                            vSearch = dictSig[nodeSignatur];
                            } 
                    }
                }

                if (vSearch.METSNode != null)
                {
                    if (vSearch.METSNode.HasElements)
                    {

                        XmlNode nTmp = doc.ImportNode(this.xElementToXmlNode(vSearch.METSNode), true);
                        nodeBestand.AppendChild(nTmp);
                        blChange = true;
                    }
                }
            }
            CloseProgress();
        }

        /// <summary>
        /// Overwrites the target file in place and reports completion only when a node was
        /// appended; when nothing matched, no message appears. doc is set to null either way.
        /// </summary>
        private void CloseProgress()
        {
            if (blChange)
            {
                doc.Save(tbTo.Text);
                MessageBox.Show("Verarbeitung beendet!");
            }

            doc = null;
        }

        /// <summary>
        /// The string form of an XElement has no XML declaration, so FirstChild is the element
        /// itself, owned by a temporary document.
        /// </summary>
        private XmlNode xElementToXmlNode(XElement xElem)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xElem.ToString());
            XmlNode nResult;

            nResult = doc.FirstChild;

            return nResult;
        }

        /// <summary>
        /// Returns SAFT when any Findmittel element occurs and EAD when an ead element in the EAD
        /// namespace occurs; EAD is checked second, so it wins if both occur. Otherwise returns
        /// Error, and Other is never returned here. A file that is not well-formed XML makes Load
        /// throw to the caller.
        /// </summary>
        private FMType ReadFileType(string strFileName)
        {
            FMType result = FMType.Error;
            XmlDocument doc = new XmlDocument();

            doc.Load(strFileName);
            //Namespace Manager - namespaces
            XmlNodeList list;
            XmlNode root;
            var nsmgr = new XmlNamespaceManager(doc.NameTable);
            nsmgr.AddNamespace("ead", "urn:isbn:1-931666-22-9");
            list = doc.GetElementsByTagName("Findmittel");
            root = doc.SelectSingleNode("descendant::ead:ead", nsmgr);



            if (list.Count > 0)
            {
                result = FMType.SAFT;
            }
            if (root != null)
            {
                result = FMType.EAD;
            }


            return result;
        }

        private bool CheckIfFileExists(string strFileName)
        {
            bool result = false;

            // File.Exists is false for an empty or null path, so a file that was never chosen
            // fails this check.
            if (System.IO.File.Exists(strFileName))
                result = true;

            return result;
        }

    }
}
