using System;
using System.Xml;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;

namespace Selsarix
{
    /// <summary>
    /// Capital gains summary of one asset: the owner's share of the sale quantity and proceeds
    /// (from the capital sales sheet) and of the reduction quantity and cost (from the capital cost
    /// sheet), with the total expenses and the gain or loss worked out from them. The workpaper
    /// type names the asset kind, for example "Share Capital Summary".
    /// </summary>
    internal class CapitalSummaryBase : ItemBase
    {
        #region Properties

        private decimal _Ownership = 100.00M;
        private decimal _SaleProceedsQtyShare;
        private decimal _ReductionQtyShare;
        private decimal _ShareAmountProceeds;
        private decimal _ShareAmountReductionCost;
        private decimal _ShareAmountSellingExpenses;

        /// <summary>
        /// Percentage from 0 to 100. The share figures arrive already scaled by it, so it is kept
        /// for display and printing only.
        /// </summary>
        public decimal Ownership
        {
            get { return _Ownership; }
            set
            {
                if (value != _Ownership)
                {
                    _Ownership = value;
                    _isDirty = true;
                }
            }
        }

        public decimal SaleProceedsQtyShare
        {
            get { return _SaleProceedsQtyShare; }
            set
            {
                if (value != _SaleProceedsQtyShare)
                {
                    _SaleProceedsQtyShare = value;
                    _isDirty = true;
                }
            }
        }

        public decimal ReductionQtyShare
        {
            get { return _ReductionQtyShare; }
            set
            {
                if (value != _ReductionQtyShare)
                {
                    _ReductionQtyShare = value;
                    _isDirty = true;
                }
            }
        }

        public decimal ShareAmountProceeds
        {
            get { return _ShareAmountProceeds; }
            set
            {
                if (value != _ShareAmountProceeds)
                {
                    _ShareAmountProceeds = value;
                    _isDirty = true;
                }
            }
        }

        public decimal ShareAmountReductionCost
        {
            get { return _ShareAmountReductionCost; }
            set
            {
                if (value != _ShareAmountReductionCost)
                {
                    _ShareAmountReductionCost = value;
                    _isDirty = true;
                }
            }
        }

        public decimal ShareAmountSellingExpenses
        {
            get { return _ShareAmountSellingExpenses; }
            set
            {
                if (value != _ShareAmountSellingExpenses)
                {
                    _ShareAmountSellingExpenses = value;
                    _isDirty = true;
                }
            }
        }

        /// <summary>
        /// The cost of what was sold plus the selling expenses, both as the owner's share.
        /// </summary>
        public decimal ShareAmountTotalExpenses
        {
            get { return _ShareAmountReductionCost + _ShareAmountSellingExpenses; }
        }

        /// <summary>
        /// Proceeds less total expenses; a negative figure is a loss. For example, proceeds
        /// 12,000.00 against a reduction cost of 9,500.00 and selling expenses of 300.00 give a gain
        /// of 2,200.00.
        /// </summary>
        public decimal ShareAmountGainLoss
        {
            get { return _ShareAmountProceeds - ShareAmountTotalExpenses; }
        }

        #endregion

        #region Constructors

        public CapitalSummaryBase(string strProfileID, string strDisplayName, string strWorkpaperType)
            : base(strProfileID, strDisplayName)
        {
            _WorkpaperType = strWorkpaperType;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Unreadable or empty numbers load as 0. Unknown element names are ignored.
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
                case "Ownership":
                    if (!decimal.TryParse(strNodeValue, out _Ownership)) { _Ownership = 0; }
                    break;
                case "SaleProceedsQtyShare":
                    if (!decimal.TryParse(strNodeValue, out _SaleProceedsQtyShare)) { _SaleProceedsQtyShare = 0; }
                    break;
                case "ReductionQtyShare":
                    if (!decimal.TryParse(strNodeValue, out _ReductionQtyShare)) { _ReductionQtyShare = 0; }
                    break;
                case "ShareAmountProceeds":
                    if (!decimal.TryParse(strNodeValue, out _ShareAmountProceeds)) { _ShareAmountProceeds = 0; }
                    break;
                case "ShareAmountReductionCost":
                    if (!decimal.TryParse(strNodeValue, out _ShareAmountReductionCost)) { _ShareAmountReductionCost = 0; }
                    break;
                case "ShareAmountSellingExpenses":
                    if (!decimal.TryParse(strNodeValue, out _ShareAmountSellingExpenses)) { _ShareAmountSellingExpenses = 0; }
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
                WriteFigures(xwriter);
                return xwriter;
            }
            catch (Exception ex)
            {
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Fatal, ex.Source, "CapSummaryBase XML compile error", ex.Message);
            }
        }

        /// <summary>
        /// Writes a Capital_Summary element, the name the profile import looks for, with the
        /// Created and Updated stamps. The total expenses and gain or loss are not written, as they
        /// follow from the other figures.
        /// </summary>
        public void ExportLocalXML(XmlTextWriter xwriter)
        {
            try
            {
                xwriter.WriteStartElement("Capital_Summary");
                WriteFigures(xwriter);
                xwriter.WriteElementString("Created", _Created);
                xwriter.WriteElementString("Updated", _Updated);
                xwriter.WriteEndElement();
            }
            catch (Exception ex)
            {
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Fatal, ex.Source, "CapSummaryBase export XML compile error", ex.Message);
            }
        }

        private void WriteFigures(XmlWriter xwriter)
        {
            xwriter.WriteElementString("Ownership", _Ownership.ToString());
            xwriter.WriteElementString("SaleProceedsQtyShare", _SaleProceedsQtyShare.ToString());
            xwriter.WriteElementString("ReductionQtyShare", _ReductionQtyShare.ToString());
            xwriter.WriteElementString("ShareAmountProceeds", _ShareAmountProceeds.ToString());
            xwriter.WriteElementString("ShareAmountReductionCost", _ShareAmountReductionCost.ToString());
            xwriter.WriteElementString("ShareAmountSellingExpenses", _ShareAmountSellingExpenses.ToString());
        }

        /// <summary>
        /// Adds a heading and a two-column table of the summary figures, ending with the gain or
        /// loss, to the section.
        /// </summary>
        public void PrintToPdf(Section sectEmp)
        {
            Paragraph pHeader = sectEmp.AddParagraph();
            pHeader.AddFormattedText("Capital Gains Summary", TextFormat.Bold).Font.Size = 12;
            pHeader.AddLineBreak();

            Table tableSum = sectEmp.AddTable();
            tableSum.Style = "Table";
            tableSum.Borders.Color = PDFSetStyles.TableBorder;
            tableSum.Borders.Width = 0.25;
            tableSum.Borders.Left.Width = 0.5;
            tableSum.Borders.Right.Width = 0.5;
            tableSum.Rows.LeftIndent = 0;

            Column clm = tableSum.AddColumn("8cm");
            clm.Format.Alignment = ParagraphAlignment.Left;
            clm = tableSum.AddColumn("3.5cm");
            clm.Format.Alignment = ParagraphAlignment.Right;

            AddSummaryRow(tableSum, "Ownership %", _Ownership.ToString("N4"), false);
            AddSummaryRow(tableSum, "Share of quantity sold", _SaleProceedsQtyShare.ToString("N2"), false);
            AddSummaryRow(tableSum, "Share of quantity reduced", _ReductionQtyShare.ToString("N2"), false);
            AddSummaryRow(tableSum, "Share of sale proceeds", _ShareAmountProceeds.ToString("N2"), false);
            AddSummaryRow(tableSum, "Share of reduction cost", _ShareAmountReductionCost.ToString("N2"), false);
            AddSummaryRow(tableSum, "Share of selling expenses", _ShareAmountSellingExpenses.ToString("N2"), false);
            AddSummaryRow(tableSum, "Total expenses", ShareAmountTotalExpenses.ToString("N2"), true);
            AddSummaryRow(tableSum, "Capital gain (loss)", ShareAmountGainLoss.ToString("N2"), true);

            sectEmp.AddParagraph("");
        }

        private void AddSummaryRow(Table tableSum, string strLabel, string strValue, bool isBold)
        {
            Row rw = tableSum.AddRow();
            rw.TopPadding = 1.5;
            rw.Format.Font.Size = 10;
            rw.Format.Font.Bold = isBold;
            rw.Cells[0].Shading.Color = PDFSetStyles.TableGray;
            rw.Cells[0].VerticalAlignment = VerticalAlignment.Center;
            rw.Cells[0].Format.Alignment = ParagraphAlignment.Left;
            rw.Cells[0].AddParagraph(strLabel);
            rw.Cells[1].Shading.Color = PDFSetStyles.TableGray;
            rw.Cells[1].Format.Alignment = ParagraphAlignment.Right;
            rw.Cells[1].AddParagraph(strValue);
        }

        #endregion
    }
}
