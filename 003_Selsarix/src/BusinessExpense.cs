/*
 * Keeps a profile's business-expense entries and moves them between three forms: the transaction
 * rows in tList.rmList, the editable _ItemTable, and XML or PDF output. ConvertTransactionsToTable
 * and ConvertTransactionsFromTable map the rows both ways, matching them by ID. Text1 holds the
 * encoded Description, Value1 holds AmountPaid, and Date holds DateCreated as yyyyMMdd.
 * SetRowValues fills an item row from one named XML node, ExportLocalXML writes the items, and
 * TX15Import adds a single transaction row from date, description and amount elements. The table
 * event handlers mark the workpaper dirty and keep _TotalAmount current for PrintToPdf.
 */
using System;
using System.Data;
using System.Xml;
using GalvaRo.Framework.Library;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;

namespace Selsarix
{
    /// <summary>
    /// Workpaper of dated business-expense entries kept in _ItemTable (ID, Del, DateCreated,
    /// Description, AmountPaid), mirrored to the transaction rows in tList.rmList, with a running
    /// total in _TotalAmount.
    /// </summary>
    internal class BusinessExpense : TableItemBase
    {
        /// <summary>
        /// Recomputed by SetTotals after GetData and on every row change and new row.
        /// </summary>
        private decimal _TotalAmount;

        public decimal TotalAmount
        {
            get { return _TotalAmount; }
        }

        public BusinessExpense(string strProfileID, string strDisplayName)
            : base(strProfileID, strDisplayName)
        {
            _WorkpaperType = "Business Expenses";
        }

        /// <summary>
        /// Wraps base load errors under a BusinessExpense message, falls back to a default display
        /// name when it is empty, then recomputes the total from the loaded rows.
        /// </summary>
        public override void GetData()
        {
            try
            {
                base.GetData();
            }
            catch (TXDataException ex)
            {
                // Keeps the original severity and source and replaces only the title.
                throw new TXDataException(ex.Severity, ex.Source, "BusinessExpense getdata error", ex.Message);
            }
            if (_DisplayName == "")
            { _DisplayName = "Business Expenses"; }

            SetTotals();
        }

        protected override void ConvertTransactionsToTable()
        {
            // The table is rebuilt from scratch. Del is not copied, so each rebuilt row takes the
            // column default of false.
            _ItemTable.Clear();
            if (tList.rmList.Rows.Count > 0)
            {
                // The stored date is split by position: the first four characters are the year,
                // the next two the month and the last two the day. A part that does not parse
                // becomes 0, and the DateTime constructor then throws.
                int intDate = 0;
                int intMonth = 0;
                int intYear = 1;
                for (int i = 0; i < tList.rmList.Rows.Count; i++)
                {
                    DataRow tempRow = _ItemTable.NewRow();
                    tempRow.SetField<string>("ID", tList.rmList.Rows[i].Field<string>("ID"));
                    tempRow.SetField<string>("Description", DataHelper.DecodeString(tList.rmList.Rows[i].Field<string>("Text1")));
                    tempRow.SetField<decimal>("AmountPaid", tList.rmList.Rows[i].Field<decimal>("Value1"));
                    // A null Date, or one that is not exactly eight characters, gives today's date
                    // instead.
                    if (tList.rmList.Rows[i].Field<string>("Date") != null)
                    {
                        string strDate = tList.rmList.Rows[i].Field<string>("Date");
                        if (strDate.Length == 8)
                        {
                            int.TryParse(strDate.Substring(0, 4), out intYear);
                            int.TryParse(strDate.Substring(4, 2), out intMonth);
                            int.TryParse(strDate.Substring(6, 2), out intDate);
                            tempRow.SetField<DateTime>("DateCreated", new DateTime(intYear, intMonth, intDate));
                        }
                        else
                        { tempRow.SetField<DateTime>("DateCreated", DateTime.Today.Date); }
                    }
                    else
                    { tempRow.SetField<DateTime>("DateCreated", DateTime.Today.Date); }

                    _ItemTable.Rows.Add(tempRow);
                }
            }
        }

        protected override void ConvertTransactionsFromTable()
        {
            // After the base conversion, each item is looked up by ID in rmList; j ends at the
            // match or at Count when there is none.
            base.ConvertTransactionsFromTable();

            if (_ItemTable.Rows.Count > 0)
            {
                int j = 0;

                for (int i = 0; i < _ItemTable.Rows.Count; i++)
                {
                    j = 0;
                    while (j < tList.rmList.Rows.Count)
                    {
                        if (tList.rmList.Rows[j].Field<string>("ID") == _ItemTable.Rows[i].Field<string>("ID"))
                        { break; }
                        else
                        { j++; }
                    }// we've found it - no more loop needed

                    // j below Count means a match, whose fields are overwritten. j equal to Count
                    // means the item is new and gets a fresh transaction row.
                    if (j < tList.rmList.Rows.Count)
                    {
                        // Writes the date back as yyyyMMdd, the same form
                        // ConvertTransactionsToTable reads.
                        tList.rmList.Rows[j].SetField<string>("Date", _ItemTable.Rows[i].Field<DateTime>("DateCreated").ToString("yyyyMMdd"));
                        tList.rmList.Rows[j].SetField<string>("Text1", DataHelper.EncodeString(_ItemTable.Rows[i].Field<string>("Description")));
                        tList.rmList.Rows[j].SetField<decimal>("Value1", _ItemTable.Rows[i].Field<decimal>("AmountPaid"));
                        // Only the Del flag is copied here; the row itself stays in rmList.
                        tList.rmList.Rows[j].SetField<bool>("Del", _ItemTable.Rows[i].Field<bool>("Del"));  // deletion
                    }
                    else
                    // new row to add
                    {
                        DataRow newRow = TransactionDataHelper.NewTransactionRow(tList.rmList);
                        newRow.SetField<string>("ID", _ItemTable.Rows[i].Field<string>("ID"));
                        // A new row is linked both to this workpaper item and to the profile.
                        newRow.SetField<string>("ProfileDataID", _Item.ID);
                        newRow.SetField<string>("ProfileID", _ProfileID);
                        newRow.SetField<string>("Text1", DataHelper.EncodeString(_ItemTable.Rows[i].Field<string>("Description")));
                        newRow.SetField<string>("Date", _ItemTable.Rows[i].Field<DateTime>("DateCreated").ToString("yyyyMMdd"));
                        newRow.SetField<decimal>("Value1", _ItemTable.Rows[i].Field<decimal>("AmountPaid"));
                        newRow.SetField<bool>("Del", _ItemTable.Rows[i].Field<bool>("Del"));  // deletion
                        tList.rmList.Rows.Add(newRow);
                    }
                }
            }
        }

        /// <summary>
        /// A node name not listed below leaves the row unchanged. Del has no case, so it keeps its
        /// default.
        /// </summary>
        protected override DataRow SetRowValues(string strNodeName, string strNodeValue, DataRow row)
        {
            DateTime dtX;
            decimal decX;

            switch (strNodeName)
            {
                case "ID":
                    row["ID"] = strNodeValue;
                    break;
                case "DateCreated":
                    // DateTime.TryParse uses the current culture; a value it cannot read falls
                    // back to the profile's start date.
                    dtX = _Profile.StartDate;
                    if (DateTime.TryParse(strNodeValue, out dtX))
                    { row["DateCreated"] = dtX; }
                    else
                    { row["DateCreated"] = _Profile.StartDate; }
                    break;
                case "Description":
                    // Decoded here, while ExportLocalXML encodes it, so an export and a re-read
                    // give back the same text.
                    row["Description"] = DataHelper.DecodeString(strNodeValue);
                    break;
                case "AmountPaid":
                    decX = 0;
                    // An amount that does not parse is stored as 0.
                    if (decimal.TryParse(strNodeValue, out decX))
                    { row["AmountPaid"] = decX; }
                    else
                    { row["AmountPaid"] = 0; }
                    break;
            }

            return row;
        }

        protected override DataTable GetEmptyTable()
        {
            DataTable tempTable = new DataTable("Data");
            DataColumn col = new DataColumn("ID", System.Type.GetType("System.String"));
            // ID is the primary key with default "1"; TableNewRow replaces it with a GUID only
            // while _isSet is true, otherwise the row keeps "1".
            col.DefaultValue = "1";
            tempTable.Columns.Add(col);
            col = new DataColumn("Del", System.Type.GetType("System.Boolean"));
            col.DefaultValue = false;
            tempTable.Columns.Add(col);
            col = new DataColumn("DateCreated", typeof(DateTime));
            tempTable.Columns.Add(col);
            col = new DataColumn("Description", System.Type.GetType("System.String"));
            tempTable.Columns.Add(col);
            col = new DataColumn("AmountPaid", System.Type.GetType("System.Decimal"));
            tempTable.Columns.Add(col);
            DataColumn[] PrimaryKeyColumns = new DataColumn[1];
            PrimaryKeyColumns[0] = tempTable.Columns["ID"];
            tempTable.PrimaryKey = PrimaryKeyColumns;
            this.SetTableHandlers(tempTable);

            return tempTable;
        }

        public void ExportLocalXML(XmlTextWriter xwriter)
        {
            try
            {
                // Nothing is written when there are no rows, not even an empty Business_Expenses
                // element. The plural name is the one the profile import looks for.
                if (_ItemTable.Rows.Count > 0)
                {
                    xwriter.WriteStartElement("Business_Expenses");
                    for (int i = 0; i < _ItemTable.Rows.Count; i++)
                    {
                        xwriter.WriteStartElement("Item");
                        xwriter.WriteElementString("ID", _ItemTable.Rows[i]["ID"].ToString());
                        // Written with DateTime.ToString in the current culture; SetRowValues
                        // reads it back with DateTime.TryParse in the same culture.
                        xwriter.WriteElementString("DateCreated", _ItemTable.Rows[i]["DateCreated"].ToString());
                        xwriter.WriteElementString("Description", DataHelper.EncodeString(_ItemTable.Rows[i]["Description"].ToString()));
                        xwriter.WriteElementString("AmountPaid", _ItemTable.Rows[i]["AmountPaid"].ToString());
                        xwriter.WriteEndElement();
                    }
                    xwriter.WriteEndElement();
                }
            }
            catch (Exception ex)
            {
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Severe, ex.Source, "BusinessExpense XML compile error", ex.Message);
            }
        }

        protected override void TableRowChanged(object sender, DataRowChangeEventArgs e)
        {
            DataRow x_row;

            x_row = e.Row;

            // Changes made while _isSet is false, such as loading, neither mark the workpaper
            // dirty nor update the total.
            if (_isSet)
            {
                _isDirty = true;
                SetTotals();
            }

        }

       protected override void TableNewRow(object sender, DataTableNewRowEventArgs e)
        {
            DataRow x_row;
            x_row = e.Row;

            if (_isSet)
            {
                try
                {
                    // A fresh GUID keeps new rows from clashing on the ID primary key.
                    x_row.SetField<string>("ID", Guid.NewGuid().ToString());
                    x_row.SetField<DateTime>("DateCreated", _Profile.StartDate);
                    x_row.SetField<string>("Description", "[Enter Description]");
                    // Written as an int into the decimal AmountPaid column.
                    x_row.SetField<int>("AmountPaid", 0);
                }
                catch (Exception ex)
                {
                    throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Severe, ex.Source, "BusinessExpense new row error", ex.Message);
                }
            }
            // Runs even when _isSet is false. NewRow raises this event before the row is added, so
            // the new row is not yet in the sum.
            SetTotals();
        }

        /// <summary>
        /// Sums AmountPaid over every row, including rows flagged Del. A value that does not parse
        /// counts as 0, so null amounts add nothing.
        /// </summary>
        protected override void SetTotals()
        {
            // total amount
            _TotalAmount = 0;
            int i;
            decimal x = 0;
            for (i = 0; i < _ItemTable.Rows.Count; i++)
            {
                if (!decimal.TryParse(_ItemTable.Rows[i]["AmountPaid"].ToString(), out x))
                { x = 0; }

                _TotalAmount += x;
            }
        }

        public bool TX15Import(XmlReader xr)
        {
            string strX;
            DateTime dtX;
            decimal decX = 0;

            try
            {
                // A null reader adds nothing, and the method still returns true.
                if (xr != null)
                {
                    DataRow newRow = TransactionDataHelper.NewTransactionRow(tList.rmList);
                    // The first test keeps the loop going when ReadElementContentAsString has
                    // already moved onto the next wanted element, so that element is not skipped
                    // by Read. The loop consumes the reader to its end, and repeated elements
                    // overwrite the same row, so the last value of each wins.
                    while ((xr.NodeType == XmlNodeType.Element && (xr.Name == "date" || xr.Name == "description" || xr.Name == "amount")) || xr.Read())
                    {
                        switch (xr.NodeType)
                        {
                            case XmlNodeType.Element:
                                switch (xr.Name)
                                {
                                    case "date":
                                        strX = xr.ReadElementContentAsString();
                                        // Only a ten-character value is parsed, such as a
                                        // yyyy-MM-dd or dd/MM/yyyy form. Anything else, or a value
                                        // that fails to parse, becomes the profile's start date.
                                        if (strX.Length == 10)
                                        {
                                            if (DateTime.TryParse(strX, out dtX))
                                            { newRow.SetField<string>("Date", dtX.ToString("yyyyMMdd")); }
                                            else
                                            { newRow.SetField<string>("Date", _Profile.StartDate.ToString("yyyyMMdd")); }
                                        }
                                        else
                                        { newRow.SetField<string>("Date", _Profile.StartDate.ToString("yyyyMMdd")); }
                                        break;
                                    case "description":
                                        strX = xr.ReadElementContentAsString();
                                        newRow.SetField<string>("Text1", strX);
                                        break;
                                    case "amount":
                                        strX = xr.ReadElementContentAsString();
                                        decX = 0;
                                        // An amount that does not parse is stored as 0.
                                        if (decimal.TryParse(strX, out decX))
                                        { newRow.SetField<decimal>("Value1", decX); }
                                        else
                                        { newRow.SetField<decimal>("Value1", 0); }

                                        break;
                                    default:
                                        break;
                                }
                                break;
                        }
                    }
                    // Identity and links are set only after reading. The row goes into rmList
                    // only, not into _ItemTable.
                    newRow.SetField<string>("ID", Guid.NewGuid().ToString());
                    newRow.SetField<string>("ProfileID", _ProfileID);
                    newRow.SetField<string>("ProfileDataID", _Item.ID);
                    tList.rmList.Rows.Add(newRow);
                    _isDirty = true;
                }
            }
            catch (Exception ex)
            {
                // Every failure is reported under this one title, whatever its cause.
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Severe, ex.Source, "BusinessExpense import argument null error", ex.Message);
            }
            return true;
        }

        /// <summary>
        /// Renders a Date, Description and Amount Paid table followed by a Total row. The total comes
        /// from _TotalAmount as last computed, not from the rows printed here.
        /// </summary>
        public void PrintToPdf(Section sectEmp)
        {
            Table table;
            Paragraph paragraph = sectEmp.AddParagraph();
            paragraph.AddFormattedText("Business Expenses", TextFormat.Bold).Font.Size = Unit.FromPoint(12);
            paragraph.AddLineBreak(); // space
            table = sectEmp.AddTable();

            table.Style = "Table";
            // table settings
            table.Borders.Color = PDFSetStyles.TableBorder;
            table.Borders.Width = 0.25;
            table.Borders.Left.Width = 0.5;
            table.Borders.Right.Width = 0.5;
            table.Rows.LeftIndent = 0;

            Column column;
            // Three columns: 2.5 cm for the date, 12 cm for the description and 3.5 cm for the
            // amount.
            column = table.AddColumn("2.5cm");
            column.Format.Alignment = ParagraphAlignment.Right;
            column = table.AddColumn("12cm");
            column.Format.Alignment = ParagraphAlignment.Right;
            column = table.AddColumn("3.5cm");
            column.Format.Alignment = ParagraphAlignment.Right;

            Row row;
            row = table.AddRow();
            // HeadingFormat makes MigraDoc repeat this header row at the top of each page the
            // table spans.
            row.HeadingFormat = true;
            row.Format.Alignment = ParagraphAlignment.Center;
            row.Format.Font.Bold = true;
            row.Format.Font.Size = 10;
            row.Shading.Color = PDFSetStyles.TableBlue;

            row.Cells[0].AddParagraph("Date");
            row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[0].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[0].Format.Font.Bold = true;
            row.Cells[1].AddParagraph("Description");
            row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[1].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[1].Format.Font.Bold = true;
            row.Cells[2].AddParagraph("Amount Paid");
            row.Cells[2].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[2].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[2].Format.Font.Bold = true;
            table.SetEdge(0, 0, 2, 0, Edge.Box, BorderStyle.Single, 0.75, Color.Empty);

            if (_ItemTable.Rows.Count > 0)
            {
                DateTime dtX;
                decimal decX;

                for (int i = 0; i < _ItemTable.Rows.Count; i++)
                {
                    // Both columns are read as typed values, so a row whose date or amount is null
                    // throws here.
                    dtX = _ItemTable.Rows[i].Field<DateTime>("DateCreated");
                    decX = _ItemTable.Rows[i].Field<decimal>("AmountPaid");
                    row = table.AddRow();

                    row.Format.Font.Size = 10;
                    row.Format.Font.Bold = false;
                    row.TopPadding = 1.5;
                    row.Cells[0].Shading.Color = PDFSetStyles.TableGray;
                    row.Cells[0].VerticalAlignment = VerticalAlignment.Center;
                    row.Cells[0].AddParagraph(dtX.ToShortDateString());
                    row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
                    row.Cells[1].AddParagraph(DataHelper.DecodeString(_ItemTable.Rows[i]["Description"].ToString()));
                    row.Cells[2].Format.Alignment = ParagraphAlignment.Right;
                    row.Cells[2].Shading.Color = PDFSetStyles.TableGray;
                    // N2 gives thousands separators and two decimals; for example, 1234.5 prints
                    // as 1,234.50 in an English culture.
                    row.Cells[2].AddParagraph(decX.ToString("N2"));
                }
            }
            // The Total row is added even when there are no items, and it then shows _TotalAmount.
            row = table.AddRow();
            row.TopPadding = 1.5;
            row.Format.Font.Size = 10;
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
            row.Cells[2].Format.Alignment = ParagraphAlignment.Right;
            // The empty paragraph leaves space between the table and whatever the section adds
            // next.
            sectEmp.AddParagraph("");
        }

    }
}
