/*
 * Checks the METS converter on small inline inputs and compares each result with an expected tree
 * or string. Convert loads an EAD string and hands it to ConvertFromFaustToArchiveNRW. The other
 * tests call CheckIfNumeric, ReplaceLinkValue, AddElementToDocument and the Like string extension
 * directly.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using METS;
using Xunit;

namespace Tests
{
    public class KonverterTests
    {
        readonly Konverter konverter = new Konverter();

        /// <summary>
        /// Passes the same input twice, once as an XDocument and once as the XmlDocument it came
        /// from, which is the pair of arguments the converter takes.
        /// </summary>
        XDocument Convert(string ead)
        {
            XmlDocument xml = new XmlDocument();
            xml.LoadXml(ead);
            return konverter.ConvertFromFaustToArchiveNRW(konverter.ToXDocument(xml), xml);
        }

        [Fact]
        public void ConvertFromFaustToArchiveNRW_AddsMissingTitleAndLevels()
        {
            XDocument corrected = Convert(@"<ead xmlns=""urn:isbn:1-931666-22-9""><eadheader><titlestmt/></eadheader>"
                + "<archdesc><did><unittitle>Bestand</unittitle></did><dsc><c><did><unitid>A 1</unitid></did></c></dsc></archdesc></ead>");
            // The namespace is dropped and the empty titlestmt gets a titleproper copied from the
            // archdesc unittitle. The original c is left empty, and its did moves into a new c01
            // of level collection, which repeats the unittitle and wraps a c02 of level file.
            Assert.True(XNode.DeepEquals(XElement.Parse("<ead><eadheader><titlestmt><titleproper>Bestand</titleproper></titlestmt></eadheader>"
                + "<archdesc><did><unittitle>Bestand</unittitle></did><dsc><c/><c01 level=\"collection\"><did><unittitle>Bestand</unittitle></did>"
                + "<c02 level=\"file\"><did><unitid>A 1</unitid></did></c02></c01></dsc></archdesc></ead>"), corrected.Root), corrected.ToString());
            // A prefixed namespace must give exactly the same tree as the default namespace above.
            XDocument prefixed = Convert(@"<e:ead xmlns:e=""urn:isbn:1-931666-22-9""><e:eadheader><e:titlestmt/></e:eadheader>"
                + "<e:archdesc><e:did><e:unittitle>Bestand</e:unittitle></e:did><e:dsc><e:c><e:did><e:unitid>A 1</e:unitid></e:did></e:c></e:dsc></e:archdesc></e:ead>");
            Assert.True(XNode.DeepEquals(corrected.Root, prefixed.Root), prefixed.ToString());

            // When levels are already set, even as File with a capital letter, only the missing
            // titleproper is added and the c is kept as it is.
            const string levels = "<archdesc level=\"collection\"><did><unittitle>Bestand</unittitle></did><dsc><c level=\"File\"><did><unitid>A 1</unitid></did></c></dsc></archdesc>";
            Assert.True(XNode.DeepEquals(XElement.Parse("<ead><eadheader><titlestmt><titleproper>Bestand</titleproper></titlestmt></eadheader>" + levels + "</ead>"),
                Convert("<ead><eadheader><titlestmt/></eadheader>" + levels + "</ead>").Root));

            XmlDocument complete = new XmlDocument();
            complete.LoadXml("<ead><eadheader><titlestmt><titleproper>T</titleproper></titlestmt></eadheader>" + levels + "</ead>");
            XDocument input = konverter.ToXDocument(complete);
            // When nothing needs correcting, the very same XDocument instance comes back rather
            // than a copy.
            Assert.Same(input, konverter.ConvertFromFaustToArchiveNRW(input, complete));
        }

        [Fact]
        public void CheckIfNumeric_FormatsShelfMarkBySettings()
        {
            Assert.Equal("A - B", konverter.CheckIfNumeric("A_B", new FileValues { BRISATECStructure = true }));
            FileValues batch = new FileValues { Batch = true, BatchSelector = true };
            // With Batch and BatchSelector set, the part after the underscore is read as a number,
            // so 007 gives 7 and a non-numeric part gives the empty string. Batch alone leaves the
            // mark unchanged.
            Assert.Equal("7", konverter.CheckIfNumeric("X_007", batch));
            Assert.Equal("", konverter.CheckIfNumeric("X_ab", batch));
            Assert.Equal("X_007", konverter.CheckIfNumeric("X_007", new FileValues { Batch = true }));
        }

        [Fact]
        public void ReplaceLinkValue_EncodesUmlautsAndSpaces()
        {
            // Umlauts and ß become their UTF-8 percent codes and the space becomes %20, while the
            // slash is kept.
            Assert.Equal("%C3%A4%C3%B6%C3%BC%C3%9F%C3%84%C3%96%C3%9C%20x/1", konverter.ReplaceLinkValue("äöüßÄÖÜ x/1"));
        }

        [Fact]
        public void AddElementToDocument_AddsElementWithAttributesUnderParent()
        {
            XDocument doc = XDocument.Parse("<root><parent/></root>");
            var attributes = new List<Entry>
            {
                new Entry { Key = "a", Value = "1" }, new Entry { Key = "b", Value = "2" }, new Entry { Key = "a", Value = "3" }
            };
            konverter.AddElementToDocument("child", "text", doc, attributes, doc.Root.Element("parent"));
            // The duplicate key a keeps its first position but takes the later value 3.
            Assert.Equal("<root><parent><child a=\"3\" b=\"2\">text</child></parent></root>", doc.ToString(SaveOptions.DisableFormatting));
        }

        [Fact]
        public void Like_MatchesRegularExpressionIgnoringCaseByDefault()
        {
            // The pattern is a regular expression that ignores case unless options are passed, and
            // % is no wildcard.
            Assert.True("ABC".Like("^a.c$"));
            Assert.False("ABC".Like("^a.c$", RegexOptions.None));
            Assert.False("abc".Like("a%c"));
        }
    }
}
