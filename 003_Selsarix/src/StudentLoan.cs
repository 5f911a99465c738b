using System;
using System.Xml;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;

namespace Selsarix
{
    /// <summary>
    /// Student loan workpaper: the HELP and SFSS amounts of a profile. There is one per profile,
    /// so every constructor uses the workpaper name as the display name.
    /// </summary>
    internal class StudentLoan : ItemBase
    {
        private decimal _HELP;
        private decimal _SFSS;

        public decimal HELP
        {
            get { return _HELP; }
            set
            {
                if (value != _HELP)
                {
                    _HELP = value;
                    _isDirty = true;
                }
            }
        }

        public decimal SFSS
        {
            get { return _SFSS; }
            set
            {
                if (value != _SFSS)
                {
                    _SFSS = value;
                    _isDirty = true;
                }
            }
        }

        public StudentLoan(string strProfile)
            : base(strProfile)
        {
            _WorkpaperType = "Student Loan";
            _DisplayName = "Student Loan";
        }
        public StudentLoan(string strProfile, string _DisplayName)
            : base(strProfile, _DisplayName)
        {
            _WorkpaperType = "Student Loan";
            this._DisplayName = "Student Loan";
        }

        /// <summary>
        /// Unreadable or empty amounts load as 0. Unknown element names are ignored.
        /// </summary>
        protected override void SetNodeValues(string strNodeName, string strNodeValue)
        {
            switch (strNodeName)
            {
                case "Version":
                    _VersionReceived = strNodeValue;
                    break;
                case "ProfileID":
                    _ProfileID = strNodeValue;
                    break;
                case "HELP":
                    if (!decimal.TryParse(strNodeValue, out _HELP)) { _HELP = 0; }
                    break;
                case "SFSS":
                    if (!decimal.TryParse(strNodeValue, out _SFSS)) { _SFSS = 0; }
                    break;
                case "Created":
                    _Created = DataHelper.DecodeString(strNodeValue);
                    break;
                case "Updated":
                    _Updated = DataHelper.DecodeString(strNodeValue);
                    break;
            }
        }

        protected override XmlWriter CompileLocalXML(XmlWriter xwriter)
        {
            try
            {
                xwriter.WriteElementString("HELP", _HELP.ToString());
                xwriter.WriteElementString("SFSS", _SFSS.ToString());
                return xwriter;
            }
            catch (Exception err)
            {
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Major,
                    err.Source, "StudentLoan XML compile error", err.Message);
            }
        }

        /// <summary>
        /// Export wraps the amounts in a Student element, the name the profile import looks for,
        /// and adds the Created and Updated stamps.
        /// </summary>
        public void ExportLocalXML(XmlTextWriter xwriter)
        {
            try
            {
                xwriter.WriteStartElement("Student");
                xwriter.WriteElementString("HELP", _HELP.ToString());
                xwriter.WriteElementString("SFSS", _SFSS.ToString());
                xwriter.WriteElementString("Created", _Created);
                xwriter.WriteElementString("Updated", _Updated);
                xwriter.WriteEndElement();
            }
            catch (Exception err)
            {
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Major,
                    err.Source, "StudentLoan export XML error", err.Message);
            }
        }

        /// <summary>
        /// Reads the HELP and SFSS amounts of an old-format HelpAndSfss data set. A value that does
        /// not parse becomes 0; other elements are skipped. A null reader changes nothing.
        /// </summary>
        public void TX15Import(XmlReader xr)
        {
            try
            {
                if (xr != null)
                {
                    // ReadElementContentAsString leaves the reader on the node after the element,
                    // which may be the next element, so Read is called only when nothing was read.
                    xr.Read();
                    while (!xr.EOF)
                    {
                        if (xr.NodeType != XmlNodeType.Element)
                        {
                            xr.Read();
                            continue;
                        }
                        switch (xr.Name)
                        {
                            case "help":
                                if (!decimal.TryParse(xr.ReadElementContentAsString(), out _HELP)) { _HELP = 0; }
                                break;
                            case "sfss":
                                if (!decimal.TryParse(xr.ReadElementContentAsString(), out _SFSS)) { _SFSS = 0; }
                                break;
                            default:
                                xr.Read();
                                break;
                        }
                    }
                    _isDirty = true;
                }
            }
            catch (Exception err)
            {
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Major,
                    err.Source, "StudentLoan import XML error", err.Message);
            }
        }

        /// <summary>
        /// Adds a heading and a two-column table of the HELP and SFSS amounts to the section.
        /// </summary>
        public void PrintToPdf(Section sectEmp)
        {
            Paragraph par = sectEmp.AddParagraph();
            par.AddFormattedText("Student Loan", TextFormat.Bold).Font.Size = 12;
            par.AddLineBreak();

            Table table = sectEmp.AddTable();
            table.Style = "Table";
            table.Borders.Color = PDFSetStyles.TableBorder;
            table.Borders.Width = 0.25;
            table.Borders.Left.Width = 0.5;
            table.Borders.Right.Width = 0.5;
            table.Rows.LeftIndent = 0;

            Column column = table.AddColumn("10cm");
            column.Format.Alignment = ParagraphAlignment.Left;
            column = table.AddColumn("3.5cm");
            column.Format.Alignment = ParagraphAlignment.Right;

            AddAmountRow(table, "HELP", _HELP);
            AddAmountRow(table, "SFSS", _SFSS);

            sectEmp.AddParagraph("");
        }

        private void AddAmountRow(Table table, string strLabel, decimal decAmount)
        {
            Row row = table.AddRow();
            row.TopPadding = 1.5;
            row.Format.Font.Size = 10;
            row.Format.Font.Bold = false;
            row.Cells[0].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[0].VerticalAlignment = VerticalAlignment.Center;
            row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[0].AddParagraph(strLabel);
            row.Cells[1].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[1].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[1].AddParagraph(decAmount.ToString("N2"));
        }
    }
}
