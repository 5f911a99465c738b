/*
 * Holds a list of pension entries (payer, benefit type, customer number, date, gross amount and
 * tax) in a DataTable and maps them to and from shared transaction rows. In those rows Text1 to
 * Text3 hold encoded text, Value1 and Value2 hold the amounts, and Date holds a yyyyMMdd string.
 * ConvertTransactionsToTable fills the item table from tList.rmList, and
 * ConvertTransactionsFromTable writes edits back, matching rows by ID. Several XML writers and
 * SetRowValues move rows to and from Item elements, TX15Import adds one transaction row from an
 * external XML reader, and PrintToPdf renders the rows with their totals. _TotalAmount and
 * _TotalTax are recomputed by SetTotals after Postrequisites and from the row-change and new-row
 * handlers.
 */
using GalvaRo.Framework.Library;
using System.Collections.Generic;
using System.Data; using System.Linq;
using System.Windows;

namespace Selsarix
{
    using MigraDoc = MigraDocCore;
    using System;
    using System.Xml;
    using MigraDocCore.DocumentObjectModel;
    using MigraDocCore.DocumentObjectModel.Tables;

    internal class AUGovPensions : TableItemBase
    {
        /// <summary>
        /// Sum of the Amount column, rebuilt from scratch by SetTotals; a value assigned through
        /// the property lasts only until the next SetTotals call.
        /// </summary>
        private decimal _TotalAmount;
        /// <summary>
        /// Sum of the Tax column, kept the same way as _TotalAmount.
        /// </summary>
        private decimal _TotalTax;

        public decimal TotalAmount
        {
            get { return _TotalAmount; }
            set { _TotalAmount = value; }
        }

        public decimal TotalTax
        {
            get { return _TotalTax; }
            set { _TotalTax = value; }
        }

        public AUGovPensions()
        {
            _WorkpaperType = "AUGov Pensions";
            _DisplayName = "AUGov Pensions";
        }

        /// <summary>
        /// Leaves initialisation to the base for the given profile, then sets the workpaper type
        /// and display name.
        /// </summary>
        public AUGovPensions(string strProfileID)
            : base(strProfileID)
        {
            _WorkpaperType = "AUGov Pensions";
            _DisplayName = "AUGov Pensions";
        }

        /// <summary>
        /// The display name passed to the base is replaced by the fixed name assigned below, so the
        /// strDisplayName argument does not survive construction.
        /// </summary>
        public AUGovPensions(string strProfileID, string strDisplayName)
            : base(strProfileID, strDisplayName)
        {
            _WorkpaperType = "AUGov Pensions";
            _DisplayName = "AUGov Pensions";
        }

        /// <summary>
        /// The base step runs first so that any table work it does is finished before the totals
        /// are summed from _ItemTable.
        /// </summary>
        public override void Postrequisites()
        {
            base.Postrequisites();
            SetTotals();
        }

        protected override void ConvertTransactionsToTable()
        {
            // The item table is emptied before refilling, so calling this again does not duplicate
            // rows.
            _ItemTable.Clear();
            if (tList.rmList.Rows.Count > 0)
            {
                int day;
                int month;
                // year starts at 1 only to give it a value; in the eight-character branch all
                // three parts are set by TryParse before the DateTime is built.
                int year = 1;
                for (int i = 0; i < tList.rmList.Rows.Count; i++)
                {
                    System.Data.DataRow row = _ItemTable.NewRow();
                    row.SetField("ID", tList.rmList.Rows[i].Field<string>("ID"));
                    // Text1 to Text3 are stored encoded in the transaction list and decoded here,
                    // so the item table holds plain text; ConvertTransactionsFromTable encodes
                    // them again on the way back.
                    row.SetField("PayerName", DataHelper.DecodeString(tList.rmList.Rows[i].Field<string>("Text1")));
                    row.SetField("BenefitType", DataHelper.DecodeString(tList.rmList.Rows[i].Field<string>("Text2")));
                    row.SetField("CustomerNumber", DataHelper.DecodeString(tList.rmList.Rows[i].Field<string>("Text3")));
                    row.SetField("Amount", tList.rmList.Rows[i].Field<decimal>("Value1"));
                    row.SetField("Tax", tList.rmList.Rows[i].Field<decimal>("Value2"));

                    // A missing Date falls back to today rather than the profile start date used
                    // elsewhere in this class.
                    if (tList.rmList.Rows[i].Field<string>("Date") != null)
                    {
                        string strDate = tList.rmList.Rows[i].Field<string>("Date");
                        // The stored form is yyyyMMdd, so characters 0 to 3 are the year, 4 to 5
                        // the month and 6 to 7 the day; any other length takes the else branch and
                        // becomes today.
                        if (strDate.Length == 8)
                        {
                            int.TryParse(strDate.Substring(0, 4), out year);
                            int.TryParse(strDate.Substring(4, 2), out month);
                            int.TryParse(strDate.Substring(6, 2), out day);
                            row.SetField("Date", new DateTime(year, month, day));
                        }
                        else
                        {
                            row.SetField("Date", DateTime.Today.Date);
                        }
                    }
                    else
                    {
                        row.SetField("Date", DateTime.Today.Date);
                    }
                    _ItemTable.Rows.Add(row);
                }
            }
        }

        /// <summary>
        /// Updates main table (adds/edits/deletes
        /// </summary>
        protected override void ConvertTransactionsFromTable()
        {
            // The base step runs before the rows are matched. Each item row is then either copied
            // onto the transaction row with the same ID or added as a new transaction row.
            base.ConvertTransactionsFromTable();

            // Update Transactions
            if (_ItemTable.Rows.Count > 0)
            {
                int j = 0;
                for (int i = 0; i < _ItemTable.Rows.Count; i++)
                {
                    // Find TList.rmList Row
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
                        // Dates go back as yyyyMMdd strings, the eight-character form that
                        // ConvertTransactionsToTable parses.
                        tList.rmList.Rows[j].SetField("Date", _ItemTable.Rows[i].Field<DateTime>("Date").ToString("yyyyMMdd"));
                        tList.rmList.Rows[j].SetField("Text1", DataHelper.EncodeString(_ItemTable.Rows[i].Field<string>("PayerName")));
                        tList.rmList.Rows[j].SetField("Text2", DataHelper.EncodeString(_ItemTable.Rows[i].Field<string>("BenefitType")));
                        tList.rmList.Rows[j].SetField("Text3", DataHelper.EncodeString(_ItemTable.Rows[i].Field<string>("CustomerNumber")));
                        tList.rmList.Rows[j].SetField("Value1", _ItemTable.Rows[i].Field<decimal>("Amount"));
                        tList.rmList.Rows[j].SetField("Value2", _ItemTable.Rows[i].Field<decimal>("Tax"));
                        // Deletion is carried as the Del flag rather than by removing the
                        // transaction row, so a deleted item still keeps its matching row.
                        tList.rmList.Rows[j].SetField("Del", _ItemTable.Rows[i].Field<bool>("Del"));
                    }
                    else
                    {
                        // New Row
                        System.Data.DataRow row = TransactionDataHelper.NewTransactionRow(tList.rmList);
                        row.SetField("ID", _ItemTable.Rows[i].Field<string>("ID"));
                        // The new row is tied to this item through ProfileDataID and to the
                        // profile through ProfileID, the same pair TX15Import sets on the rows it
                        // adds.
                        row.SetField("ProfileDataID", _Item.ID);
                        row.SetField("ProfileID", _ProfileID);
                        row.SetField("Text1", DataHelper.EncodeString(_ItemTable.Rows[i].Field<string>("PayerName")));
                        row.SetField("Text2", DataHelper.EncodeString(_ItemTable.Rows[i].Field<string>("BenefitType")));
                        row.SetField("Text3", DataHelper.EncodeString(_ItemTable.Rows[i].Field<string>("CustomerNumber")));
                        row.SetField("Date", _ItemTable.Rows[i].Field<DateTime>("Date").ToString("yyyyMMdd"));
                        row.SetField("Value1", _ItemTable.Rows[i].Field<decimal>("Amount"));
                        row.SetField("Value2", _ItemTable.Rows[i].Field<decimal>("Tax"));
                        row.SetField("Del", _ItemTable.Rows[i].Field<bool>("Del"));
                        tList.rmList.Rows.Add(row);
                    }
                }
            }
        }

        /// <summary>
        /// Sets a valid row value
        /// </summary>
        /// <param name="strNodeName"></param>
        /// <param name="strNodeValue"></param>
        /// <param name="row"></param>
        protected override System.Data.DataRow SetRowValues(string strNodeName, string strNodeValue, System.Data.DataRow row)
        {
            // Called once per XML node while a row is being read. Each known node name fills its
            // column, and unknown names leave the row untouched.
            DateTime dtemp;
            decimal temp;
            decimal temp2;
            switch (strNodeName)
            {
                case "ID":
                    row["ID"] = strNodeValue;
                    break;
                // A date that DateTime.TryParse cannot read, in the current culture's formats,
                // becomes the profile start date instead.
                case "Date":
                    dtemp = _Profile.StartDate;
                    if (!DateTime.TryParse(strNodeValue, out dtemp))
                    {
                        row["Date"] = _Profile.StartDate;
                        break;
                    }
                    row["Date"] = dtemp;
                    break;
                case "PayerName":
                    // The writers below store the text fields encoded, so they are decoded here to
                    // give plain text in the table.
                    row["PayerName"] = DataHelper.DecodeString(strNodeValue);
                    break;
                case "BenefitType":
                    row["BenefitType"] = DataHelper.DecodeString(strNodeValue);
                    break;
                case "CustomerNumber":
                    row["CustomerNumber"] = DataHelper.DecodeString(strNodeValue);
                    break;
                // An amount that does not parse is stored as zero; for example an empty Amount
                // node gives 0, not an exception.
                case "Amount":
                    temp = 0;
                    if (!decimal.TryParse(strNodeValue, out temp))
                    {
                        row["Amount"] = 0;
                        break;
                    }
                    row["Amount"] = temp;
                    break;
                // Tax follows the same rule as Amount: text that does not parse is stored as zero.
                case "Tax":
                    temp2 = 0;
                    if (!decimal.TryParse(strNodeValue, out temp2))
                    {
                        row["Tax"] = 0;
                        break;
                    }
                    row["Tax"] = temp2;
                    break;
                default:
                    break;
            }
            return row;
        }

        /// <summary>
        /// Builds the item table schema: ID as the primary key, a Del flag defaulting to false, the
        /// date, the three text columns and the two decimal amounts.
        /// </summary>
        protected override System.Data.DataTable GetEmptyTable()
        {
            DataTable dtBase = new DataTable("Data");
            DataColumn dc = new DataColumn("ID", System.Type.GetType("System.String"));
            // Every new row starts with ID "1". Because ID is the primary key, a second row that
            // kept this default would clash with the first; TableNewRow gives new rows a Guid when
            // _isSet is true.
            dc.DefaultValue = "1";
            dtBase.Columns.Add(dc);
            dc = new DataColumn("Del", System.Type.GetType("System.Boolean"));
            dc.DefaultValue = false;
            dtBase.Columns.Add(dc);
            dc = new DataColumn("Date", typeof(DateTime));
            dtBase.Columns.Add(dc);
            dc = new DataColumn("PayerName", System.Type.GetType("System.String"));
            dtBase.Columns.Add(dc);
            dc = new DataColumn("BenefitType", System.Type.GetType("System.String"));
            dtBase.Columns.Add(dc);
            dc = new DataColumn("CustomerNumber", System.Type.GetType("System.String"));
            dtBase.Columns.Add(dc);
            dc = new DataColumn("Amount", System.Type.GetType("System.Decimal"));
            dtBase.Columns.Add(dc);
            dc = new DataColumn("Tax", System.Type.GetType("System.Decimal"));
            dtBase.Columns.Add(dc);
            DataColumn[] PrimaryKeyColumns = new DataColumn[1];
            PrimaryKeyColumns[0] = dtBase.Columns["ID"];
            dtBase.PrimaryKey = PrimaryKeyColumns;
            // The table is passed to SetTableHandlers before it is returned.
            SetTableHandlers(dtBase);
            return dtBase;
        }

        /// <summary>
        /// Writes one row as an Item element whose child names match the cases in SetRowValues, so
        /// the same reader can load it back.
        /// </summary>
        protected override void WriteLocalXMLRow(XmlTextWriter xwriter, System.Data.DataRow row)
        {
            try
            {
                xwriter.WriteStartElement("Item");
                xwriter.WriteElementString("ID", row["ID"].ToString());
                // The date is written with DateTime.ToString in the current culture's default
                // format, which SetRowValues reads back with DateTime.TryParse.
                xwriter.WriteElementString("Date", row["Date"].ToString());
                // Text fields are encoded on write and decoded by SetRowValues on read.
                xwriter.WriteElementString("PayerName", DataHelper.EncodeString(row["PayerName"].ToString()));
                xwriter.WriteElementString("BenefitType", DataHelper.EncodeString(row["BenefitType"].ToString()));
                xwriter.WriteElementString("CustomerNumber", DataHelper.EncodeString(row["CustomerNumber"].ToString()));
                xwriter.WriteElementString("Amount", row["Amount"].ToString());
                xwriter.WriteElementString("Tax", row["Tax"].ToString());
                xwriter.WriteEndElement();
            }
            catch (Exception ex)
            {
                // Any writer or column failure is rethrown as a critical TXDataException carrying
                // the original source and message.
                throw new TXDataException
                    (ErrorSeverity.Critical, ex.Source, "AUGov XML compile error", ex.Message);
            }
        }

        /// <summary>
        /// Writes the same Item layout as WriteLocalXMLRow but on a general XmlWriter, and returns
        /// that writer so calls can be chained.
        /// </summary>
        protected override System.Xml.XmlWriter CompileLocalXMLRow(XmlWriter xwriter, System.Data.DataRow row)
        {
            try
            {
                xwriter.WriteStartElement("Item");
                xwriter.WriteElementString("ID", row["ID"].ToString());
                xwriter.WriteElementString("Date", row["Date"].ToString());
                xwriter.WriteElementString("PayerName", DataHelper.EncodeString(row["PayerName"].ToString()));
                xwriter.WriteElementString("BenefitType", DataHelper.EncodeString(row["BenefitType"].ToString()));
                xwriter.WriteElementString("CustomerNumber", DataHelper.EncodeString(row["CustomerNumber"].ToString()));
                xwriter.WriteElementString("Amount", row["Amount"].ToString());
                xwriter.WriteElementString("Tax", row["Tax"].ToString());
                xwriter.WriteEndElement();
                return xwriter;
            }
            catch (Exception ex)
            {
                throw new TXDataException
                    (ErrorSeverity.Critical, ex.Source, "AUGovPensions XML compile error", ex.Message);
            }
        }

        /// <summary>
        /// Turns a list of imported structures into Item elements. Every element in _List must be
        /// an AUGovPensionsStruct, or the foreach cast throws and the failure is rethrown as a
        /// TXDataException.
        /// </summary>
        protected override System.Xml.XmlWriter CompileLocalXMLStruct(XmlWriter xwriter, List<object> _List)
        {
            try
            {
                foreach (AUGovPensionsStruct item in _List)
                {
                    xwriter.WriteStartElement("Item");
                    // Each item gets a new Guid, so compiling the same list twice yields different
                    // IDs.
                    xwriter.WriteElementString("ID", System.Guid.NewGuid().ToString());
                    // The date is a fixed day and month joined to the profile year, written day
                    // first, and it is later read by SetRowValues through DateTime.TryParse.
                    xwriter.WriteElementString("Date", "30/06/" + _Profile.ProfileYear);
                    xwriter.WriteElementString("PayerName", DataHelper.EncodeString(item.PayerName));
                    xwriter.WriteElementString("BenefitType", DataHelper.EncodeString(item.BenefitType));
                    xwriter.WriteElementString("CustomerNumber", DataHelper.EncodeString(item.CustomerNumber));
                    // GrossAmount and TaxWithheld map to Amount and Tax, the names SetRowValues
                    // expects.
                    xwriter.WriteElementString("Amount", item.GrossAmount.ToString());
                    xwriter.WriteElementString("Tax", item.TaxWithheld.ToString());
                    xwriter.WriteEndElement();
                }
                return xwriter;
            }
            catch (Exception ex)
            {
                throw new TXDataException
                    (ErrorSeverity.Critical, ex.Source, "AUGovPensions XML compile error", ex.Message);
            }
        }

        /// <summary>
        /// Writes the whole table inside an AUGov_Pensions wrapper element. An empty table writes
        /// nothing at all, not even the wrapper.
        /// </summary>
        public void ExportLocalXML(XmlTextWriter xwriter)
        {
            if (_ItemTable.Rows.Count > 0)
            {
                try
                {
                    xwriter.WriteStartElement("AUGov_Pensions");
                    for (int i = 0; i < _ItemTable.Rows.Count; i++)
                    {
                        xwriter.WriteStartElement("Item");
                        xwriter.WriteElementString("ID", _ItemTable.Rows[i]["ID"].ToString());
                        xwriter.WriteElementString("Date", _ItemTable.Rows[i]["Date"].ToString());
                        xwriter.WriteElementString("PayerName", DataHelper.EncodeString(_ItemTable.Rows[i]["PayerName"].ToString()));
                        xwriter.WriteElementString("BenefitType", DataHelper.EncodeString(_ItemTable.Rows[i]["BenefitType"].ToString()));
                        xwriter.WriteElementString("CustomerNumber", DataHelper.EncodeString(_ItemTable.Rows[i]["CustomerNumber"].ToString()));
                        xwriter.WriteElementString("Amount", _ItemTable.Rows[i]["Amount"].ToString());
                        xwriter.WriteElementString("Tax", _ItemTable.Rows[i]["Tax"].ToString());
                        xwriter.WriteEndElement();
                    }
                    xwriter.WriteEndElement();
                }
                catch (Exception ex)
                {
                    throw new TXDataException
                        (ErrorSeverity.Critical, ex.Source, "AugovPensions export XML compile error", ex.Message);
                }
            }
        }

        /// <summary>
        /// The dirty flag is raised only while _isSet is true, but the totals are recomputed on
        /// every change.
        /// </summary>
        protected override void TableRowChanged(object sender, System.Data.DataRowChangeEventArgs e)
        {
            if (_isSet) { _isDirty = true; }
            SetTotals();
        }

        /// <summary>
        /// When _isSet is true, a new row gets a Guid ID, the profile start date, placeholder text
        /// and zero amounts. Totals are recomputed whether or not defaults were applied.
        /// </summary>
        protected override void TableNewRow(object sender, System.Data.DataTableNewRowEventArgs e)
        {
            System.Data.DataRow row = e.Row;
            if (_isSet)
            {
                try
                {
                    // A fresh Guid replaces the column default of "1", keeping the primary key
                    // unique across added rows.
                    row.SetField("ID", Guid.NewGuid().ToString());
                    row.SetField("Date", _Profile.StartDate);
                    row.SetField("PayerName", "[Enter Payer Name]");
                    row.SetField("BenefitType", "[Enter Benefit Type]");
                    row.SetField("CustomerNumber", "[Enter Customer Number]");
                    row.SetField("Amount", 0);
                    row.SetField("Tax", 0);
                }
                catch (Exception ex)
                {
                    throw new TXDataException
                        (ErrorSeverity.Critical, ex.Source, "AUGovPensions new row error", ex.Message);
                }
            }
            SetTotals();
        }

        /// <summary>
        /// Rebuilds both totals from every row in the item table, counting a value that does not
        /// parse as zero.
        /// </summary>
        protected override void SetTotals()
        {
            _TotalAmount = 0;
            _TotalTax = 0;
            int i;
            decimal Amount = 0;

            decimal Tax = 0;
            i = 0;
            for (; i < _ItemTable.Rows.Count; i++)
            {
                // The value goes through ToString and TryParse, so a DBNull cell (empty string)
                // adds zero. For example, Amount cells of 100.50, empty and 20 give a total of
                // 120.50.
                if (!decimal.TryParse(_ItemTable.Rows[i]["Amount"].ToString(), out Amount))
                {
                    Amount = 0;
                }
                _TotalAmount += Amount;
            }
            i = 0;
            for (; i < _ItemTable.Rows.Count; i++)
            {
                if (!decimal.TryParse(_ItemTable.Rows[i]["Tax"].ToString(), out Tax))
                {
                    Tax = 0;
                }
                _TotalTax += Tax;
            }
        }

        /// <summary>
        /// Reads every element from the reader into a single new transaction row and adds it to
        /// tList.rmList. Returns true when no exception occurs; a null reader adds no row and still
        /// returns true.
        /// </summary>
        public bool TX15Import(XmlReader xr)
        {
            decimal temp;
            decimal temp2;
            try
            {
                if (xr != null)
                {
                    // One row is created before the read loop, so if an element name repeats, the
                    // later value replaces the earlier one.
                    System.Data.DataRow row = TransactionDataHelper.NewTransactionRow(tList.rmList);
                    while (xr.Read())
                    {
                        if (xr.NodeType == XmlNodeType.Element)
                        {
                            switch (xr.Name)
                            {
                                case "date":
                                    string strDate = xr.ReadString();
                                    DateTime dtTemp;
                                    // Only ten-character date strings are tried; anything else,
                                    // and any ten-character string that does not parse, is stored
                                    // as the profile start date in yyyyMMdd form.
                                    if (strDate.Length != 10)
                                    {
                                        row.SetField("Date", _Profile.StartDate.ToString("yyyyMMdd"));
                                        break;
                                    }
                                    if (DateTime.TryParse(strDate, out dtTemp))
                                    {
                                        row.SetField("Date", dtTemp.ToString("yyyyMMdd"));
                                        break;
                                    }
                                    row.SetField("Date", _Profile.StartDate.ToString("yyyyMMdd"));
                                    break;
                                case "payer_name":
                                    string strPayerName = xr.ReadString();
                                    // Text values are stored exactly as read, with no EncodeString
                                    // step, unlike the rows written by
                                    // ConvertTransactionsFromTable.
                                    row.SetField("Text1", strPayerName);
                                    break;
                                case "benefit_type":
                                    string strBenefitType = xr.ReadString();
                                    row.SetField("Text2", strBenefitType);
                                    break;
                                case "customer_number":
                                    string strCustomerNumber = xr.ReadString();
                                    row.SetField("Text3", strCustomerNumber);
                                    break;
                                case "gross_amount":
                                    string GrossAmount = xr.ReadString();
                                    // An amount that does not parse is stored as zero.
                                    temp = 0;
                                    if (!decimal.TryParse(GrossAmount, out temp))
                                    {
                                        row.SetField("Value1", 0m);
                                        break;
                                    }
                                    row.SetField("Value1", temp);
                                    break;
                                case "tax_withheld":
                                    string TaxWithheld = xr.ReadString();
                                    temp2 = 0;
                                    // Tax withheld that does not parse is stored as 0m; the
                                    // decimal literal matches the Value2 column type, just as for
                                    // gross_amount.
                                    if (!decimal.TryParse(TaxWithheld, out temp2))
                                    {
                                        row.SetField("Value2", 0m);
                                        break;
                                    }
                                    row.SetField("Value2", temp2);
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                    // ID, ProfileID and ProfileDataID are set after the loop, so elements in the
                    // input cannot override them.
                    row.SetField("ID", System.Guid.NewGuid().ToString());
                    row.SetField("ProfileID", _ProfileID);
                    row.SetField("ProfileDataID", _Item.ID);
                    tList.rmList.Rows.Add(row);
                    // The import marks the item dirty directly, whatever the value of _isSet.
                    _isDirty = true;
                }
            }
            catch (Exception ex)
            {
                // Every failure, not only a null argument, is wrapped in this critical
                // TXDataException.
                TXDataException txEx = new TXDataException
                    (ErrorSeverity.Critical, ex.Source, "GovPension import argument null error", ex.Message);
                throw txEx;
            }
            return true;
        }

        /// <summary>
        /// Adds a heading, a six-column table with a header row, one row per item and a totals row
        /// to the given section. The totals come from _TotalAmount and _TotalTax, so they are only
        /// current if SetTotals has run since the last change.
        /// </summary>
        public void PrintToPdf(Section sectEmp)
        {
            // Create Main Table Heading.
            Paragraph paragEmpHeading = sectEmp.AddParagraph();
            paragEmpHeading.AddFormattedText("Australian Government Pensions",
               TextFormat.Bold).Font.Size = 12;
            paragEmpHeading.AddLineBreak();
            // Create Table
            // Table
            Table tableEmp = sectEmp.AddTable();
            tableEmp.Style = "Table";
            tableEmp.Borders.Color = PDFSetStyles.TableBorder;
            tableEmp.Borders.Width = 0.25;
            tableEmp.Borders.Left.Width = 0.5;
            tableEmp.Borders.Right.Width = 0.5;
            tableEmp.Rows.LeftIndent = 0;
            // Before you can add a row, you must define the columns
            Column column1 = tableEmp.AddColumn("2.5cm");
            column1.Format.Alignment = ParagraphAlignment.Right;
            column1 = tableEmp.AddColumn("4cm");
            column1.Format.Alignment = ParagraphAlignment.Right;
            column1 = tableEmp.AddColumn("4cm");
            column1.Format.Alignment = ParagraphAlignment.Right;
            column1 = tableEmp.AddColumn("3cm");
            column1.Format.Alignment = ParagraphAlignment.Right;
            column1 = tableEmp.AddColumn("3.5cm");
            column1.Format.Alignment = ParagraphAlignment.Right;
            column1 = tableEmp.AddColumn("3.5cm");
            column1.Format.Alignment = ParagraphAlignment.Right;

            // Create the header of the table
           MigraDoc.DocumentObjectModel.Tables.Row row = tableEmp.AddRow();
            MigraDoc.DocumentObjectModel.Tables.Row headerRow = row;
            row.HeadingFormat = true;
            row.Format.Alignment = ParagraphAlignment.Center;
            row.Format.Font.Bold = true;
            row.Format.Font.Size = 10;
            row.Shading.Color = PDFSetStyles.TableBlue;
            row.Cells[0].AddParagraph("Date");
            row.Cells[0].Format.Font.Bold = true;
            row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[0].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[1].AddParagraph("Payer Name");
            row.Cells[1].Format.Font.Bold = true;
            row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[1].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[2].AddParagraph("Benefit Type");
            row.Cells[2].Format.Font.Bold = true;
            row.Cells[2].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[2].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[3].AddParagraph("Customer Number");
            row.Cells[3].Format.Font.Bold = true;
            row.Cells[3].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[3].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[4].AddParagraph("Amount");
            row.Cells[4].Format.Font.Bold = true;
            row.Cells[4].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[4].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[5].AddParagraph("Tax");
            row.Cells[5].Format.Font.Bold = true;
            row.Cells[5].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[5].VerticalAlignment = VerticalAlignment.Bottom;
            // Draws a single 0.75-point box edge, starting from the top-left cell.
            tableEmp.SetEdge(0, 0, 2, 0, Edge.Box, BorderStyle.Single, 0.75, Color.Empty);
            if ((_ItemTable.Rows.Count) > 0)
            {
                for (int i = 0; i < _ItemTable.Rows.Count; i++)
                {
                    // Date, Amount and Tax are cast directly from the cells, so every row must
                    // hold non-null values in those columns for the cast to succeed.
                    DateTime Date = (DateTime)_ItemTable.Rows[i]["Date"];
                    decimal Amount = (decimal)_ItemTable.Rows[i]["Amount"];
                    decimal Tax = (decimal)_ItemTable.Rows[i]["Tax"];
                    row = tableEmp.AddRow();
                    headerRow.Format.Font.Size = 10;
                    headerRow.Format.Font.Bold = false;
                    row.TopPadding = 1.5;
                    row.Cells[0].Shading.Color = PDFSetStyles.TableGray;
                    row.Cells[0].VerticalAlignment = VerticalAlignment.Center;
                    row.Cells[0].AddParagraph(Date.ToShortDateString());
                    row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
                    row.Cells[1].AddParagraph(DataHelper.DecodeString(_ItemTable.Rows[i]["PayerName"].ToString()));
                    row.Cells[2].Format.Alignment = ParagraphAlignment.Left;
                    row.Cells[2].AddParagraph(DataHelper.DecodeString(_ItemTable.Rows[i]["BenefitType"].ToString()));
                    row.Cells[3].Format.Alignment = ParagraphAlignment.Left;
                    row.Cells[3].AddParagraph(DataHelper.DecodeString(_ItemTable.Rows[i]["CustomerNumber"].ToString()));
                    row.Cells[4].Format.Alignment = ParagraphAlignment.Right;
                    row.Cells[4].Shading.Color = PDFSetStyles.TableGray;
                    // N2 formats with group separators and two decimal places in the current
                    // culture.
                    row.Cells[4].AddParagraph(Amount.ToString("N2"));
                    row.Cells[5].Format.Alignment = ParagraphAlignment.Right;
                    row.Cells[5].AddParagraph(Tax.ToString("N2"));
                }
            }

            // The totals row spans all six columns: a label, three shaded blank cells and the two
            // sums.
            row = tableEmp.AddRow();
            row.TopPadding = 1.5;
            headerRow.Format.Font.Size = 10;
            row.Format.Font.Bold = true;
            row.Cells[0].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[0].VerticalAlignment = VerticalAlignment.Center;
            row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[0].AddParagraph("Total");
            row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[1].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[1].AddParagraph(String.Empty);
            row.Cells[2].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[2].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[2].AddParagraph(String.Empty);
            row.Cells[3].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[3].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[3].AddParagraph(String.Empty);
            row.Cells[4].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[4].AddParagraph(_TotalAmount.ToString("N2"));
            row.Cells[4].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[5].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[5].AddParagraph(_TotalTax.ToString("N2"));
            row.Cells[5].Format.Alignment = ParagraphAlignment.Right;
            // An empty paragraph after the table leaves space before whatever is added to the
            // section next.
            sectEmp.AddParagraph(String.Empty);
        }
    }
}
