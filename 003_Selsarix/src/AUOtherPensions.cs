/*
 * Keeps a workpaper of pension entries in an editable DataTable and mirrors it to the generic
 * transaction list tList.rmList. Each entry has a date, payer name, payer type, amount, tax and
 * undeducted price, stored there in the Date, Text1, Text2 and Value1 to Value3 columns.
 * ConvertTransactionsToTable loads the table from the transaction rows, decoding text and turning
 * yyyyMMdd strings into dates. ConvertTransactionsFromTable writes edits back by matching rows on
 * ID and adds any row not yet present. Row events keep the dirty flag and three running totals
 * current, and the XML, TX15 import and PDF methods all work from the same table or transaction
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Xml;

using GalvaRo.Framework.Library;

using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;

namespace Selsarix
{
    /// <summary>
    /// Works through the TableItemBase hooks it overrides; the inherited fields _ItemTable, tList,
    /// _Item, _Profile, _ProfileID, _isSet and _isDirty are the state its methods share.
    /// </summary>
    class AUOtherPensions : TableItemBase
    {
        #region TaxPro properties

        /// <summary>
        /// Sum of the Amount column over every table row; SetTotals rebuilds it from zero, so a
        /// value written through the setter lasts only until the next SetTotals call.
        /// </summary>
        private decimal _TotalAmount;
        public decimal TotalAmount
        {
            get { return _TotalAmount; }
            set { _TotalAmount = value; }
        }

        /// <summary>
        /// Sum of the Tax column, rebuilt by SetTotals in the same way as the amount total.
        /// </summary>
        private decimal _TotalTax;
        public decimal TotalTax
        {
            get { return _TotalTax; }
            set { _TotalTax = value; }
        }

        /// <summary>
        /// Sum of the UndeductedPrice column, also rebuilt by SetTotals; PrintToPdf prints these
        /// three fields in its Total row.
        /// </summary>
        private decimal _TotalUndeductedPrice;
        public decimal TotalUndeductedPrice
        {
            get { return _TotalUndeductedPrice; }
            set { _TotalUndeductedPrice = value; }
        }

        #endregion

        #region Constructors...

        /// <summary>
        /// Each constructor sets the same fixed workpaper type and display name after the base
        /// constructor runs.
        /// </summary>
        public AUOtherPensions() : base()
        {
            _WorkpaperType = "AUOther Pensions";
            _DisplayName = "AUOther Pensions";
        }

        public AUOtherPensions(string strProfileID) : base(strProfileID)
        {
            _WorkpaperType = "AUOther Pensions";
            _DisplayName = "AUOther Pensions";
        }

        /// <summary>
        /// The strDisplayName argument reaches the base constructor, but _DisplayName is then
        /// reassigned to the fixed text below.
        /// </summary>
        public AUOtherPensions(string strProfileID, string strDisplayName)
            : base(strProfileID, strDisplayName)
        {
            _WorkpaperType = "AUOther Pensions";
            _DisplayName = "AUOther Pensions";
        }

        #endregion

        #region Methods...

        //Run after Initialisation - Load...
        public override void Postrequisites()
        {
            // Totals are summed after the base step so that they reflect whatever rows the base
            // step has left in _ItemTable.
            base.Postrequisites();

            SetTotals();
        }

        protected override void ConvertTransactionsToTable()
        {
            // Clearing first makes a reload replace rows rather than append them; since ID is the
            // primary key, re-adding an ID already in the table would throw a constraint
            // exception.
            _ItemTable.Clear();

            if (tList.rmList.Rows.Count > 0)
            {
                //Get year from date...
                int year = 1, month = 1, day = 1;

                //Write each row into data row for table...
                for (int i = 0; i < tList.rmList.Rows.Count; i++)
                {
                    // NewRow raises TableNewRow if that handler is attached; with _isSet true it
                    // fills in defaults, which the assignments below then overwrite.
                    DataRow newRow = _ItemTable.NewRow();

                    // Column mapping from transaction to table: Text1 is the payer name, Text2 the
                    // payer type, Value1 the amount, Value2 the tax and Value3 the undeducted
                    // price; both text columns are stored encoded and are decoded here.
                    newRow.SetField<string>("ID", tList.rmList.Rows[i].Field<string>("ID"));
                    newRow.SetField<string>("PayerName", DataHelper.DecodeString(tList.rmList.Rows[i].Field<string>("Text1")));
                    newRow.SetField<string>("PayerType", DataHelper.DecodeString(tList.rmList.Rows[i].Field<string>("Text2")));
                    newRow.SetField<decimal>("Amount", tList.rmList.Rows[i].Field<decimal>("Value1"));
                    newRow.SetField<decimal>("Tax", tList.rmList.Rows[i].Field<decimal>("Value2"));
                    newRow.SetField<decimal>("UndeductedPrice", tList.rmList.Rows[i].Field<decimal>("Value3"));

                    // Dates are stored as eight-character yyyyMMdd strings, so "20230630" splits
                    // into 2023, 06 and 30; a null string or any other length falls back to
                    // today's date.
                    if (tList.rmList.Rows[i].Field<string>("Date") != null)
                    {
                        string strDate = tList.rmList.Rows[i].Field<string>("Date");

                        if (strDate.Length == 8)
                        {
                            int.TryParse(strDate.Substring(0, 4), out year);
                            int.TryParse(strDate.Substring(4, 2), out month);
                            int.TryParse(strDate.Substring(6, 2), out day);

                            newRow.SetField<DateTime>("Date", new DateTime(year, month, day));
                        }
                        else
                        {
                            newRow.SetField<DateTime>("Date", DateTime.Today.Date);
                        }
                    }
                    else
                    {
                        newRow.SetField<DateTime>("Date", DateTime.Today.Date);
                    }

                    // Adding raises RowChanged, so when handlers are attached the totals are
                    // recomputed once per loaded row, and the item is marked dirty if _isSet is
                    // already true.
                    _ItemTable.Rows.Add(newRow);
                }
            }
        }

        //Save from Table...
        protected override void ConvertTransactionsFromTable()
        {
            base.ConvertTransactionsFromTable();

            if (_ItemTable.Rows.Count > 0)
            {
                int j = 0;
                for (int i = 0; i < _ItemTable.Rows.Count; i++)
                {
                    // Linear search for the transaction with the same ID; when none matches, j
                    // ends equal to the transaction count, which selects the insert branch below.
                    // The cost grows as table rows times transactions.
                    j = 0;
                    for (; j < tList.rmList.Rows.Count; j++)
                    {
                        if (tList.rmList.Rows[j].Field<string>("ID") == _ItemTable.Rows[i].Field<string>("ID"))
                        {
                            break;
                        }
                    }

                    if (j < tList.rmList.Rows.Count)
                    {
                        // Dates go back as yyyyMMdd, the format ConvertTransactionsToTable parses,
                        // and text is re-encoded, so a load followed by a save leaves a
                        // transaction's values as they were.
                        tList.rmList.Rows[j].SetField<string>("Date", _ItemTable.Rows[i].Field<DateTime>("Date").ToString("yyyyMMdd"));
                        tList.rmList.Rows[j].SetField<string>("Text1", DataHelper.EncodeString(_ItemTable.Rows[i].Field<string>("PayerName")));
                        tList.rmList.Rows[j].SetField<string>("Text2", DataHelper.EncodeString(_ItemTable.Rows[i].Field<string>("PayerType")));
                        tList.rmList.Rows[j].SetField<decimal>("Value1", _ItemTable.Rows[i].Field<decimal>("Amount"));
                        tList.rmList.Rows[j].SetField<decimal>("Value2", _ItemTable.Rows[i].Field<decimal>("Tax"));
                        tList.rmList.Rows[j].SetField<decimal>("Value3", _ItemTable.Rows[i].Field<decimal>("UndeductedPrice"));

                        // The Del flag is copied across instead of the transaction row being
                        // removed, so a deletion reaches the transaction list as a marked row.
                        tList.rmList.Rows[j].SetField<bool>("Del", _ItemTable.Rows[i].Field<bool>("Del"));
                    }
                    else
                    {
                        //Transaction row doesn't exist...
                        DataRow newRow = TransactionDataHelper.NewTransactionRow(tList.rmList);

                        // A new transaction keeps the table row's ID, so the next save finds it in
                        // the search above instead of inserting it again; ProfileDataID and
                        // ProfileID tie it to this item and profile.
                        newRow.SetField<string>("ID", _ItemTable.Rows[i].Field<string>("ID"));
                        newRow.SetField<string>("ProfileDataID", _Item.ID);
                        newRow.SetField<string>("ProfileID", _ProfileID);

                        newRow.SetField<string>("Text1", DataHelper.EncodeString(_ItemTable.Rows[i].Field<string>("PayerName")));
                        newRow.SetField<string>("Text2", DataHelper.EncodeString(_ItemTable.Rows[i].Field<string>("PayerType")));
                        newRow.SetField<string>("Date", _ItemTable.Rows[i].Field<DateTime>("Date").ToString("yyyyMMdd"));
                        newRow.SetField<decimal>("Value1", _ItemTable.Rows[i].Field<decimal>("Amount"));
                        newRow.SetField<decimal>("Value2", _ItemTable.Rows[i].Field<decimal>("Tax"));
                        newRow.SetField<decimal>("Value3", _ItemTable.Rows[i].Field<decimal>("UndeductedPrice"));

                        newRow.SetField<bool>("Del", _ItemTable.Rows[i].Field<bool>("Del"));

                        tList.rmList.Rows.Add(newRow);
                    }
                }
            }
        }

        //Import...
        protected override DataRow SetRowValues(string strNodeName, string strNodeValue, DataRow row)
        {
            // Maps one named node's text into the matching table column; node names not listed in
            // the switch leave the row unchanged, and the row passed in is returned.
            DateTime dtDate;
            decimal decA, decT, decU;

            switch (strNodeName)
            {
                case "ID":
                    row["ID"] = strNodeValue;
                    break;
                case "Date":
                    // An unparseable date falls back to the profile start date; DateTime.TryParse
                    // uses the current culture, the same culture in which the XML writers format
                    // row["Date"].
                    dtDate = _Profile.StartDate;
                    if (DateTime.TryParse(strNodeValue, out dtDate))
                        row["Date"] = dtDate;
                    else
                        row["Date"] = _Profile.StartDate;
                    break;
                case "PayerName":
                    // Text nodes are decoded here, matching the EncodeString calls the XML writers
                    // apply to the same fields.
                    row["PayerName"] = DataHelper.DecodeString(strNodeValue);
                    break;
                case "PayerType":
                    row["PayerType"] = DataHelper.DecodeString(strNodeValue);
                    break;
                case "Amount":
                    // For example "12.50" stores 12.50 while "abc" stores 0; Tax and
                    // UndeductedPrice below follow the same rule, and the int 0 is converted by
                    // the Decimal column.
                    decA = 0;
                    if (decimal.TryParse(strNodeValue, out decA))
                        row["Amount"] = decA;
                    else
                        row["Amount"] = 0;
                    break;
                case "Tax":
                    decT = 0;
                    if (decimal.TryParse(strNodeValue, out decT))
                        row["Tax"] = decT;
                    else
                        row["Tax"] = 0;
                    break;
                case "UndeductedPrice":
                    decU = 0;
                    if (decimal.TryParse(strNodeValue, out decU))
                        row["UndeductedPrice"] = decU;
                    else
                        row["UndeductedPrice"] = 0;
                    break;
            }

            return row;
        }

        //DATA FORMAT...
        #region DATA Format...

        //Table initialisation...
        protected override DataTable GetEmptyTable()
        {
            // Schema for the editing table: ID defaults to "1" and Del to false, while Date, the
            // two text columns and the three amounts have no default and stay DBNull until set.
            DataTable table = new DataTable("Data");

            //Set table columns...
            DataColumn column = new DataColumn("ID", System.Type.GetType("System.String"));
            column.DefaultValue = "1";
            table.Columns.Add(column);

            column = new DataColumn("Del", System.Type.GetType("System.Boolean"));
            column.DefaultValue = false;
            table.Columns.Add(column);

            column = new DataColumn("Date", typeof(System.DateTime));
            table.Columns.Add(column);

            column = new DataColumn("PayerName", System.Type.GetType("System.String"));
            table.Columns.Add(column);

            column = new DataColumn("PayerType", System.Type.GetType("System.String"));
            table.Columns.Add(column);

            column = new DataColumn("Amount", System.Type.GetType("System.Decimal"));
            table.Columns.Add(column);

            column = new DataColumn("Tax", System.Type.GetType("System.Decimal"));
            table.Columns.Add(column);

            column = new DataColumn("UndeductedPrice", System.Type.GetType("System.Decimal"));
            table.Columns.Add(column);

            // With ID as the primary key, adding a second row with an ID already present throws,
            // which is why new rows receive GUIDs.
            table.PrimaryKey = new DataColumn[] { table.Columns["ID"] };

            SetTableHandlers(table);

            return table;
        }

        /// <summary>
        /// Writes one Item element holding every column except Del; text is encoded, while the date
        /// and amounts use ToString in the current culture. Any writer error is rethrown as a
        /// high-severity TXDataException.
        /// </summary>
        protected override void WriteLocalXMLRow(XmlTextWriter xwriter, DataRow row)
        {
            try
            {
                xwriter.WriteStartElement("Item");

                xwriter.WriteElementString("ID", row["ID"].ToString());
                xwriter.WriteElementString("Date", row["Date"].ToString());
                xwriter.WriteElementString("PayerName", DataHelper.EncodeString(row["PayerName"].ToString()));
                xwriter.WriteElementString("PayerType", DataHelper.EncodeString(row["PayerType"].ToString()));
                xwriter.WriteElementString("Amount", row["Amount"].ToString());
                xwriter.WriteElementString("Tax", row["Tax"].ToString());
                xwriter.WriteElementString("UndeductedPrice", row["UndeductedPrice"].ToString());

                xwriter.WriteEndElement();
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.High, ex.Source, "AUOther XML compile error", ex.Message);
            }
        }

        /// <summary>
        /// Same element layout as WriteLocalXMLRow, but it takes a general XmlWriter and returns it
        /// so the caller can keep writing.
        /// </summary>
        protected override XmlWriter CompileLocalXMLRow(XmlWriter xwriter, DataRow row)
        {
            try
            {
                xwriter.WriteStartElement("Item");

                xwriter.WriteElementString("ID", row["ID"].ToString());
                xwriter.WriteElementString("Date", row["Date"].ToString());
                xwriter.WriteElementString("PayerName", DataHelper.EncodeString(row["PayerName"].ToString()));
                xwriter.WriteElementString("PayerType", DataHelper.EncodeString(row["PayerType"].ToString()));
                xwriter.WriteElementString("Amount", row["Amount"].ToString());
                xwriter.WriteElementString("Tax", row["Tax"].ToString());
                xwriter.WriteElementString("UndeductedPrice", row["UndeductedPrice"].ToString());

                xwriter.WriteEndElement();

                return xwriter;
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.High, ex.Source, "AUOtherPensions XML compile error", ex.Message);
            }
        }

        /// <summary>
        /// Builds Items from AUOtherPensionsStruct values instead of table rows; each item gets a
        /// fresh GUID, so writing the same list twice yields distinct IDs. An element of any other
        /// type fails the cast and surfaces as a TXDataException.
        /// </summary>
        protected override XmlWriter CompileLocalXMLStruct(XmlWriter xwriter, List<object> _List)
        {
            try
            {
                foreach (AUOtherPensionsStruct ap in _List)
                {
                    xwriter.WriteStartElement("Item");

                    xwriter.WriteElementString("ID", Guid.NewGuid().ToString());
                    // The date is fixed text of 30 June in the profile year, so a profile year of
                    // 2023 writes "30/06/2023".
                    xwriter.WriteElementString("Date", "30/06/" + _Profile.ProfileYear);
                    xwriter.WriteElementString("PayerName", DataHelper.EncodeString(ap.PayerName));
                    xwriter.WriteElementString("PayerType", DataHelper.EncodeString(ap.PayerType));
                    // The three amounts are already strings on the struct and are written
                    // unchanged, without being parsed.
                    xwriter.WriteElementString("Amount", ap.Amount);
                    xwriter.WriteElementString("Tax", ap.Tax);
                    xwriter.WriteElementString("UndeductedPrice", ap.UndeductedPrice);

                    xwriter.WriteEndElement();
                }

                return xwriter;
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.High, ex.Source, "AUOtherPensions XML compile error", ex.Message);
            }
        }

        /// <summary>
        /// With an empty table nothing is written, not even the wrapper element; otherwise one
        /// AUOther_Pensions element wraps one Item per row in the same layout as the compile
        /// methods.
        /// </summary>
        public void ExportLocalXML(XmlTextWriter xwriter)
        {
            if (_ItemTable.Rows.Count > 0)
            {
                try
                {
                    xwriter.WriteStartElement("AUOther_Pensions");

                    for (int i = 0; i < _ItemTable.Rows.Count; i++)
                    {
                        xwriter.WriteStartElement("Item");

                        xwriter.WriteElementString("ID", _ItemTable.Rows[i]["ID"].ToString());
                        xwriter.WriteElementString("Date", _ItemTable.Rows[i]["Date"].ToString());
                        xwriter.WriteElementString("PayerName", DataHelper.EncodeString(_ItemTable.Rows[i]["PayerName"].ToString()));
                        xwriter.WriteElementString("PayerType", DataHelper.EncodeString(_ItemTable.Rows[i]["PayerType"].ToString()));
                        xwriter.WriteElementString("Amount", _ItemTable.Rows[i]["Amount"].ToString());
                        xwriter.WriteElementString("Tax", _ItemTable.Rows[i]["Tax"].ToString());
                        xwriter.WriteElementString("UndeductedPrice", _ItemTable.Rows[i]["UndeductedPrice"].ToString());

                        xwriter.WriteEndElement();
                    }

                    xwriter.WriteEndElement();
                }
                catch (Exception ex)
                {
                    throw new TXDataException(ErrorSeverity.High, ex.Source, "AUOtherPensions export XML compile error", ex.Message);
                }
            }
        }

        #endregion
        #endregion

        #region Event and Table Handlers

        //Standard Class Stuff - Table and Events etc...
        #region Standard Class Methods - Table and Events
        protected override void TableRowChanged(object sender, DataRowChangeEventArgs e)
        {
            // Edits mark the item dirty only while _isSet is true, but the totals are recomputed
            // on every change either way.
            if (_isSet)
            {
                _isDirty = true;
            }

            SetTotals();
        }

        protected override void TableNewRow(object sender, DataTableNewRowEventArgs e)
        {
            DataRow newRow = e.Row;

            // Defaults are filled only when _isSet is true: a fresh GUID keeps the ID key
            // distinct, the date starts at the profile start date, the text fields get
            // placeholders and the amounts start at zero.
            if (_isSet)
            {
                try
                {
                    newRow.SetField<string>("ID", Guid.NewGuid().ToString());
                    newRow.SetField<DateTime>("Date", _Profile.StartDate);
                    newRow.SetField<string>("PayerName", "[Enter Payer Name]");
                    newRow.SetField<string>("PayerType", "[Enter Payer Type]");
                    newRow.SetField<int>("Amount", 0);
                    newRow.SetField<int>("Tax", 0);
                    newRow.SetField<int>("UndeductedPrice", 0);
                }
                catch (Exception ex)
                {
                    throw new TXDataException(ErrorSeverity.High, ex.Source, "AUOtherPensions new row error", ex.Message);
                }
            }

            // A row made by NewRow is not in the table until it is added, so this call leaves the
            // sums unchanged; the RowChanged handler recomputes them once the row is added.
            SetTotals();
        }

        protected override void SetTotals()
        {
            // Each pass sums one column over every row, including rows whose Del is true. Values
            // go through ToString and TryParse, so a DBNull cell, which prints as an empty string,
            // counts as 0: amounts 100.00, DBNull and 25.50 give 125.50.
            _TotalAmount = 0;
            _TotalTax = 0;
            _TotalUndeductedPrice = 0;

            int i;

            decimal temp = 0;
            decimal temp1 = 0;
            decimal temp2 = 0;

            for (i = 0; i < _ItemTable.Rows.Count; i++ )
            {
                if (!decimal.TryParse(_ItemTable.Rows[i]["Amount"].ToString(), out temp))
                {
                    temp = 0;
                }

                _TotalAmount += temp;
            }

            for (i = 0; i < _ItemTable.Rows.Count; i++ )
            {
                if (!decimal.TryParse(_ItemTable.Rows[i]["Tax"].ToString(), out temp1))
                {
                    temp1 = 0;
                }

                _TotalTax += temp1;
            }

            for (i = 0; i < _ItemTable.Rows.Count; i++ )
            {
                if (!decimal.TryParse(_ItemTable.Rows[i]["UndeductedPrice"].ToString(), out temp2))
                {
                    temp2 = 0;
                }

                _TotalUndeductedPrice += temp2;
            }
        }

        #endregion

        #region Imports and Exports...

        public bool TX15Import(XmlReader xr)
        {
            // Reads the whole reader into one new transaction row, so each call with a non-null
            // reader adds exactly one row, and an element that appears twice keeps its last value.
            // The method returns true whether or not xr is null, and failures throw
            // TXDataException instead of returning false.
            decimal dec = 0;
            decimal dec1 = 0;
            decimal dec2 = 0;

            try
            {
                if (xr != null)
                {
                    DataRow newRow = TransactionDataHelper.NewTransactionRow(tList.rmList);

                    bool skipRead = false;
                    // ReadElementContentAsString already moves the reader onto the node after the
                    // element, so skipRead stops the loop from calling Read again and skipping
                    // that node; unknown elements use continue, which leaves skipRead false so
                    // Read advances normally.
                    while (skipRead || xr.Read())
                    {
                        skipRead = false;
                        if (xr.NodeType == XmlNodeType.Element)
                        {
                            switch (xr.Name)
                            {
                                case "date":
                                    string dateString = xr.ReadElementContentAsString();

                                    // Only a ten-character string is parsed, such as "2023-06-30"
                                    // or "30/06/2023", and in the current culture; any other
                                    // length, or a failed parse, stores the profile start date as
                                    // yyyyMMdd.
                                    if (dateString.Length == 10)
                                    {
                                        DateTime date;
                                        if (DateTime.TryParse(dateString, out date))
                                            newRow.SetField<string>("Date", date.ToString("yyyyMMdd"));
                                        else
                                            newRow.SetField<string>("Date", _Profile.StartDate.ToString("yyyyMMdd"));
                                    }
                                    else
                                    {
                                        newRow.SetField<string>("Date", _Profile.StartDate.ToString("yyyyMMdd"));
                                    }
                                    
                                    break;
                                case "payer_name":
                                    string nameString = xr.ReadElementContentAsString();
                                    newRow.SetField<string>("Text1", nameString);
                                    break;
                                case "payer_type":
                                    string typeString = xr.ReadElementContentAsString();
                                    newRow.SetField<string>("Text2", typeString);
                                    break;
                                case "gross_amount":
                                    string amtString = xr.ReadElementContentAsString();
                                    // The amount, tax and price elements each store 0 when their
                                    // text is not a decimal number.
                                    dec = 0;
                                    if (decimal.TryParse(amtString, out dec))
                                        newRow.SetField<decimal>("Value1", dec);
                                    else
                                        newRow.SetField<decimal>("Value1", 0);
                                    break;
                                case "tax_withheld":
                                    string taxString = xr.ReadElementContentAsString();
                                    dec1 = 0;
                                    if (decimal.TryParse(taxString, out dec1))
                                        newRow.SetField<decimal>("Value2", dec1);
                                    else
                                        newRow.SetField<decimal>("Value2", 0);
                                    break;
                                case "uneducated_purchase_price":
                                    string uneducatedString = xr.ReadElementContentAsString();
                                    dec2 = 0;
                                    if (decimal.TryParse(uneducatedString, out dec2))
                                        newRow.SetField<decimal>("Value3", dec2);
                                    else
                                        newRow.SetField<decimal>("Value3", 0);
                                    break;
                                default:
                                    continue;
                            }

                            skipRead = true;
                        }
                    }

                    // The ID is always a fresh GUID, so importing the same data twice adds a
                    // second row rather than updating the first.
                    newRow.SetField<string>("ID", Guid.NewGuid().ToString());

                    newRow.SetField<string>("ProfileID", _ProfileID);
                    newRow.SetField<string>("ProfileDataID", _Item.ID);

                    // The row goes into tList.rmList only, not _ItemTable, so the editing table
                    // and the totals do not include it until ConvertTransactionsToTable runs
                    // again.
                    tList.rmList.Rows.Add(newRow);

                    _isDirty = true;
                }
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.High, ex.Source, "AUOtherPension import argument null error", ex.Message);
            }

            return true;
        }

        #endregion

        #region Printing...

        /// <summary>
        /// Appends a bold heading, a six-column table with a heading row, one row per table row and
        /// a Total row built from the fields SetTotals keeps, then an empty paragraph. The totals
        /// are printed as stored, so they match the rows only if SetTotals ran after the last
        /// change.
        /// </summary>
        public void PrintToPdf(Section sectEmp)
        {
            Table table ;

            Paragraph paragraph = sectEmp.AddParagraph();
            paragraph.AddFormattedText("Australian Other Pensions", TextFormat.Bold).Font.Size = 12;
            paragraph.AddLineBreak();


            table = sectEmp.AddTable();
            table.Style = "Table";
            table.Borders.Color = PDFSetStyles.TableBorder;
            table.Borders.Width = 0.25;
            table.Borders.Left.Width = 0.5;
            table.Borders.Right.Width = 0.5;
            table.Rows.LeftIndent = 0;

            // The six column widths add up to 21cm: 2.5 plus 4 plus 4 plus three columns of 3.5.
            Column column = table.AddColumn("2.5cm");
            column.Format.Alignment = ParagraphAlignment.Right;

            column = table.AddColumn("4cm");
            column.Format.Alignment = ParagraphAlignment.Right;

            column = table.AddColumn("4cm");
            column.Format.Alignment = ParagraphAlignment.Right;

            column = table.AddColumn("3.5cm");
            column.Format.Alignment = ParagraphAlignment.Right;

            column = table.AddColumn("3.5cm");
            column.Format.Alignment = ParagraphAlignment.Right;

            column = table.AddColumn("3.5cm");
            column.Format.Alignment = ParagraphAlignment.Right;

            Row row = table.AddRow();
            // HeadingFormat makes MigraDoc repeat this row at the top of every page the table runs
            // onto.
            row.HeadingFormat = true;
            row.Format.Alignment = ParagraphAlignment.Center;
            row.Format.Font.Bold = true;
            row.Format.Font.Size = 10;
            row.Shading.Color = PDFSetStyles.TableBlue;
            row.Cells[0].AddParagraph("Date");
            row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[0].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[0].Format.Font.Bold = true;
            row.Cells[1].AddParagraph("Payer Name");
            row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[1].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[1].Format.Font.Bold = true;
            row.Cells[2].AddParagraph("Payer Type");
            row.Cells[2].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[2].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[2].Format.Font.Bold = true;
            row.Cells[3].AddParagraph("Amount");
            row.Cells[3].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[3].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[3].Format.Font.Bold = true;
            row.Cells[4].AddParagraph("Tax");
            row.Cells[4].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[4].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[4].Format.Font.Bold = true;
            row.Cells[5].AddParagraph("Undeducted Purchase Price");
            row.Cells[5].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[5].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[5].Format.Font.Bold = true;

            table.SetEdge(0, 0, 2, 0, Edge.Box, BorderStyle.Single, 0.75, Color.Empty);

            Row itemRow;

            if (_ItemTable.Rows.Count > 0)
            {
                for (int x = 0; x < _ItemTable.Rows.Count; x++ )
                {
                    // Typed values are read with Field<T>, so the date and the three amounts are
                    // taken directly from the row rather than parsed from text.
                    DateTime date            = _ItemTable.Rows[x].Field<DateTime>("Date");
                    decimal  amount          = _ItemTable.Rows[x].Field<decimal>("Amount");
                    decimal  tax             = _ItemTable.Rows[x].Field<decimal>("Tax");
                    decimal  undeductedPrice = _ItemTable.Rows[x].Field<decimal>("UndeductedPrice");

                    itemRow = table.AddRow();

                    row.Format.Font.Size = 10;
                    row.Format.Font.Bold = false;
                    itemRow.TopPadding = 1.5;

                    itemRow.Cells[0].Shading.Color = PDFSetStyles.TableGray;
                    itemRow.Cells[0].VerticalAlignment = VerticalAlignment.Center;
                    // The date prints with the current culture's short date pattern.
                    itemRow.Cells[0].AddParagraph(date.ToShortDateString());

                    itemRow.Cells[1].Format.Alignment = ParagraphAlignment.Left;
                    itemRow.Cells[1].AddParagraph(DataHelper.DecodeString(_ItemTable.Rows[x]["PayerName"].ToString()));

                    itemRow.Cells[2].Format.Alignment = ParagraphAlignment.Left;
                    itemRow.Cells[2].AddParagraph(DataHelper.DecodeString(_ItemTable.Rows[x]["PayerType"].ToString()));

                    itemRow.Cells[3].Shading.Color = PDFSetStyles.TableGray;
                    itemRow.Cells[3].Format.Alignment = ParagraphAlignment.Right;
                    // N2 prints two decimals with group separators, so 1234.5 prints as 1,234.50
                    // in an English culture; tax and price below use the same format.
                    itemRow.Cells[3].AddParagraph(amount.ToString("N2"));

                    itemRow.Cells[4].Shading.Color = PDFSetStyles.TableGray;
                    itemRow.Cells[4].Format.Alignment = ParagraphAlignment.Right;
                    itemRow.Cells[4].AddParagraph(tax.ToString("N2"));

                    itemRow.Cells[5].Shading.Color = PDFSetStyles.TableGray;
                    itemRow.Cells[5].Format.Alignment = ParagraphAlignment.Right;
                    itemRow.Cells[5].AddParagraph(undeductedPrice.ToString("N2"));
                }
            }

            // The Total row is added even when the table has no rows, and then shows 0.00 in each
            // amount column once SetTotals has run.
            itemRow = table.AddRow();

            itemRow.TopPadding = 1.5;
            row.Format.Font.Size = 10;
            itemRow.Format.Font.Bold = true;
            itemRow.Cells[0].Shading.Color = PDFSetStyles.TableGray;
            itemRow.Cells[0].VerticalAlignment = VerticalAlignment.Center;
            itemRow.Cells[0].Format.Alignment = ParagraphAlignment.Left;
            itemRow.Cells[0].AddParagraph("Total");

            itemRow.Cells[1].Format.Alignment = ParagraphAlignment.Left;
            itemRow.Cells[1].Shading.Color = PDFSetStyles.TableGray;
            itemRow.Cells[1].AddParagraph("");

            itemRow.Cells[2].Format.Alignment = ParagraphAlignment.Left;
            itemRow.Cells[2].Shading.Color = PDFSetStyles.TableGray;
            itemRow.Cells[2].AddParagraph("");

            itemRow.Cells[3].Shading.Color = PDFSetStyles.TableGray;
            itemRow.Cells[3].AddParagraph(_TotalAmount.ToString("N2"));
            itemRow.Cells[3].Format.Alignment = ParagraphAlignment.Right;

            itemRow.Cells[4].Shading.Color = PDFSetStyles.TableGray;
            itemRow.Cells[4].AddParagraph(_TotalTax.ToString("N2"));
            itemRow.Cells[4].Format.Alignment = ParagraphAlignment.Right;

            itemRow.Cells[5].Shading.Color = PDFSetStyles.TableGray;
            itemRow.Cells[5].AddParagraph(_TotalUndeductedPrice.ToString("N2"));
            itemRow.Cells[5].Format.Alignment = ParagraphAlignment.Right;

            // An empty paragraph leaves space between this table and whatever the caller adds next
            // to the section.
            sectEmp.AddParagraph("");
        }


        #endregion

        

        #endregion
    }
}
