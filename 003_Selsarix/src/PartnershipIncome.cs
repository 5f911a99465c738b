/*
 * Holds one partnership income workpaper: seven gross amounts, an ownership percentage that
 * defaults to 100, and seven matching share amounts, each share being its gross amount times
 * Ownership / 100. SetShareIncome derives the shares; it runs when Ownership changes through its
 * setter, after each numeric node loaded by SetNodeValues, and at the end of TX15Import. Only
 * Ownership and the gross amounts go into XML through WriteXML, CompileLocalXML and
 * ExportLocalXML, since the shares can be rebuilt from them. PrintToPdf sets the gross and share
 * figures side by side in a MigraDoc table.
 */
using System;
using System.Xml;
using System.Windows;
using MigraDocCore.DocumentObjectModel.Tables;
using VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment;

namespace Selsarix
{
    using MigraDoc = MigraDocCore;
    class PartnershipIncome:ItemBase
    {
        /// <summary>
        /// Percentage of the partnership held, so 100 means the whole of each gross amount is this
        /// profile's share.
        /// </summary>
        private decimal _Ownership=100;
        /// <summary>
        /// Gross amounts for the whole partnership as entered or imported; these, with Ownership,
        /// are the values written to XML.
        /// </summary>
        private decimal _Primary;
        private decimal _NonPrimary;
        private decimal _FrankingCredits;
        private decimal _TFNTax;
        private decimal _ABNTax;
        private decimal _CreditForeignTax;
        private decimal _AUCreditsForNZ;
        /// <summary>
        /// Derived values kept in step by SetShareIncome; they are not written to XML.
        /// </summary>
        private decimal _SharePrimary;
        private decimal _ShareNonPrimary;
        private decimal _ShareFrankingCredits;
        private decimal _ShareTFNTax;
        private decimal _ShareABNTax;
        private decimal _ShareCreditForeignTax;
        private decimal _ShareAUCreditsForNZ;
        //End Private variable declarations


        public decimal Primary
        {
            get
            {
                return _Primary;
            }
            set
            {
                // Setters flag _isDirty only when the value actually changes. The gross setters do
                // not recompute the shares, so SetShareIncome has to run before Share values are
                // read after such a change.
                if (value != _Primary) { _Primary = value; _isDirty = true; }
            }
        }

        public decimal NonPrimary
        {
            get
            {
                return _NonPrimary;
            }
            set
            {
                if (value != _NonPrimary) { _NonPrimary = value; _isDirty = true; }
            }
        }

        public decimal FrankingCredits
        {
            get
            {
                return _FrankingCredits;
            }
            set
            {
                if (value != _FrankingCredits) { _FrankingCredits = value; _isDirty = true; }
            }
        }

        public decimal TFNTax
        {
            get
            {
                return _TFNTax;
            }
            set
            {
                if (value != _TFNTax) { _TFNTax = value; _isDirty = true; }
            }
        }

        public decimal ABNTax
        {
            get
            {
                return _ABNTax;
            }
            set
            {
                if (value != _ABNTax) { _ABNTax = value; _isDirty = true; }
            }
        }

        public decimal CreditForeignTax
        {
            get
            {
                return _CreditForeignTax;
            }
            set
            {
                if (value != _CreditForeignTax) { _CreditForeignTax = value; _isDirty = true; }
            }
        }

        public decimal AUCreditsForNZ
        {
            get
            {
                return _AUCreditsForNZ;
            }
            set
            {
                if (value != _AUCreditsForNZ) { _AUCreditsForNZ = value; _isDirty = true; }
            }
        }

        public decimal SharePrimary
        {
            get
            {
                return _SharePrimary;
            }
            set
            {
                // A share can be set directly, but the next SetShareIncome call replaces it with
                // the computed value.
                if (value != _SharePrimary) { _SharePrimary = value; _isDirty = true; }
            }
        }

        public decimal ShareNonPrimary
        {
            get
            {
                return _ShareNonPrimary;
            }
            set
            {
                if (value != _ShareNonPrimary) { _ShareNonPrimary = value; _isDirty = true; }
            }
        }

        public decimal ShareFrankingCredits
        {
            get
            {
                return _ShareFrankingCredits;
            }
            set
            {
                if (value != _ShareFrankingCredits) { _ShareFrankingCredits = value; _isDirty = true; }
            }
        }

        public decimal ShareTFNTax
        {
            get
            {
                return _ShareTFNTax;
            }
            set
            {
                if (value != _ShareTFNTax) { _ShareTFNTax = value; _isDirty = true; }
            }
        }

        public decimal ShareABNTax
        {
            get
            {
                return _ShareABNTax;
            }
            set
            {
                if (value != _ShareABNTax) { _ShareABNTax = value; _isDirty = true; }
            }
        }

        public decimal ShareCreditForeignTax
        {
            get
            {
                return _ShareCreditForeignTax;
            }
            set
            {
                if (value != _ShareCreditForeignTax) { _ShareCreditForeignTax = value; _isDirty = true; }
            }
        }

        public decimal ShareAUCreditsForNZ
        {
            get
            {
                return _ShareAUCreditsForNZ;
            }
            set
            {
                if (value != _ShareAUCreditsForNZ) { _ShareAUCreditsForNZ = value; _isDirty = true; }
            }
        }


        public decimal Ownership
        {
            get
            {
                return _Ownership;
            }
            set
            {
                // Changing Ownership recomputes every share at once, e.g. going from 100 to 40
                // with Primary 2,000 turns SharePrimary into 800.
                if (value != _Ownership) { _Ownership = value;SetShareIncome(); _isDirty = true; }
            }
        }
        /// <summary>
        /// Each constructor tags the workpaper type; the base class takes the profile and display
        /// name.
        /// </summary>
        public PartnershipIncome()
        {
            _WorkpaperType = "Partnership Income";
        }
        public PartnershipIncome(string strProfile):base(strProfile)
        {
            _WorkpaperType = "Partnership Income";
        }
        public PartnershipIncome(string strProfile, string _DisplayName)
            : base(strProfile, _DisplayName)
        {
            _WorkpaperType = "Partnership Income";
        }
        /// <summary>
        /// Called once per node while saved XML is loaded. A numeric value that fails to parse
        /// becomes 0, and unknown node names are ignored. Shares are recomputed after every numeric
        /// node, so whatever order the nodes arrive in, the last call uses every value read so far.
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
                case "Primary":
                    if (!decimal.TryParse(strNodeValue, out _Primary)) { _Primary = 0; }
                    SetShareIncome();
                    break;
                case "NonPrimary":
                    if(!decimal.TryParse(strNodeValue, out _NonPrimary)){ _NonPrimary = 0; }
                    SetShareIncome();
                    break;
                case "FrankingCredits":
                    if (!decimal.TryParse(strNodeValue, out _FrankingCredits)) { _FrankingCredits = 0; }
                    SetShareIncome();
                    break;
                case "TFNTax":
                    if (!decimal.TryParse(strNodeValue, out _TFNTax)) { _TFNTax = 0; }
                    SetShareIncome();
                    break;
                case "ABNTax":
                    if (!decimal.TryParse(strNodeValue, out _ABNTax)) { _ABNTax = 0; }
                    SetShareIncome();
                    break;
                case "CreditForeignTax":
                    if (!decimal.TryParse(strNodeValue, out  _CreditForeignTax)) { _CreditForeignTax = 0; }
                    SetShareIncome();
                    break;
                case "AUCreditsForNZ":
                    if (!decimal.TryParse(strNodeValue, out _AUCreditsForNZ)) { _AUCreditsForNZ = 0; }
                    SetShareIncome();
                    break;
                case "Ownership":
                    // An unparseable Ownership becomes 0, which makes every share 0 until
                    // Ownership is set again.
                    if (!decimal.TryParse(strNodeValue, out _Ownership)) { _Ownership = 0; }
                    SetShareIncome();
                    break;
                case "Created":
                    // Created and Updated are stored through DataHelper.DecodeString.
                    _Created = DataHelper.DecodeString(strNodeValue);
                    break;
                case "Updated":
                    _Updated = DataHelper.DecodeString(strNodeValue);
                    break;
            }
        }

        /// <summary>
        /// Each share is gross * Ownership / 100, e.g. Ownership 25 and FrankingCredits 300 give
        /// 300 * 25 / 100 = 75, and Ownership 12.5 on Primary 1,000 gives 125.
        /// </summary>
        public void SetShareIncome()
        {
            _ShareABNTax = _ABNTax * _Ownership / 100;
            _ShareAUCreditsForNZ = _AUCreditsForNZ * _Ownership / 100;
            _ShareCreditForeignTax = _CreditForeignTax * _Ownership / 100;
            _ShareFrankingCredits = _FrankingCredits * _Ownership / 100;
            _ShareNonPrimary = _NonPrimary * _Ownership / 100;
            _SharePrimary = _Primary * _Ownership / 100;
            _ShareTFNTax = _TFNTax * _Ownership / 100;
        }

        /// <summary>
        /// Writes Ownership and the seven gross amounts as sibling elements inside whatever element
        /// the writer currently has open. Values use decimal.ToString under the current culture,
        /// the same culture decimal.TryParse in SetNodeValues reads with.
        /// </summary>
        protected override void WriteXML(XmlTextWriter xwriter)
        {
            try
            {
                xwriter.WriteElementString("Ownership", _Ownership.ToString());
                xwriter.WriteElementString("Primary", _Primary.ToString());
                xwriter.WriteElementString("NonPrimary", _NonPrimary.ToString());
                xwriter.WriteElementString("FrankingCredits", _FrankingCredits.ToString());
                xwriter.WriteElementString("TFNTax", _TFNTax.ToString());
                xwriter.WriteElementString("ABNTax", _ABNTax.ToString());
                xwriter.WriteElementString("CreditForeignTax", _CreditForeignTax.ToString());
                xwriter.WriteElementString("AUCreditsForNZ", _AUCreditsForNZ.ToString());
            }
            catch (Exception err)
            {
                // Any writer failure is rethrown as a TXDataException of severity Bad, carrying
                // the source and message of the first error.
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Bad,
                    err.Source, "PartnershipIncome XML compile error", err.Message);
            }
        }

        /// <summary>
        /// Writes the same elements as WriteXML but to a general XmlWriter, and returns the writer
        /// passed in so the caller can keep writing to it.
        /// </summary>
        protected override System.Xml.XmlWriter CompileLocalXML(System.Xml.XmlWriter xwriter)
        {
            try
            {
                xwriter.WriteElementString("Ownership", _Ownership.ToString());
                xwriter.WriteElementString("Primary", _Primary.ToString());
                xwriter.WriteElementString("NonPrimary", _NonPrimary.ToString());
                xwriter.WriteElementString("FrankingCredits", _FrankingCredits.ToString());
                xwriter.WriteElementString("TFNTax", _TFNTax.ToString());
                xwriter.WriteElementString("ABNTax", _ABNTax.ToString());
                xwriter.WriteElementString("CreditForeignTax", _CreditForeignTax.ToString());
                xwriter.WriteElementString("AUCreditsForNZ", _AUCreditsForNZ.ToString());
                return xwriter;
            }
            catch (Exception err)
            {
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Bad,
                    err.Source, "PartnershipIncome XML compile error", err.Message);
            }
        }

        /// <summary>
        /// Unlike the two writers above, this one opens its own Partnership_Income element and also
        /// writes Created and Updated, so its output is a complete block.
        /// </summary>
        public void ExportLocalXML(XmlTextWriter xwriter)
        {
            try
            {
                xwriter.WriteStartElement("Partnership_Income");
                xwriter.WriteElementString("Ownership", _Ownership.ToString());
                xwriter.WriteElementString("Primary", _Primary.ToString());
                xwriter.WriteElementString("NonPrimary", _NonPrimary.ToString());
                xwriter.WriteElementString("FrankingCredits", _FrankingCredits.ToString());
                xwriter.WriteElementString("TFNTax", _TFNTax.ToString());
                xwriter.WriteElementString("ABNTax", _ABNTax.ToString());
                xwriter.WriteElementString("CreditForeignTax", _CreditForeignTax.ToString());
                xwriter.WriteElementString("AUCreditsForNZ", _AUCreditsForNZ.ToString());
                // Created and Updated are written as the strings held in the base fields.
                xwriter.WriteElementString("Created", _Created);
                xwriter.WriteElementString("Updated", _Updated);
                xwriter.WriteEndElement();
            }
            catch (Exception err)
            {
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Bad,
                    err.Source, "PartnershipIncome XML compile error", err.Message);
            }
        }
        /// <summary>
        /// A blank display name falls back to the workpaper type, Partnership Income; any other
        /// name is kept.
        /// </summary>
        protected override void SetDisplayKey()
        {
            if (_DisplayName == "")
            {
                _DisplayName = _WorkpaperType;
            }
        }

        /// <summary>
        /// Imports amounts from an XmlReader by element name. Matched elements are read with
        /// ReadElementContentAsString, which already moves the reader past the element; for every
        /// other node Read steps forward, so elements nested inside unmatched ones are still
        /// visited. A name that appears twice keeps its last value. Ownership is not imported and
        /// keeps its current value.
        /// </summary>
        public void TX15Import(XmlReader xr)
        {
            try
            {
                // A null reader leaves the object untouched: no shares are recomputed and _isDirty
                // is not set.
                if (xr != null)
                {
                    // The first Read positions the reader on its first node; every branch of the
                    // loop then advances at least one node until EOF.
                    xr.Read();
                    while (!xr.EOF)
                    {

                        switch (xr.NodeType)
                        {
                            case XmlNodeType.Element:
                                switch (xr.Name)
                                {
                                    case "primary_production":
                                        // Each case parses into a local and copies it only on
                                        // success, otherwise writing 0; e.g. "1,500.00" parses as
                                        // 1500 under a culture with comma grouping, while "n/a"
                                        // gives 0.
                                        decimal dPrimaryProduction = 0;
                                        if (Decimal.TryParse(xr.ReadElementContentAsString(), out dPrimaryProduction)) { _Primary = dPrimaryProduction; }
                                        else { _Primary = 0; }
                                        break;
                                    case "non_primary_production":
                                        decimal dNonPrimaryProduction = 0;
                                        if (Decimal.TryParse(xr.ReadElementContentAsString(), out dNonPrimaryProduction)) { _NonPrimary = dNonPrimaryProduction; }
                                        else { _NonPrimary = 0; }
                                        break;
                                    case "abn_tax_withheld":
                                        decimal dABNTaxWithheld = 0;
                                        if (Decimal.TryParse(xr.ReadElementContentAsString(), out dABNTaxWithheld)) { _ABNTax = dABNTaxWithheld; }
                                        else { _ABNTax = 0; }
                                        break;
                                    // credit_tax_withheld is the source for CreditForeignTax.
                                    case "credit_tax_withheld":
                                        decimal dCreditTaxWithheld = 0;
                                        if (Decimal.TryParse(xr.ReadElementContentAsString(), out dCreditTaxWithheld)) { _CreditForeignTax = dCreditTaxWithheld; }
                                        else { _CreditForeignTax = 0; }
                                        break;
                                    // aust_franking_credit feeds AUCreditsForNZ, while
                                    // FrankingCredits comes from franking_credits.
                                    case "aust_franking_credit":
                                        decimal dAUFranking = 0;
                                        if (Decimal.TryParse(xr.ReadElementContentAsString(), out dAUFranking)) { _AUCreditsForNZ = dAUFranking; }
                                        else { _AUCreditsForNZ = 0; } 
                                        break;
                                    case "franking_credits":
                                        decimal dFranking=0;
                                        if (Decimal.TryParse(xr.ReadElementContentAsString(), out dFranking)) { _FrankingCredits = dFranking; }
                                        else { _FrankingCredits = 0; } 
                                        break;
                                    case "tfn_deducted":
                                        decimal dTFNdeducted = 0;
                                        if (Decimal.TryParse(xr.ReadElementContentAsString(), out dTFNdeducted)) { _TFNTax = dTFNdeducted; }
                                        else { _TFNTax = 0; }
                                        break;
                                    default:
                                        // Read moves into the children of an unmatched element
                                        // rather than skipping over them.
                                        xr.Read();
                                        break;
                                }
                                break;
                            default:
                                xr.Read();
                                break;
                        }
                    }
                    // Runs once, after the loop reaches EOF, so the shares reflect every imported
                    // amount; the object is then marked dirty even if no known element was found.
                    SetShareIncome();
                    _isDirty = true;
                }
            }
            catch (Exception err)
            {
                // Parse and reader failures surface as a TXDataException of severity Bad.
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Bad,
                    err.Source, "PartnersipIncome import XML error", err.Message);
            }
        }

        /// <summary>
        /// Adds a bold 12-point heading and a three-column table to the given section: a 10cm label
        /// column and two 3.5cm number columns for the gross amount and this profile's share. Every
        /// cell is shaded with PDFSetStyles.TableGray.
        /// </summary>
        public void PrintToPdf(MigraDoc.DocumentObjectModel.Section sectEmp)
        {
            MigraDoc.DocumentObjectModel.Paragraph par;
            Table tabFrank;
            //Header row
            par = sectEmp.AddParagraph();
            par.AddFormattedText("Partnership Income", MigraDoc.DocumentObjectModel.TextFormat.Bold).Font.Size = 12;
            par.AddLineBreak();
            tabFrank = sectEmp.AddTable();
            tabFrank.Style = "Table";
            tabFrank.Borders.Color = PDFSetStyles.TableBorder;
            // Inner borders are 0.25 wide and the outer left and right edges 0.5, in the border
            // colour from PDFSetStyles.
            tabFrank.Borders.Width = 0.25;
            tabFrank.Borders.Left.Width = 0.5;
            tabFrank.Borders.Right.Width = 0.5;

            tabFrank.Rows.LeftIndent = 0;
            // All columns default to right alignment; the label cells are switched to left
            // alignment row by row.
            Column column = tabFrank.AddColumn("10cm");
            column.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
            column = tabFrank.AddColumn("3.5cm");
            column.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;

            column = tabFrank.AddColumn("3.5cm");
            column.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;

            // Header row: the label cell holds an empty paragraph, and the number columns are
            // titled Gross and My Share.
            Row row = tabFrank.AddRow();
            row.TopPadding = 1.5;
            row.Format.Font.Size = 10;
            row.Format.Font.Bold = false;
            row.Cells[0].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[0].VerticalAlignment = VerticalAlignment.Center;
            row.Cells[0].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
            row.Cells[0].AddParagraph("");
            row.Cells[1].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
            row.Cells[1].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[1].AddParagraph("Gross");
            row.Cells[2].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
            row.Cells[2].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[2].AddParagraph("My Share");
            
            // One row per amount follows in a fixed order: primary, non-primary, ABN tax, franking
            // credits, TFN tax, foreign tax credit, then the NZ company franking credit.
            row = tabFrank.AddRow();
            row.TopPadding = 1.5;
            row.Format.Font.Size = 10;
            row.Format.Font.Bold = false;
            row.Cells[0].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[0].VerticalAlignment = VerticalAlignment.Center;
            row.Cells[0].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
            row.Cells[0].AddParagraph("Primary Production Income/Loss");
            row.Cells[1].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
            row.Cells[1].Shading.Color = PDFSetStyles.TableGray;
            // N2 formats with group separators and two decimals under the current culture, e.g.
            // 1234.5 prints as 1,234.50 in an English culture.
            row.Cells[1].AddParagraph(_Primary.ToString("N2"));
            row.Cells[2].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
            row.Cells[2].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[2].AddParagraph(_SharePrimary.ToString("N2"));
            
            row = tabFrank.AddRow();
            row.TopPadding = 1.5;
            row.Format.Font.Size = 10;
            row.Format.Font.Bold = false;
            row.Cells[0].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[0].VerticalAlignment = VerticalAlignment.Center;
            row.Cells[0].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
            row.Cells[0].AddParagraph("Non Primary Production Income/Loss");
            row.Cells[1].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
            row.Cells[1].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[1].AddParagraph(_NonPrimary.ToString("N2"));
            row.Cells[2].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
            row.Cells[2].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[2].AddParagraph(_ShareNonPrimary.ToString("N2"));
            
            row = tabFrank.AddRow();
            row.TopPadding = 1.5;
            row.Format.Font.Size = 10;
            row.Format.Font.Bold = false;
            row.Cells[0].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[0].VerticalAlignment = VerticalAlignment.Center;
            row.Cells[0].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
            row.Cells[0].AddParagraph("ABN Tax Withheld");
            row.Cells[1].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
            row.Cells[1].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[1].AddParagraph(_ABNTax.ToString("N2"));
            row.Cells[2].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
            row.Cells[2].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[2].AddParagraph(_ShareABNTax.ToString("N2"));
            
            row = tabFrank.AddRow();
            row.TopPadding = 1.5;
            row.Format.Font.Size = 10;
            row.Format.Font.Bold = false;
            row.Cells[0].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[0].VerticalAlignment = VerticalAlignment.Center;
            row.Cells[0].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
            row.Cells[0].AddParagraph("Franking Credits");
            row.Cells[1].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
            row.Cells[1].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[1].AddParagraph(_FrankingCredits.ToString("N2"));
            row.Cells[2].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
            row.Cells[2].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[2].AddParagraph(_ShareFrankingCredits.ToString("N2"));
            
            row = tabFrank.AddRow();
            row.TopPadding = 1.5;
            row.Format.Font.Size = 10;
            row.Format.Font.Bold = false;
            row.Cells[0].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[0].VerticalAlignment = VerticalAlignment.Center;
            row.Cells[0].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
            row.Cells[0].AddParagraph("TFN Tax Withheld");
            row.Cells[1].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
            row.Cells[1].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[1].AddParagraph(_TFNTax.ToString("N2"));
            row.Cells[2].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
            row.Cells[2].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[2].AddParagraph(_ShareTFNTax.ToString("N2"));
            
            row = tabFrank.AddRow();
            row.TopPadding = 1.5;
            row.Format.Font.Size = 10;
            row.Format.Font.Bold = false;
            row.Cells[0].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[0].VerticalAlignment = VerticalAlignment.Center;
            row.Cells[0].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
            row.Cells[0].AddParagraph("Credit for Tax Withheld - Foreign Tax Withholding");
            row.Cells[1].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
            row.Cells[1].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[1].AddParagraph(_CreditForeignTax.ToString("N2"));
            row.Cells[2].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
            row.Cells[2].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[2].AddParagraph(_ShareCreditForeignTax.ToString("N2"));
            
            row = tabFrank.AddRow();
            row.TopPadding = 1.5;
            row.Format.Font.Size = 10;
            row.Format.Font.Bold = false;
            row.Cells[0].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[0].VerticalAlignment = VerticalAlignment.Center;
            row.Cells[0].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
            row.Cells[0].AddParagraph("Australian Franking Credit For NZ Company");
            row.Cells[1].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
            row.Cells[1].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[1].AddParagraph(_AUCreditsForNZ.ToString("N2"));
            row.Cells[2].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
            row.Cells[2].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[2].AddParagraph(_ShareAUCreditsForNZ.ToString("N2"));
            // The empty paragraph leaves space after the table before whatever the caller adds
            // next.
            sectEmp.AddParagraph("");
        }
    }
}
