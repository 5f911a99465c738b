/*
 * Holds a profile's tax-related expense items and moves them between three forms: transaction rows
 * in tList.rmList, the editable _ItemTable, and XML. ConvertTransactionsToTable fills the item
 * table from the transactions, and ConvertTransactionsFromTable writes edits, deletions and new
 * rows back, matching them by ID. Row events on the item table keep ShareAmount equal to
 * ShareExpenses percent of AmountPaid and refresh two totals, which PrintToPdf prints below the
 * item rows. TX15Import adds one transaction from an older XML layout, and each XML writer emits
 * an Item element with the same six child elements.
 */
using System;
using System.Xml;
using System.Data;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.IO;
using Shapes = MigraDocCore.DocumentObjectModel.Shapes;
using MigraDocCore.DocumentObjectModel.Tables;
using GalvaRo.Framework.Library;

namespace Selsarix
{
    /// <summary>
    /// Works on the inherited _ItemTable, tList.rmList, _Profile, _Item and the _isSet and _isDirty
    /// flags. Columns map between the two tables as Text1 to Description, Value1 to AmountPaid,
    /// Value2 to ShareAmount and Percent1 to ShareExpenses, and Date is kept as yyyyMMdd text on
    /// the transaction side.
    /// </summary>
    class TaxRelatedExpenses : TableItemBase
    {

        #region "Properties"
        /// <summary>
        /// Sum of AmountPaid over all item rows, rebuilt from zero by SetTotals. A value assigned
        /// through the setter lasts only until the next SetTotals call.
        /// </summary>
        private decimal _TotalAmount;
        public decimal TotalAmount
        {
            get { return _TotalAmount; }
            set { _TotalAmount = value; }
        }

        /// <summary>
        /// Sum of ShareAmount over all item rows, also rebuilt by SetTotals.
        /// </summary>
        private decimal _TotalShareAmount;
        public decimal TotalShareAmount
        {
            get { return _TotalShareAmount; }
            set { _TotalShareAmount = value; }
        }

        #endregion

        #region "Constructors"

        /// <summary>
        /// Each constructor sets the workpaper type and the display name to the same fixed text.
        /// </summary>
        public TaxRelatedExpenses() : base() { _WorkpaperType = "Tax Related Expenses"; _DisplayName = "Tax Related Expenses"; }
        public TaxRelatedExpenses(string strProfileID) : base(strProfileID) { _WorkpaperType = "Tax Related Expenses";_DisplayName = "Tax Related Expenses"; }

        /// <summary>
        /// strDisplayName is passed to the base constructor, but _DisplayName is then reset to the
        /// fixed text.
        /// </summary>
        public TaxRelatedExpenses(string strProfileID, string strDisplayName)
            : base(strProfileID, strDisplayName)
        {
            _WorkpaperType = "Tax Related Expenses";
            _DisplayName = "Tax Related Expenses";
        }
        #endregion

        #region Protected Local IO routines
        protected override void ConvertTransactionsToTable()
        {
            // Clearing first keeps the table a mirror of the current transactions; with no
            // transactions it stays empty.
            _ItemTable.Clear();
            if (tList.rmList.Rows.Count > 0)
            {
                int intDay = 1;
                int intMonth = 1;
                int intYear = 1;
                for (int i = 0; i < tList.rmList.Rows.Count; i++)
                {
                    // Descriptions are decoded here and encoded again when written back, so the
                    // item table holds plain text.
                    DataRow drNew = _ItemTable.NewRow();
                    drNew.SetField<String>("ID", tList.rmList.Rows[i].Field<String>("ID"));
                    drNew.SetField<String>("Description", DataHelper.DecodeString(tList.rmList.Rows[i].Field<String>("Text1")));
                    drNew.SetField<decimal>("AmountPaid", tList.rmList.Rows[i].Field<decimal>("Value1"));
                    drNew.SetField<decimal>("ShareAmount", tList.rmList.Rows[i].Field<decimal>("Value2"));
                    drNew.SetField<decimal>("ShareExpenses", tList.rmList.Rows[i].Field<decimal>("Percent1"));


                    // Transaction dates are yyyyMMdd strings; for example "20150701" splits into
                    // year 2015, month 7, day 1. A null date, or one that is not exactly eight
                    // characters long, is shown as today's date.
                    if (tList.rmList.Rows[i].Field<string>("Date") != null)
                    {
                        string strTemp1 = tList.rmList.Rows[i].Field<string>("Date");
                        if (strTemp1.Length == 8)
                        {
                            int.TryParse(strTemp1.Substring(0, 4), out intYear);
                            int.TryParse(strTemp1.Substring(4, 2), out intMonth);
                            int.TryParse(strTemp1.Substring(6, 2), out intDay);
                            drNew.SetField<DateTime>("Date", new DateTime(intYear, intMonth, intDay));

                        }
                        else { drNew.SetField<DateTime>("Date", DateTime.Today.Date); }
                    }
                    else { drNew.SetField<DateTime>("Date", DateTime.Today.Date); }

                    _ItemTable.Rows.Add(drNew);
                }
            }
        }

        protected override void ConvertTransactionsFromTable()
        {
            // The base conversion runs before the ID-matched merge below.
            base.ConvertTransactionsFromTable();
            if (_ItemTable.Rows.Count > 0)
            {
                int i = 0;
                // For each item row, a linear search looks for the transaction with the same ID.
                // When none matches, the inner loop ends with i equal to the transaction count,
                // which selects the add branch.
                for (int j = 0; j < _ItemTable.Rows.Count; j++) //main loop
                {
                    for (i = 0; i < tList.rmList.Rows.Count; i++)
                    {
                        if (tList.rmList.Rows[i].Field<String>("ID") == _ItemTable.Rows[j].Field<String>("ID"))
                        {
                            break;
                        }
                    }
                    if (i < tList.rmList.Rows.Count) //edit row
                    {
                        // A deleted item only flags its transaction with Del; the transaction's
                        // other fields keep their old values.
                        if (_ItemTable.Rows[j].Field<bool>("Del"))
                        {
                            tList.rmList.Rows[i].SetField<bool>("Del", true);
                        }
                        else
                        {
                            // Dates are written back as yyyyMMdd text, the form
                            // ConvertTransactionsToTable reads; for example 1 July 2015 becomes
                            // "20150701".
                            tList.rmList.Rows[i].SetField<string>("Date", _ItemTable.Rows[j].Field<DateTime>("Date").ToString("yyyyMMdd"));
                            tList.rmList.Rows[i].SetField<string>("Text1", DataHelper.EncodeString(_ItemTable.Rows[j].Field<String>("Description")));
                            tList.rmList.Rows[i].SetField<decimal>("Value1", _ItemTable.Rows[j].Field<decimal>("AmountPaid"));
                            tList.rmList.Rows[i].SetField<decimal>("Value2", _ItemTable.Rows[j].Field<decimal>("ShareAmount"));
                            tList.rmList.Rows[i].SetField<decimal>("Percent1", _ItemTable.Rows[j].Field<decimal>("ShareExpenses"));
                            tList.rmList.Rows[i].SetField<bool>("Del", _ItemTable.Rows[j].Field<bool>("Del"));
                        }
                    }
                    else //add row
                    {
                        // An item whose ID has no transaction becomes a new transaction, tied to
                        // this workpaper item through ProfileDataID and to the profile through
                        // ProfileID. The item's ID is kept as the transaction ID so that later
                        // merges find the match.
                        DataRow drNewTransRow = TransactionDataHelper.NewTransactionRow(tList.rmList);
                        drNewTransRow.SetField<string>("ID", _ItemTable.Rows[j].Field<string>("ID"));
                        drNewTransRow.SetField<String>("ProfileDataID", _Item.ID);
                        drNewTransRow.SetField<String>("ProfileID", _ProfileID);
                        drNewTransRow.SetField<String>("Text1", DataHelper.EncodeString(_ItemTable.Rows[j].Field<String>("Description")));
                        drNewTransRow.SetField<string>("Date", _ItemTable.Rows[j].Field<DateTime>("Date").ToString("yyyyMMdd"));
                        drNewTransRow.SetField<decimal>("Value1", _ItemTable.Rows[j].Field<decimal>("AmountPaid"));
                        drNewTransRow.SetField<decimal>("Value2", _ItemTable.Rows[j].Field<decimal>("ShareAmount"));
                        drNewTransRow.SetField<decimal>("Percent1", _ItemTable.Rows[j].Field<decimal>("ShareExpenses"));
                        drNewTransRow.SetField<bool>("Del", _ItemTable.Rows[j].Field<bool>("Del"));
                        tList.rmList.Rows.Add(drNewTransRow);

                    }
                }

            }
        }

        /// <summary>
        /// Fills one item-table column from an XML child element of the same name; any other name
        /// leaves the row unchanged. Dates that fail to parse fall back to the profile start date,
        /// and numbers that fail to parse fall back to 0.
        /// </summary>
        protected override DataRow SetRowValues(string strNodeName, string strNodeValue, DataRow row)
        {
            DateTime intDT;
            decimal intValue;
            decimal intAmount;
            decimal intShareAmount;

            switch (strNodeName)
            {
                case "ID":
                    row["ID"] = strNodeValue; break;
                // The date is parsed with DateTime.TryParse in the current culture, which matches
                // the default DateTime text the XML writers produce.
                case "Date":
                    intDT = _Profile.StartDate;
                    // TryParse overwrites intDT even when it fails, so the fallback value is taken
                    // from _Profile.StartDate directly.
                    if (!DateTime.TryParse(strNodeValue, out intDT))
                    {
                        row["Date"] = _Profile.StartDate;
                    }
                    else { row["Date"] = intDT; }
                    break;
                case "Description":
                    row["Description"] = DataHelper.DecodeString(strNodeValue);
                    break;
                case "ShareExpenses":
                    intValue = 0;
                    if (decimal.TryParse(strNodeValue, out intValue))
                    { row["ShareExpenses"] = intValue; }
                    else
                    { row["ShareExpenses"] = 0; }
                    break;
                case "AmountPaid":
                    intAmount = 0;
                    if (decimal.TryParse(strNodeValue, out intAmount))
                    { row["AmountPaid"] = intAmount; }
                    else { row["AmountPaid"] = 0; }
                    break;
                case "ShareAmount":
                    intShareAmount = 0;
                    if (decimal.TryParse(strNodeValue, out intShareAmount))
                    { row["ShareAmount"] = intShareAmount; }
                    else
                    { row["ShareAmount"] = 0; }
                    break;

            }
            return row;
        }

        /// <summary>
        /// Builds the item table's columns. ID is the primary key, so adding two rows with the same
        /// ID throws. Its default of "1" is replaced by a GUID in TableNewRow while _isSet is true.
        /// Date is typed as DateTime, so rows sort by date.
        /// </summary>
        protected override DataTable GetEmptyTable()
        {
            DataTable dt = new DataTable("Data");
            // add column with date type for sorting and such, text will be too hard.
            DataColumn column = new DataColumn("ID", System.Type.GetType("System.String"));
            column.DefaultValue = "1";
            dt.Columns.Add(column);
            column = new DataColumn("Del", System.Type.GetType("System.Boolean"));
            column.DefaultValue = false;
            dt.Columns.Add(column);
            column = new DataColumn("Date", typeof(DateTime));
            dt.Columns.Add(column);
            column = new DataColumn("Description", System.Type.GetType("System.String"));
            dt.Columns.Add(column);
            column = new DataColumn("ShareExpenses", System.Type.GetType("System.Decimal"));
            dt.Columns.Add(column);
            column = new DataColumn("AmountPaid", System.Type.GetType("System.Decimal"));
            dt.Columns.Add(column);
            column = new DataColumn("ShareAmount", System.Type.GetType("System.Decimal"));
            dt.Columns.Add(column);

            DataColumn[] PrimaryKey = new DataColumn[1];
            PrimaryKey[0] = dt.Columns["ID"];
            dt.PrimaryKey = PrimaryKey;
            // SetTableHandlers receives the table only after its columns and key are in place.
            SetTableHandlers(dt);
            return dt;
        }

        /// <summary>
        /// Writes one item row as an Item element. Del is not written, and Date uses the culture's
        /// default DateTime text, which SetRowValues parses back with DateTime.TryParse. Any writer
        /// error is rethrown as a critical TXDataException.
        /// </summary>
        protected override void WriteLocalXMLRow(XmlTextWriter xwriter, DataRow row)
        {
            try
            {
                xwriter.WriteStartElement("Item");
                xwriter.WriteElementString("ID", row["ID"].ToString());
                xwriter.WriteElementString("Date", row["Date"].ToString());
                xwriter.WriteElementString("Description", DataHelper.EncodeString(row["Description"].ToString()));
                xwriter.WriteElementString("ShareExpenses", row["ShareExpenses"].ToString());
                xwriter.WriteElementString("AmountPaid", row["AmountPaid"].ToString());
                xwriter.WriteElementString("ShareAmount", row["ShareAmount"].ToString());
                xwriter.WriteEndElement();
            }
            catch (Exception exp) { throw new TXDataException(ErrorSeverity.Critical, exp.Source, "TaxRelatedExpense XML compile argument error", exp.Message); }

        }

        /// <summary>
        /// Uses the same element layout as WriteLocalXMLRow but accepts any XmlWriter, and it
        /// returns the writer so calls can be chained.
        /// </summary>
        protected override XmlWriter CompileLocalXMLRow(XmlWriter xwriter, DataRow row)
        {
            try
            {
                xwriter.WriteStartElement("Item");
                xwriter.WriteElementString("ID", row["ID"].ToString());
                xwriter.WriteElementString("Date", row["Date"].ToString());
                xwriter.WriteElementString("Description", DataHelper.EncodeString(row["Description"].ToString()));
                xwriter.WriteElementString("ShareExpenses", row["ShareExpenses"].ToString());
                xwriter.WriteElementString("AmountPaid", row["AmountPaid"].ToString());
                xwriter.WriteElementString("ShareAmount", row["ShareAmount"].ToString());
                xwriter.WriteEndElement();
                return xwriter;
            }
            catch (Exception exp) { throw new TXDataException(ErrorSeverity.Critical, exp.Source, "TaxRelatedExpenses XML compile argument error", exp.Message); }

        }

        /// <summary>
        /// Every list entry must be a TaxRelatedStruct; any other type fails the foreach cast, and
        /// that failure is rethrown as TXDataException. The struct's strings are written without
        /// parsing, and each Item gets a new GUID, so writing the same list twice produces
        /// different IDs.
        /// </summary>
        protected override XmlWriter CompileLocalXMLStruct(XmlWriter xwriter, System.Collections.Generic.List<object> _List)
        {
            try
            {

                foreach (TaxRelatedStruct trstr in _List)
                {
                    xwriter.WriteStartElement("Item");
                    xwriter.WriteElementString("ID", System.Guid.NewGuid().ToString());
                    xwriter.WriteElementString("Date", trstr.Date);
                    xwriter.WriteElementString("Description", DataHelper.EncodeString(trstr.Description));
                    xwriter.WriteElementString("ShareExpenses", trstr.ShareExpenses);
                    xwriter.WriteElementString("AmountPaid", trstr.AmountPaid);
                    xwriter.WriteElementString("ShareAmount", trstr.ShareAmount);
                    xwriter.WriteEndElement();
                }
                return xwriter;
            }
            catch (Exception exp) { throw new TXDataException(ErrorSeverity.Critical, exp.Source, "TaxRelatedExpenses XML compile argument error", exp.Message); }
        }

        /// <summary>
        /// An empty item table writes nothing, not even the Tax_Related_Expenses wrapper. Otherwise
        /// every row, including rows flagged Del, is written inside that wrapper.
        /// </summary>
        public void ExportLocalXML(XmlTextWriter xwriter)
        {

            try
            {
                if (_ItemTable.Rows.Count > 0)
                {
                    xwriter.WriteStartElement("Tax_Related_Expenses");
                    for (int i = 0; i < _ItemTable.Rows.Count; i++)
                    {
                        xwriter.WriteStartElement("Item");
                        xwriter.WriteElementString("ID", _ItemTable.Rows[i]["ID"].ToString());
                        xwriter.WriteElementString("Date", _ItemTable.Rows[i]["Date"].ToString());
                        xwriter.WriteElementString("Description", DataHelper.EncodeString(_ItemTable.Rows[i]["Description"].ToString()));
                        xwriter.WriteElementString("ShareExpenses", _ItemTable.Rows[i]["ShareExpenses"].ToString());
                        xwriter.WriteElementString("AmountPaid", _ItemTable.Rows[i]["AmountPaid"].ToString());
                        xwriter.WriteElementString("ShareAmount", _ItemTable.Rows[i]["ShareAmount"].ToString());
                        xwriter.WriteEndElement();
                    }
                    xwriter.WriteEndElement();
                }

            }
            catch (Exception exp) { throw new TXDataException(ErrorSeverity.Critical, exp.Source, "TaxRelatedExpenses XML compile argument error", exp.Message); }
        }
        #endregion

        #region Protected Table Event handling

        /// <summary>
        /// Recomputes ShareAmount as ShareExpenses percent of AmountPaid; for example, a share of
        /// 50 and an amount of 200 give 100. A share above 100 is clamped to 100 in the row itself,
        /// and non-numeric or empty values count as 0.
        /// </summary>
        protected override void TableRowChanged(object sender, DataRowChangeEventArgs e)
        {
            DataRow dr = e.Row;
            if (_isSet)
            {
                decimal share;
                if (!decimal.TryParse(dr["ShareExpenses"].ToString(), out share))
                {
                    share = 0;
                }
                decimal tempAmt;
                if (!decimal.TryParse(dr["AmountPaid"].ToString(), out tempAmt))
                {
                    tempAmt = 0;
                }
                if (share > 100)
                {
                    share = 100;
                    dr.SetField<decimal>("ShareExpenses", 100);
                }
                // Setting ShareAmount raises this handler again. Clearing _isSet first makes that
                // nested call skip the recalculation and only refresh the totals. The clamp above
                // runs while _isSet is still true, so its nested call repeats the calculation once
                // with a share of 100.
                _isSet = false;
                try { dr.SetField<decimal>("ShareAmount", share * tempAmt / 100); }
                catch (Exception exp) { throw new TXDataException(ErrorSeverity.Critical, exp.Source, "TaxRelatedExpenses new row error", exp.Message); }
                _isSet = true;
                _isDirty = true;
            }
            // Totals are refreshed on every row change, including nested calls and changes made
            // while _isSet is false.
            SetTotals();
        }

        /// <summary>
        /// New rows get defaults only while _isSet is true: a fresh GUID, the profile start date,
        /// placeholder text, a 100 percent share and zero amounts.
        /// </summary>
        protected override void TableNewRow(object sender, DataTableNewRowEventArgs e)
        {
            DataRow dr = e.Row;
            if (_isSet)
            {
                try
                {
                    dr.SetField<string>("ID", System.Guid.NewGuid().ToString());
                    dr.SetField<DateTime>("Date", _Profile.StartDate);
                    dr.SetField<string>("Description", "[Enter Description]");
                    dr.SetField<int>("ShareExpenses", 100);
                    dr.SetField<int>("AmountPaid", 0);
                    dr.SetField<int>("ShareAmount", 0);
                }
                catch (Exception exp) { throw new TXDataException(ErrorSeverity.Critical, exp.Source, "TaxRelatedExpenses new row error", exp.Message); }
            }
            SetTotals();
        }

        /// <summary>
        /// Both totals are rebuilt over every row, including rows flagged Del. A value that does
        /// not parse as a decimal, such as DBNull, adds 0. For example, amounts of 200 and 50 with
        /// shares of 100 and 25 give totals of 250 and 125.
        /// </summary>
        protected override void SetTotals()
        {
            _TotalAmount = 0;
            _TotalShareAmount = 0;
            int i;
            decimal tmpAmt = 0;
            decimal tmpShAmt = 0;
            for (i = 0; i < _ItemTable.Rows.Count; i++)
            {
                if (!decimal.TryParse(_ItemTable.Rows[i]["AmountPaid"].ToString(), out tmpAmt))
                {
                    tmpAmt = 0;
                }
                _TotalAmount += tmpAmt;
            }
            for (i = 0; i < _ItemTable.Rows.Count; i++)
            {
                if (!decimal.TryParse(_ItemTable.Rows[i]["ShareAmount"].ToString(), out tmpShAmt))
                {
                    tmpShAmt = 0;
                }
                _TotalShareAmount += tmpShAmt;
            }
        }
        #endregion

        #region "Profile additions"
        /// <summary>
        /// Builds one transaction from the child elements of an older-format item, adds it to
        /// tList.rmList and marks the workpaper dirty. A null reader adds nothing and still returns
        /// true. Any failure while reading is rethrown as TXDataException.
        /// </summary>
        public bool TX15Import(System.Xml.XmlReader xr)
        {
            decimal decTemp = 0;
            decimal decTemp2 = 0;
            try
            {
                if (xr != null)
                {
                    DataRow drNewTransRow = TransactionDataHelper.NewTransactionRow(tList.rmList);
                    // ReadElementContentAsString leaves the reader on the node after the element,
                    // and that node may already be the next wanted element. The first half of the
                    // condition handles such a node without calling Read, which would skip it. The
                    // loop runs until the reader has no more nodes.
                    while ((xr.NodeType == System.Xml.XmlNodeType.Element && (xr.Name == "date" || xr.Name == "description"
                        || xr.Name == "share_percentage_expenses" || xr.Name == "amount_paid" || xr.Name == "share_expenses")) || xr.Read())
                    {
                        switch (xr.NodeType)
                        {
                            case System.Xml.XmlNodeType.Element:
                                switch (xr.Name)
                                {
                                    case "date":
                                        string strDate = xr.ReadElementContentAsString();
                                        // Only ten-character dates are parsed; for example
                                        // "2014-07-01" is stored as "20140701". Any other length,
                                        // or a value that fails to parse, stores the profile start
                                        // date instead.
                                        if (strDate.Length == 10)
                                        {
                                            DateTime dtTran;
                                            if (DateTime.TryParse(strDate, out dtTran))
                                            {
                                                drNewTransRow.SetField<string>("Date", dtTran.ToString("yyyyMMdd")); break;
                                            }
                                            else
                                            {
                                                drNewTransRow.SetField<string>("Date", _Profile.StartDate.ToString("yyyyMMdd")); break;
                                            }
                                        }
                                        else
                                        {
                                            drNewTransRow.SetField<string>("Date", _Profile.StartDate.ToString("yyyyMMdd")); break;
                                        }
                                    case "description":
                                        string strTemp = xr.ReadElementContentAsString();
                                        // The description is stored in Text1 exactly as read.
                                        drNewTransRow.SetField<string>("Text1", strTemp); break;
                                    case "share_percentage_expenses":
                                        string strTemp2 = xr.ReadElementContentAsString();
                                        decTemp2 = 100;
                                        // TryParse sets decTemp2 to 0 when it fails, so the
                                        // explicit 100 written here is what supplies the fallback
                                        // share.
                                        if (!decimal.TryParse(strTemp2, out decTemp2))
                                        {
                                            drNewTransRow.SetField<decimal>("Percent1", 100); break;
                                        }
                                        else
                                        {
                                            drNewTransRow.SetField<decimal>("Percent1", decTemp2);
                                        }
                                        break;
                                    case "amount_paid":
                                        string strTemp3 = xr.ReadElementContentAsString();
                                        decTemp = 0;
                                        // An amount that fails to parse is stored as 0.
                                        if (!decimal.TryParse(strTemp3, out decTemp))
                                        {
                                            drNewTransRow.SetField<decimal>("Value1", 0); break;
                                        }
                                        else
                                        {
                                            drNewTransRow.SetField<decimal>("Value1", decTemp);
                                        }
                                        break;
                                    // share_expenses carries the shared amount and maps to Value2,
                                    // while share_percentage_expenses maps to Percent1.
                                    case "share_expenses":
                                        string strTemp4 = xr.ReadElementContentAsString();
                                        decTemp = 0;
                                        if (!decimal.TryParse(strTemp4, out decTemp))
                                        {
                                            drNewTransRow.SetField<decimal>("Value2", 0); break;
                                        }
                                        else
                                        {
                                            drNewTransRow.SetField<decimal>("Value2", decTemp);
                                        }
                                        break;
                                }
                                break;
                        }
                    }
                    // ID and the ownership fields are set after the loop, so no source element can
                    // override them. The new GUID means that importing the same data twice adds
                    // two rows.
                    drNewTransRow.SetField<string>("ID", System.Guid.NewGuid().ToString());
                    drNewTransRow.SetField<String>("ProfileID", _ProfileID);
                    drNewTransRow.SetField<String>("ProfileDataID", _Item.ID);
                    tList.rmList.Rows.Add(drNewTransRow);
                    _isDirty = true;
                }
            }
            catch (Exception exp) { throw new TXDataException(ErrorSeverity.Critical, exp.Source, "TaxRelatedExpenses import argument null error", exp.Message); }
            return true;
        }



        /// <summary>
        /// Adds a bold heading, then a five-column table with a shaded header row, one row per item
        /// and a Total row.
        /// </summary>
        public void PrintToPdf(Section sectEmp)
        {
            Paragraph paragraph = sectEmp.AddParagraph();
            paragraph.AddFormattedText("Tax Related Expenses", TextFormat.Bold).Font.Size = 12;
            paragraph.AddLineBreak();
            Table table = sectEmp.AddTable();
            table.Style = "Table";
            table.Borders.Color = PDFSetStyles.TableBorder;
            table.Borders.Width = 0.25;
            table.Borders.Left.Width = 0.5;
            table.Borders.Right.Width = 0.5;
            table.Rows.LeftIndent = 0;

            Column column = table.AddColumn("2.5cm");
            column.Format.Alignment = ParagraphAlignment.Right;

            column = table.AddColumn("4cm");
            column.Format.Alignment = ParagraphAlignment.Right;

            column = table.AddColumn("2cm");
            column.Format.Alignment = ParagraphAlignment.Right;

            column = table.AddColumn("3.5cm");
            column.Format.Alignment = ParagraphAlignment.Right;

            column = table.AddColumn("3.5cm");
            column.Format.Alignment = ParagraphAlignment.Right;

            Row row = table.AddRow();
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
            row.Cells[2].AddParagraph("Share Expenses");
            row.Cells[2].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[2].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[2].Format.Font.Bold = true;
            row.Cells[3].AddParagraph("Amount");
            row.Cells[3].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[3].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[3].Format.Font.Bold = true;
            row.Cells[4].AddParagraph("Amount Share");
            row.Cells[4].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[4].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[4].Format.Font.Bold = true;

            table.SetEdge(0, 0, 2, 0, Edge.Box, BorderStyle.Single, 0.75, Color.Empty);
            if (_ItemTable.Rows.Count > 0)
            {

                for (int i = 0; i < _ItemTable.Rows.Count; i++)
                {
                    // Field<DateTime> and Field<decimal> throw on DBNull, so every printed row
                    // needs Date and all three numeric values set.
                    DateTime dTran = _ItemTable.Rows[i].Field<DateTime>("Date");
                    decimal decAmt = _ItemTable.Rows[i].Field<Decimal>("AmountPaid");
                    decimal decShAmt = _ItemTable.Rows[i].Field<Decimal>("ShareAmount");
                    decimal decShExp = _ItemTable.Rows[i].Field<Decimal>("ShareExpenses");

                    row = table.AddRow();
                    row.Format.Font.Size = 10;
                    row.Format.Font.Bold = false;
                    row.TopPadding = 1.5;

                    row.Cells[0].Shading.Color = PDFSetStyles.TableGray;
                    row.Cells[0].VerticalAlignment = VerticalAlignment.Center;
                    row.Cells[0].AddParagraph(dTran.ToShortDateString());
                    row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
                    row.Cells[1].AddParagraph(DataHelper.DecodeString(_ItemTable.Rows[i]["Description"].ToString()));
                    row.Cells[2].Format.Alignment = ParagraphAlignment.Right;
                    row.Cells[2].Shading.Color = PDFSetStyles.TableGray;
                    // The share percentage prints with four decimals and the amounts print with
                    // two.
                    row.Cells[2].AddParagraph(decShExp.ToString("N4"));
                    row.Cells[3].Format.Alignment = ParagraphAlignment.Right;
                    row.Cells[3].Shading.Color = PDFSetStyles.TableGray;
                    row.Cells[3].AddParagraph(decAmt.ToString("N2"));
                    row.Cells[4].Format.Alignment = ParagraphAlignment.Right;
                    row.Cells[4].AddParagraph(decShAmt.ToString("N2"));
                    row.Cells[4].Shading.Color = PDFSetStyles.TableGray;
                }

            }

            // The Total row prints _TotalAmount and _TotalShareAmount as SetTotals last computed
            // them; it does not re-sum the rows above.
            row = table.AddRow();
            row.TopPadding = 1.5;
            row.Format.Font.Size = 10;
            row.Format.Font.Bold = true;
            row.Cells[0].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[0].VerticalAlignment = VerticalAlignment.Center;
            row.Cells[0].AddParagraph("Total");
            row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[1].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[1].AddParagraph("");
            row.Cells[2].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[2].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[2].AddParagraph("");
            row.Cells[3].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[3].AddParagraph(_TotalAmount.ToString("N2"));
            row.Cells[3].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[4].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[4].AddParagraph(_TotalShareAmount.ToString("N2"));
            row.Cells[4].Format.Alignment = ParagraphAlignment.Right;


            // The empty paragraph leaves a gap after the table in the section.
            sectEmp.AddParagraph("");
        }
        #endregion
    }
}
