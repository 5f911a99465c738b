/*
 * Keeps union and association fee entries in a DataTable with ID, Del, Date, PayeeName and Amount
 * columns, and moves them to and from the transaction rows in tList.rmList. In those rows, dates
 * are yyyyMMdd strings, the payee is an encoded string in Text1, and the amount is in Value1.
 * ConvertTransactionsToTable fills the table from the transactions, and
 * ConvertTransactionsFromTable writes edits back, matching rows by ID. Table events refresh
 * _TotalAmount and set _isDirty. Further methods write rows as Item XML elements, import one
 * transaction from an XML reader, and render the table with its total into a MigraDoc section.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Data;
using System.Security.Cryptography;
using GalvaRo.Framework.Library;

using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;
using Winforms = System.Windows.Forms;

namespace Selsarix
{
    /// <summary>
    /// Fee list for the "Union" workpaper type; each entry is a dated payment to a named payee.
    /// </summary>
    class UnionFees :TableItemBase
    {

		#region Properites

        /// <summary>
        /// Sum of the Amount column, rebuilt from scratch by SetTotals on every new or changed
        /// table row; a value set through the property lasts only until the next recalculation.
        /// </summary>
        private decimal _TotalAmount;
        public decimal TotalAmount
        {
            get { return _TotalAmount; }
            set 
			{
                _TotalAmount = value;
            }
        }

		#endregion Properties

		#region Constructors

        public UnionFees()
        {
            _WorkpaperType = "Union";
            _DisplayName = "Union";
        }

        public UnionFees(string strProfileID)
            : base(strProfileID)
        {
            _WorkpaperType = "Union";
            _DisplayName = "Union";
        }

        /// <summary>
        /// _DisplayName is set to "Union" after the base constructor runs, whatever strDisplayName
        /// was passed.
        /// </summary>
        public UnionFees(string strProfileID, string strDisplayName)
            : base(strProfileID, strDisplayName)
        {
            _WorkpaperType = "Union";
            _DisplayName = "Union";
        }

		#endregion Contructors

		#region Methods

        /// <summary>
        /// Rebuilds _ItemTable from tList.rmList, one table row per transaction row. Clearing first
        /// matters because ID is the table's primary key, so adding a row whose ID is already
        /// present would throw.
        /// </summary>
        protected override void ConvertTransactionsToTable()
        {
            _ItemTable.Clear();
            if (tList.rmList.Rows.Count > 0)
            {
                // The parse targets live outside the loop; each successful TryParse overwrites
                // them for the current row.
                int day = 1;
                int month = 1;
                int year = 1;

                for (int i = 0; i < tList.rmList.Rows.Count; i++)
                {
                    DataRow row = _ItemTable.NewRow();
                    row.SetField<string>("ID", tList.rmList.Rows[i].Field<string>("ID"));
                    row.SetField<string>("PayeeName", DataHelper.DecodeString(tList.rmList.Rows[i].Field<string>("Text1")));
                    row.SetField<decimal>("Amount", tList.rmList.Rows[i].Field<decimal>("Value1"));

                    // A Date is used only when it is exactly 8 characters, split as four digits of
                    // year, two of month and two of day. A null date or any other length gets
                    // today's date instead.
                    if (tList.rmList.Rows[i].Field<string>("Date") != null)
                    {
                        string strDate = tList.rmList.Rows[i].Field<string>("Date");
                        if (strDate.Length == 8)
                        {
                            int.TryParse(strDate.Substring(0, 4), out year);
                            int.TryParse(strDate.Substring(4, 2), out month);
                            int.TryParse(strDate.Substring(6, 2), out day);

                            row.SetField<DateTime>("Date", new DateTime(year, month, day));
                        }
                        else
                        {
                            row.SetField<DateTime>("Date", DateTime.Today.Date);
                        }
                    }
                    else
                    {
                        row.SetField<DateTime>("Date", DateTime.Today.Date);
                    }
                    _ItemTable.Rows.Add(row);
                }
            }
        }

        /// <summary>
        /// Writes table edits back into tList.rmList after the base conversion runs. Each table row
        /// is looked up by ID with a linear scan, so the cost grows with the product of the two row
        /// counts.
        /// </summary>
        protected override void ConvertTransactionsFromTable()
        {
            base.ConvertTransactionsFromTable();

            if (_ItemTable.Rows.Count > 0)
            {
                int i = 0;
                for (int j = 0; j < _ItemTable.Rows.Count; j++)
                {
                    // The index is reset for each table row; after the scan, a value equal to the
                    // row count means no transaction has this ID.
                    i = 0;
                    for (; i < tList.rmList.Rows.Count; i++)
                    {
                        if (tList.rmList.Rows[i].Field<string>("ID") == _ItemTable.Rows[j].Field<string>("ID"))
                        {
                            break;
                        }
                    }

                    if (i < tList.rmList.Rows.Count)
                    {
                        // A row flagged for deletion only gets Del set on its transaction; date,
                        // payee and amount on that transaction are left as they were.
                        if (_ItemTable.Rows[j].Field<bool>("Del"))
                        {
                            tList.rmList.Rows[i].SetField<bool>("Del", true);
                        }
                        else
                        {
                            // The date is stored back in the yyyyMMdd form that
                            // ConvertTransactionsToTable expects, and the payee is re-encoded into
                            // Text1.
                            tList.rmList.Rows[i].SetField<string>("Date", _ItemTable.Rows[j].Field<DateTime>("Date").ToString("yyyyMMdd"));
                            tList.rmList.Rows[i].SetField<string>("Text1", DataHelper.EncodeString(_ItemTable.Rows[j].Field<string>("PayeeName")));
                            tList.rmList.Rows[i].SetField<decimal>("Value1", _ItemTable.Rows[j].Field<decimal>("Amount"));
                            tList.rmList.Rows[i].SetField<bool>("Del", _ItemTable.Rows[j].Field<bool>("Del"));
                        }
                    }
                    else
                    {
                        // A table row with no matching transaction becomes a new transaction, tied
                        // to this item through ProfileDataID and to the profile through ProfileID.
                        DataRow newrow = TransactionDataHelper.NewTransactionRow(tList.rmList);
                        newrow.SetField<string>("ID", _ItemTable.Rows[j].Field<string>("ID"));
                        newrow.SetField<string>("ProfileDataID", _Item.ID);
                        newrow.SetField<string>("ProfileID", _ProfileID);
                        newrow.SetField<string>("Text1", DataHelper.EncodeString(_ItemTable.Rows[j].Field<string>("PayeeName")));
                        newrow.SetField<string>("Date", _ItemTable.Rows[j].Field<DateTime>("Date").ToString("yyyyMMdd"));
                        newrow.SetField<decimal>("Value1", _ItemTable.Rows[j].Field<decimal>("Amount"));
                        newrow.SetField<bool>("Del", _ItemTable.Rows[j].Field<bool>("Del"));
                        tList.rmList.Rows.Add(newrow);
                    }
                }
            }
        }

        /// <summary>
        /// Maps one XML child element onto the matching column of row. Node names other than the
        /// four listed leave the row unchanged.
        /// </summary>
        protected override DataRow SetRowValues(string strNodeName, string strNodeValue, DataRow row)
        {
            DateTime date;
            decimal amount;

            switch (strNodeName)
            {
                case "ID":
                    row["ID"] = strNodeValue;
                    break;
                // An unparseable date falls back to the profile start date instead of leaving the
                // column empty.
                case "Date":
                    date = _Profile.StartDate;
                    if (DateTime.TryParse(strNodeValue, out date))
                    {
                        row["Date"] = date;
                    }
                    else
                    {
                        row["Date"] = _Profile.StartDate;
                    }
                    break;
                case "PayeeName":
                    row["PayeeName"] = DataHelper.DecodeString(strNodeValue);
                    break;
                // An unparseable amount is stored as 0, so SetTotals never meets a failed parse
                // from this path.
                case "Amount":
                    amount = 0;
                    if (decimal.TryParse(strNodeValue, out amount))
                    {
                        row["Amount"] = amount;
                    }
                    else
                    {
                        row["Amount"] = 0;
                    }
                    break;
            }
            return row;
        }

        /// <summary>
        /// Builds the table schema. ID defaults to "1" and Del to false, while Date, PayeeName and
        /// Amount have no default and start as DBNull.
        /// </summary>
        protected override DataTable GetEmptyTable()
        {
            DataTable dTable = new DataTable("Data");
            DataColumn dColumn;

            dColumn = new DataColumn("ID", Type.GetType("System.String"));
            dColumn.DefaultValue = "1";
            dTable.Columns.Add(dColumn);

            dColumn = new DataColumn("Del", Type.GetType("System.Boolean"));
            dColumn.DefaultValue = false;
            dTable.Columns.Add(dColumn);

            dColumn = new DataColumn("Date", typeof(DateTime));
            dTable.Columns.Add(dColumn);

            dColumn = new DataColumn("PayeeName", Type.GetType("System.String"));
            dTable.Columns.Add(dColumn);

            dColumn = new DataColumn("Amount", Type.GetType("System.Decimal"));
            dTable.Columns.Add(dColumn);

            // With ID as primary key, Rows.Add throws a ConstraintException for a duplicate ID;
            // TableNewRow replaces the default "1" with a GUID while _isSet is true.
            dTable.PrimaryKey = new DataColumn[] { dTable.Columns["ID"] };

            // The table is passed to SetTableHandlers before it is returned.
            SetTableHandlers(dTable);

            return dTable;
        }

        /// <summary>
        /// Writes one row as an Item element with ID, Date, PayeeName and Amount children; Del is
        /// not written. Date and Amount use ToString() under the current culture, and SetRowValues
        /// reads them back with the culture-aware DateTime.TryParse and decimal.TryParse.
        /// </summary>
        protected override void WriteLocalXMLRow(XmlTextWriter xwriter, DataRow row)
        {
            try
            {
                xwriter.WriteStartElement("Item");
                xwriter.WriteElementString("ID", row["ID"].ToString());
                xwriter.WriteElementString("Date", row["Date"].ToString());
                xwriter.WriteElementString("PayeeName", DataHelper.EncodeString(row["PayeeName"].ToString()));
                xwriter.WriteElementString("Amount", row["Amount"].ToString());
                xwriter.WriteEndElement();
            }
            catch (Exception ex)
            {
                // Any writer or column error is rethrown as a hard TXDataException carrying the
                // original source and message.
                throw new TXDataException(ErrorSeverity.Hard, ex.Source, "UnionFees XML compile argument error", ex.Message);
            }
        }

        /// <summary>
        /// Writes the same Item element as WriteLocalXMLRow but returns the writer so calls can be
        /// chained.
        /// </summary>
        protected override XmlWriter CompileLocalXMLRow(XmlWriter xwriter, DataRow row)
        {
            try
            {
                xwriter.WriteStartElement("Item");
                xwriter.WriteElementString("ID", row["ID"].ToString());
                xwriter.WriteElementString("Date", row["Date"].ToString());
                xwriter.WriteElementString("PayeeName", DataHelper.EncodeString(row["PayeeName"].ToString()));
                xwriter.WriteElementString("Amount", row["Amount"].ToString());
                xwriter.WriteEndElement();
                return (xwriter);

            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.Hard, ex.Source, "UnionFees XML compile argument error", ex.Message);
            }
        }

        /// <summary>
        /// Each list entry is cast to UnionStruct; an entry of another type throws
        /// InvalidCastException, which the catch rethrows as TXDataException.
        /// </summary>
        protected override XmlWriter CompileLocalXMLStruct(XmlWriter xwriter, List<object> _List)
        {
            try
            {
                foreach (UnionStruct st in _List)
                {
                    xwriter.WriteStartElement("Item");
                    // Every call mints fresh GUIDs, so compiling the same list twice gives items
                    // with different IDs.
                    xwriter.WriteElementString("ID", System.Guid.NewGuid().ToString());
                    // Date and Amount are written exactly as the struct holds them, with no
                    // parsing or formatting.
                    xwriter.WriteElementString("Date", st.Date);
                    xwriter.WriteElementString("PayeeName", DataHelper.EncodeString(st.PayeeName));
                    xwriter.WriteElementString("Amount", st.Amount);
                    xwriter.WriteEndElement();
                }
                return (xwriter);
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.Hard, ex.Source, "UnionFees XML compile argument error", ex.Message);
            }

        }

        /// <summary>
        /// Writes all table rows inside one Union_Fees element; an empty table writes nothing at
        /// all, not even an empty wrapper.
        /// </summary>
        public void ExportLocalXML(XmlTextWriter xwriter)
        {
            try
            {
                if (_ItemTable.Rows.Count > 0)
                { 
                    xwriter.WriteStartElement("Union_Fees");
                    for(int i=0; i < _ItemTable.Rows.Count; i++)
                    {
                        xwriter.WriteStartElement("Item");
                        xwriter.WriteElementString("ID", _ItemTable.Rows[i]["ID"].ToString());
                        xwriter.WriteElementString("Date", _ItemTable.Rows[i]["Date"].ToString());
                        xwriter.WriteElementString("PayeeName", DataHelper.EncodeString(_ItemTable.Rows[i]["PayeeName"].ToString()));
                        xwriter.WriteElementString("Amount", _ItemTable.Rows[i]["Amount"].ToString());
                        xwriter.WriteEndElement();
                    }
                    xwriter.WriteEndElement();
                }
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.Hard, ex.Source, "UnionFees XML compile argument error", ex.Message);
            }
        }

        /// <summary>
        /// Handles a new table row. While _isSet is true it fills in a GUID ID, the profile start
        /// date, a placeholder payee and a zero amount. Otherwise the column defaults stay,
        /// including ID "1".
        /// </summary>
        protected override void TableNewRow(object sender, DataTableNewRowEventArgs e)
        {
            DataRow dr = e.Row;

            if (_isSet)
            {
                try
                {
                    dr.SetField<string>("ID", Guid.NewGuid().ToString());
                    dr.SetField<DateTime>("Date", _Profile.StartDate);
                    dr.SetField<string>("PayeeName", "[Enter Payee Name]");
                    dr.SetField<int>("Amount", 0);
                }
                catch (Exception ex)
                {
                    throw new TXDataException(ErrorSeverity.Hard, ex.Source, "UnionFees new row error", ex.Message);
                }
            }
            // The totals are recomputed even when no defaults were applied.
            SetTotals();
        }

        protected override void TableRowChanged(object sender, DataRowChangeEventArgs e)
        {
            DataRow dr = e.Row;
            // Edits made while _isSet is false do not set _isDirty, though the total is still
            // refreshed.
            if (_isSet == true)
            {
                _isDirty = true;
            }
            SetTotals();
        }

		/// <summary>
		/// Sums Amount over every row in _ItemTable, including rows whose Del flag is set. Each
		/// value goes through ToString and decimal.TryParse, so a DBNull amount becomes "" and
		/// counts as 0; amounts 10.50, DBNull and 4.25 give 14.75.
		/// </summary>
		protected override void SetTotals()
		{
            _TotalAmount = 0;
            int i = 0;
            decimal amount = 0;

            for (i = 0; i < _ItemTable.Rows.Count; i++)
			{

                if (!decimal.TryParse(_ItemTable.Rows[i]["Amount"].ToString(), out amount))
                {
                    amount = 0;
                }
                _TotalAmount += amount;
			}
		}

        /// <summary>
        /// Builds a single transaction row from the date, description and amount elements it finds,
        /// reading until the reader has no more nodes. If an element name repeats, the last value
        /// wins. A null reader adds nothing, and true is returned whenever no exception occurs.
        /// </summary>
        public bool TX15Import(XmlReader xr)
        {
            decimal memAmount = 0;

            try
            {
                if (xr != null)
                {
                    System.Data.DataRow row = TransactionDataHelper.NewTransactionRow(tList.rmList);
                    DateTime dt;

                    // ReadElementContentAsString leaves the reader on the node after the element.
                    // The first part of this condition lets that node be handled without another
                    // Read, so an element that directly follows another is not skipped.
                    while ((xr.NodeType == XmlNodeType.Element && (xr.Name == "date" || xr.Name == "description" || xr.Name == "amount")) || xr.Read())
                    {
                        switch (xr.NodeType)
                        {
                            case XmlNodeType.Element:
                                switch (xr.Name)
                                {
                                    case "date":
                                        string strDate = xr.ReadElementContentAsString();
                                        // Only a 10-character date string is passed to
                                        // DateTime.TryParse; anything shorter, longer or
                                        // unparseable is replaced by the profile start date,
                                        // stored as yyyyMMdd.
                                        if (strDate.Length == 10)
                                        {
                                            if (DateTime.TryParse(strDate, out dt))
                                            {
                                                row.SetField<string>("Date", dt.ToString("yyyyMMdd"));
                                            }
                                            else
                                            {
                                                row.SetField<string>("Date", _Profile.StartDate.ToString("yyyyMMdd"));
                                            }
                                        }
                                        else
                                        {
                                            row.SetField<string>("Date", _Profile.StartDate.ToString("yyyyMMdd"));
                                        }
                                        break;
                                    case "description":
                                        string memDes = xr.ReadElementContentAsString();
                                        // The description is stored in Text1 exactly as read, with
                                        // no EncodeString call.
                                        row.SetField<string>("Text1", memDes);
                                        break;
                                    case "amount":
                                        string memAmt = xr.ReadElementContentAsString();
                                        memAmount = 0;
                                        if (!decimal.TryParse(memAmt, out memAmount))
                                        {
                                            row.SetField<decimal>("Value1", 0);
                                        }
                                        else
                                        {
                                            row.SetField<decimal>("Value1", memAmount);
                                        }
                                        break;
                                    default:
                                        break;
                                }
                                break;
                            default:
                                break;
                        }
                    }
                    // The row gets a fresh GUID and the profile and item IDs only after the
                    // elements are read, then it is added and the item is marked dirty.
                    row.SetField<string>("ID", System.Guid.NewGuid().ToString());
                    row.SetField<string>("ProfileID", _ProfileID);
                    row.SetField<string>("ProfileDataID", _Item.ID);
                    tList.rmList.Rows.Add(row);
                    _isDirty = true;
                }
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.Hard, ex.Source, "UnionFees import argument null error", ex.Message);
            }
            return true;
        }

		/// <summary>
		/// Adds a bold heading and a three-column table (date, payee, amount) to the section. The
		/// table has a header row, one row per fee entry and a closing total row.
		/// </summary>
		public void PrintToPdf(Section sectEmp)
		{
            Paragraph hParagraph = sectEmp.AddParagraph();
            hParagraph.AddFormattedText("Union and Association Fees", TextFormat.Bold).Font.Size = 12;
            hParagraph.AddLineBreak();

            Table table = sectEmp.AddTable();
            table.Style = "Table";
            table.Borders.Color = PDFSetStyles.TableBorder;
            table.Borders.Width = 0.25;
            table.Borders.Left.Width = 0.5;
            table.Borders.Right.Width = 0.5;
            table.Rows.LeftIndent = 0;

            Column column = table.AddColumn("2.5cm");
            column.Format.Alignment = ParagraphAlignment.Right;

            column = table.AddColumn("12cm");
            column.Format.Alignment = ParagraphAlignment.Right;

            column = table.AddColumn("3.5cm");
            column.Format.Alignment = ParagraphAlignment.Right;

            Row row = table.AddRow();
            // HeadingFormat marks the header row so MigraDoc repeats it at the top of each page
            // the table runs onto.
            row.HeadingFormat = true;
            row.Format.Alignment = ParagraphAlignment.Center;
            row.Format.Font.Bold = true;
            row.Shading.Color = PDFSetStyles.TableBlue;

            row.Cells[0].AddParagraph("Date");
            row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[0].VerticalAlignment = VerticalAlignment.Bottom;

            row.Cells[1].AddParagraph("Payee");
            row.Cells[1].Format.Alignment = ParagraphAlignment.Left;

            row.Cells[2].AddParagraph("Amount");
            row.Cells[2].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[2].VerticalAlignment = VerticalAlignment.Bottom;

            table.SetEdge(0, 0, 2, 0, Edge.Box, BorderStyle.Single, 0.75, Color.Empty);
            
            if(_ItemTable.Rows.Count > 0)
            { 
                for (int i = 0; i < _ItemTable.Rows.Count; i++)
                {
                    DateTime rListDate = _ItemTable.Rows[i].Field<DateTime>("Date");
                    decimal rListValue = _ItemTable.Rows[i].Field<decimal>("Amount");

                    row = table.AddRow();
                    row.TopPadding = 1.5;
                    row.Cells[0].Shading.Color = PDFSetStyles.TableGray;
                    row.Cells[0].VerticalAlignment = VerticalAlignment.Center;
                    row.Cells[0].AddParagraph(rListDate.ToShortDateString());

                    row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
                    // The payee goes through DecodeString before it is printed.
                    row.Cells[1].AddParagraph(DataHelper.DecodeString(_ItemTable.Rows[i]["PayeeName"].ToString()));

                    row.Cells[2].Shading.Color = PDFSetStyles.TableGray;
                    // Amounts use the N2 format: two decimals with group separators from the
                    // current culture.
                    row.Cells[2].AddParagraph(rListValue.ToString("N2"));
                }
            }

            // The total row shows _TotalAmount as last computed by SetTotals, not a sum taken
            // while printing.
            row = table.AddRow();
            row.TopPadding = 1.5;
            row.Format.Font.Bold = true;
            row.Cells[0].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[0].VerticalAlignment = VerticalAlignment.Center;
            row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[0].AddParagraph("Total");

            row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[1].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[1].AddParagraph("");

            row.Cells[2].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[2].AddParagraph(_TotalAmount.ToString("N2"));

            // An empty paragraph after the table keeps whatever is added to the section next from
            // sitting directly against it.
            sectEmp.AddParagraph("");
		}


		#endregion Methods
    }

}
