using System;
using System.Data;
using System.IO;
using System.Text;
using System.Xml;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.Rendering;
using PdfSharpCore.Pdf.Content;
using PdfSharpCore.Pdf.Content.Objects;
using Selsarix;

namespace Selsarix.Tests
{
    /// <summary>
    /// Base of the tests that use the program's data: each test gets a fresh data folder (Mono
    /// takes the local application data from XDG_DATA_HOME), deleted after it. The variable is
    /// set for the whole process, so the test classes share the collection "DataFolder".
    /// </summary>
    public abstract class DataFolderTest : IDisposable
    {
        protected readonly string _Root = Path.Combine(Path.GetTempPath(), "selsarix-" + Guid.NewGuid().ToString("N"));

        protected DataFolderTest()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _Root);
        }

        public void Dispose()
        {
            if (Directory.Exists(_Root))
            {
                Directory.Delete(_Root, true);
            }
        }

        #region Workpaper helpers
        protected static T Load<T>(T wp) where T : ItemBase
        {
            wp.GetData();
            return wp;
        }

        /// <summary>Adds a row the way the grid does: NewRow (defaults), values, Rows.Add.</summary>
        private protected static void Add(TableItemBase wp, params object[] nameValues)
        {
            DataRow row = wp.ItemTable.NewRow();
            for (int i = 0; i < nameValues.Length; i += 2)
                row[(string)nameValues[i]] = nameValues[i + 1];
            wp.ItemTable.Rows.Add(row);
        }

        /// <summary>Renders what print adds to a section into a PDF and returns the PDF's text.</summary>
        protected static string Pdf(Action<Section> print)
        {
            Document doc = new Document();
            doc.DefaultPageSetup.Orientation = Orientation.Landscape;
            print(doc.AddSection());
            PdfDocumentRenderer renderer = new PdfDocumentRenderer(false) { Document = doc };
            renderer.RenderDocument();
            StringBuilder text = new StringBuilder();
            foreach (var page in renderer.PdfDocument.Pages)
                Collect(ContentReader.ReadContent(page), text);
            return text.ToString();
        }

        protected static void Collect(CObject obj, StringBuilder text)
        {
            if (obj is CString s) text.Append(s.Value).Append(' ');
            else if (obj is CSequence seq) foreach (CObject o in seq) Collect(o, text);
            else if (obj is COperator op) foreach (CObject o in op.Operands) Collect(o, text);
        }

        protected static string Xml(Action<XmlTextWriter> export)
        {
            StringWriter sw = new StringWriter();
            using (XmlTextWriter xw = new XmlTextWriter(sw))
            {
                xw.WriteStartElement("Export");
                export(xw);
                xw.WriteEndElement();
            }
            return sw.ToString();
        }

        /// <summary>The inner part of an export element, as the profile import hands it on.</summary>
        protected static string Part(string xml, string element)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            return doc.DocumentElement[element].OuterXml;
        }

        protected static XmlReader Tx15(string xml)
        {
            return XmlReader.Create(new StringReader(xml));
        }
        #endregion
    }
}
