/*
 * Repairs EAD XML so that it has a titleproper and a collection-level component, converting
 * between XmlDocument and XDocument along the way. ConvertFromFaustToArchiveNRW calls
 * CheckIfEADCorrect. That method strips namespaces through ToXmlDocument, RemoveNS and
 * ToXDocument, scans every element, and writes any repaired tree into the xDocCorrected field. The
 * caller gets the original document when nothing was missing and that field otherwise. The
 * remaining helpers format shelf marks, percent-escape link text, and add elements or attributes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

namespace METS
{
    public class Konverter
    {
        private XDocument xDoc;
        /// <summary>
        /// Set by CheckIfEADCorrect only when it repairs something; each
        /// ConvertFromFaustToArchiveNRW call first resets it to an empty document.
        /// </summary>
        private XDocument xDocCorrected;

        public XDocument XDocument
        {
            get { return this.xDoc; }
            set { this.xDoc = value; }
        }

        /// <summary>
        /// Serializes and reparses, so the result is a detached copy and edits to it never reach
        /// xDoc.
        /// </summary>
        public XElement XDocumentToXElement(XDocument xDoc)
        {
            XElement xDocToConvert = XElement.Parse(xDoc.ToString());
            return xDocToConvert;
        }

        public XDocument ToXDocument(XmlDocument xmlDocument)
        {
            using (var nodeReader = new XmlNodeReader(xmlDocument))
            {
                nodeReader.MoveToContent();
                return XDocument.Load(nodeReader);
            }
        }

        public XDocument ConvertFromFaustToArchiveNRW(XDocument xDocFromFaust, XmlDocument xmlFileExt)
        {
            XDocument xDocReturn;
            xDocCorrected = new XDocument();
            if (this.CheckIfEADCorrect(xDocFromFaust, xmlFileExt))
            {
                xDocReturn = xDocFromFaust;
            }
            else
            {
                xDocReturn = this.xDocCorrected;
            }
            return xDocReturn;
        }

        /// <summary>
        /// Uses the namespace bound to "ead" when the root has no default namespace but its text
        /// contains "ead:"; otherwise the root's default namespace, which is XNamespace.None if
        /// none is declared.
        /// </summary>
        public XNamespace GetNameSpaces(XDocument xDoc, XmlDocument xmlDoc)
        {
            XNamespace ns;

            if (xDoc.Root.GetDefaultNamespace().ToString() == string.Empty && xDoc.Root.ToString().Contains("ead:"))
            {
                    ns = xDoc.Root.GetNamespaceOfPrefix("ead");
            }
            else
            {
                ns = xDoc.Root.GetDefaultNamespace();
            }

            // GetNamespaceOfPrefix returns null when "ead" is not declared on the root or above
            // it.
            if (ns == null)
            {
                ns = xDoc.Root.GetDefaultNamespace();
            }

            XPathNavigator nav = xmlDoc.CreateNavigator();
            XmlNamespaceManager manager = new XmlNamespaceManager(nav.NameTable);
            manager.AddNamespace(ns.NamespaceName, ns.NamespaceName);

            return ns;


        }

        /// <summary>
        /// Strips namespaces by editing the serialized text and reparsing it. The first pattern's
        /// class holds only ':', 'x', 's' and 'd', so it removes xmlns="..." and xmlns:xsd="..."
        /// but not xmlns:xsi or xmlns:ead.
        /// </summary>
        public XmlDocument RemoveNS(XmlDocument doc)
        {
            // Get the xml from the XmlDocument object
            string xml = doc.OuterXml;
            // Remove all xmlns: attribute from the xml
            string result = Regex.Replace(xml, "xmlns[:xsd]*=\".*?\"", "");
            // A namespace declared with a prefix on the root element goes too, with that prefix
            // on the element names.
            string prefix = doc.DocumentElement.Prefix;
            if (prefix != string.Empty)
            {
                // With prefix "ead", <ead:ead xmlns:ead="u"><ead:did/></ead:ead> becomes <ead
                // ><did/></ead>; prefixed attributes keep their prefix.
                result = Regex.Replace(Regex.Replace(result, "xmlns:" + Regex.Escape(prefix) + "=\".*?\"", ""), "(</?)" + Regex.Escape(prefix) + ":", "$1");
            }

            XmlDocument resultDoc = new XmlDocument();
            // Throws XmlException if the edited text is no longer well-formed, for example when a
            // prefix remains whose declaration was removed.
            resultDoc.LoadXml(result);

            return resultDoc;
        }

        public XmlDocument ToXmlDocument(XDocument xDocument)
        {
            var xmlDocument = new XmlDocument();
            using (var reader = xDocument.CreateReader())
            {
                xmlDocument.Load(reader);
            }

            XDeclaration declaration = xDocument.Declaration;
            if (declaration != null)
            {
                XmlDeclaration dec = xmlDocument.CreateXmlDeclaration(declaration.Version, declaration.Encoding, declaration.Standalone);
                // XmlDocument requires the declaration to be its first node.
                xmlDocument.InsertBefore(dec, xmlDocument.FirstChild);
            }

            return xmlDocument;
        }

        /// <summary>
        /// Returns true only when a titleproper and some element with level "class" or "collection"
        /// both exist; otherwise it stores a repaired, namespace-free copy in xDocCorrected and
        /// returns false.
        /// </summary>
        public bool CheckIfEADCorrect(XDocument xDocToCheck, XmlDocument xDoc)
        {
            bool blReturnValue = true;

            XDocument newXDoc = xDocToCheck;
            XElement xElemToConvert;
            Dictionary<string, string> lstFound = new Dictionary<string, string>();
            XmlDocument newXmlDoc;

            // xDocToCheck now refers to a new tree, so the edits below never touch the caller's
            // document.
            newXmlDoc = this.RemoveNS(this.ToXmlDocument(xDocToCheck));
            xDocToCheck = this.ToXDocument(newXmlDoc);
            xElemToConvert = this.XDocumentToXElement(xDocToCheck);

           
            // Once RemoveNS has dropped the root's default xmlns, ns is XNamespace.None and ns +
            // "titleproper" matches unprefixed names.
            XNamespace ns = GetNameSpaces(xDocToCheck, xDoc);

            var allDescendants = from el in xElemToConvert.DescendantsAndSelf()
                                 select el;

            // The level test runs on every element and ignores case, so an archdesc with
            // level="Collection" also sets the c01 flag.
            foreach (XElement xElem in allDescendants)
            {
                if(xElem.Name == ns + "titleproper")
                {
                    if(!lstFound.ContainsKey("titleproper"))
                    {
                        lstFound.Add("titleproper", "true");
                    }
                }
                if(xElem.Attribute("level") != null)
                {
                    if(xElem.Attribute("level").Value.ToUpper() == "FILE")
                    {
                        if(!lstFound.ContainsKey("c02"))
                        {
                            lstFound.Add("c02", "true");
                        }
                    }

                    if(xElem.Attribute("level").Value.ToUpper() == "CLASS" || xElem.Attribute("level").Value.ToUpper() == "COLLECTION")
                    {
                        if (!lstFound.ContainsKey("c01"))
                        {
                            lstFound.Add("c01", "true");
                        }
                    }
                    
                }
            }

            //adding titleproper
            if(!lstFound.ContainsKey("titleproper"))
            {
                blReturnValue = false;
                // The title comes from the first archdesc's did/unittitle, or "" when it has none;
                // Dummytitle is used only when no archdesc exists.
                var xElement = from el in xElemToConvert.DescendantsAndSelf()
                               where el.Name == ns+"archdesc"
                               select new { Title = (el.Element("did").Element("unittitle") != null ? el.Element("did").Element("unittitle").Value : "") };

                if(xElement.Count() > 0)
                {
                    foreach (var el in xElement)
                    {
                        // First() throws InvalidOperationException when there is no titlestmt. The
                        // element goes into xDocToCheck, not into the xElemToConvert copy, which
                        // is why that copy is rebuilt before the c01 step.
                        AddElementToDocument("titleproper", el.Title, xDocToCheck, new List<Entry>(), xDocToCheck.Descendants("titlestmt").First());
                        break;
                    }
                }
                else
                {
                    AddElementToDocument("titleproper", "Dummytitle" , xDocToCheck, new List<Entry>(), xDocToCheck.Descendants("titlestmt").First());
                }

                xDocCorrected = xDocToCheck;
            }

            //adding c01 (and c02)
            if (!lstFound.ContainsKey("c01"))
            {
                blReturnValue = false;

                XElement newxDocElm = new XElement("c01");
                XAttribute levelAttrib = new XAttribute("level", "collection");
                newxDocElm.Add(levelAttrib);

                

                xElemToConvert = this.XDocumentToXElement(xDocToCheck);

                // ToList snapshots the dids so that removing them inside the loop does not disturb
                // enumeration.
                List<XElement> lstDids = xElemToConvert.Descendants("did").ToList();

                XElement xUnitTitle = new XElement("did");

                // Add copies an element that already has a parent, so Remove is what takes the
                // original out. Example: an archdesc/did with only a unittitle plus two dids with
                // unitid, and no level="file" anywhere, give dsc/c01 holding a copy of the
                // archdesc did, then two c02 level="file" with one did each.
                foreach (XElement xDid in lstDids)
                {
                    if (xDid.Element("unitid") != null)
                    {
                        if (!lstFound.ContainsKey("c02"))
                        {
                            XElement xC02_level = new XElement("c02");
                            XAttribute levelC02Attrib = new XAttribute("level", "file");
                            xC02_level.Add(levelC02Attrib);
                            xC02_level.Add(xDid);
                            newxDocElm.Add(xC02_level);

                            xDid.Remove();
                        }
                        else
                        {
                            newxDocElm.Add(xDid);
                            xDid.Remove();
                        }
                    }
                    else
                    {
                        if (xDid.Element("unittitle") != null)
                        {
                            // The last matching did wins; it stays in place, and only a copy heads
                            // c01.
                            xUnitTitle = xDid;
                        }
                    }
                }

                // Never null, since it starts as an empty did, so c01 always begins with a did.
                if(xUnitTitle != null)
                {
                    newxDocElm.AddFirst(xUnitTitle);
                }

                // Element() checks direct children only; without root/archdesc/dsc this throws
                // NullReferenceException.
                XElement xDesc = xElemToConvert.Element("archdesc").Element("dsc");

                xDesc.Add(newxDocElm);


                // Built from the edited copy, so it keeps any titleproper added above.
                xDocCorrected = XDocument.Parse(xElemToConvert.ToString());
                
            }

            return blReturnValue;
        }
      
        /// <summary>
        /// Under BRISATECStructure the greedy first group splits at the last underscore, so "A_B_C"
        /// becomes "A_B - C". With Batch and BatchSelector set and an underscore left, only the
        /// second underscore-separated part is kept: as an integer ("X_007" gives "7"), or "" when
        /// it is not one.
        /// </summary>
        public string CheckIfNumeric(string strSignatur, FileValues clsFile)
        {
            string strReturnValue = "";

            
            // Turns "A_B" into "A - B"; without an underscore the shelf mark stays as it is.
            if (clsFile.BRISATECStructure == true)
            {
                Regex r = new Regex(@"(.+)_(.+)");
                
                var v = r.Match(strSignatur);
                if (v.Success)
                {
                    strSignatur = v.Groups[1] + " - " + v.Groups[2];
                }
            }
            if (strSignatur.Contains('_') == true && clsFile.Batch == true && clsFile.BatchSelector == true)
            {
                string strSecondPart = "";
                int iSecondPart = 0;
                string[] strSplitSignatur = strSignatur.Split('_');
                strSecondPart = strSplitSignatur[1];
                // IsInt allows surrounding whitespace and a sign, so " 12" gives "12".
                if (this.IsInt(strSecondPart) == true)
                {
                    iSecondPart = Convert.ToInt32(strSecondPart);
                    strReturnValue = iSecondPart.ToString();                    
                }
            }
            else
            {
                strReturnValue = strSignatur;
            }

            return strReturnValue;
        }

        /// <summary>
        /// Percent-escapes umlauts, ß and spaces, so "Akte Ü" becomes "Akte%20%C3%9C". Only
        /// characters in searchStringArray that also have a dictionary entry are replaced; the
        /// escapes contain no searched character, so the order does not matter.
        /// </summary>
        public string ReplaceLinkValue(string sString)
        {
            string sReturnValue = "";
            string[] searchStringArray = new[] { "ä", "ö", "ü", "ß", "Ä", "Ö", "Ü", " " };
            Dictionary<string, string> replacedValue = new Dictionary<string, string>();


            replacedValue.Add("ü", "%C3%BC");
            replacedValue.Add("Ü", "%C3%9C");
            replacedValue.Add("ä", "%C3%A4");
            replacedValue.Add("Ä", "%C3%84");
            replacedValue.Add("ö", "%C3%B6");
            replacedValue.Add("Ö", "%C3%96");
            replacedValue.Add("ß", "%C3%9F");
            replacedValue.Add("ÿ", "%C3%BF");
            replacedValue.Add(" ", "%20");

            try
            {
                sReturnValue = "";

                string sTemp = sString;
              
                if (sTemp == sReturnValue || sReturnValue == string.Empty)
                {
                    foreach (var replaceValU in searchStringArray)
                    {
                        if (sTemp.Contains(replaceValU) && replacedValue.ContainsKey(replaceValU))
                        {
                            sTemp = sTemp.Replace(replaceValU, replacedValue[replaceValU]);

                        }


                    }
                    sReturnValue = sTemp;                        
                }
            }
            catch (Exception)
            {
                // A null input throws at Contains and comes back as null.
                sReturnValue = sString;
            }
            finally
            {


            }
            return sReturnValue;
        }

        /// <summary>
        /// Appends a text element to xElemParent, or to the document when the parent is null, which
        /// throws if a root already exists. The document is changed in place and then returned.
        /// </summary>
        public XDocument AddElementToDocument(string strName, string strValue, XDocument xDocToModify, List<Entry> lsAttribute, XElement xElemParent)
        {
            XDocument xDocReturn;
            XElement xElemNewElement = new XElement(strName, strValue);

            if (lsAttribute.Count > 0)
            {
                this.AddAttributeToElement(xElemNewElement, lsAttribute);
            }

            if (xElemParent == null)
            {
                xDocToModify.Add(xElemNewElement);
            }
            else
            {
                xElemParent.Add(xElemNewElement);
            }

            xDocReturn = xDocToModify;

            return xDocReturn;
        }

        /// <summary>
        /// Returns false outside the Int32 range, for example for "3000000000".
        /// </summary>
        public bool IsInt(string s)
        {
            int i;
            return int.TryParse(s, out i);
        }

        /// <summary>
        /// Adds each attribute or overwrites an existing one, so a later duplicate key wins.
        /// </summary>
        private XElement AddAttributeToElement(XElement xElemToModify, List<Entry> lsAttribute)
        {
            XElement xElementReturn;

            foreach (Entry entry in lsAttribute)
            {
                if (xElemToModify.Attribute(entry.Key.ToString()) == null)
                {
                    XAttribute attrib = new XAttribute(entry.Key.ToString(), entry.Value.ToString());
                    xElemToModify.Add(attrib);
                }
                else
                {
                    xElemToModify.SetAttributeValue(entry.Key.ToString(), entry.Value.ToString());
                }

            }

            xElementReturn = xElemToModify;
            return xElementReturn;
        }
    }
}
