using System;
using System.Xml;
using METS;

namespace Example
{
    /// <summary>
    /// Loads the EAD file named by the first argument and prints what
    /// ConvertFromFaustToArchiveNRW returns for it.
    /// </summary>
    internal class Program
    {
        static void Main(string[] args)
        {
            XmlDocument xml = new XmlDocument();
            xml.Load(args[0]);
            Konverter konverter = new Konverter();
            Console.WriteLine(konverter.ConvertFromFaustToArchiveNRW(konverter.ToXDocument(xml), xml));
        }
    }
}
