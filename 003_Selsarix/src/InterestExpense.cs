/*
 * Keeps a workpaper of interest expense entries as a local DataTable. Each entry has a date, a
 * description, a percentage share of expenses, the amount paid and the resulting share amount.
 * Rows are loaded from and written back to the shared transaction list tList.rmList, which stores
 * them as Text1, Value1, Value2, Percent1 and a yyyyMMdd Date string, and they are also written to
 * and read from local XML Item elements with matching names. Row events fill in defaults for new
 * rows and recompute ShareAmount as a percentage of AmountPaid, while SetTotals sums both amount
 * columns for the totals properties and the PDF total row. TX15Import adds one transaction
 * straight to rmList from an external XML reader.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Data;


namespace Selsarix
{
    using MigraDoc = MigraDocCore;
    /// <summary>
    /// Row handlers here share the Ownership value with the property setter, and share the _isSet
    /// and _isDirty flags with the base class.
    /// </summary>
    internal class InterestExpense : TableItemBase
    {
        /// <summary>
        /// Sum of AmountPaid over the table rows as of the last SetTotals call; editing a row does
        /// not refresh it by itself.
        /// </summary>
        public decimal TotalAmount
        {
            get { return _TotalAmount; }
        }
        private decimal _TotalAmount;

        /// <summary>
        /// Sum of ShareAmount over the table rows as of the last SetTotals call, refreshed only
        /// when SetTotals runs.
        /// </summary>
        public decimal TotalShareAmount
        {
            get { return _TotalShareAmount; }
        }
        private decimal _TotalShareAmount;

        /// <summary>
        /// Percentage copied into ShareExpenses for rows created after it is set; changing it marks
        /// the item dirty but leaves existing rows' percentages and share amounts unchanged.
        /// </summary>
        public decimal Ownership
        {
            get { return _Ownership; }
            set
            {
                _Ownership = value;
                _isDirty = true;
            }
        }
        /// <summary>
        /// Starts at 100, so new rows default to a full share until Ownership is set.
        /// </summary>
        private decimal _Ownership = 100;

        /// <summary>
        /// Both constructors tag the item with the same workpaper type and differ only in whether a
        /// display name reaches the base class.
        /// </summary>
        public InterestExpense(String strProfileID)
            : base(strProfileID)
        {
            this._WorkpaperType = "Interest Expenses";
        }

        public InterestExpense(String strProfileID, String strDisplayName)
            : base(strProfileID, strDisplayName)
        {
            this._WorkpaperType = "Interest Expenses";
        }

        // retrieve data
        public override void GetData()
        {
            try
            {
                // Any failure while loading is rethrown as a fatal TXDataException, so callers see
                // one exception type.
                base.GetData();
            }
            catch (Exception ex)
            {
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Fatal, ex.Source, "InterestExpense getdata error", ex.Message);
            }
            // Totals are recomputed after loading so TotalAmount and TotalShareAmount match the
            // freshly loaded rows; this step runs only if the load succeeded.
            SetTotals();
        }

        // concert transactions to a local table
        protected override void ConvertTransactionsToTable()
        {
            // Clearing first makes this a full reload; without it a second call would add rows
            // whose IDs already exist, which the ID primary key rejects.
            _ItemTable.Clear();
            if (tList.rmList.Rows.Count > 0)
            {
                int day = 1;
                int month = 1;
                int year = 1;
                DataRow row;
                for (int i = 0; i < tList.rmList.Rows.Count; i++)
                {
                    row = _ItemTable.NewRow();
                    row.SetField<String>("ID", tList.rmList.Rows[i].Field<String>("ID"));
                    // Text1 is held in encoded form, so it is decoded here; the reverse step uses
                    // DataHelper.EncodeString.
                    row.SetField<String>("Description", DataHelper.DecodeString(tList.rmList.Rows[i].Field<String>("Text1")));
                    row.SetField<decimal>("AmountPaid", tList.rmList.Rows[i].Field<decimal>("Value1"));
                    row.SetField<decimal>("ShareAmount", tList.rmList.Rows[i].Field<decimal>("Value2"));
                    // The transaction field names differ from the table's: Value1 is AmountPaid,
                    // Value2 is ShareAmount and Percent1 is ShareExpenses.
                    row.SetField<decimal>("ShareExpenses", tList.rmList.Rows[i].Field<decimal>("Percent1"));

                    if (tList.rmList.Rows[i].Field<String>("Date") != null)
                    {
                        String ds = tList.rmList.Rows[i].Field<String>("Date");
                        // An eight-character string is split by position into a four-digit year, a
                        // two-digit month and a two-digit day; a null date or any other length
                        // falls back to today's date.
                        if (ds.Length == 8)
                        {
                            int.TryParse(ds.Substring(0, 4), out year);
                            int.TryParse(ds.Substring(4, 2), out month);
                            int.TryParse(ds.Substring(6, 2), out day);
                            row.SetField<DateTime>("DateCreated", new DateTime(year, month, day));
                        }
                        else
                            row.SetField<DateTime>("DateCreated", DateTime.Today.Date);
                    }
                    else
                        row.SetField<DateTime>("DateCreated", DateTime.Today.Date);

                    // ShareAmount comes from Value2 as stored; this method does not recompute it
                    // from the percentage.
                    _ItemTable.Rows.Add(row);
                }
            }
        }

        // convert a local table back into transactions
        protected override void ConvertTransactionsFromTable()
        {
            // The base conversion runs first, and then each table row is matched to a transaction
            // by ID and either updated or appended.
            base.ConvertTransactionsFromTable();
            if (_ItemTable.Rows.Count > 0)
            {
                int index = 0;
                for (int i = 0; i < _ItemTable.Rows.Count; i++)
                {
                    index = 0;
                    // Linear search by ID; if the loop finishes without a match, index equals the
                    // row count and the else branch creates a new transaction. The work grows with
                    // table rows times transaction rows.
                    for (index = 0; index < tList.rmList.Rows.Count; index++)
                    {
                        if (tList.rmList.Rows[index].Field<String>("ID") == _ItemTable.Rows[i].Field<String>("ID"))
                            break;
                    }
                    if (index < tList.rmList.Rows.Count)
                    {
                        // The date is written as yyyyMMdd, the same eight-character form that
                        // ConvertTransactionsToTable parses back.
                        tList.rmList.Rows[index].SetField<String>("Date", _ItemTable.Rows[i].Field<DateTime>("DateCreated").ToString("yyyyMMdd"));
                        tList.rmList.Rows[index].SetField<String>("Text1", DataHelper.EncodeString(_ItemTable.Rows[i].Field<String>("Description")));
                        tList.rmList.Rows[index].SetField<decimal>("Value1", _ItemTable.Rows[i].Field<decimal>("AmountPaid"));
                        tList.rmList.Rows[index].SetField<decimal>("Value2", _ItemTable.Rows[i].Field<decimal>("ShareAmount"));
                        tList.rmList.Rows[index].SetField<decimal>("Percent1", _ItemTable.Rows[i].Field<decimal>("ShareExpenses"));
                        // The Del flag is copied rather than removing the transaction, so a
                        // deleted entry stays in rmList marked for deletion.
                        tList.rmList.Rows[index].SetField<bool>("Del", _ItemTable.Rows[i].Field<bool>("Del"));
                    }
                    else
                    {
                        // The new transaction keeps the table row's ID, so the next save finds it
                        // through the search above instead of adding it again. ProfileDataID links
                        // it to this item and ProfileID links it to the profile.
                        DataRow row = TransactionDataHelper.NewTransactionRow(tList.rmList);
                        row.SetField<String>("ID", _ItemTable.Rows[i].Field<String>("ID"));
                        row.SetField<String>("ProfileDataID", _Item.ID);
                        row.SetField<String>("ProfileID", _ProfileID);
                        row.SetField<String>("Text1", _ItemTable.Rows[i].Field<String>("Description"));
                        row.SetField<String>("Date", _ItemTable.Rows[i].Field<DateTime>("DateCreated").ToString("yyyyMMdd"));
                        row.SetField<decimal>("Value1", _ItemTable.Rows[i].Field<decimal>("AmountPaid"));
                        row.SetField<decimal>("Value2", _ItemTable.Rows[i].Field<decimal>("ShareAmount"));
                        row.SetField<decimal>("Percent1", _ItemTable.Rows[i].Field<decimal>("ShareExpenses"));
                        row.SetField<bool>("Del", _ItemTable.Rows[i].Field<bool>("Del"));
                        tList.rmList.Rows.Add(row);
                    }
                }
            }
        }

        // load values into rows
        protected override DataRow SetRowValues(String strNodeName, String strNodeValue, DataRow row)
        {
            // Fills one table column from a local XML element name and its text, and returns the
            // same row. Names that match no case are ignored.
            switch (strNodeName)
            {
                case "ID":
                    row["ID"] = strNodeValue;
                    break;
                case "DateCreated":
                    DateTime dt = _Profile.StartDate;
                    // An unparsable date falls back to the profile's start date. DateTime.TryParse
                    // uses the current culture, matching the culture-dependent ToString used when
                    // the XML was written.
                    if (!DateTime.TryParse(strNodeValue, out dt))
                        row["DateCreated"] = _Profile.StartDate;
                    else
                        row["DateCreated"] = dt;
                    break;
                case "Description":
                    // Descriptions are stored encoded in the XML and decoded here.
                    row["Description"] = DataHelper.DecodeString(strNodeValue);
                    break;
                case "AmountPaid":
                    decimal aa = 0;
                    if (decimal.TryParse(strNodeValue, out aa))
                        row["AmountPaid"] = aa;
                    else
                        row["AmountPaid"] = 0;
                    break;
                // Unlike the two amounts, which fall back to 0, an unreadable percentage falls
                // back to 100, a full share.
                case "ShareExpenses":
                    decimal bb = 0;
                    if (decimal.TryParse(strNodeValue, out bb))
                        row["ShareExpenses"] = bb;
                    else
                        row["ShareExpenses"] = 100;
                    break;
                case "ShareAmount":
                    decimal cc = 0;
                    if (decimal.TryParse(strNodeValue, out cc))
                        row["ShareAmount"] = cc;
                    else
                        row["ShareAmount"] = 0;
                    break;
            } // end switch
            return row;
        }

        // define column list
        protected override DataTable GetEmptyTable()
        {
            // Column names must match those used by SetRowValues, the XML writers, the conversions
            // to and from transactions, and PrintToPdf.
            DataTable table = new DataTable("Data");
            DataColumn column;

            column = new DataColumn("ID", System.Type.GetType("System.String"));
            // The default ID of "1" would collide on a second row under the primary key;
            // TableNewRow replaces it with a GUID whenever _isSet is true.
            column.DefaultValue = "1";
            table.Columns.Add(column);

            column = new DataColumn("Del", System.Type.GetType("System.Boolean"));
            column.DefaultValue = false;
            table.Columns.Add(column);

            // DateCreated and the decimal columns have no default and stay DBNull until set.
            // SetTotals and TableRowChanged count DBNull as 0 because parsing its empty text
            // fails.
            column = new DataColumn("DateCreated", typeof(System.DateTime));
            table.Columns.Add(column);

            column = new DataColumn("Description", System.Type.GetType("System.String"));
            table.Columns.Add(column);

            column = new DataColumn("ShareExpenses", System.Type.GetType("System.Decimal"));
            table.Columns.Add(column);

            column = new DataColumn("AmountPaid", System.Type.GetType("System.Decimal"));
            table.Columns.Add(column);

            column = new DataColumn("ShareAmount", System.Type.GetType("System.Decimal"));
            table.Columns.Add(column);

            DataColumn[] primarykeys = new DataColumn[1];
            primarykeys[0] = table.Columns["ID"];
            // With ID as the primary key, adding a second row with an existing ID throws a
            // ConstraintException.
            table.PrimaryKey = primarykeys;

            SetTableHandlers(table);
            return table;
        }

        // write a local xml data element
        protected override void WriteLocalXMLRow(XmlTextWriter xwriter, DataRow row)
        {
            try
            {
                // Writes one Item with the element names that SetRowValues reads back. DateCreated
                // uses the culture-dependent DateTime.ToString, so reading it back relies on the
                // same culture.
                xwriter.WriteStartElement("Item");

                xwriter.WriteElementString("ID", row["ID"].ToString());
                xwriter.WriteElementString("DateCreated", row["DateCreated"].ToString());
                xwriter.WriteElementString("Description", DataHelper.EncodeString(row["Description"].ToString()));
                xwriter.WriteElementString("ShareExpenses", row["ShareExpenses"].ToString());
                xwriter.WriteElementString("AmountPaid", row["AmountPaid"].ToString());
                xwriter.WriteElementString("ShareAmount", row["ShareAmount"].ToString());

                xwriter.WriteEndElement();
            }
            catch (Exception ex)
            {
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Fatal, ex.Source, "Allowances XML compile error", ex.Message);
            }
        }

        // write to local xml element
        protected override XmlWriter CompileLocalXMLRow(XmlWriter xwriter, DataRow row)
        {
            try
            {
                // Same Item layout as WriteLocalXMLRow, but the writer is returned so the caller
                // can keep writing.
                xwriter.WriteStartElement("Item");

                xwriter.WriteElementString("ID", row["ID"].ToString());
                xwriter.WriteElementString("DateCreated", row["DateCreated"].ToString());
                xwriter.WriteElementString("Description", DataHelper.EncodeString(row["Description"].ToString()));
                xwriter.WriteElementString("ShareExpenses", row["ShareExpenses"].ToString());
                xwriter.WriteElementString("AmountPaid", row["AmountPaid"].ToString());
                xwriter.WriteElementString("ShareAmount", row["ShareAmount"].ToString());

                xwriter.WriteEndElement();
                return xwriter;
            }
            catch (Exception ex)
            {
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Fatal, ex.Source, "InterestExpense XML compile error", ex.Message);
            }
        }

        // write local xml from a structure
        protected override XmlWriter CompileLocalXMLStruct(XmlWriter xwriter, List<object> _List)
        {
            try
            {
                // Every list element must be an InterestExpenseStruct; any other type makes the
                // foreach cast throw, and that exception is rethrown below as a TXDataException.
                foreach (InterestExpenseStruct istruct in _List)
                {
                    xwriter.WriteStartElement("Item");

                    // A fresh GUID is made for each element, so compiling the same list twice
                    // gives different IDs. The other fields are written exactly as the struct
                    // holds them, without parsing.
                    xwriter.WriteElementString("ID", Guid.NewGuid().ToString());
                    xwriter.WriteElementString("DateCreated", istruct.DateCreated);
                    xwriter.WriteElementString("Description", DataHelper.EncodeString(istruct.Description));
                    xwriter.WriteElementString("ShareExpenses", istruct.ShareExpenses);
                    xwriter.WriteElementString("AmountPaid", istruct.AmountPaid);
                    xwriter.WriteElementString("ShareAmount", istruct.ShareAmount);

                    xwriter.WriteEndElement();
                }
                return xwriter;
            }
            catch (Exception ex)
            {
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Fatal, ex.Source, "InterestExpense XML compile error", ex.Message);
            }
        }

        // write elements specific to local xml
        public void ExportLocalXML(XmlTextWriter xwriter)
        {
            try
            {
                // An empty table writes nothing, not even the Interest_Expense wrapper element.
                if (_ItemTable.Rows.Count > 0)
                {
                    xwriter.WriteStartElement("Interest_Expense");
                    for (int i = 0; i < _ItemTable.Rows.Count; i++)
                    {
                        xwriter.WriteStartElement("Item");

                        xwriter.WriteElementString("ID", _ItemTable.Rows[i]["ID"].ToString());
                        xwriter.WriteElementString("DateCreated", _ItemTable.Rows[i]["DateCreated"].ToString());
                        xwriter.WriteElementString("Description", DataHelper.EncodeString(_ItemTable.Rows[i]["Description"].ToString()));
                        xwriter.WriteElementString("ShareExpenses", _ItemTable.Rows[i]["ShareExpenses"].ToString());
                        xwriter.WriteElementString("AmountPaid", _ItemTable.Rows[i]["AmountPaid"].ToString());
                        xwriter.WriteElementString("ShareAmount", _ItemTable.Rows[i]["ShareAmount"].ToString());

                        xwriter.WriteEndElement();
                    }
                    xwriter.WriteEndElement();
                }
            }
            catch (Exception ex)
            {
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Fatal, ex.Source, "InterestExpense XML compile error", ex.Message);
            }
        }


        // update data table row
        protected override void TableRowChanged(Object sender, System.Data.DataRowChangeEventArgs e)
        {
            DataRow row = e.Row;
            // _isSet acts as a guard: while it is false, this handler does nothing, so calls that
            // arrive during its own write below are skipped.
            if (_isSet)
            {
                decimal pcn;
                // A missing or unparsable value counts as 0, so a row with no amount gets a share
                // of 0.
                if (!decimal.TryParse(row["ShareExpenses"].ToString(), out pcn))
                    pcn = 0;
                decimal Amt;
                if (!decimal.TryParse(row["AmountPaid"].ToString(), out Amt))
                    Amt = 0;
                // Percentages above 100 are capped and written back; there is no lower bound, so a
                // negative percentage passes through.
                if (pcn > 100)
                {
                    pcn = 100;
                    row.SetField<decimal>("ShareExpenses", 100);
                }
                // The guard is lowered only around the ShareAmount write, so that write does not
                // start this calculation again.
                _isSet = false;
                try
                {
                    // For example, ShareExpenses 50 and AmountPaid 1200 give a ShareAmount of 600;
                    // a percentage of 150 is capped to 100 first, so ShareAmount equals
                    // AmountPaid.
                    row.SetField<decimal>("ShareAmount", (pcn * Amt) / 100);
                }
                catch (Exception ex)
                {
                    throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Fatal, ex.Source, "InterestExpense changed row error", ex.Message);
                }
                // The guard is restored and the item is marked dirty. Totals are not refreshed
                // here, so they stay stale until SetTotals runs.
                _isSet = true;
                _isDirty = true;
            } // end if (_isSet)
        }

        // insert defaults on new rows
        protected override void TableNewRow(Object sender, System.Data.DataTableNewRowEventArgs e)
        {
            DataRow row = e.Row;
            // Defaults are filled only while _isSet is true; otherwise the row keeps the column
            // defaults, including the shared ID "1".
            if (_isSet)
            {
                try
                {
                    // A GUID ID keeps new rows unique under the ID primary key.
                    row.SetField<String>("ID", Guid.NewGuid().ToString());
                    row.SetField<DateTime>("DateCreated", _Profile.StartDate);
                    row.SetField<String>("Description", "[Enter Description]");
                    // A new row takes its percentage from the current Ownership value, 100 unless
                    // it has been set.
                    row.SetField<decimal>("ShareExpenses", _Ownership);
                    row.SetField<int>("AmountPaid", 0);
                    row.SetField<int>("ShareAmount", 0);
                }
                catch (Exception ex)
                {
                    throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Fatal, ex.Source, "InterestExpense new row error", ex.Message);
                }
            }
            // This runs even when _isSet is false. NewRow raises this event before the row is
            // added to the table, so the new row is not included; its amounts are 0 anyway.
            SetTotals();
        }

        // force total recalculation
        public void DoTotals()
        {
            // Public way to refresh TotalAmount and TotalShareAmount after edits, since
            // TableRowChanged does not recompute them.
            SetTotals();
        }

        // calculate and display totals
        protected override void SetTotals()
        {
            // Both totals start from zero on each call; values that are not decimals, including
            // DBNull, count as 0. For example, AmountPaid values of 1000 and 500 with ShareAmount
            // values of 500 and 500 give totals of 1500 and 1000.
            _TotalAmount = 0;
            _TotalShareAmount = 0;
            decimal amount = 0;
            decimal shareamount = 0;
            for (int i = 0; i < _ItemTable.Rows.Count; i++)
            {
                if (!decimal.TryParse(_ItemTable.Rows[i]["AmountPaid"].ToString(), out amount))
                    amount = 0;
                _TotalAmount = _TotalAmount + amount;
            }
            for (int i = 0; i < _ItemTable.Rows.Count; i++)
            {
                if (!decimal.TryParse(_ItemTable.Rows[i]["ShareAmount"].ToString(), out shareamount))
                    shareamount = 0;
                _TotalShareAmount = _TotalShareAmount + shareamount;
            }
        }


        /// <summary>
        /// Builds one transaction row directly in rmList from the elements in an external XML
        /// reader, without touching the local table.
        /// </summary>
        public bool TX15Import(System.Xml.XmlReader xr)
        {
            decimal intl = 0;
            decimal intl2 = 0;
            try
            {
                // A null reader adds nothing, and the method still returns true.
                if (xr != null)
                {
                    DataRow row = TransactionDataHelper.NewTransactionRow(tList.rmList);
                    
                    // The whole rest of the reader feeds the same row, so a repeated element
                    // overwrites the value set by the earlier one.
                    while (!xr.EOF)
                    {
                        if (xr.NodeType == System.Xml.XmlNodeType.Element)
                        {
                            switch (xr.Name)
                            {
                                case "date":
                                    String strDate = xr.ReadElementContentAsString();
                                    // Only a ten-character date string is parsed; any other
                                    // length, or a string that fails to parse, falls back to the
                                    // profile's start date. The date is stored in the yyyyMMdd
                                    // transaction form.
                                    if (strDate.Length != 10)
                                    {
                                        row.SetField<String>("Date", _Profile.StartDate.ToString("yyyyMMdd"));
                                        break;
                                    }
                                    DateTime dl;
                                    if (DateTime.TryParse(strDate, out dl))
                                        row.SetField<String>("Date", dl.ToString("yyyyMMdd"));
                                    else
                                        row.SetField<String>("Date", _Profile.StartDate.ToString("yyyyMMdd"));
                                    break;
                                case "description":
                                    String strDescription = xr.ReadElementContentAsString();
                                    // The description is stored as read, with no EncodeString
                                    // step.
                                    row.SetField<String>("Text1", strDescription);
                                    break;
                                case "share_percentage_expenses":
                                    String str1 = xr.ReadElementContentAsString();
                                    intl2 = 100;
                                    if (!decimal.TryParse(str1, out intl2))
                                    {
                                        // An unparsable percentage becomes 100, a full share,
                                        // matching the fallback in SetRowValues.
                                        row.SetField<decimal>("Percent1", 100);
                                        break;
                                    }
                                    row.SetField<decimal>("Percent1", intl2);
                                    break;
                                case "amount_paid":
                                    String str2 = xr.ReadElementContentAsString();
                                    intl = 0;
                                    if (!decimal.TryParse(str2, out intl))
                                    {
                                        row.SetField<decimal>("Value1", 0);
                                        break;
                                    }
                                    row.SetField<decimal>("Value1", intl);
                                    break;
                                // share_expenses goes to Value2, which the table reads as
                                // ShareAmount; it is taken as given and not computed from the
                                // percentage.
                                case "share_expenses":
                                    String str3 = xr.ReadElementContentAsString();
                                    intl = 0;
                                    if (!decimal.TryParse(str3, out intl))
                                    {
                                        row.SetField<decimal>("Value2", 0);
                                        break;
                                    }
                                    row.SetField<decimal>("Value2", intl);
                                    break;
                                default:
                                    // Read moves forward one node. The matched cases need no Read
                                    // because ReadElementContentAsString already moves past the
                                    // element it reads.
                                    xr.Read();
                                    break;
                            }
                        } // end element block
                        else
                            xr.Read();
                    } // end xr loop

                    // The identifiers are set after reading, so the row gets a new GUID and is
                    // linked to this profile and this item whatever the XML contained.
                    row.SetField<String>("ID", Guid.NewGuid().ToString());
                    row.SetField<String>("ProfileID", _ProfileID);
                    row.SetField<String>("ProfileDataID", _Item.ID);
                    tList.rmList.Rows.Add(row);
                    _isDirty = true;
                }
            }
            catch (Exception ex)
            {
                // Any failure during reading or row creation is rethrown as a fatal
                // TXDataException.
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Fatal, ex.Source, "EmploymentRelated import argument null error", ex.Message);
            }
            // Every path that does not throw reaches this line, so the method never returns false.
            return true;
        }

        // print on a PDF section
        public void PrintToPdf(MigraDoc.DocumentObjectModel.Section sectEmp)
        {
            // Adds a bold heading, a five-column table of entries and a total row to the given
            // section.
            MigraDoc.DocumentObjectModel.Paragraph paragraph = sectEmp.AddParagraph();
            paragraph.AddFormattedText("Interest Expense", MigraDoc.DocumentObjectModel.TextFormat.Bold).Font.Size = 12;
            paragraph.AddLineBreak();

            MigraDoc.DocumentObjectModel.Tables.Table table = sectEmp.AddTable();
            table.Style = "Table";
            table.Borders.Color = PDFSetStyles.TableBorder;
            table.Borders.Width = 0.25;
            table.Borders.Left.Width = 0.5;
            table.Borders.Right.Width = 0.5;

            table.Rows.LeftIndent = 0;
            // Before you can add a row, you must define the columns
            MigraDoc.DocumentObjectModel.Tables.Column column = table.AddColumn("2.5cm");
            column.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
            column = table.AddColumn("4cm");
            column.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
            column = table.AddColumn("3.5cm");
            column.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
            column = table.AddColumn("3.5cm");
            column.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
            column = table.AddColumn("3.5cm");
            column.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;

            // Create the header of the table
            MigraDoc.DocumentObjectModel.Tables.Row row = table.AddRow();
            // A heading-format row is repeated at the top of each page the table spans.
            row.HeadingFormat = true;
            row.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;
            row.Format.Font.Bold = true;
            row.Format.Font.Size = 10;
            row.Shading.Color = PDFSetStyles.TableBlue;
            row.Cells[0].AddParagraph("Date");
            row.Cells[0].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
            row.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
            row.Cells[0].Format.Font.Bold = true;
            row.Cells[1].AddParagraph("Description");
            row.Cells[1].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
            row.Cells[1].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
            row.Cells[1].Format.Font.Bold = true;
            row.Cells[2].AddParagraph("Share of Expenses");
            row.Cells[2].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
            row.Cells[2].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
            row.Cells[2].Format.Font.Bold = true;
            row.Cells[3].AddParagraph("Amount Paid");
            row.Cells[3].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
            row.Cells[3].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
            row.Cells[3].Format.Font.Bold = true;
            row.Cells[4].AddParagraph("Share of Amount Paid");
            row.Cells[4].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
            row.Cells[4].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
            row.Cells[4].Format.Font.Bold = true;

            // Draws a box border around the header cells.
            table.SetEdge(0, 0, 2, 0, MigraDoc.DocumentObjectModel.Tables.Edge.Box, MigraDoc.DocumentObjectModel.BorderStyle.Single, 0.75, MigraDoc.DocumentObjectModel.Color.Empty);

            MigraDoc.DocumentObjectModel.Tables.Row row2;
            if (_ItemTable.Rows.Count > 0)
            {
                for (int i = 0; i < _ItemTable.Rows.Count; i++)
                {
                    // Unlike SetTotals, these typed reads do not default missing values, so each
                    // printed row needs a date and all three numbers set.
                    DateTime dt = _ItemTable.Rows[i].Field<DateTime>("DateCreated");
                    decimal pcn = _ItemTable.Rows[i].Field<decimal>("ShareExpenses");
                    decimal DaysCount = _ItemTable.Rows[i].Field<decimal>("AmountPaid");
                    decimal PropertyExp = _ItemTable.Rows[i].Field<decimal>("ShareAmount");

                    row2 = table.AddRow();
                    row.Format.Font.Size = 10;
                    row.Format.Font.Bold = false;
                    row2.TopPadding = 1.5;
                    row2.Cells[0].Shading.Color = PDFSetStyles.TableGray;
                    row2.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
                    // ToShortDateString uses the current culture's date format.
                    row2.Cells[0].AddParagraph(dt.ToShortDateString());

                    row2.Cells[1].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
                    row2.Cells[1].AddParagraph(DataHelper.DecodeString(_ItemTable.Rows[i]["Description"].ToString()));
                    row2.Cells[2].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
                    row2.Cells[2].Shading.Color = PDFSetStyles.TableGray;
                    // The percentage is shown with four decimal places and the amounts with two.
                    row2.Cells[2].AddParagraph(pcn.ToString("N4"));
                    row2.Cells[3].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
                    row2.Cells[3].Shading.Color = PDFSetStyles.TableGray;
                    row2.Cells[3].AddParagraph(DaysCount.ToString("N2"));
                    row2.Cells[4].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
                    row2.Cells[4].AddParagraph(PropertyExp.ToString("N2"));
                    row2.Cells[4].Shading.Color = PDFSetStyles.TableGray;
                } // end for
            }

            // The total row prints the stored totals, so DoTotals should run after any edits for
            // them to match the rows above.
            row2 = table.AddRow();
            row2.TopPadding = 1.5;
            row.Format.Font.Size = 10;
            row2.Format.Font.Bold = true;
            row2.Cells[0].Shading.Color = PDFSetStyles.TableGray;
            row2.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
            row2.Cells[0].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
            row2.Cells[0].AddParagraph("Total");
            row2.Cells[1].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
            row2.Cells[1].Shading.Color = PDFSetStyles.TableGray;
            row2.Cells[1].AddParagraph("");
            row2.Cells[2].Shading.Color = PDFSetStyles.TableGray;
            row2.Cells[2].AddParagraph("");
            row2.Cells[2].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
            row2.Cells[3].Shading.Color = PDFSetStyles.TableGray;
            row2.Cells[3].AddParagraph(_TotalAmount.ToString("N2"));
            row2.Cells[3].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
            row2.Cells[4].Shading.Color = PDFSetStyles.TableGray;
            row2.Cells[4].AddParagraph(_TotalShareAmount.ToString("N2"));
            row2.Cells[4].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;

            // A trailing empty paragraph separates the table from whatever is added to the section
            // next.
            sectEmp.AddParagraph("");
        }


    }
}
