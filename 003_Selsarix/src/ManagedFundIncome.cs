/*
 * Keeps one managed fund distribution as nine gross amounts, nine owner's-share amounts and an
 * ownership percentage, and moves them between the object, XML and a PDF table. Values enter three
 * ways: the setters, which mark the item dirty on change; SetNodeValues, which loads saved
 * elements without marking it; and TX15Import, which reads an earlier return's elements,
 * recomputes every share from Ownership and marks the item dirty. CompileLocalXML and
 * ExportLocalXML share WriteAmounts for their element list, and PrintToPdf lays each gross and
 * share pair out side by side on one row.
 */
using System;
using System.Xml;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;

namespace Selsarix
{
    /// <summary>
    /// Workpaper item for one managed fund's income distribution. Each amount is held twice: the
    /// fund's gross figure and the owner's share of it, scaled by Ownership as a percentage.
    /// </summary>
    internal class ManagedFundIncome : ItemBase
    {
        #region ========== Global Variables ==========

        /// <summary>
        /// All amounts start at 0M, so a new item prints a table of zeros and saves every amount
        /// element as "0".
        /// </summary>
        private decimal _Primary = 0M;
        private decimal _NonPrimary = 0M;
        private decimal _ABNTax = 0M;
        private decimal _TFNTax = 0M;
        private decimal _FrankingCredits = 0M;
        private decimal _Attributable = 0M;
        private decimal _Other = 0M;
        private decimal _CreditWithheld = 0M;
        private decimal _NZFrankingCredits = 0M;
        /// <summary>
        /// The nine share fields mirror the nine gross fields in the same order; WriteAmounts
        /// writes them after all gross amounts, and PrintToPdf pairs each with its gross figure on
        /// one row.
        /// </summary>
        private decimal _SharePrimary = 0M;
        private decimal _ShareNonPrimary = 0M;
        private decimal _ShareABNTax = 0M;
        private decimal _ShareTFNTax = 0M;
        private decimal _ShareFrankingCredits = 0M;
        private decimal _ShareAttributable = 0M;
        private decimal _ShareOther = 0M;
        private decimal _ShareCreditWithheld = 0M;
        private decimal _ShareNZFrankingCredits = 0M;
        /// <summary>
        /// Ownership starts at 100, so an item that never loads or sets it gets shares equal to its
        /// gross amounts when TX15Import runs.
        /// </summary>
        private decimal _Ownership = 100M;

        #endregion

        #region ========== Variable Accessors ==========

        /// <summary>
        /// The setters mark the item dirty only when the value actually changes. The share values
        /// are stored as they are set; only TX15Import works them out from Ownership.
        /// </summary>
        public decimal Primary
        {
            get { return _Primary; }
            set
            {
                if (value != _Primary)
                {
                    _Primary = value;
                    _isDirty = true;
                }
            }
        }

        public decimal NonPrimary
        {
            get { return _NonPrimary; }
            set
            {
                if (value != _NonPrimary)
                {
                    _NonPrimary = value;
                    _isDirty = true;
                }
            }
        }

        public decimal ABNTax
        {
            get { return _ABNTax; }
            set
            {
                if (value != _ABNTax)
                {
                    _ABNTax = value;
                    _isDirty = true;
                }
            }
        }

        public decimal TFNTax
        {
            get { return _TFNTax; }
            set
            {
                if (value != _TFNTax)
                {
                    _TFNTax = value;
                    _isDirty = true;
                }
            }
        }

        public decimal FrankingCredits
        {
            get { return _FrankingCredits; }
            set
            {
                if (value != _FrankingCredits)
                {
                    _FrankingCredits = value;
                    _isDirty = true;
                }
            }
        }

        public decimal Attributable
        {
            get { return _Attributable; }
            set
            {
                if (value != _Attributable)
                {
                    _Attributable = value;
                    _isDirty = true;
                }
            }
        }

        public decimal Other
        {
            get { return _Other; }
            set
            {
                if (value != _Other)
                {
                    _Other = value;
                    _isDirty = true;
                }
            }
        }

        public decimal CreditWithheld
        {
            get { return _CreditWithheld; }
            set
            {
                if (value != _CreditWithheld)
                {
                    _CreditWithheld = value;
                    _isDirty = true;
                }
            }
        }

        public decimal NZFrankingCredits
        {
            get { return _NZFrankingCredits; }
            set
            {
                if (value != _NZFrankingCredits)
                {
                    _NZFrankingCredits = value;
                    _isDirty = true;
                }
            }
        }

        public decimal SharePrimary
        {
            get { return _SharePrimary; }
            set
            {
                if (value != _SharePrimary)
                {
                    _SharePrimary = value;
                    _isDirty = true;
                }
            }
        }

        public decimal ShareNonPrimary
        {
            get { return _ShareNonPrimary; }
            set
            {
                if (value != _ShareNonPrimary)
                {
                    _ShareNonPrimary = value;
                    _isDirty = true;
                }
            }
        }

        public decimal ShareABNTax
        {
            get { return _ShareABNTax; }
            set
            {
                if (value != _ShareABNTax)
                {
                    _ShareABNTax = value;
                    _isDirty = true;
                }
            }
        }

        public decimal ShareTFNTax
        {
            get { return _ShareTFNTax; }
            set
            {
                if (value != _ShareTFNTax)
                {
                    _ShareTFNTax = value;
                    _isDirty = true;
                }
            }
        }

        public decimal ShareFrankingCredits
        {
            get { return _ShareFrankingCredits; }
            set
            {
                if (value != _ShareFrankingCredits)
                {
                    _ShareFrankingCredits = value;
                    _isDirty = true;
                }
            }
        }

        public decimal ShareAttributable
        {
            get { return _ShareAttributable; }
            set
            {
                if (value != _ShareAttributable)
                {
                    _ShareAttributable = value;
                    _isDirty = true;
                }
            }
        }

        public decimal ShareOther
        {
            get { return _ShareOther; }
            set
            {
                if (value != _ShareOther)
                {
                    _ShareOther = value;
                    _isDirty = true;
                }
            }
        }

        public decimal ShareCreditWithheld
        {
            get { return _ShareCreditWithheld; }
            set
            {
                if (value != _ShareCreditWithheld)
                {
                    _ShareCreditWithheld = value;
                    _isDirty = true;
                }
            }
        }

        public decimal ShareNZFrankingCredits
        {
            get { return _ShareNZFrankingCredits; }
            set
            {
                if (value != _ShareNZFrankingCredits)
                {
                    _ShareNZFrankingCredits = value;
                    _isDirty = true;
                }
            }
        }

        /// <summary>
        /// Changing Ownership does not touch the share fields; they change only when TX15Import
        /// next runs or their own setters are called. For example, moving Ownership from 100 to 50
        /// leaves SharePrimary at its imported value.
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

        #endregion

        #region ========== Core Methods ==========

        /// <summary>
        /// The single-argument form passes only the profile to ItemBase; both forms set the same
        /// workpaper type, which is also the text SetDisplayKey falls back to.
        /// </summary>
        public ManagedFundIncome(string strProfile)
            : base(strProfile)
        {
            _WorkpaperType = "Fund Income";
        }
        public ManagedFundIncome(string strProfileID, string strDisplayName)
            : base(strProfileID, strDisplayName)
        {
            _WorkpaperType = "Fund Income";
        }

        /// <summary>
        /// Sets the class variables from node values. A number that does not parse loads as 0.
        /// </summary>
        protected override void SetNodeValues(string strNodeName, string strNodeValue)
        {
            // Names without a case are skipped silently, so each label must match the element name
            // WriteAmounts writes; a mismatch leaves the field at its initial value, 0, or 100 for
            // Ownership.
            switch (strNodeName)
            {
                case "Version":
                    // The version is kept as received; nothing in this class compares it.
                    _VersionReceived = strNodeValue;
                    break;
                case "ProfileID":
                    _ProfileID = strNodeValue;
                    break;
                case "Primary":
                    // out writes into the field directly, so loading bypasses the setters and
                    // leaves the item clean; parsing uses the current culture, as ToString in
                    // WriteAmounts does.
                    if (!decimal.TryParse(strNodeValue, out _Primary)) { _Primary = 0; }
                    break;
                case "NonPrimary":
                    if (!decimal.TryParse(strNodeValue, out _NonPrimary)) { _NonPrimary = 0; }
                    break;
                case "ABNTax":
                    if (!decimal.TryParse(strNodeValue, out _ABNTax)) { _ABNTax = 0; }
                    break;
                case "TFNTax":
                    if (!decimal.TryParse(strNodeValue, out _TFNTax)) { _TFNTax = 0; }
                    break;
                case "FrankingCredits":
                    if (!decimal.TryParse(strNodeValue, out _FrankingCredits)) { _FrankingCredits = 0; }
                    break;
                case "Attributable":
                    if (!decimal.TryParse(strNodeValue, out _Attributable)) { _Attributable = 0; }
                    break;
                case "Other":
                    if (!decimal.TryParse(strNodeValue, out _Other)) { _Other = 0; }
                    break;
                case "CreditWithheld":
                    if (!decimal.TryParse(strNodeValue, out _CreditWithheld)) { _CreditWithheld = 0; }
                    break;
                case "NZFrankingCredits":
                    if (!decimal.TryParse(strNodeValue, out _NZFrankingCredits)) { _NZFrankingCredits = 0; }
                    break;
                case "SharePrimary":
                    if (!decimal.TryParse(strNodeValue, out _SharePrimary)) { _SharePrimary = 0; }
                    break;
                case "ShareNonPrimary":
                    if (!decimal.TryParse(strNodeValue, out _ShareNonPrimary)) { _ShareNonPrimary = 0; }
                    break;
                case "ShareABNTax":
                    if (!decimal.TryParse(strNodeValue, out _ShareABNTax)) { _ShareABNTax = 0; }
                    break;
                case "ShareTFNTax":
                    if (!decimal.TryParse(strNodeValue, out _ShareTFNTax)) { _ShareTFNTax = 0; }
                    break;
                case "ShareFrankingCredits":
                    if (!decimal.TryParse(strNodeValue, out _ShareFrankingCredits)) { _ShareFrankingCredits = 0; }
                    break;
                case "ShareAttributable":
                    if (!decimal.TryParse(strNodeValue, out _ShareAttributable)) { _ShareAttributable = 0; }
                    break;
                case "ShareOther":
                    if (!decimal.TryParse(strNodeValue, out _ShareOther)) { _ShareOther = 0; }
                    break;
                case "ShareCreditWithheld":
                    if (!decimal.TryParse(strNodeValue, out _ShareCreditWithheld)) { _ShareCreditWithheld = 0; }
                    break;
                case "ShareNZFrankingCredits":
                    if (!decimal.TryParse(strNodeValue, out _ShareNZFrankingCredits)) { _ShareNZFrankingCredits = 0; }
                    break;
                // The parse fallback is 0, not the initial 100: an unreadable Ownership gives
                // shares of 0 at the next TX15Import, while a missing Ownership element keeps 100.
                case "Ownership":
                    if (!decimal.TryParse(strNodeValue, out _Ownership)) { _Ownership = 0; }
                    break;
                case "Created":
                    // Created and Updated are decoded on load; ExportLocalXML is the only method
                    // here that writes them.
                    _Created = DataHelper.DecodeString(strNodeValue);
                    break;
                case "Updated":
                    _Updated = DataHelper.DecodeString(strNodeValue);
                    break;
            }
        }

        /// <summary>
        /// Writes the gross and share amounts and the ownership percentage.
        /// </summary>
        protected override XmlWriter CompileLocalXML(XmlWriter xwriter)
        {
            // The elements go in at the writer's current position with no wrapping element of
            // their own, and Created and Updated are left out.
            try
            {
                WriteAmounts(xwriter);
                return xwriter;
            }
            catch (Exception ex)
            {
                // Failures here are rethrown at Warning severity, where Liability uses Critical
                // for the same step.
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Warning, ex.Source, "FundIncome XML compile error", ex.Message);
            }
        }

        /// <summary>
        /// Send data to external XML file, in a ManagedFund_Income element with the Created and
        /// Updated stamps.
        /// </summary>
        public void ExportLocalXML(XmlTextWriter xwriter)
        {
            try
            {
                // Inside this element the order is the same as in CompileLocalXML, followed by the
                // two stamps.
                xwriter.WriteStartElement("ManagedFund_Income");
                WriteAmounts(xwriter);
                xwriter.WriteElementString("Created", _Created);
                xwriter.WriteElementString("Updated", _Updated);
                xwriter.WriteEndElement();
            }
            catch (Exception ex)
            {
                // Export failures use the same Warning severity and differ from compile failures
                // only in the message text.
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Warning, ex.Source, "FundIncome export XML error", ex.Message);
            }
        }

        /// <summary>
        /// Order: nine gross amounts, nine shares, then Ownership. Decimal ToString keeps the
        /// stored scale and uses no group separators, so 1234.50M is written as 1234.50 and parses
        /// back to the same value.
        /// </summary>
        private void WriteAmounts(XmlWriter xwriter)
        {
            xwriter.WriteElementString("Primary", _Primary.ToString());
            xwriter.WriteElementString("NonPrimary", _NonPrimary.ToString());
            xwriter.WriteElementString("ABNTax", _ABNTax.ToString());
            xwriter.WriteElementString("TFNTax", _TFNTax.ToString());
            xwriter.WriteElementString("FrankingCredits", _FrankingCredits.ToString());
            xwriter.WriteElementString("Attributable", _Attributable.ToString());
            xwriter.WriteElementString("Other", _Other.ToString());
            xwriter.WriteElementString("CreditWithheld", _CreditWithheld.ToString());
            xwriter.WriteElementString("NZFrankingCredits", _NZFrankingCredits.ToString());
            xwriter.WriteElementString("SharePrimary", _SharePrimary.ToString());
            xwriter.WriteElementString("ShareNonPrimary", _ShareNonPrimary.ToString());
            xwriter.WriteElementString("ShareABNTax", _ShareABNTax.ToString());
            xwriter.WriteElementString("ShareTFNTax", _ShareTFNTax.ToString());
            xwriter.WriteElementString("ShareFrankingCredits", _ShareFrankingCredits.ToString());
            xwriter.WriteElementString("ShareAttributable", _ShareAttributable.ToString());
            xwriter.WriteElementString("ShareOther", _ShareOther.ToString());
            xwriter.WriteElementString("ShareCreditWithheld", _ShareCreditWithheld.ToString());
            xwriter.WriteElementString("ShareNZFrankingCredits", _ShareNZFrankingCredits.ToString());
            xwriter.WriteElementString("Ownership", _Ownership.ToString());
        }

        #endregion

        #region ========== Helper Methods ==========

        /// <summary>
        /// Falls back to the workpaper type name only when no display name was given.
        /// </summary>
        protected override void SetDisplayKey()
        {
            // Only an empty name is replaced, so a display name already set is kept.
            if (_DisplayName == "")
                _DisplayName = "Fund Income";
        }

        #endregion

        #region ========== Incoming File Methods ==========

        /// <summary>
        /// Reads an earlier return file section. A value that does not parse becomes 0. Both income
        /// sections of a fund are read into the same item, so a later section overwrites a figure
        /// that an earlier one also held. The shares are worked out once the section is read, from
        /// Ownership as it stands then. A null reader changes nothing.
        /// </summary>
        public void TX15Import(XmlReader xr)
        {
            // Any failure inside, including a malformed document that makes the reader throw, is
            // rethrown as a Warning TXDataException; fields read before the failure keep their new
            // values and the shares are not recomputed.
            try
            {
                if (xr != null)
                {
                    // ReadElementContentAsString leaves the reader on the node after the element,
                    // which may be the next element, so Read is called only when nothing was read.
                    xr.Read();
                    // The loop runs until the reader reaches its end, so it scans everything the
                    // reader yields; a reader limited to one section keeps it from running on into
                    // the rest of the document.
                    while (!xr.EOF)
                    {
                        // Text, whitespace, comments and end tags are stepped over one node at a
                        // time; only element nodes reach the switch.
                        if (xr.NodeType != XmlNodeType.Element)
                        {
                            xr.Read();
                            continue;
                        }
                        // Matching is on the element name as written and is case-sensitive. An
                        // unlisted name falls to the default, which moves one node forward, so the
                        // children of an unknown element are still visited and a known name nested
                        // inside it is read.
                        switch (xr.Name)
                        {
                            case "primary_production":
                                // An empty element gives an empty string, which fails to parse and
                                // sets the field to 0.
                                if (!decimal.TryParse(xr.ReadElementContentAsString(), out _Primary)) { _Primary = 0M; }
                                break;
                            case "non_primary_production":
                                if (!decimal.TryParse(xr.ReadElementContentAsString(), out _NonPrimary)) { _NonPrimary = 0M; }
                                break;
                            case "abn_tax_withheld":
                                if (!decimal.TryParse(xr.ReadElementContentAsString(), out _ABNTax)) { _ABNTax = 0M; }
                                break;
                            case "tfn_deducted":
                                if (!decimal.TryParse(xr.ReadElementContentAsString(), out _TFNTax)) { _TFNTax = 0M; }
                                break;
                            case "franking_credits":
                                if (!decimal.TryParse(xr.ReadElementContentAsString(), out _FrankingCredits)) { _FrankingCredits = 0M; }
                                break;
                            case "attributable_foreign_income":
                                if (!decimal.TryParse(xr.ReadElementContentAsString(), out _Attributable)) { _Attributable = 0M; }
                                break;
                            case "other_foreign_income":
                                if (!decimal.TryParse(xr.ReadElementContentAsString(), out _Other)) { _Other = 0M; }
                                break;
                            case "foreign_tax_credit":
                                if (!decimal.TryParse(xr.ReadElementContentAsString(), out _CreditWithheld)) { _CreditWithheld = 0M; }
                                break;
                            case "nz_franking_credit":
                                if (!decimal.TryParse(xr.ReadElementContentAsString(), out _NZFrankingCredits)) { _NZFrankingCredits = 0M; }
                                break;
                            default:
                                xr.Read();
                                break;
                        }
                    }
                    // Example: Primary 1,000.00 at Ownership 40 gives a share of 400.00.
                    _SharePrimary = _Primary * _Ownership / 100;
                    // Multiplying before dividing keeps full precision: NonPrimary 333.33 at
                    // Ownership 33 gives 10999.89 / 100 = 109.9989, stored unrounded and printed
                    // as 110.00.
                    _ShareNonPrimary = _NonPrimary * _Ownership / 100;
                    _ShareABNTax = _ABNTax * _Ownership / 100;
                    _ShareTFNTax = _TFNTax * _Ownership / 100;
                    _ShareFrankingCredits = _FrankingCredits * _Ownership / 100;
                    _ShareAttributable = _Attributable * _Ownership / 100;
                    _ShareOther = _Other * _Ownership / 100;
                    _ShareCreditWithheld = _CreditWithheld * _Ownership / 100;
                    _ShareNZFrankingCredits = _NZFrankingCredits * _Ownership / 100;
                    // The item is marked dirty even when no listed element was found, since the
                    // shares are rewritten for every non-null reader.
                    _isDirty = true;
                }
            }
            catch (Exception ex)
            {
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Warning, ex.Source, "FundIncome import XML error", ex.Message);
            }
        }

        #endregion

        #region ========== Report Methods ==========

        /// <summary>
        /// Adds a bold heading and a three-column table to the given section: a label column and
        /// right-aligned Gross and Share columns, 8 + 3.5 + 3.5 = 15 cm wide. The figures are
        /// printed as stored; nothing is recalculated from Ownership, and Ownership itself does not
        /// appear.
        /// </summary>
        public void PrintToPdf(Section sectEmp)
        {
            Paragraph para = sectEmp.AddParagraph();
            // The heading sits in its own paragraph above the table at 12 points against the
            // table's 10, and the line break adds a blank line before the table.
            para.AddFormattedText("Managed Fund Income", TextFormat.Bold).Font.Size = 12;
            para.AddLineBreak();

            Table table = sectEmp.AddTable();
            table.Style = "Table";
            // Inner borders are 0.25 wide and the outer left and right edges 0.5, so the table's
            // sides draw heavier than the lines between cells.
            table.Borders.Color = PDFSetStyles.TableBorder;
            table.Borders.Width = 0.25;
            table.Borders.Left.Width = 0.5;
            table.Borders.Right.Width = 0.5;
            table.Rows.LeftIndent = 0;

            // All three columns default to right alignment; the label cells override it to left in
            // the header and in AddIncomeRow.
            Column column = table.AddColumn("8cm");
            column.Format.Alignment = ParagraphAlignment.Right;
            column = table.AddColumn("3.5cm");
            column.Format.Alignment = ParagraphAlignment.Right;
            column = table.AddColumn("3.5cm");
            column.Format.Alignment = ParagraphAlignment.Right;
            Row row = table.AddRow();
            // HeadingFormat marks this as the heading row, which MigraDoc repeats at the top of
            // each page when the table breaks across pages.
            row.HeadingFormat = true;
            row.Format.Alignment = ParagraphAlignment.Center;
            row.Format.Font.Bold = true;
            row.Format.Font.Size = 10;
            row.Shading.Color = PDFSetStyles.TableBlue;
            // The label column's header cell gets an empty paragraph, so the first column has no
            // heading text.
            row.Cells[0].AddParagraph("");
            row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[0].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[1].AddParagraph("Gross");
            row.Cells[1].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[2].AddParagraph("Share");
            row.Cells[2].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[2].VerticalAlignment = VerticalAlignment.Bottom;
            table.SetEdge(0, 0, 2, 0, Edge.Box, BorderStyle.Single, 0.75, Color.Empty);

            // Nine rows follow in the same order as the fields, each pairing a gross amount with
            // its share.
            AddIncomeRow(table, "Primary Production Income", _Primary, _SharePrimary);
            AddIncomeRow(table, "Non Primary Production Income", _NonPrimary, _ShareNonPrimary);
            AddIncomeRow(table, "ABN Tax Withheld", _ABNTax, _ShareABNTax);
            AddIncomeRow(table, "TFN Tax Withheld", _TFNTax, _ShareTFNTax);
            AddIncomeRow(table, "Franking Credits", _FrankingCredits, _ShareFrankingCredits);
            AddIncomeRow(table, "Attributable Foreign Income", _Attributable, _ShareAttributable);
            AddIncomeRow(table, "Other Foreign Income", _Other, _ShareOther);
            AddIncomeRow(table, "Foreign Tax Credit Withheld", _CreditWithheld, _ShareCreditWithheld);
            AddIncomeRow(table, "NZ Franking Credits", _NZFrankingCredits, _ShareNZFrankingCredits);

            // The empty paragraph leaves space after the table before whatever the section gets
            // next.
            sectEmp.AddParagraph("");
        }

        /// <summary>
        /// Each call appends one body row; all three cells get the gray shading, and the label cell
        /// is left-aligned and vertically centred.
        /// </summary>
        private void AddIncomeRow(Table table, string strLabel, decimal decGross, decimal decShare)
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
            // N2 gives two decimal places with group separators, for example 1,234.50.
            row.Cells[1].AddParagraph(decGross.ToString("N2"));
            row.Cells[2].Shading.Color = PDFSetStyles.TableGray;
            // The share cell uses the same N2 format, so a stored 109.9989 shows as 110.00 though
            // the saved value keeps all four places.
            row.Cells[2].AddParagraph(decShare.ToString("N2"));
            row.Cells[2].Format.Alignment = ParagraphAlignment.Right;
        }

        #endregion
    }
}
