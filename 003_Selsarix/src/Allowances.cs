/*
 * Moves allowance records between a transaction list (tList.rmList, whose columns are ID, a
 * yyyyMMdd Date string, Text1, Value1 and Del) and an editable DataTable (_ItemTable, whose
 * columns are ID, Del, Date, Description and Amount). It also writes the records as XML "Item"
 * elements, imports one record from an XML reader and renders the records as a PDF table with a
 * total line. ConvertTransactionsToTable fills the table from the list, and
 * ConvertTransactionsFromTable writes the table back by matching rows on ID. The row events
 * recompute _TotalAmount, and PrintToPdf reads that cached value rather than summing again. The
 * _isSet flag decides whether new rows get default values and whether edits mark the item dirty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Xml;

using GalvaRo.Framework;
using GalvaRo.Framework.Library;

namespace Selsarix
{
    using MigraDoc = MigraDocCore;
    /// <summary>
    /// Fields such as _ItemTable, tList, _Profile, _Item, _ProfileID, _isSet and _isDirty are not
    /// declared here, so they are inherited from TableItemBase.
    /// </summary>
    class Allowances : TableItemBase
    {
        /// <summary>
        /// Sum of the Amount column, rebuilt by SetTotals on each new or changed row; it is never
        /// written to rmList or to the XML output.
        /// </summary>
        private decimal _TotalAmount;

        public decimal TotalAmount
        {
            get { return _TotalAmount; }
            // A value set here lasts only until the next row event, because SetTotals resets the
            // field and sums again.
            set { _TotalAmount = value; }
        }

        public Allowances()
        {
            _WorkpaperType = "Allowances";
            _DisplayName = "Allowances";
        }

        public Allowances(string strProfileID)
            : base(strProfileID)
        {
            _WorkpaperType = "Allowances";
            _DisplayName = "Allowances";
        }

        /// <summary>
        /// The base constructor receives strDisplayName, but _DisplayName is assigned again
        /// afterwards, so it ends as "Allowances" whatever was passed.
        /// </summary>
        public Allowances(string strProfileID, string strDisplayName)
            : base(strProfileID, strDisplayName)
        {
            _WorkpaperType = "Allowances";
            _DisplayName = "Allowances";
        }

        /// <summary>
        /// Clears the table and adds one row per transaction: Text1 is decoded into Description,
        /// Value1 is copied into Amount, and the date string is turned into a DateTime.
        /// </summary>
        protected override void ConvertTransactionsToTable()
        {
            _ItemTable.Clear();

            if (tList.rmList.Rows.Count > 0)
            {
                // Year, Month and Day are shared by all rows, and each is overwritten on every
                // pass that has an eight-character date.
                int Day = 1;
                int Month = 1;
                int Year = 1;

                for (int i = 0; i < tList.rmList.Rows.Count; i++)
                {
                    DataRow MyRow = _ItemTable.NewRow();
                    MyRow.SetField<string>("ID", tList.rmList.Rows[i].Field<string>("ID"));
                    MyRow.SetField<string>("Description", DataHelper.DecodeString(tList.rmList.Rows[i].Field<string>("Text1")));
                    MyRow.SetField<decimal>("Amount", tList.rmList.Rows[i].Field<decimal>("Value1"));

                    if (tList.rmList.Rows[i].Field<string>("Date") != null)
                    {
                        string strDate = tList.rmList.Rows[i].Field<string>("Date");
                        // The date is read as yyyyMMdd: the first four characters are the year,
                        // the next two the month and the last two the day. If a part is not
                        // numeric, TryParse yields 0 and the DateTime constructor throws
                        // ArgumentOutOfRangeException.
                        if (strDate.Length == 8)
                        {
                            int.TryParse(strDate.Substring(0, 4), out Year);
                            int.TryParse(strDate.Substring(4, 2), out Month);
                            int.TryParse(strDate.Substring(6, 2), out Day);
                            MyRow.SetField<DateTime>("Date", new DateTime(Year, Month, Day));
                        }
                        else
                        {
                            // A date of any other length, like a null date, falls back to today's
                            // date with no time part.
                            MyRow.SetField<DateTime>("Date", DateTime.Today.Date);
                        }
                    }
                    else
                    {
                        MyRow.SetField<DateTime>("Date", DateTime.Today.Date);
                    }

                    _ItemTable.Rows.Add(MyRow);
                }
            }
        }
        /// <summary>
        /// For each table row, searches rmList by ID. A found transaction is updated in place, and
        /// an unmatched row is appended as a new transaction. Each row scans the whole list, so the
        /// cost grows with the product of the two row counts.
        /// </summary>
        protected override void ConvertTransactionsFromTable()
        {
            base.ConvertTransactionsFromTable();

            if (_ItemTable.Rows.Count > 0)
            {
                // k lives outside the inner loop, so after a break it holds the matching index.
                // When nothing matches it ends equal to rmList.Rows.Count, which the test below
                // reads as "not found".
                int k = 0;
                for (int i = 0; i < _ItemTable.Rows.Count; i++)
                {
                    for (k = 0; k < tList.rmList.Rows.Count; k++)
                    {
                        if (tList.rmList.Rows[k].Field<string>("ID") == _ItemTable.Rows[i].Field<string>("ID"))
                        {
                            break;
                        }
                    }

                    if (k < tList.rmList.Rows.Count)
                    {
                        // The date is stored in the same yyyyMMdd form that
                        // ConvertTransactionsToTable parses, and the description is encoded to
                        // match the DecodeString used on load.
                        tList.rmList.Rows[k].SetField<string>("Date", _ItemTable.Rows[i].Field<DateTime>("Date").ToString("yyyyMMdd"));
                        tList.rmList.Rows[k].SetField<string>("Text1", DataHelper.EncodeString(_ItemTable.Rows[i].Field<string>("Description")));
                        tList.rmList.Rows[k].SetField<decimal>("Value1", _ItemTable.Rows[i].Field<decimal>("Amount"));
                        // The Del flag is copied across, so a deletion marked in the table reaches
                        // the transaction row without removing that row here.
                        tList.rmList.Rows[k].SetField<bool>("Del", _ItemTable.Rows[i].Field<bool>("Del"));
                    }
                    else
                    {
                        // A new transaction is linked to its owner through ProfileDataID
                        // (_Item.ID) and ProfileID. Its ID is the table row's ID, so a later save
                        // finds it and updates it instead of adding it twice.
                        DataRow MyRow = TransactionDataHelper.NewTransactionRow(tList.rmList);

                        MyRow.SetField<string>("ID", _ItemTable.Rows[i].Field<string>("ID"));
                        MyRow.SetField<string>("ProfileDataID", _Item.ID);
                        MyRow.SetField<string>("ProfileID", _ProfileID);
                        MyRow.SetField<string>("Text1", DataHelper.EncodeString(_ItemTable.Rows[i].Field<string>("Description")));
                        MyRow.SetField<string>("Date", _ItemTable.Rows[i].Field<DateTime>("Date").ToString("yyyyMMdd"));
                        MyRow.SetField<decimal>("Value1", _ItemTable.Rows[i].Field<decimal>("Amount"));
                        MyRow.SetField<bool>("Del", _ItemTable.Rows[i].Field<bool>("Del"));

                        tList.rmList.Rows.Add(MyRow);
                    }
                }
            }
        }

        /// <summary>
        /// Sets one column from a single XML node name and value; node names not listed are ignored
        /// and the row is returned unchanged.
        /// </summary>
        protected override DataRow SetRowValues(string strNodeName, string strNodeValue, DataRow row)
        {
            DateTime dtValue;
            decimal decValue;

            switch (strNodeName)
            {
                case "ID":
                    row["ID"] = strNodeValue;
                    break;
                case "Date":
                    dtValue = _Profile.StartDate;
                    // A date that does not parse is replaced by the profile's start date.
                    if (!DateTime.TryParse(strNodeValue, out dtValue)) 
                        row["Date"] = _Profile.StartDate;
                    else 
                        row["Date"] = dtValue;
                    break;
                case "Description":
                    // Decoding here reverses the EncodeString applied to Description by the XML
                    // writers below.
                    row["Description"] = DataHelper.DecodeString(strNodeValue);
                    break;
                case "Amount":
                    decValue = 0;
                    // An amount that does not parse is stored as 0.
                    if (decimal.TryParse(strNodeValue, out decValue))
                        row["Amount"] = decValue;
                    else
                        row["Amount"] = 0;
                    break;
                default:
                    break;
            }
            return row;
        }

        /// <summary>
        /// Builds the empty table with ID as its primary key. Because every row without an explicit
        /// ID gets the default "1", a second such row would break the key and throw a
        /// ConstraintException.
        /// </summary>
        protected override DataTable GetEmptyTable()
        {
            DataTable MyTable = new DataTable("Data");
            DataColumn MyColumn = new DataColumn("ID", System.Type.GetType("System.String"));
            MyColumn.DefaultValue = "1";
            MyTable.Columns.Add(MyColumn);
            MyColumn = new DataColumn("Del", System.Type.GetType("System.Boolean"));
            MyColumn.DefaultValue = false;
            MyTable.Columns.Add(MyColumn);
            MyColumn = new DataColumn("Date", typeof(System.DateTime));
            MyTable.Columns.Add(MyColumn);
            MyColumn = new DataColumn("Description", System.Type.GetType("System.String"));
            MyTable.Columns.Add(MyColumn);
            MyColumn = new DataColumn("Amount", System.Type.GetType("System.Decimal"));
            MyTable.Columns.Add(MyColumn);

            DataColumn[] key = new DataColumn[1];
            key[0] = MyTable.Columns["ID"];
            MyTable.PrimaryKey = key;

            SetTableHandlers(MyTable);

            return MyTable;
        }

        /// <summary>
        /// Writes one row as an Item element. Date and Amount use ToString under the current
        /// culture, which DateTime.TryParse and decimal.TryParse in SetRowValues read back under
        /// the same culture. Any failure is rethrown as a TXDataException carrying the original
        /// message.
        /// </summary>
        protected override void WriteLocalXMLRow(XmlTextWriter xwriter, DataRow row)
        {
            try
            {
                xwriter.WriteStartElement("Item");
                xwriter.WriteElementString("ID", row["ID"].ToString());
                xwriter.WriteElementString("Date", row["Date"].ToString());
                xwriter.WriteElementString("Description", DataHelper.EncodeString(row["Description"].ToString()));
                xwriter.WriteElementString("Amount", row["Amount"].ToString());
                xwriter.WriteEndElement();
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.Error, ex.Source, "Allowances XML compile operation error", ex.Message);
            }
        }

        /// <summary>
        /// Writes the same Item element as WriteLocalXMLRow, but to any XmlWriter, and returns that
        /// writer.
        /// </summary>
        protected override XmlWriter CompileLocalXMLRow(XmlWriter xwriter, DataRow row)
        {
            try
            {
                xwriter.WriteStartElement("Item");
                xwriter.WriteElementString("ID", row["ID"].ToString());
                xwriter.WriteElementString("Date", row["Date"].ToString());
                xwriter.WriteElementString("Description", DataHelper.EncodeString(row["Description"].ToString()));
                xwriter.WriteElementString("Amount", row["Amount"].ToString());
                xwriter.WriteEndElement();
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.Error, ex.Source, "Allowances XML compile operation error", ex.Message);
            }

            return xwriter;
        }

        /// <summary>
        /// Each list entry is cast to AllowancesStruct by the foreach, so an entry of another type
        /// throws, and that error is wrapped like the others. Each item gets a new Guid as its ID,
        /// so the IDs differ between compiles. Date and Amount are written as the strings they
        /// already hold.
        /// </summary>
        protected override XmlWriter CompileLocalXMLStruct(XmlWriter xwriter, List<object> _List)
        {
            try
            {
                foreach (AllowancesStruct _Item in _List)
                {
                    xwriter.WriteStartElement("Item");
                    xwriter.WriteElementString("ID", Guid.NewGuid().ToString());
                    xwriter.WriteElementString("Date", _Item.Date);
                    xwriter.WriteElementString("Description", DataHelper.EncodeString(_Item.Description));
                    xwriter.WriteElementString("Amount", _Item.Amount);
                    xwriter.WriteEndElement();
                }
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.Error, ex.Source, "Allowances XML compile operation error", ex.Message);
            }

            return xwriter;
        }

        /// <summary>
        /// Wraps all rows in an Allowances element; when the table is empty, nothing is written,
        /// not even the wrapper.
        /// </summary>
        public void ExportLocalXML(XmlTextWriter xwriter)
        {
            if (_ItemTable.Rows.Count > 0)
            {
                try
                {
                    xwriter.WriteStartElement("Allowances");
                    for (int i = 0; i < _ItemTable.Rows.Count; i++)
                    {
                        xwriter.WriteStartElement("Item");
                        xwriter.WriteElementString("ID", _ItemTable.Rows[i]["ID"].ToString());
                        xwriter.WriteElementString("Date", _ItemTable.Rows[i]["Date"].ToString());
                        xwriter.WriteElementString("Description", DataHelper.EncodeString(_ItemTable.Rows[i]["Description"].ToString()));
                        xwriter.WriteElementString("Amount", _ItemTable.Rows[i]["Amount"].ToString());
                        xwriter.WriteEndElement();
                    }
                    xwriter.WriteEndElement();
                }
                catch (Exception ex)
                {
                    throw new TXDataException(ErrorSeverity.Error, ex.Source, "Allowances XML compile operation error", ex.Message);
                }
            }
        }

        /// <summary>
        /// This runs when a row is created, before it is added to the table, so the SetTotals below
        /// does not yet count that row's amount.
        /// </summary>
        protected override void TableNewRow(object sender, DataTableNewRowEventArgs e)
        {
            DataRow newRow = e.Row;

            // Defaults are applied only while _isSet is true. The new Guid keeps the ID primary
            // key unique instead of using the column default of "1".
            if (_isSet)
            {
                try
                {
                    newRow.SetField<string>("ID", Guid.NewGuid().ToString());
                    newRow.SetField<DateTime>("Date", _Profile.StartDate);
                    newRow.SetField<string>("Description", "[Enter Description]");
                    newRow.SetField<int>("Amount", 0);
                }
                catch (Exception ex)
                {
                    throw new TXDataException(ErrorSeverity.Error, ex.Source, "Allowances new row error", ex.Message);
                }
            }

            SetTotals();
        }
        protected override void TableRowChanged(object sender, DataRowChangeEventArgs e)
        {
            // Edits are flagged as dirty only when _isSet is true; the total is recomputed on
            // every change either way.
            if (_isSet) _isDirty = true;
            SetTotals();
        }
        /// <summary>
        /// Sums Amount by parsing each value's string form. A DBNull amount gives "", which fails
        /// to parse and counts as 0, so amounts 10.50, empty and 4.25 give 14.75. Rows flagged Del
        /// are still included.
        /// </summary>
        protected override void SetTotals()
        {
            _TotalAmount = 0;
            int i = 0;

            decimal decTotal = 0;
            for (i = 0; i < _ItemTable.Rows.Count; i++)
            {
                if (!decimal.TryParse(_ItemTable.Rows[i]["Amount"].ToString(), out decTotal))
                    decTotal = 0;
                _TotalAmount += decTotal;
            }
        }

        /// <summary>
        /// Builds one transaction from the date, description and amount elements and adds it to
        /// rmList. With a null reader nothing is added, and true is still returned.
        /// </summary>
        public bool TX15Import(XmlReader xr)
        {
            DateTime datValue;
            decimal decValue = 0;

            try
            {
                if (xr != null)
                {
                    DataRow MyRow = TransactionDataHelper.NewTransactionRow(tList.rmList);
                    // ReadElementContentAsString already moves the reader to the next node. When
                    // that node is another wanted element, it is handled without calling Read,
                    // which would otherwise skip it. The loop runs until Read returns false, so a
                    // later element with the same name overwrites an earlier value.
                    while ((xr.NodeType == XmlNodeType.Element && (xr.Name == "date" || xr.Name == "description" || xr.Name == "amount")) || xr.Read())
                    {
                        if (xr.NodeType == XmlNodeType.Element)
                        {
                            switch (xr.Name)
                            {
                                case "date":
                                    string strDate = xr.ReadElementContentAsString();

                                    // Only a ten-character string that DateTime.TryParse accepts
                                    // is kept, and it is stored as yyyyMMdd; anything else becomes
                                    // the profile's start date.
                                    if (strDate.Length == 10 && DateTime.TryParse(strDate, out datValue))
                                    {
                                        MyRow.SetField<string>("Date", datValue.ToString("yyyyMMdd"));
                                    }
                                    else
                                    {
                                        MyRow.SetField<string>("Date", _Profile.StartDate.ToString("yyyyMMdd"));
                                    }

                                    break;
                                case "description":
                                    string strDescription = xr.ReadElementContentAsString();
                                    MyRow.SetField<string>("Text1", strDescription);
                                    break;
                                case "amount":
                                    string strAmount = xr.ReadElementContentAsString();
                                    decValue = 0;
                                    // An amount that is missing or does not parse is stored as 0
                                    // in Value1.
                                    if (decimal.TryParse(strAmount, out decValue)) 
                                        MyRow.SetField<decimal>("Value1", decValue);
                                    else 
                                        MyRow.SetField<decimal>("Value1", 0); 
                                    break;
                                default:
                                    break;
                            }
                        }
                    }

                    // The ID and owner links are set after the loop so they do not depend on the
                    // order of the XML elements. _isDirty is set directly because the row is added
                    // to rmList rather than to _ItemTable, whose events are what set the flag
                    // elsewhere in this class.
                    MyRow.SetField<string>("ID", Guid.NewGuid().ToString());
                    MyRow.SetField<string>("ProfileID", _ProfileID);
                    MyRow.SetField<string>("ProfileDataID", _Item.ID);
                    tList.rmList.Rows.Add(MyRow);

                    _isDirty = true;
                }
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.Error, ex.Source, "Allowances import argument null error", ex.Message);
            }

            return true;
        }

        /// <summary>
        /// Adds an "Allowances" heading and a three-column table to the given section: the widths
        /// are 2.5, 12 and 3.5 cm, for 18 cm in all. There is one line per row of _ItemTable, then
        /// a total line.
        /// </summary>
        public void PrintToPdf(MigraDoc.DocumentObjectModel.Section sectEmp)
        {
            var _p = sectEmp.AddParagraph();
            _p.AddFormattedText("Allowances", MigraDoc.DocumentObjectModel.TextFormat.Bold).Font.Size = 12;
            _p.AddLineBreak();

            // table
            MigraDoc.DocumentObjectModel.Tables.Table tableMisc = sectEmp.AddTable();
            tableMisc.Style = "Table";
            tableMisc.Borders.Color = PDFSetStyles.TableBorder;
            tableMisc.Borders.Width = MigraDoc.DocumentObjectModel.Unit.FromPoint(0.25);
            tableMisc.Borders.Left.Width = MigraDoc.DocumentObjectModel.Unit.FromPoint(0.5);
            tableMisc.Borders.Right.Width = MigraDoc.DocumentObjectModel.Unit.FromPoint(0.5);
            tableMisc.Rows.LeftIndent = MigraDoc.DocumentObjectModel.Unit.FromPoint(0);

            MigraDoc.DocumentObjectModel.Tables.Column column = tableMisc.AddColumn("2.5cm");
            column.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;

            column = tableMisc.AddColumn("12cm");
            column.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;

            column = tableMisc.AddColumn("3.5cm");
            column.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;

            MigraDoc.DocumentObjectModel.Tables.Row row = tableMisc.AddRow();
            // HeadingFormat marks this as a heading row, which MigraDoc repeats at the top of each
            // page the table spans.
            row.HeadingFormat = true;
            row.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;
            row.Format.Font.Bold = true;
            row.Shading.Color = PDFSetStyles.TableBlue;

            row.Cells[0].AddParagraph("Date");
            row.Cells[0].Format.Font.Bold = true;
            row.Cells[0].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
            row.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Bottom;

            row.Cells[1].AddParagraph("Description");
            row.Cells[1].Format.Font.Bold = true;
            row.Cells[1].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
            row.Cells[1].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Bottom;

            row.Cells[2].AddParagraph("Amount");
            row.Cells[2].Format.Font.Bold = true;
            row.Cells[2].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
            row.Cells[2].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Bottom;

            tableMisc.SetEdge(0, 0, 2, 0, MigraDoc.DocumentObjectModel.Tables.Edge.Box, MigraDoc.DocumentObjectModel.BorderStyle.Single, 0.75, MigraDoc.DocumentObjectModel.Color.Empty);

            if (_ItemTable.Rows.Count > 0)
            {
                for (int i = 0; i < _ItemTable.Rows.Count; i++)
                {
                    DateTime recDate = _ItemTable.Rows[i].Field<DateTime>("Date");
                    decimal recValue = _ItemTable.Rows[i].Field<decimal>("Amount");

                    row = tableMisc.AddRow();
                    row.TopPadding = 1.5;

                    row.Cells[0].Shading.Color = PDFSetStyles.TableGray;
                    row.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
                    // The date uses the current culture's short date format.
                    row.Cells[0].AddParagraph(recDate.ToShortDateString());

                    row.Cells[1].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
                    row.Cells[1].AddParagraph(DataHelper.DecodeString(_ItemTable.Rows[i]["Description"].ToString()));

                    row.Cells[2].Shading.Color = PDFSetStyles.TableGray;
                    // N2 gives two decimals and group separators, so 1234.5 prints as 1,234.50
                    // under a culture with comma grouping.
                    row.Cells[2].AddParagraph(recValue.ToString("N2"));
                }
            }

            // The total line is added even when there are no rows, and then shows 0.00. It shows
            // _TotalAmount as it stood after the last SetTotals call.
            row = tableMisc.AddRow();
            row.TopPadding = 1.5;
            row.Format.Font.Bold = true;
            row.Cells[0].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
            row.Cells[0].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
            row.Cells[0].AddParagraph("Total");

            row.Cells[1].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
            row.Cells[1].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[1].AddParagraph("");

            row.Cells[2].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[2].AddParagraph(_TotalAmount.ToString("N2"));

            // An empty paragraph leaves space after the table for whatever is added to the section
            // next.
            sectEmp.AddParagraph("");
        }
    }
}
