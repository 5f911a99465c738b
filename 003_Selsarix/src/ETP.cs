/*
 * Holds a list of payments, each with a payer name, payer type, amount, tax and date, and moves
 * them between the shared transaction rows in tList.rmList and an editable DataTable built by
 * GetEmptyTable. ConvertTransactionsToTable copies the stored rows into _ItemTable, and
 * ConvertTransactionsFromTable writes edits back by matching on ID; along the way the Text1,
 * Text2, Value1, Value2 and yyyyMMdd Date columns map to named, typed columns. The same rows are
 * written as XML Item elements, read back node by node through SetRowValues, added from an
 * external XML reader by TX15Import, and drawn as a PDF table with a totals row. Table events keep
 * the dirty flag and the TotalAmount and TotalTax sums current. A separate WPF value converter
 * turns date text into short date strings and back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Xml;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;
using GalvaRo.Framework.Library;

namespace Selsarix
{
    using MigraDoc = MigraDocCore;
    /// <summary>
    /// Workpaper item whose rows live in two places at once: the persisted transaction list
    /// tList.rmList and the in-memory _ItemTable that the UI binds to. Callers must convert to the
    /// table before editing and convert back afterwards, or edits never reach rmList.
    /// </summary>
    class ETP : TableItemBase
    {
        /// <summary>
        /// Sum of every Amount cell in _ItemTable, rebuilt from scratch by SetTotals; anything
        /// assigned through the TotalAmount setter is lost at the next row change.
        /// </summary>
        private decimal _TotalAmount;

        public decimal TotalAmount
        {
            get { return _TotalAmount; }
            set { _TotalAmount = value; }
        }
        /// <summary>
        /// Sum of every Tax cell in _ItemTable, rebuilt alongside _TotalAmount in SetTotals.
        /// </summary>
        private decimal _TotalTax;


        public decimal TotalTax
        {
            get { return _TotalTax; }
            set { _TotalTax = value; }
        }
        /// <summary>
        /// Each constructor sets the workpaper type and display name to the same fixed "ETP" text
        /// after any base constructor has run.
        /// </summary>
        public ETP()
        {
            _WorkpaperType = "ETP";
            _DisplayName = "ETP";
        }
        public ETP(string strProfileID)
            : base(strProfileID)
        {
            _WorkpaperType = "ETP";
            _DisplayName = "ETP";
        }
        /// <summary>
        /// _DisplayName is assigned after the base constructor returns, so the display name shown
        /// is "ETP" whatever the base class did with strDisplayName.
        /// </summary>
        public ETP(string strProfileID, string strDisplayName)
            : base(strProfileID, strDisplayName)
        {
            _WorkpaperType = "ETP";
            _DisplayName = "ETP";
        }
        /// <summary>
        /// Rebuilds _ItemTable from rmList, one new row per transaction row and in the same order.
        /// Text fields are decoded with DataHelper.DecodeString so the grid shows plain text, and
        /// the stored yyyyMMdd string becomes a DateTime. An empty rmList leaves the table cleared.
        /// </summary>
        protected override void ConvertTransactionsToTable()
        {
            _ItemTable.Clear();
            if (tList.rmList.Rows.Count > 0)
            {
                // Declared outside the loop and overwritten by TryParse before each use, so values
                // from an earlier row are never carried into a later date.
                int day = 1;
                int month = 1;
                int year = 1;
                for (int i = 0; i < tList.rmList.Rows.Count; i++)
                {
                    DataRow rowNew = _ItemTable.NewRow();
                    rowNew.SetField<string>("ID", tList.rmList.Rows[i].Field<string>("ID"));
                    rowNew.SetField<string>("PayerName",DataHelper.DecodeString(tList.rmList.Rows[i].Field<string>("Text1")));
                    rowNew.SetField<string>("PayerType",DataHelper.DecodeString(tList.rmList.Rows[i].Field<string>("Text2")));
                    rowNew.SetField<decimal>("Amount", tList.rmList.Rows[i].Field<decimal>("Value1"));
                    rowNew.SetField<decimal>("Tax", tList.rmList.Rows[i].Field<decimal>("Value2"));
                    // A missing Date string, or one whose length is not exactly eight, falls back
                    // to today's date rather than leaving the cell empty.
                    if (tList.rmList.Rows[i].Field<string>("Date") != null)
                    {
                        string strDate = tList.rmList.Rows[i].Field<string>("Date");
                        // The stored form is yyyyMMdd, so the string is cut at offsets 0, 4 and 6
                        // into a four-digit year, a two-digit month and a two-digit day.
                        if (strDate.Length == 8)
                        {
                            int.TryParse(strDate.Substring(0, 4), out year);
                            int.TryParse(strDate.Substring(4, 2), out month);
                            int.TryParse(strDate.Substring(6, 2), out day);
                            rowNew.SetField<DateTime>("Date", new DateTime(year,month,day));
                        }
                        else
                        {
                            rowNew.SetField<DateTime>("Date", DateTime.Today.Date);
                        }
                    }
                    else
                    {
                        rowNew.SetField<DateTime>("Date", DateTime.Today.Date);
                    }
                                        
                    _ItemTable.Rows.Add(rowNew);
                }
            }
        }
        /// <summary>
        /// Writes _ItemTable back into rmList after the base class has done its part. Each grid row
        /// is matched to a transaction row by ID; a match is updated in place, and a row with no
        /// match is appended as a new transaction. Transaction rows with no counterpart in the grid
        /// are left as they are.
        /// </summary>
        protected override void ConvertTransactionsFromTable()
        {
            base.ConvertTransactionsFromTable();
            if (_ItemTable.Rows.Count > 0)
            {
                int idx = 0;
                for (int i = 0; i < _ItemTable.Rows.Count; i++)
                {
                    idx = 0;
                    // Linear scan for the transaction row with the same ID; idx ends equal to the
                    // row count when nothing matches, which selects the insert branch below.
                    for (; idx < tList.rmList.Rows.Count; idx++)
                    {
                        if (tList.rmList.Rows[idx].Field<string>("ID") == _ItemTable.Rows[i].Field<string>("ID"))
                            break;
                    }
                    if (idx < tList.rmList.Rows.Count)
                    {
                        // Dates are stored back as yyyyMMdd text, the same layout
                        // ConvertTransactionsToTable slices apart, and the text fields are
                        // re-encoded with EncodeString.
                        tList.rmList.Rows[idx].SetField<string>("Date", _ItemTable.Rows[i].Field<DateTime>("Date").ToString("yyyyMMdd"));
                        tList.rmList.Rows[idx].SetField<string>("Text1", DataHelper.EncodeString(_ItemTable.Rows[i].Field<string>("PayerName")));
                        tList.rmList.Rows[idx].SetField<string>("Text2", DataHelper.EncodeString(_ItemTable.Rows[i].Field<string>("PayerType")));
                        tList.rmList.Rows[idx].SetField<decimal>("Value1", _ItemTable.Rows[i].Field<decimal>("Amount"));
                        tList.rmList.Rows[idx].SetField<decimal>("Value2", _ItemTable.Rows[i].Field<decimal>("Tax"));
                        // The Del flag is copied across, so a row marked deleted in the grid stays
                        // in rmList with its flag set rather than being removed here.
                        tList.rmList.Rows[idx].SetField<bool>("Del", _ItemTable.Rows[i].Field<bool>("Del"));
                    }
                    else
                    {
                        // New transactions are tied to this workpaper through ProfileDataID (the
                        // item's ID) and ProfileID; the grid's GUID ID is kept so a later save
                        // finds and updates this row instead of adding it again.
                        DataRow row = TransactionDataHelper.NewTransactionRow(tList.rmList);
                        row.SetField<string>("ID", _ItemTable.Rows[i].Field<string>("ID"));
                        row.SetField<string>("ProfileDataID", _Item.ID);
                        row.SetField<string>("ProfileID", _ProfileID);
                        row.SetField<string>("Text1", DataHelper.EncodeString(_ItemTable.Rows[i].Field<string>("PayerName")));
                        row.SetField<string>("Text2", DataHelper.EncodeString(_ItemTable.Rows[i].Field<string>("PayerType")));
                        row.SetField<string>("Date", _ItemTable.Rows[i].Field<DateTime>("Date").ToString("yyyyMMdd"));
                        row.SetField<decimal>("Value1", _ItemTable.Rows[i].Field<decimal>("Amount"));
                        row.SetField<decimal>("Value2", _ItemTable.Rows[i].Field<decimal>("Tax"));
                        row.SetField<bool>("Del", _ItemTable.Rows[i].Field<bool>("Del"));
                        tList.rmList.Rows.Add(row);
                    }
                }
            }
        }
        /// <summary>
        /// Fills one grid row from a single XML node name and its text value, the counterpart of
        /// the Item elements written by WriteLocalXMLRow and CompileLocalXMLRow. Node names outside
        /// the six handled here are ignored and the row is returned unchanged.
        /// </summary>
        protected override DataRow SetRowValues(string strNodeName, string strNodeValue, DataRow row)
        {
            switch (strNodeName)
            {
                case "ID":
                    row["ID"] = strNodeValue;
                    break;
                case "Date":
                    // The start date is only the initial value; a failed TryParse overwrites
                    // dtTest, so the else branch sets the profile start date again explicitly.
                    DateTime dtTest = _Profile.StartDate;
                    if (DateTime.TryParse(strNodeValue, out dtTest))
                    {
                        // Parsing uses the current culture, matching the culture-dependent
                        // DateTime.ToString used when the Date element was written.
                        row["Date"] = dtTest;
                    }
                    else
                    {
                        row["Date"] = _Profile.StartDate;
                    }
                    break;
                case "PayerName":
                    row["PayerName"] = DataHelper.DecodeString(strNodeValue);
                    break;
                case "PayerType":
                    row["PayerType"] = DataHelper.DecodeString(strNodeValue);
                    break;
                case "Amount":
                    // Text that does not parse as a decimal, including an empty element, is stored
                    // as zero rather than left empty, so SetTotals and the PDF always see a
                    // number.
                    decimal amt = 0;
                    if (decimal.TryParse(strNodeValue, out amt))
                    {
                        row["Amount"] = amt;
                    }
                    else
                    {
                        row["Amount"] = 0;
                    }
                    break;
                case "Tax":
                    decimal tax =0;
                    if (decimal.TryParse(strNodeValue, out tax))
                    {
                        row["Tax"] = tax;
                    }
                    else
                    {
                        row["Tax"] = 0;
                    }
                    break;
            }
            return row;
        }
        /// <summary>
        /// Builds the grid schema. Column order is ID, Del, Date, PayerName, PayerType, Amount,
        /// Tax, and TableNewRow relies on that order when it sets Amount and Tax by index 5 and 6.
        /// </summary>
        protected override DataTable GetEmptyTable()
        {
            DataTable table = new DataTable("Data");

            DataColumn column = new DataColumn("ID", System.Type.GetType("System.String"));
            // Every new row starts with ID "1"; because ID is the primary key, a second row added
            // without a fresh ID would collide, which TableNewRow avoids by assigning a GUID when
            // _isSet is true.
            column.DefaultValue = "1";
            table.Columns.Add(column);

            // Del defaults to false so rows added in the grid are not flagged deleted when copied
            // back to rmList.
            DataColumn columnDel = new DataColumn("Del", Type.GetType("System.Boolean"));
            columnDel.DefaultValue = false;
            table.Columns.Add(columnDel);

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

            DataColumn[] pk = new DataColumn[1];
            pk[0] = table.Columns["ID"];
            table.PrimaryKey = pk;
            // The table is handed to SetTableHandlers before it is returned, so the change and
            // new-row overrides below can run for this table.
            SetTableHandlers(table);
            return table;
        }
        /// <summary>
        /// Writes one grid row as an Item element with child elements named exactly as SetRowValues
        /// expects, so the output can be read back field for field. Any writer failure is rethrown
        /// as a severe TXDataException carrying the original message.
        /// </summary>
        protected override void WriteLocalXMLRow(XmlTextWriter xwriter, DataRow row)
        {
            try
            {
                xwriter.WriteStartElement("Item");
                xwriter.WriteElementString("ID", row["ID"].ToString());
                // DateTime and decimal values go through ToString with the current culture, so
                // reading the XML back under a different culture may parse dates or amounts
                // differently or fall back to defaults.
                xwriter.WriteElementString("Date", row["Date"].ToString());
                xwriter.WriteElementString("PayerName", DataHelper.EncodeString(row["PayerName"].ToString()));
                xwriter.WriteElementString("PayerType", DataHelper.EncodeString(row["PayerType"].ToString()));
                xwriter.WriteElementString("Amount", row["Amount"].ToString());
                xwriter.WriteElementString("Tax", row["Tax"].ToString());
                xwriter.WriteEndElement();
            }
            catch (Exception wrex)
            {
                throw new TXDataException(ErrorSeverity.Severe, wrex.Source, "ETP XML compile error", wrex.Message);
            }  
        }
        /// <summary>
        /// Same Item layout as WriteLocalXMLRow, but on a general XmlWriter that it returns so
        /// calls can be chained while compiling a larger document.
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
                xwriter.WriteEndElement();
                return xwriter;
            }
            catch (Exception wrex)
            {
                throw new TXDataException(ErrorSeverity.Severe, wrex.Source, "ETP XML compile error", wrex.Message);
            }
        }
        /// <summary>
        /// Writes one Item per ETPStruct in the list. Each item gets a new GUID as its ID and the
        /// profile end date as its date, so repeated calls produce different IDs for the same data.
        /// </summary>
        protected override XmlWriter CompileLocalXMLStruct(XmlWriter xwriter, List<object> _List)
        {
            try
            {
                // The foreach casts each object to ETPStruct; any other element type throws, and
                // the catch turns that into a TXDataException.
                foreach (ETPStruct s in _List)
                {
                    xwriter.WriteStartElement("Item");
                    xwriter.WriteElementString("ID",Guid.NewGuid().ToString());
                    xwriter.WriteElementString("Date", _Profile.EndDate.ToShortDateString());
                    xwriter.WriteElementString("PayerName", DataHelper.EncodeString(s.PayerName));
                    xwriter.WriteElementString("PayerType", DataHelper.EncodeString(s.PayerType));
                    // Amount and Tax are written as the struct holds them, without decimal
                    // formatting, so SetRowValues decides later whether they parse.
                    xwriter.WriteElementString("Amount", s.Amount);
                    xwriter.WriteElementString("Tax", s.Tax);
                    xwriter.WriteEndElement();
                }
                return xwriter;
            }
            catch (Exception wrex)
            {
                throw new TXDataException(ErrorSeverity.Severe, wrex.Source, "ETP XML compile error", wrex.Message);
            }
        }
        /// <summary>
        /// Writes the whole grid wrapped in one ETP element, using the same Item layout as the row
        /// writers. With no rows nothing is written at all, not even an empty ETP element.
        /// </summary>
        public void ExportLocalXML(XmlTextWriter xwriter)
        {
            try
            {
                if (_ItemTable.Rows.Count > 0)
                {
                    xwriter.WriteStartElement("ETP");
                    for (int i = 0; i < _ItemTable.Rows.Count; i++)
                    {
                        xwriter.WriteStartElement("Item");
                        xwriter.WriteElementString("ID", _ItemTable.Rows[i]["ID"].ToString());
                        xwriter.WriteElementString("Date", _ItemTable.Rows[i]["Date"].ToString());
                        xwriter.WriteElementString("PayerName", DataHelper.EncodeString(_ItemTable.Rows[i]["PayerName"].ToString()));
                        xwriter.WriteElementString("PayerType", DataHelper.EncodeString(_ItemTable.Rows[i]["PayerType"].ToString()));
                        xwriter.WriteElementString("Amount", _ItemTable.Rows[i]["Amount"].ToString());
                        xwriter.WriteElementString("Tax", _ItemTable.Rows[i]["Tax"].ToString());
                        xwriter.WriteEndElement();
                    }

                    xwriter.WriteEndElement();
                
                }
            }
            catch (Exception wrex)
            {
                throw new TXDataException(ErrorSeverity.Severe, wrex.Source, "ETP XML compile error", wrex.Message);
            }
        }
        /// <summary>
        /// Any change to a row recomputes both totals. The dirty flag is raised only once _isSet is
        /// true, so changes made while the table is being filled do not mark the item as edited.
        /// </summary>
        protected override void TableRowChanged(object sender, DataRowChangeEventArgs e)
        {
            if (_isSet)
                _isDirty = true;
            SetTotals();
        }
        /// <summary>
        /// When _isSet is true, a new row gets a GUID ID, which keeps the ID primary key unique,
        /// plus the profile start date, placeholder payer text and zero amounts. Rows created while
        /// _isSet is false keep the schema defaults.
        /// </summary>
        protected override void TableNewRow(object sender, DataTableNewRowEventArgs e)
        {
            DataRow row = e.Row;
            if (_isSet)
            {
                try
                {
                    row.SetField<string>("ID",Guid.NewGuid().ToString());
                    row.SetField<DateTime>("Date", _Profile.StartDate);
                    row.SetField<string>("PayerName", "[Enter Payer Name]");
                    row.SetField<string>("PayerType", "[Enter Payer Type]");
                    // Indexes 5 and 6 are Amount and Tax in the column order GetEmptyTable builds;
                    // reordering those columns would make these two lines write elsewhere.
                    row.SetField(5, 0);
                    row.SetField(6, 0);
                }
                catch (Exception ex)
                {
                    throw new TXDataException(ErrorSeverity.Severe, ex.Source, "ETP new row error", ex.Message);
                }
            }
            SetTotals();
        }
        /// <summary>
        /// Recomputes both totals over every grid row. Each cell is converted to text and parsed,
        /// so an empty DBNull cell or unparseable text counts as zero; for example, Amount cells of
        /// 100.50, empty and 20 give a total of 120.50.
        /// </summary>
        protected override void SetTotals()
        {
            _TotalAmount = 0.00m;
            _TotalTax = 0.00m;
            decimal amt = 0.00m;
            decimal tax = 0.00m;
            for (int i = 0; i < _ItemTable.Rows.Count; i++)
            {
                if(!decimal.TryParse(_ItemTable.Rows[i]["Amount"].ToString(),out amt))
                {
                    amt = 0.00m;
                }
                _TotalAmount += amt;
            }
            for (int i = 0; i < _ItemTable.Rows.Count; i++)
            {
                if (!decimal.TryParse(_ItemTable.Rows[i]["Tax"].ToString(), out tax))
                {
                    tax = 0.00m;
                }
                _TotalTax += tax;
            }
        }
        /// <summary>
        /// Builds one new transaction row from the element stream of the given reader and adds it
        /// to rmList. The reader is consumed to its end, so all recognised elements it contains
        /// land in this single row, and a later element of the same name overwrites an earlier one.
        /// A null reader adds nothing and still returns true; any exception is rethrown as a
        /// TXDataException.
        /// </summary>
        public bool TX15Import(XmlReader xr)
        {
            decimal value = 0.00m;
            try
            {
                if (xr != null)
                {
                    // The row exists before the loop so each recognised element can set its column
                    // as it is reached; it is only added to rmList after reading finishes.
                    DataRow ETPRow = TransactionDataHelper.NewTransactionRow(tList.rmList);
                    bool readAhead = false;
                    // ReadElementContentAsString already moves the reader past the element's end
                    // tag onto the next node. readAhead makes the loop inspect that node directly
                    // instead of calling Read, which would otherwise skip it.
                    while (readAhead || xr.Read())
                    {
                        readAhead = false;
                        switch (xr.NodeType)
                        {

                            case XmlNodeType.Element:
                                readAhead = true;
                                switch (xr.Name)
                                {

                                    case "date":
                                        string text = xr.ReadElementContentAsString();
                                        // Only a ten-character date text is parsed, and the result
                                        // is stored in the yyyyMMdd layout the rest of the class
                                        // expects; text of any other length, or ten characters
                                        // that do not parse, gives the profile start date.
                                        if (text.Length == 10)
                                        {
                                            DateTime dtValue;
                                            if (DateTime.TryParse(text, out dtValue))
                                            {
                                                ETPRow.SetField<string>("Date", dtValue.ToString("yyyyMMdd"));
                                            }
                                            else
                                            {
                                                ETPRow.SetField<string>("Date", _Profile.StartDate.ToString("yyyyMMdd"));
                                            }
                                        }
                                        else
                                        {
                                            ETPRow.SetField<string>("Date", _Profile.StartDate.ToString("yyyyMMdd"));
                                        }
                                        break;
                                    case "payer":
                                        string txtPayerName = xr.ReadElementContentAsString();
                                        // The payer and type text go into Text1 and Text2 as read,
                                        // without EncodeString, while ConvertTransactionsToTable
                                        // decodes these columns when loading the grid.
                                        ETPRow.SetField<string>("Text1", txtPayerName);
                                        break;
                                    case "etp_type":
                                        string txtETPType = xr.ReadElementContentAsString();
                                        ETPRow.SetField<string>("Text2", txtETPType);
                                        break;
                                    case "assessable_amount":
                                        string txtAmount = xr.ReadElementContentAsString();
                                        value = 0.00m;
                                        // An amount that does not parse as a decimal is stored as
                                        // zero; tax_withheld below follows the same rule for
                                        // Value2.
                                        if (decimal.TryParse(txtAmount, out value))
                                        {
                                            ETPRow.SetField<decimal>("Value1", value);
                                        }
                                        else
                                        {
                                            ETPRow.SetField<decimal>("Value1", 0.00m);
                                        }
                                        break;
                                    case "tax_withheld":
                                        string txtTax = xr.ReadElementContentAsString();
                                        value = 0.00m;
                                        if (decimal.TryParse(txtTax, out value))
                                        {
                                            ETPRow.SetField<decimal>("Value2", value);
                                        }
                                        else
                                        {
                                            ETPRow.SetField<decimal>("Value2", 0.00m);
                                        }
                                        break;
                                    // An element with an unhandled name is not consumed, so
                                    // readAhead is cleared and the next Read steps into its
                                    // content or past it.
                                    default:
                                        readAhead = false;
                                        break;
                                }
                                break;
                        }
                    }
                    // The ID is set only after reading, as a new GUID, and the row is linked to
                    // this profile and item the same way ConvertTransactionsFromTable links new
                    // rows.
                    ETPRow.SetField<string>("ID",Guid.NewGuid().ToString());
                    ETPRow.SetField<string>("ProfileID", _ProfileID);
                    ETPRow.SetField<string>("ProfileDataID", _Item.ID);
                    tList.rmList.Rows.Add(ETPRow);
                    // Marking dirty tells the owner there is unsaved data; _ItemTable is not
                    // updated here, so the grid shows the imported row only after
                    // ConvertTransactionsToTable runs again.
                    _isDirty = true;
                }
            }
            catch (Exception err)
            {
                throw new TXDataException(ErrorSeverity.Severe, err.Source, "EmploymentRelated import argument null error", err.Message);
            }
            return true;
        }
        /// <summary>
        /// Appends a heading, then a five-column table to the given section: a bold shaded header
        /// row, one row per grid row, and a bold totals row. The totals come from the last
        /// SetTotals run, not from a fresh sum over the rows drawn.
        /// </summary>
        public void PrintToPdf(Section sectEmp)
        {
            Paragraph parSub;
            parSub = sectEmp.AddParagraph();
            parSub.AddFormattedText("Eligible Termination Payments", TextFormat.Underline).Font.Size = 12;
            parSub.AddLineBreak();
            Table LanderTable;
            LanderTable = sectEmp.AddTable();
            LanderTable.Style = "Table";
            LanderTable.Borders.Color = PDFSetStyles.TableBorder; 
            LanderTable.Borders.Width = 0.25;
            LanderTable.Borders.Left.Width = 0.5;
            LanderTable.Borders.Right.Width = 0.5;
            LanderTable.Rows.LeftIndent = 0;
            // Column widths add up to 17.5cm: 2.5cm for the date, 4.0cm each for payer name and
            // type, and 3.5cm each for amount and tax.
            Column col = LanderTable.AddColumn("2.5cm");
            col.Format.Alignment = ParagraphAlignment.Right;
            col = LanderTable.AddColumn("4.0cm");
            col.Format.Alignment = ParagraphAlignment.Right;
            col = LanderTable.AddColumn("4.0cm");
            col.Format.Alignment = ParagraphAlignment.Right;
            col = LanderTable.AddColumn("3.5cm");
            col.Format.Alignment = ParagraphAlignment.Right;
            col = LanderTable.AddColumn("3.5cm");
            col.Format.Alignment = ParagraphAlignment.Right;
            Row row = LanderTable.AddRow();
            // HeadingFormat makes MigraDoc repeat this header row at the top of each page the
            // table spans.
            row.HeadingFormat = true;
            row.Format.Alignment = ParagraphAlignment.Center;
            row.Format.Font.Bold = true;
            row.Format.Font.Size = 10;
            row.Shading.Color = PDFSetStyles.TableBlue;
            row.Cells[0].AddParagraph("Date");
            row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
            row.Cells[0].Format.Font.Bold = true;
            row.Cells[1].AddParagraph("Payer Name");
            row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[1].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
            row.Cells[1].Format.Font.Bold = true;
            row.Cells[2].AddParagraph("Payer Type");
            row.Cells[2].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[2].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
            row.Cells[2].Format.Font.Bold = true;
            row.Cells[3].AddParagraph("Amount");
            row.Cells[3].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[3].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
            row.Cells[3].Format.Font.Bold = true;
            row.Cells[4].AddParagraph("Tax");
            row.Cells[4].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[4].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
            row.Cells[4].Format.Font.Bold = true;

            LanderTable.SetEdge(0, 0, 2, 0, Edge.Box, BorderStyle.Single, 0.75, Color.Empty);
            Row row1;
            // Rows are drawn in _ItemTable order; the payer text goes through DecodeString before
            // it is printed.
            if (_ItemTable.Rows.Count > 0)
            {
                for (int i = 0; i < _ItemTable.Rows.Count; i++)
                {
                    DateTime dteDate = _ItemTable.Rows[i].Field<DateTime>("Date");
                    decimal amt = _ItemTable.Rows[i].Field<decimal>("Amount");
                    decimal tax = _ItemTable.Rows[i].Field<decimal>("Tax");

                    row1 = LanderTable.AddRow();
                    row.Format.Font.Size = 10;
                    row.Format.Font.Bold = false;
                    row1.TopPadding = 1.5;
                    row1.Cells[0].Shading.Color = PDFSetStyles.TableGray;
                    row1.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
                    row1.Cells[0].AddParagraph(dteDate.ToShortDateString());
                    row1.Cells[1].Format.Alignment = ParagraphAlignment.Left;
                    row1.Cells[1].AddParagraph(DataHelper.DecodeString(_ItemTable.Rows[i]["PayerName"].ToString()));
                    row1.Cells[2].Format.Alignment = ParagraphAlignment.Left;
                    row1.Cells[2].AddParagraph(DataHelper.DecodeString(_ItemTable.Rows[i]["PayerType"].ToString()));
                    row1.Cells[3].Format.Alignment = ParagraphAlignment.Right;
                    row1.Cells[3].Shading.Color = PDFSetStyles.TableGray;
                    // N2 formats with thousands separators and two decimals in the current
                    // culture, for example 1234.5 prints as 1,234.50 under an English culture.
                    row1.Cells[3].AddParagraph(amt.ToString("N2"));
                    row1.Cells[4].Format.Alignment = ParagraphAlignment.Right;
                    row1.Cells[4].AddParagraph(tax.ToString("N2"));
                    row1.Cells[4].Shading.Color = PDFSetStyles.TableGray;
                }
            }
            // The totals row is added even when the grid is empty, in which case it shows 0.00 for
            // both amount and tax.
            row1 = LanderTable.AddRow();
            row1.TopPadding = 1.5;
            row.Format.Font.Size = 10;
            row1.Format.Font.Bold = true;
            row1.Cells[0].Shading.Color = PDFSetStyles.TableGray;
            row1.Cells[0].Format.Alignment = ParagraphAlignment.Left;
            row1.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
            row1.Cells[0].AddParagraph("Total");
            row1.Cells[1].Format.Alignment = ParagraphAlignment.Left;
            row1.Cells[1].Shading.Color = PDFSetStyles.TableGray;
            row1.Cells[1].AddParagraph("");
            row1.Cells[2].Format.Alignment = ParagraphAlignment.Left;
            row1.Cells[2].Shading.Color = PDFSetStyles.TableGray;
            row1.Cells[2].AddParagraph("");
            row1.Cells[3].Shading.Color = PDFSetStyles.TableGray;
            row1.Cells[3].AddParagraph(_TotalAmount.ToString("N2"));
            row1.Cells[3].Format.Alignment = ParagraphAlignment.Right;
            row1.Cells[4].Shading.Color = PDFSetStyles.TableGray;
            row1.Cells[4].AddParagraph(_TotalTax.ToString("N2"));
            row1.Cells[4].Format.Alignment = ParagraphAlignment.Right;
            // Leaves an empty paragraph in the section after the table.
            Paragraph parWP = sectEmp.AddParagraph("");
        }
    }
    /// <summary>
    /// WPF binding converter between dates and display text. Both directions fall back to returning
    /// the incoming value unchanged when it does not parse as a date, so the binding never receives
    /// null from a failed parse.
    /// </summary>
    public class DateTimeConverter : IValueConverter
    {
        /// <summary>
        /// Any value whose ToString parses as a date, such as a DateTime or date text, is shown as
        /// a short date string in the current culture.
        /// </summary>
        public object Convert(object value, Type targetType,
                    object parameter, CultureInfo culture)
        {
            DateTime dte;
            if (DateTime.TryParse(value.ToString(), out dte))
            {
                return dte.ToShortDateString();
            }
            else
            {
                return value;
            }
        }

        /// <summary>
        /// Text the user typed is turned back into a DateTime when it parses; otherwise the
        /// original value is passed back as it was.
        /// </summary>
        public object ConvertBack(object value, Type targetType,
                    object parameter, CultureInfo culture)
        {
            string strValue = value.ToString();
            DateTime dte;
            if (DateTime.TryParse(strValue, out dte))
            {
                return dte;
            }
            else
            {
                return value;
            }
        }
    }
}
