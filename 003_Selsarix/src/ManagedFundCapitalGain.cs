/*
 * Holds a managed fund's capital gain amounts: gross indexed, discount, other and total, plus net
 * gain and deferred distribution. It also holds the owner's share of each amount, derived from an
 * ownership percentage. Saved values come back one node at a time through SetNodeValues and are
 * written out again by WriteXML, CompileLocalXML or ExportLocalXML. TX15Import reads an incoming
 * feed, then recomputes the gross total and every share. PrintToPdf renders the pairs as a
 * MigraDoc table. Property setters and the import mark the item dirty through the inherited
 * _isDirty flag.
 */
using System;
using System.Xml;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;

namespace Selsarix
{
	/// <summary>
	/// Relies on ItemBase for the dirty flag, version, profile, display name, workpaper type,
	/// creation and update fields, and for the XML hooks overridden below.
	/// </summary>
	internal class ManagedFundCapitalGain : ItemBase
	{
		#region ========== Global Variables ==========

		/// <summary>
		/// Gross fund amounts as received; each one starts at zero. Only TX15Import ties GrossTotal
		/// to the sum of the three gross parts.
		/// </summary>
		private decimal _GrossIndexed = 0M;
		private decimal _GrossDiscount = 0M;
		private decimal _GrossOther = 0M;
		private decimal _GrossTotal = 0M;
		private decimal _NetGain = 0M;
		private decimal _Deferred = 0M;
		/// <summary>
		/// Owner's portion of each gross amount. TX15Import recomputes each one as its gross amount
		/// times Ownership divided by 100; nothing else keeps the pairs in step.
		/// </summary>
		private decimal _ShareGrossIndexed = 0;
		private decimal _ShareGrossDiscount = 0;
		private decimal _ShareGrossOther = 0;
		private decimal _ShareGrossTotal = 0;
		private decimal _ShareNetGain = 0;
		private decimal _ShareDeferred = 0;
        /// <summary>
        /// A percentage, not a fraction: 100 means the whole gain belongs to the owner, so each
        /// share equals its gross amount until this changes.
        /// </summary>
        private decimal _Ownership = 100M;

		#endregion

		#region ========== Variable Accessors ==========

        /// <summary>
        /// Each setter here writes the field and sets _isDirty only when the new value differs, so
        /// assigning an equal value leaves the item clean.
        /// </summary>
        public decimal GrossIndexed
        {
            get { return _GrossIndexed; }
            set
            {
                if (value != _GrossIndexed)
                {
                    _GrossIndexed = value;
                    _isDirty = true;
                }
            }
        }

        public decimal GrossDiscount
        {
            get { return _GrossDiscount; }
            set
            {
                if (value != _GrossDiscount)
                {
                    _GrossDiscount = value;
                    _isDirty = true;
                }
            }
        }

        public decimal GrossOther
        {
            get { return _GrossOther; }
            set
            {
                if (value != _GrossOther)
                {
                    _GrossOther = value;
                    _isDirty = true;
                }
            }
        }

        /// <summary>
        /// Can be set on its own; assigning it does not check it against the three gross parts, and
        /// changing those parts does not update it.
        /// </summary>
        public decimal GrossTotal
        {
            get { return _GrossTotal; }
            set
            {
                if (value != _GrossTotal)
                {
                    _GrossTotal = value;
                    _isDirty = true;
                }
            }
        }

        public decimal NetGain
        {
            get { return _NetGain; }
            set
            {
                if (value != _NetGain)
                {
                    _NetGain = value;
                    _isDirty = true;
                }
            }
        }

        public decimal Deferred
        {
            get { return _Deferred; }
            set
            {
                if (value != _Deferred)
                {
                    _Deferred = value;
                    _isDirty = true;
                }
            }
        }

        /// <summary>
        /// Share setters store exactly what they are given, so changing a gross amount through its
        /// property leaves the matching share unchanged.
        /// </summary>
        public decimal ShareGrossIndexed
        {
            get { return _ShareGrossIndexed; }
            set
            {
                if (value != _ShareGrossIndexed)
                {
                    _ShareGrossIndexed = value;
                    _isDirty = true;
                }
            }
        }

        public decimal ShareGrossDiscount
        {
            get { return _ShareGrossDiscount; }
            set
            {
                if (value != _ShareGrossDiscount)
                {
                    _ShareGrossDiscount = value;
                    _isDirty = true;
                }
            }
        }

        public decimal ShareGrossOther
        {
            get { return _ShareGrossOther; }
            set
            {
                if (value != _ShareGrossOther)
                {
                    _ShareGrossOther = value;
                    _isDirty = true;
                }
            }
        }

        public decimal ShareGrossTotal
        {
            get { return _ShareGrossTotal; }
            set
            {
                if (value != _ShareGrossTotal)
                {
                    _ShareGrossTotal = value;
                    _isDirty = true;
                }
            }
        }

        public decimal ShareNetGain
        {
            get { return _ShareNetGain; }
            set
            {
                if (value != _ShareNetGain)
                {
                    _ShareNetGain = value;
                    _isDirty = true;
                }
            }
        }

        public decimal ShareDeferred
        {
            get { return _ShareDeferred; }
            set
            {
                if (value != _ShareDeferred)
                {
                    _ShareDeferred = value;
                    _isDirty = true;
                }
            }
        }

        /// <summary>
        /// Changing Ownership does not rescale the share fields; they are only recomputed at the
        /// end of TX15Import.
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
		/// Each constructor sets the same workpaper type after the base constructor runs; the
		/// overloads differ only in the profile data passed to ItemBase.
		/// </summary>
		public ManagedFundCapitalGain()
			: base()
		{
			_WorkpaperType = "Fund CapitalGain";
		}
		public ManagedFundCapitalGain(string strProfile)
			: base(strProfile)
		{
			_WorkpaperType = "Fund CapitalGain";
		}
		public ManagedFundCapitalGain(string strProfileID, string strDisplayName)
			: base(strProfileID, strDisplayName)
		{
			_WorkpaperType = "Fund CapitalGain";
		}

		/// <summary>
		/// Sets a class variables to node values
		/// </summary>
		/// <param name="strNodeName"></param>
		/// <param name="strNodeValue"></param>
		protected override void SetNodeValues(string strNodeName, string strNodeValue)
		{
			// Called once per saved node name; names not listed are ignored and leave their field
			// as it was. Version and ProfileID are stored raw, while Created and Updated pass
			// through DataHelper.DecodeString first.
			switch (strNodeName)
			{
				case "Version":
					_VersionReceived = strNodeValue;
					break;
				case "ProfileID":
					_ProfileID = strNodeValue;
					break;
                case "GrossIndexed":
                    // TryParse uses the current culture, as do the ToString calls in the writers,
                    // so a value saved under one culture reads back unchanged under that same
                    // culture.
                    if (!decimal.TryParse(strNodeValue, out decimal num))
                        num = 100;
                    _GrossIndexed = num;
                    break;
                case "GrossDiscount":
                    if (!decimal.TryParse(strNodeValue, out num))
                        num = 100;
                    _GrossDiscount = num;
                    break;
                case "GrossOther":
                    if (!decimal.TryParse(strNodeValue, out num))
                        num = 100;
                    _GrossOther = num;
                    break;
                case "GrossTotal":
                    if (!decimal.TryParse(strNodeValue, out num))
                        num = 100;
                    _GrossTotal = num;
                    break;
                case "NetGain":
                    if (!decimal.TryParse(strNodeValue, out num))
                        num = 100;
                    _NetGain = num;
                    break;
                case "Deferred":
                    if (!decimal.TryParse(strNodeValue, out num))
                        num = 100;
                    _Deferred = num;
                    break;
                case "ShareGrossIndexed":
                    if (!decimal.TryParse(strNodeValue, out num))
                        num = 100;
                    _ShareGrossIndexed = num;
                    break;
                case "ShareGrossDiscount":
                    if (!decimal.TryParse(strNodeValue, out num))
                        num = 100;
                    _ShareGrossDiscount = num;
                    break;
                case "ShareGrossOther":
                    if (!decimal.TryParse(strNodeValue, out num))
                        num = 100;
                    _ShareGrossOther = num;
                    break;
                case "ShareGrossTotal":
                    if (!decimal.TryParse(strNodeValue, out num))
                        num = 100;
                    _ShareGrossTotal = num;
                    break;
                case "ShareNetGain":
                    if (!decimal.TryParse(strNodeValue, out num))
                        num = 100;
                    _ShareNetGain = num;
                    break;
                case "ShareDeferred":
                    if (!decimal.TryParse(strNodeValue, out num))
                        num = 100;
                    _ShareDeferred = num;
                    break;
                // An ownership value that does not parse falls back to 100, the same
                // full-ownership value the field starts with.
                case "Ownership":
                    if (!decimal.TryParse(strNodeValue, out num))
                        num = 100;
                    _Ownership = num;
                    break;
				case "Created":
					_Created = DataHelper.DecodeString(strNodeValue);
					break;
				case "Updated":
					_Updated = DataHelper.DecodeString(strNodeValue);
					break;
			}
		}

		/// <summary>
		/// Emits the twelve amount elements inside whatever element the caller already has open,
		/// without opening a wrapper element of its own.
		/// </summary>
		protected override void WriteXML(XmlTextWriter xwriter)
		{
			// Any writer failure is rethrown as a TXDataException at Warning severity, carrying
			// the original exception's source and message.
			try
			{
                // Element names match the cases in SetNodeValues, so output from this method loads
                // back into the same fields.
                xwriter.WriteElementString("GrossIndexed", _GrossIndexed.ToString());
                xwriter.WriteElementString("GrossDiscount", _GrossDiscount.ToString());
                xwriter.WriteElementString("GrossOther", _GrossOther.ToString());
                xwriter.WriteElementString("GrossTotal", _GrossTotal.ToString());
                xwriter.WriteElementString("NetGain", _NetGain.ToString());
                xwriter.WriteElementString("Deferred", _Deferred.ToString());
                xwriter.WriteElementString("ShareGrossIndexed", _ShareGrossIndexed.ToString());
                xwriter.WriteElementString("ShareGrossDiscount", _ShareGrossDiscount.ToString());
                xwriter.WriteElementString("ShareGrossOther", _ShareGrossOther.ToString());
                xwriter.WriteElementString("ShareGrossTotal", _ShareGrossTotal.ToString());
                xwriter.WriteElementString("ShareNetGain", _ShareNetGain.ToString());
                xwriter.WriteElementString("ShareDeferred", _ShareDeferred.ToString());
			}
			catch (Exception ex)
			{
				throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Warning, ex.Source, "ManagedFundCapGains XML compile error", ex.Message);
			}
		}

		/// <summary>
		/// Writes the same element sequence as WriteXML, but to a general XmlWriter, and returns
		/// that writer so the caller can keep writing to it.
		/// </summary>
		protected override XmlWriter CompileLocalXML(XmlWriter xwriter)
		{
			try
			{
                xwriter.WriteElementString("GrossIndexed", _GrossIndexed.ToString());
                xwriter.WriteElementString("GrossDiscount", _GrossDiscount.ToString());
                xwriter.WriteElementString("GrossOther", _GrossOther.ToString());
                xwriter.WriteElementString("GrossTotal", _GrossTotal.ToString());
                xwriter.WriteElementString("NetGain", _NetGain.ToString());
                xwriter.WriteElementString("Deferred", _Deferred.ToString());
                xwriter.WriteElementString("ShareGrossIndexed", _ShareGrossIndexed.ToString());
                xwriter.WriteElementString("ShareGrossDiscount", _ShareGrossDiscount.ToString());
                xwriter.WriteElementString("ShareGrossOther", _ShareGrossOther.ToString());
                xwriter.WriteElementString("ShareGrossTotal", _ShareGrossTotal.ToString());
                xwriter.WriteElementString("ShareNetGain", _ShareNetGain.ToString());
                xwriter.WriteElementString("ShareDeferred", _ShareDeferred.ToString());
                return xwriter;
			}
			catch (Exception ex)
			{
				throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Warning, ex.Source, "FundCapGain XML compile error", ex.Message);
			}
		}

		/// <summary>
		/// Send data to external XML file
		/// </summary>
		/// <param name="xwriter"></param>
		public void ExportLocalXML(XmlTextWriter xwriter)
		{
			try
			{
				// Unlike the two methods above, this opens and closes its own
				// ManagedFund_CapitalGain element. It also adds Created and Updated in the decoded
				// form that SetNodeValues stored.
				xwriter.WriteStartElement("ManagedFund_CapitalGain");
                xwriter.WriteElementString("GrossIndexed", _GrossIndexed.ToString());
                xwriter.WriteElementString("GrossDiscount", _GrossDiscount.ToString());
                xwriter.WriteElementString("GrossOther", _GrossOther.ToString());
                xwriter.WriteElementString("GrossTotal", _GrossTotal.ToString());
                xwriter.WriteElementString("NetGain", _NetGain.ToString());
                xwriter.WriteElementString("Deferred", _Deferred.ToString());
                xwriter.WriteElementString("ShareGrossIndexed", _ShareGrossIndexed.ToString());
                xwriter.WriteElementString("ShareGrossDiscount", _ShareGrossDiscount.ToString());
                xwriter.WriteElementString("ShareGrossOther", _ShareGrossOther.ToString());
                xwriter.WriteElementString("ShareGrossTotal", _ShareGrossTotal.ToString());
                xwriter.WriteElementString("ShareNetGain", _ShareNetGain.ToString());
                xwriter.WriteElementString("ShareDeferred", _ShareDeferred.ToString());
                xwriter.WriteElementString("Created", _Created);
				xwriter.WriteElementString("Updated", _Updated);
				xwriter.WriteEndElement();
			}
			catch (Exception ex)
			{
				throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Warning, ex.Source, "FundCapGain XML compile error", ex.Message);
			}
		}

		#endregion

		#region ========== Helper Methods ==========

		protected override void SetDisplayKey()
		{
			// Only an empty string triggers the default name; any other value, including null, is
			// left as it is.
			if (_DisplayName == "")
                _DisplayName = "Fund CapitalGain";
		}

		#endregion

		#region ========== Incoming File Methods ==========

		/// <summary>
		/// Reads the incoming feed until the reader reaches its end, picking out five amounts by
		/// element name and passing over all other nodes. Afterwards the gross total and every
		/// share are derived, so values already held in those fields are overwritten even when no
		/// listed element appeared.
		/// </summary>
		public void TX15Import(XmlReader xr)
		{
			try
			{
                // A null reader does nothing at all: no derived fields change and the item is not
                // marked dirty.
                if (xr != null)
                {
                    // ReadElementContentAsString leaves the reader on the node after the element's
                    // end tag. The consumed flag records this, so the loop skips its own Read once
                    // and inspects that node instead. Without it, an element directly following
                    // would be stepped over and its value lost.
                    bool consumed = false;
                    while (consumed || xr.Read())
                    {
                        consumed = false;
                        // Only element nodes are examined; text, whitespace, end tags and other
                        // node kinds go straight to the next Read.
                        switch (xr.NodeType)
                        {
                            case XmlNodeType.Element:
                                switch (xr.Name)
                                {
                                    // An empty or non-numeric value sets the field to zero rather
                                    // than keeping its previous value.
                                    case "gross_indexed":
                                        decimal num = 0M;
                                        if (decimal.TryParse(xr.ReadElementContentAsString(), out num))
                                            _GrossIndexed = num;
                                        else
                                            _GrossIndexed = 0M;
                                        _isDirty = true;
                                        consumed = true;
                                        break;
                                    case "gross_discount":
                                        decimal num2 = 0M;
                                        if (decimal.TryParse(xr.ReadElementContentAsString(), out num2))
                                            _GrossDiscount = num2;
                                        else
                                            _GrossDiscount = 0M;
                                        _isDirty = true;
                                        consumed = true;
                                        break;
                                    case "gross_other":
                                        decimal num3 = 0M;
                                        if (decimal.TryParse(xr.ReadElementContentAsString(), out num3))
                                            _GrossOther = num3;
                                        else
                                            _GrossOther = 0M;
                                        _isDirty = true;
                                        consumed = true;
                                        break;
                                    // net_capital_gain feeds NetGain and is taken as given; it is
                                    // not derived from the gross parts.
                                    case "net_capital_gain":
                                        decimal num4 = 0M;
                                        if (decimal.TryParse(xr.ReadElementContentAsString(), out num4))
                                            _NetGain = num4;
                                        else
                                            _NetGain = 0M;
                                        _isDirty = true;
                                        consumed = true;
                                        break;
                                    case "tax_deferred_distribution":
                                        decimal num5 = 0M;
                                        if (decimal.TryParse(xr.ReadElementContentAsString(), out num5))
                                            _Deferred = num5;
                                        else
                                            _Deferred = 0M;
                                        _isDirty = true;
                                        consumed = true;
                                        break;                                    
                                }
                                break;
                        }
                    }
                    // Example: gross indexed 1,000, discount 200 and other 50 give a total of
                    // 1,250. With Ownership at 40, the shares are 400, 80, 20 and 500.
                    _GrossTotal = _GrossIndexed + _GrossDiscount + _GrossOther;
                    // Ownership is not read from the feed, so the value already held applies. At
                    // the default of 100, each share equals its gross amount; decimal arithmetic
                    // keeps results such as 1,000 × 33.33 / 100 = 333.3 exact.
                    _ShareGrossIndexed = _GrossIndexed * _Ownership / 100;
                    _ShareGrossDiscount = _GrossDiscount * _Ownership / 100;
                    _ShareGrossOther = _GrossOther * _Ownership / 100;
                    _ShareGrossTotal = _GrossTotal * _Ownership / 100;
                    _ShareNetGain = _NetGain * _Ownership / 100;
                    _ShareDeferred = _Deferred * _Ownership / 100;
                    // Set again here because finishing a read counts as a change even when no
                    // listed element matched.
                    _isDirty = true;
                }
			}
			catch (Exception ex)
			{
				throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Warning, ex.Source, "FundCapGain import XML error", ex.Message);
			}
		}

        /// <summary>
        /// Appends a bold heading and a three-column table to the given section. The table has a
        /// label column and right-aligned Gross and Share columns, with one row per amount pair and
        /// a blank spacer row between the gross lines and the net and deferred lines.
        /// </summary>
        public void PrintToPdf(Section sectEmp)
        {
            Paragraph para = sectEmp.AddParagraph();
            para.AddFormattedText("Managed Fund Capital Gain", TextFormat.Bold).Font.Size = 12;
            para.AddLineBreak();

            Table table = sectEmp.AddTable();
            // The style name and colours come from the document's styles and PDFSetStyles. The
            // outer left and right borders are drawn at twice the inner border width.
            table.Style = "Table";
            table.Borders.Color = PDFSetStyles.TableBorder;
            table.Borders.Width = 0.25;
            table.Borders.Left.Width = 0.5;
            table.Borders.Right.Width = 0.5;
            table.Rows.LeftIndent = 0;

            Column column = table.AddColumn("8cm");
            column.Format.Alignment = ParagraphAlignment.Right;
            column = table.AddColumn("3.5cm");
            column.Format.Alignment = ParagraphAlignment.Right;
            column = table.AddColumn("3.5cm");
            column.Format.Alignment = ParagraphAlignment.Right;
            Row row = table.AddRow();
            // HeadingFormat marks this row as a header, which MigraDoc repeats at the top of each
            // page the table spans.
            row.HeadingFormat = true;
            row.Format.Alignment = ParagraphAlignment.Center;
            row.Format.Font.Bold = true;
            row.Format.Font.Size = 10;
            row.Shading.Color = PDFSetStyles.TableBlue;
            // The label column's header stays blank; only the two amount columns carry titles.
            row.Cells[0].AddParagraph("");
            row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[0].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[1].AddParagraph("Gross");
            row.Cells[1].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[2].AddParagraph("Share");
            row.Cells[2].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[2].VerticalAlignment = VerticalAlignment.Bottom;
            // Frames the heading row with a single 0.75-point border.
            table.SetEdge(0, 0, 2, 0, Edge.Box, BorderStyle.Single, 0.75, Color.Empty);

            row = table.AddRow();
            row.TopPadding = 1.5;
            row.Format.Font.Size = 10;
            row.Format.Font.Bold = false;
            row.Cells[0].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[0].VerticalAlignment = VerticalAlignment.Center;
            row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[0].AddParagraph("Gross Indexed Capital Gain");
            row.Cells[1].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[1].Shading.Color = PDFSetStyles.TableGray;
            // N2 gives two decimal places with group separators in the current culture; for
            // example, 1234.5 becomes 1,234.50 under an English culture.
            row.Cells[1].AddParagraph(_GrossIndexed.ToString("N2"));
            row.Cells[2].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[2].AddParagraph(_ShareGrossIndexed.ToString("N2"));
            row.Cells[2].Format.Alignment = ParagraphAlignment.Right;

            row = table.AddRow();
            row.TopPadding = 1.5;
            row.Format.Font.Size = 10;
            row.Format.Font.Bold = false;
            row.Cells[0].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[0].VerticalAlignment = VerticalAlignment.Center;
            row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[0].AddParagraph("Gross Discount Capital Gain");
            row.Cells[1].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[1].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[1].AddParagraph(_GrossDiscount.ToString("N2"));
            row.Cells[2].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[2].AddParagraph(_ShareGrossDiscount.ToString("N2"));
            row.Cells[2].Format.Alignment = ParagraphAlignment.Right;

            row = table.AddRow();
            row.TopPadding = 1.5;
            row.Format.Font.Size = 10;
            row.Format.Font.Bold = false;
            row.Cells[0].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[0].VerticalAlignment = VerticalAlignment.Center;
            row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[0].AddParagraph("Gross Other Capital Gain");
            row.Cells[1].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[1].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[1].AddParagraph(_GrossOther.ToString("N2"));
            row.Cells[2].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[2].AddParagraph(_ShareGrossOther.ToString("N2"));
            row.Cells[2].Format.Alignment = ParagraphAlignment.Right;

            row = table.AddRow();
            row.TopPadding = 1.5;
            row.Format.Font.Size = 10;
            row.Format.Font.Bold = false;
            row.Cells[0].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[0].VerticalAlignment = VerticalAlignment.Center;
            row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[0].AddParagraph("Total Gross Capital Gains");
            row.Cells[1].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[1].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[1].AddParagraph(_GrossTotal.ToString("N2"));
            row.Cells[2].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[2].AddParagraph(_ShareGrossTotal.ToString("N2"));
            row.Cells[2].Format.Alignment = ParagraphAlignment.Right;

            // Spacer row with empty cells that keeps the gray shading, so the table reads as one
            // block between the gross and net sections.
            row = table.AddRow();
            row.TopPadding = 1.5;
            row.Format.Font.Size = 10;
            row.Format.Font.Bold = false;
            row.Cells[0].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[0].VerticalAlignment = VerticalAlignment.Center;
            row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[0].AddParagraph("");
            row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[1].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[1].AddParagraph("");
            row.Cells[2].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[2].AddParagraph("");
            row.Cells[2].Format.Alignment = ParagraphAlignment.Right;

            row = table.AddRow();
            row.TopPadding = 1.5;
            row.Format.Font.Size = 10;
            row.Format.Font.Bold = false;
            row.Cells[0].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[0].VerticalAlignment = VerticalAlignment.Center;
            row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
            // Net gain and deferred amounts show whatever was stored or imported; they are not
            // compared with the gross total.
            row.Cells[0].AddParagraph("Net Capital Gain");
            row.Cells[1].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[1].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[1].AddParagraph(_NetGain.ToString("N2"));
            row.Cells[2].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[2].AddParagraph(_ShareNetGain.ToString("N2"));
            row.Cells[2].Format.Alignment = ParagraphAlignment.Right;

            row = table.AddRow();
            row.TopPadding = 1.5;
            row.Format.Font.Size = 10;
            row.Format.Font.Bold = false;
            row.Cells[0].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[0].VerticalAlignment = VerticalAlignment.Center;
            row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[0].AddParagraph("Tax Deferred Distribution");
            row.Cells[1].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[1].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[1].AddParagraph(_Deferred.ToString("N2"));
            row.Cells[2].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[2].AddParagraph(_ShareDeferred.ToString("N2"));
            row.Cells[2].Format.Alignment = ParagraphAlignment.Right;

            // The empty paragraph leaves space after the table before anything the caller adds
            // next to the section.
            sectEmp.AddParagraph("");
        }
		#endregion
	}
}
