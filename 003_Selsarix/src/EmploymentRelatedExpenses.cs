/*
 * Keeps an employment related expenses workpaper as an editable DataTable and moves it between
 * three forms: the generic stored rows of tList.rmList, local XML and a PDF table.
 * ConvertTransactionsToTable fills _ItemTable from tList.rmList by mapping generic columns such as
 * Text1, Value1 and Percent1 to named ones, and ConvertTransactionsFromTable writes edits back by
 * matching rows on ID. While _isSet is true, the row handlers fill defaults into new rows and
 * derive each row's personal and employment shares from its amount and two percentages. SetTotals
 * then sums the table into the three totals that PrintToPdf prints. TX15Import builds one stored
 * row straight from an XML element stream.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Xml;
using System.Xml.Serialization;
using MigraDocCore.Rendering;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;
using MFL = GalvaRo.Framework.Library;

namespace Selsarix
{
    using MigraDoc = MigraDocCore;
    /// <summary>
    /// The column names fixed in GetEmptyTable are used by name in every method here, so renaming a
    /// column means changing it in all of them, in both the XML writers and SetRowValues.
    /// </summary>
    class EmploymentRelatedExpenses: TableItemBase
    {
        /// <summary>
        /// Running sums filled only by SetTotals, which resets each to 0 and rebuilds it from every
        /// row of _ItemTable on each call.
        /// </summary>
        private decimal _TotalAmountPaid;
        private decimal _TotalShareAmountPersonal;
        private decimal _TotalShareAmountEmployment;

        /// <summary>
        /// The public setters can overwrite a total, but the next row change or new row runs
        /// SetTotals and replaces the value.
        /// </summary>
        public decimal TotalAmountPaid { get { return _TotalAmountPaid; } set { _TotalAmountPaid = value; } }
        public decimal TotalShareAmountPersonal { get { return _TotalShareAmountPersonal; } set { _TotalShareAmountPersonal = value; } }
        public decimal TotalShareAmountEmployment { get { return _TotalShareAmountEmployment; } set { _TotalShareAmountEmployment = value; } }

        public EmploymentRelatedExpenses()
        {
            // The same fixed text goes into both base fields in all three constructors, and it is
            // set after the base constructor has run.
            _WorkpaperType = "Employment Related";
            _DisplayName = "Employment Related";
        }
        public EmploymentRelatedExpenses(string strProfileID): base(strProfileID)
        {
            _WorkpaperType = "Employment Related";
            _DisplayName = "Employment Related";
        }
        /// <summary>
        /// strDisplayName is passed to the base constructor, but _DisplayName is then overwritten
        /// with the fixed text, so the value passed in does not remain in _DisplayName.
        /// </summary>
        public EmploymentRelatedExpenses(string strProfileID, string strDisplayName): base(strProfileID, strDisplayName)
        {
            _WorkpaperType = "Employment Related";
            _DisplayName = "Employment Related";
        }

        protected override void ConvertTransactionsToTable()
        {
            // Clearing first keeps a repeated call from adding the same IDs again, which the ID
            // primary key set in GetEmptyTable would reject with an exception.
            _ItemTable.Clear();

            if (tList.rmList.Rows.Count > 0)
            {
                int intDay = 1, intMonth = 1, intYear = 1;

                for (int i = 0; i < tList.rmList.Rows.Count; i++)
                {
                    DataRow row = _ItemTable.NewRow();

                    row.SetField<string>("ID", tList.rmList.Rows[i].Field<string>("ID"));
                    // Stored columns map to table columns as Text1 to Description, Text2 to
                    // DeductionType, Value1 to Value3 to the three amounts, and Percent1 and
                    // Percent2 to the two percentages. ConvertTransactionsFromTable and TX15Import
                    // use the same mapping in the other direction.
                    row.SetField<string>("Description", DataHelper.DecodeString(tList.rmList.Rows[i].Field<string>("Text1")));
                    row.SetField<string>("DeductionType", DataHelper.DecodeString(tList.rmList.Rows[i].Field<string>("Text2")));
                    // Field<decimal> throws on a null stored value, so every stored row needs
                    // Value1 to Value3 and both percentages filled before this conversion runs.
                    row.SetField<decimal>("AmountPaid", tList.rmList.Rows[i].Field<decimal>("Value1"));
                    row.SetField<decimal>("ShareAmountPersonal", tList.rmList.Rows[i].Field<decimal>("Value2"));
                    row.SetField<decimal>("ShareAmountEmployment", tList.rmList.Rows[i].Field<decimal>("Value3"));
                    row.SetField<decimal>("ShareExpenses", tList.rmList.Rows[i].Field<decimal>("Percent1"));
                    row.SetField<decimal>("ShareExpensesPrivate", tList.rmList.Rows[i].Field<decimal>("Percent2"));

                    // Stored dates are yyyyMMdd strings. A null date, or a string of any length
                    // other than 8, becomes today's date rather than an empty cell.
                    if (tList.rmList.Rows[i].Field<string>("Date") != null)
                    {
                        string strDate = tList.rmList.Rows[i].Field<string>("Date");

                        if (strDate.Length == 8)
                        {
                            // Characters 0 to 3 give the year, 4 to 5 the month and 6 to 7 the
                            // day. This is the same "yyyyMMdd" layout that
                            // ConvertTransactionsFromTable and TX15Import write.
                            int.TryParse(strDate.Substring(0, 4), out intYear);
                            int.TryParse(strDate.Substring(4, 2), out intMonth);
                            int.TryParse(strDate.Substring(6, 2), out intDay);

                            row.SetField<DateTime>("Date", new DateTime(intYear, intMonth, intDay));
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

        protected override void ConvertTransactionsFromTable()
        {
            // The base conversion runs first. Only after it returns are the item rows matched
            // against tList.rmList and copied into it.
            base.ConvertTransactionsFromTable();

            if (_ItemTable.Rows.Count > 0)
            {
                int j = 0;

                // Each item row is looked up by ID with a linear scan, so the work grows with item
                // rows times stored rows. Stored rows that have no matching item row are left as
                // they are.
                for (int i = 0; i < _ItemTable.Rows.Count; i++)
                {
                    j = 0;

                    for (; j < tList.rmList.Rows.Count; j++)
                    {
                        // On a match the loop stops with j at that row. With no match j ends equal
                        // to the row count, and the test below uses that to choose insert over
                        // update.
                        if (tList.rmList.Rows[j].Field<string>("ID") == _ItemTable.Rows[i].Field<string>("ID")) { break; }
                    }

                    if (j < tList.rmList.Rows.Count)
                    {
                        // The DateTime is written back as a yyyyMMdd string, which is the
                        // 8-character form ConvertTransactionsToTable parses.
                        tList.rmList.Rows[j].SetField<string>("Date", _ItemTable.Rows[i].Field<DateTime>("Date").ToString("yyyyMMdd"));
                        tList.rmList.Rows[j].SetField<string>("Text1", DataHelper.EncodeString(_ItemTable.Rows[i].Field<string>("Description")));
                        tList.rmList.Rows[j].SetField<string>("Text2", DataHelper.EncodeString(_ItemTable.Rows[i].Field<string>("DeductionType")));
                        tList.rmList.Rows[j].SetField<decimal>("Value1", _ItemTable.Rows[i].Field<decimal>("AmountPaid"));
                        tList.rmList.Rows[j].SetField<decimal>("Value2", _ItemTable.Rows[i].Field<decimal>("ShareAmountPersonal"));
                        tList.rmList.Rows[j].SetField<decimal>("Value3", _ItemTable.Rows[i].Field<decimal>("ShareAmountEmployment"));
                        tList.rmList.Rows[j].SetField<decimal>("Percent1", _ItemTable.Rows[i].Field<decimal>("ShareExpenses"));
                        tList.rmList.Rows[j].SetField<decimal>("Percent2", _ItemTable.Rows[i].Field<decimal>("ShareExpensesPrivate"));
                        // Deletion is carried over only as the Del flag copied to the stored row.
                        // No stored row is removed here.
                        tList.rmList.Rows[j].SetField<bool>("Del", _ItemTable.Rows[i].Field<bool>("Del"));
                    }
                    else
                    {
                        // A newly added stored row also gets ProfileDataID from _Item.ID and
                        // ProfileID from _ProfileID. The update branch above leaves those two
                        // columns unchanged.
                        DataRow row = TransactionDataHelper.NewTransactionRow(tList.rmList);

                        row.SetField<string>("ID", _ItemTable.Rows[i].Field<string>("ID"));
                        row.SetField<string>("ProfileDataID", _Item.ID);
                        row.SetField<string>("ProfileID", _ProfileID);
                        row.SetField<string>("Text1", DataHelper.EncodeString(_ItemTable.Rows[i].Field<string>("Description")));
                        row.SetField<string>("Text2", DataHelper.EncodeString(_ItemTable.Rows[i].Field<string>("DeductionType")));
                        row.SetField<string>("Date", _ItemTable.Rows[i].Field<DateTime>("Date").ToString("yyyyMMdd"));
                        row.SetField<decimal>("Value1", _ItemTable.Rows[i].Field<decimal>("AmountPaid"));
                        row.SetField<decimal>("Value2", _ItemTable.Rows[i].Field<decimal>("ShareAmountPersonal"));
                        row.SetField<decimal>("Value3", _ItemTable.Rows[i].Field<decimal>("ShareAmountEmployment"));
                        row.SetField<decimal>("Percent1", _ItemTable.Rows[i].Field<decimal>("ShareExpenses"));
                        row.SetField<decimal>("Percent2", _ItemTable.Rows[i].Field<decimal>("ShareExpensesPrivate"));
                        row.SetField<bool>("Del", _ItemTable.Rows[i].Field<bool>("Del"));

                        tList.rmList.Rows.Add(row);
                    }
                }
            }
        }

        /// <summary>
        /// Fills one column of row from an XML element name and its text, and returns the same row
        /// so the caller can pass it in again for the next element. Unknown names change nothing,
        /// numeric text that fails to parse becomes 0, and both strings pass through
        /// DataHelper.DecodeString.
        /// </summary>
        protected override DataRow SetRowValues(string strNodeName, string strNodeValue, DataRow row)
        {
            switch (strNodeName)
            {
                case "ID":
                    row["ID"] = strNodeValue;
                    break;
                case "Date":
                    // DateTime.TryParse uses the current culture, as does the DateTime.ToString
                    // used by WriteLocalXMLRow. A date read back therefore parses as it was
                    // written only under the same culture, and otherwise falls back to the profile
                    // start date.
                    DateTime dt = _Profile.StartDate;
                    if (DateTime.TryParse(strNodeValue, out dt))
                    {
                        row["Date"] = dt;
                    }
                    else
                    {
                        row["Date"] = _Profile.StartDate;
                    }
                    break;
                case "Description":
                    row["Description"] = DataHelper.DecodeString(strNodeValue);
                    break;
                case "DeductionType":
                    row["DeductionType"] = DataHelper.DecodeString(strNodeValue);
                    break;
                case "ShareExpenses":
                    decimal dclShareExpenses = 0;
                    if (decimal.TryParse(strNodeValue, out dclShareExpenses))
                    {
                        row["ShareExpenses"] = dclShareExpenses;
                    }
                    else
                    {
                        // The int 0 goes into a decimal column, and DataRow converts it to decimal
                        // on assignment.
                        row["ShareExpenses"] = 0;
                    }
                    break;
                case "ShareExpensesPrivate":
                    decimal dclShareExpensesPrivate = 0;
                    if (decimal.TryParse(strNodeValue, out dclShareExpensesPrivate))
                    {
                        row["ShareExpensesPrivate"] = dclShareExpensesPrivate;
                    }
                    else
                    {
                        row["ShareExpensesPrivate"] = 0;
                    }
                    break;
                case "AmountPaid":
                    decimal dclAmountPaid = 0;
                    if (decimal.TryParse(strNodeValue, out dclAmountPaid))
                    {
                        row["AmountPaid"] = dclAmountPaid;
                    }
                    else
                    {
                        row["AmountPaid"] = 0;
                    }
                    break;
                case "ShareAmountPersonal":
                    decimal dclShareAmountPersonal = 0;
                    if (decimal.TryParse(strNodeValue, out dclShareAmountPersonal))
                    {
                        row["ShareAmountPersonal"] = dclShareAmountPersonal;
                    }
                    else
                    {
                        row["ShareAmountPersonal"] = 0;
                    }
                    break;
                case "ShareAmountEmployment":
                    decimal dclShareAmountEmployment = 0;
                    if (decimal.TryParse(strNodeValue, out dclShareAmountEmployment))
                    {
                        row["ShareAmountEmployment"] = dclShareAmountEmployment;
                    }
                    else
                    {
                        row["ShareAmountEmployment"] = 0;
                    }
                    break;
            }
            return row;
        }

        /// <summary>
        /// Builds the ten-column schema that every method here relies on. ID is the primary key, so
        /// adding a second row with an ID already present throws.
        /// </summary>
        protected override DataTable GetEmptyTable()
        {
            DataTable table = new DataTable("Data");

            // A row added without an explicit ID gets "1", so only one such row can exist before
            // the key rejects the next.
            DataColumn dc = new DataColumn("ID", Type.GetType("System.String"));
            dc.DefaultValue = "1";
            table.Columns.Add(dc);

            dc = new DataColumn("Del", Type.GetType("System.Boolean"));
            dc.DefaultValue = false;
            table.Columns.Add(dc);

            // Date has no default, and a row added without one keeps a null date. PrintToPdf's
            // Field<DateTime> would then throw.
            dc = new DataColumn("Date", typeof(DateTime));
            table.Columns.Add(dc);

            dc = new DataColumn("Description", Type.GetType("System.String"));
            table.Columns.Add(dc);

            dc = new DataColumn("DeductionType", Type.GetType("System.String"));
            table.Columns.Add(dc);

            dc = new DataColumn("ShareExpenses", Type.GetType("System.Decimal"));
            table.Columns.Add(dc);

            dc = new DataColumn("ShareExpensesPrivate", Type.GetType("System.Decimal"));
            table.Columns.Add(dc);

            dc = new DataColumn("AmountPaid", Type.GetType("System.Decimal"));
            table.Columns.Add(dc);

            dc = new DataColumn("ShareAmountPersonal", Type.GetType("System.Decimal"));
            table.Columns.Add(dc);

            dc = new DataColumn("ShareAmountEmployment", Type.GetType("System.Decimal"));
            table.Columns.Add(dc);

            DataColumn[] dcPK = new DataColumn[1];
            dcPK[0] = table.Columns["ID"];
            table.PrimaryKey = dcPK;

            // SetTableHandlers receives the finished table, after the primary key is set.
            SetTableHandlers(table);

            return table;
        }

        /// <summary>
        /// Writes one row as an Item element whose child names match the cases SetRowValues
        /// handles. Only Description and DeductionType are encoded, and the Del column is not
        /// written. Any writer error is rethrown as TXDataException.
        /// </summary>
        protected override void WriteLocalXMLRow(XmlTextWriter xwriter, DataRow row)
        {
            try
            {
                xwriter.WriteStartElement("Item");

                xwriter.WriteElementString("ID", row["ID"].ToString());
                xwriter.WriteElementString("Date", row["Date"].ToString());
                xwriter.WriteElementString("Description", DataHelper.EncodeString(row["Description"].ToString()));
                xwriter.WriteElementString("DeductionType", DataHelper.EncodeString(row["DeductionType"].ToString()));

                xwriter.WriteElementString("ShareExpenses", row["ShareExpenses"].ToString());
                xwriter.WriteElementString("ShareExpensesPrivate", row["ShareExpensesPrivate"].ToString());
                xwriter.WriteElementString("AmountPaid", row["AmountPaid"].ToString());
                xwriter.WriteElementString("ShareAmountPersonal", row["ShareAmountPersonal"].ToString());
                xwriter.WriteElementString("ShareAmountEmployment", row["ShareAmountEmployment"].ToString());

                xwriter.WriteEndElement();
            }
            catch (Exception e)
            {
                // The original exception's message and source are kept in the TXDataException. Any
                // part of the Item element written before the failure stays in the writer.
                throw new TXDataException(MFL.ErrorSeverity.Medium, e.Source, "EmploymentRelated XML compile error", e.Message);
            }
        }

        /// <summary>
        /// Uses the same element layout as WriteLocalXMLRow but takes any XmlWriter and returns it,
        /// so the caller can keep writing to the same writer.
        /// </summary>
        protected override XmlWriter CompileLocalXMLRow(XmlWriter xwriter, DataRow row)
        {
            try
            {
                xwriter.WriteStartElement("Item");

                xwriter.WriteElementString("ID", row["ID"].ToString());
                xwriter.WriteElementString("Date", row["Date"].ToString());
                xwriter.WriteElementString("Description", DataHelper.EncodeString(row["Description"].ToString()));
                xwriter.WriteElementString("DeductionType", DataHelper.EncodeString(row["DeductionType"].ToString()));

                xwriter.WriteElementString("ShareExpenses", row["ShareExpenses"].ToString());
                xwriter.WriteElementString("ShareExpensesPrivate", row["ShareExpensesPrivate"].ToString());
                xwriter.WriteElementString("AmountPaid", row["AmountPaid"].ToString());
                xwriter.WriteElementString("ShareAmountPersonal", row["ShareAmountPersonal"].ToString());
                xwriter.WriteElementString("ShareAmountEmployment", row["ShareAmountEmployment"].ToString());

                xwriter.WriteEndElement();

                return xwriter;
            }
            catch (Exception e)
            {
                throw new TXDataException(MFL.ErrorSeverity.Medium, e.Source, "EmploymentRelated XML compile error", e.Message);
            }
        }

        /// <summary>
        /// Writes one Item per entry of _List, casting each to EmploymentRelatedStruct. An entry of
        /// another type fails the cast, and that failure surfaces as TXDataException after the
        /// earlier items have already been written.
        /// </summary>
        protected override XmlWriter CompileLocalXMLStruct(XmlWriter xwriter, List<object> _List)
        {
            try
            {
                foreach (EmploymentRelatedStruct item in _List)
                {
                    xwriter.WriteStartElement("Item");

                    // A fresh Guid is issued for every item, so writing the same list twice gives
                    // different IDs each time.
                    xwriter.WriteElementString("ID", Guid.NewGuid().ToString());
                    xwriter.WriteElementString("Date", item.Date);
                    xwriter.WriteElementString("Description", DataHelper.EncodeString(item.Description));
                    xwriter.WriteElementString("DeductionType", DataHelper.EncodeString(item.DeductionType));

                    // The struct fields are already strings and are written as they are, with no
                    // parsing or range check.
                    xwriter.WriteElementString("ShareExpenses", item.ShareExpenses);
                    xwriter.WriteElementString("ShareExpensesPrivate", item.ShareExpensesPrivate);
                    xwriter.WriteElementString("AmountPaid", item.AmountPaid);
                    xwriter.WriteElementString("ShareAmountPersonal", item.ShareAmountPersonal);
                    xwriter.WriteElementString("ShareAmountEmployment", item.ShareAmountEmployment);

                    xwriter.WriteEndElement();
                }

                return xwriter;
            }
            catch (Exception e)
            {
                throw new TXDataException(MFL.ErrorSeverity.Medium, e.Source, "EmploymentRelated XML compile error", e.Message);
            }
        }

        /// <summary>
        /// For an empty table this writes nothing, not even the Employment_Related_Expenses
        /// wrapper. Otherwise the wrapper holds one Item per row, in table order.
        /// </summary>
        public void ExportLocalXML(XmlTextWriter xwriter)
        {
            try
            {
                if (_ItemTable.Rows.Count > 0)
                {
                    xwriter.WriteStartElement("Employment_Related_Expenses");

                    for (int i = 0; i < _ItemTable.Rows.Count; i++)
                    {
                        xwriter.WriteStartElement("Item");

                        xwriter.WriteElementString("ID", _ItemTable.Rows[i]["ID"].ToString());
                        xwriter.WriteElementString("Date", _ItemTable.Rows[i]["Date"].ToString());
                        xwriter.WriteElementString("Description", DataHelper.EncodeString(_ItemTable.Rows[i]["Description"].ToString()));
                        xwriter.WriteElementString("DeductionType", DataHelper.EncodeString(_ItemTable.Rows[i]["DeductionType"].ToString()));

                        xwriter.WriteElementString("ShareExpenses", _ItemTable.Rows[i]["ShareExpenses"].ToString());
                        xwriter.WriteElementString("ShareExpensesPrivate", _ItemTable.Rows[i]["ShareExpensesPrivate"].ToString());
                        xwriter.WriteElementString("AmountPaid", _ItemTable.Rows[i]["AmountPaid"].ToString());
                        xwriter.WriteElementString("ShareAmountPersonal", _ItemTable.Rows[i]["ShareAmountPersonal"].ToString());
                        xwriter.WriteElementString("ShareAmountEmployment", _ItemTable.Rows[i]["ShareAmountEmployment"].ToString());

                        xwriter.WriteEndElement();
                    }

                    xwriter.WriteEndElement();
                }
            }
            catch (Exception e)
            {
                throw new TXDataException(MFL.ErrorSeverity.Medium, e.Source, "EmploymentRelated XML compile error", e.Message);
            }
        }

        /// <summary>
        /// Recomputes the changed row's two derived amounts and then all totals. The inputs are
        /// read through ToString and TryParse, so a null cell, whose text is empty, counts as 0.
        /// </summary>
        protected override void TableRowChanged(object sender, DataRowChangeEventArgs e)
        {
            DataRow row = e.Row;

            if (_isSet == true)
            {
                decimal dclAmountPaid;

                if (!(decimal.TryParse(row["AmountPaid"].ToString(), out dclAmountPaid)))
                {
                    dclAmountPaid = 0;
                }

                decimal dclShareExpenses;

                if (!(decimal.TryParse(row["ShareExpenses"].ToString(), out dclShareExpenses)))
                {
                    dclShareExpenses = 0;
                }

                decimal dclShareExpensesPrivate;

                if (!(decimal.TryParse(row["ShareExpensesPrivate"].ToString(), out dclShareExpensesPrivate)))
                {
                    dclShareExpensesPrivate = 0;
                }

                // Check for > 100%
                if (dclShareExpenses > 100)
                {
                    dclShareExpenses = 100;
                    row.SetField<decimal>("ShareExpenses", 100);
                }
                // Only the upper bound is enforced. Each percentage over 100 is capped both in the
                // row and in the local value that the formulas below use.
                if (dclShareExpensesPrivate > 100)
                {
                    dclShareExpensesPrivate = 100;
                    row.SetField<decimal>("ShareExpensesPrivate", 100);
                }

                // A SetField inside a RowChanged handler raises RowChanged again. Clearing _isSet
                // first makes those nested calls skip this block, so the derived columns are
                // written once, and _isSet is restored afterwards. If a SetField throws, the
                // rethrow leaves _isSet false.
                _isSet = false;
                try
                {
                    // Example: AmountPaid 200, ShareExpenses 50 and ShareExpensesPrivate 20 give a
                    // base of 200*50/100 = 100. Personal is then 100*20/100 = 20 and employment is
                    // 100*80/100 = 80, so the two always add up to that base.
                    row.SetField<decimal>("ShareAmountPersonal", ((dclAmountPaid * dclShareExpenses / 100) * dclShareExpensesPrivate) / 100);
                    row.SetField<decimal>("ShareAmountEmployment", ((dclAmountPaid * dclShareExpenses / 100) * (100 - dclShareExpensesPrivate)) / 100);
                }
                catch (Exception ex)
                {
                    throw new TXDataException(MFL.ErrorSeverity.Medium, ex.Source, "EmploymentRelated changed row error", ex.Message);
                }
                _isSet = true;
                // _isDirty is raised only when the recalculation above actually ran.
                _isDirty = true;
            }

            // Totals are refreshed on every row change, even when _isSet is false and the row was
            // not recalculated.
            SetTotals();
        }

        /// <summary>
        /// When _isSet is true, a new row gets a fresh Guid ID, the profile start date, placeholder
        /// texts, ShareExpenses 100 and zero amounts. With private use at 0, the row counts fully
        /// as employment until it is edited.
        /// </summary>
        protected override void TableNewRow(object sender, DataTableNewRowEventArgs e)
        {
            DataRow row = e.Row;

            if (_isSet)
            {
                try
                {
                    row.SetField<string>("ID", Guid.NewGuid().ToString());
                    row.SetField<DateTime>("Date", _Profile.StartDate);
                    row.SetField<string>("Description", "[Enter Description]");
                    row.SetField<string>("DeductionType", "[Enter Deduction Type]");
                    // int values go into decimal columns here, and DataRow converts them on
                    // assignment.
                    row.SetField<int>("ShareExpenses", 100);
                    row.SetField<int>("ShareExpensesPrivate", 0);
                    row.SetField<int>("AmountPaid", 0);
                    row.SetField<int>("ShareAmountPersonal", 0);
                    row.SetField<int>("ShareAmountEmployment", 0);
                }
                catch (Exception ex)
                {
                    throw new TXDataException(MFL.ErrorSeverity.Medium, ex.Source, "EmploymentRelated new row error", ex.Message);
                }
            }

            // Totals are recomputed even though a new row's amounts are zero, so the fields stay
            // in step with the row count.
            SetTotals();
        }

        /// <summary>
        /// Rebuilds the three totals from scratch over every row, in three passes. Rows flagged Del
        /// are included, and a cell that fails to parse, such as a null one whose text is empty,
        /// adds 0.
        /// </summary>
        protected override void SetTotals()
        {
            _TotalAmountPaid = 0;
            _TotalShareAmountPersonal = 0;
            _TotalShareAmountEmployment = 0;

            int i;

            decimal dcl1 = 0;
            decimal dcl2 = 0;
            decimal dcl3 = 0;

            for (i = 0; i < _ItemTable.Rows.Count; i++)
            {
                if (!decimal.TryParse(_ItemTable.Rows[i]["AmountPaid"].ToString(), out dcl1))
                {
                    dcl1 = 0;
                }
                _TotalAmountPaid += dcl1;
            }

            for (i = 0; i < _ItemTable.Rows.Count; i++)
            {
                if (!decimal.TryParse(_ItemTable.Rows[i]["ShareAmountPersonal"].ToString(), out dcl2))
                {
                    dcl2 = 0;
                }
                _TotalShareAmountPersonal += dcl2;
            }

            for (i = 0; i < _ItemTable.Rows.Count; i++)
            {
                if (!decimal.TryParse(_ItemTable.Rows[i]["ShareAmountEmployment"].ToString(), out dcl3))
                {
                    dcl3 = 0;
                }
                _TotalShareAmountEmployment += dcl3;
            }
        }

        /// <summary>
        /// Builds one stored row in tList.rmList from the elements read out of xr, skipping unknown
        /// names and non-element nodes. It returns true whether or not a row was added, and a null
        /// reader adds nothing. Any failure is rethrown as TXDataException.
        /// </summary>
        public bool TX15Import(XmlReader xr)
        {
            decimal dclAmount = 0;
            decimal dclShare = 0;
            decimal dclSharePrivate = 0;

            decimal dclShareAmount = 0;
            decimal dclShareAmountPersonal = 0;
            decimal dclShareAmountEmployment = 0;

            try
            {
                if (xr != null)
                {
                    // The row is created before reading but added to tList.rmList only after the
                    // stream ends, so a failure while reading leaves the list unchanged.
                    DataRow row = TransactionDataHelper.NewTransactionRow(tList.rmList);

                    while (xr.Read())
                    {
                        switch (xr.NodeType)
                        {
                            case XmlNodeType.Element:
                                switch (xr.Name)
                                {
                                    case "date_paid":
                                        string strDatePaid = xr.ReadString();
                                        // Only a 10-character text is parsed, in the current
                                        // culture. Any other length, or a failed parse, falls back
                                        // to the profile start date, which is stored as yyyyMMdd
                                        // like the other writers.
                                        if (strDatePaid.Length == 10)
                                        {
                                            DateTime dtDate;
                                            if (DateTime.TryParse(strDatePaid, out dtDate))
                                            {
                                                row.SetField<string>("Date", dtDate.ToString("yyyyMMdd"));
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
                                        string strDescription = xr.ReadString();
                                        // The description and deduction type are stored exactly as
                                        // ReadString returns them.
                                        row.SetField<string>("Text1", strDescription);
                                        break;
                                    case "work_deduction_type":
                                        string strDeductionType = xr.ReadString();
                                        row.SetField<string>("Text2", strDeductionType);
                                        break;
                                    case "share_percentage_deduction":
                                        string strShare = xr.ReadString();
                                        // TryParse sets its out value to 0 on failure, so a bad
                                        // value is set back to 100 for both the row and the share
                                        // calculation below.
                                        dclShare = 100;
                                        if (!decimal.TryParse(strShare, out dclShare))
                                        {
                                            dclShare = 100;
                                            row.SetField<decimal>("Percent1", 100);
                                        }
                                        else
                                        {
                                            row.SetField<decimal>("Percent1", dclShare);
                                        }
                                        break;
                                    case "private_use_percentage":
                                        string strSharePrivate = xr.ReadString();
                                        dclSharePrivate = 0;
                                        // A failed parse leaves dclSharePrivate at 0, the value
                                        // TryParse sets. That matches the 0 stored in Percent2, so
                                        // the row and the calculation agree.
                                        if (!decimal.TryParse(strSharePrivate, out dclSharePrivate))
                                        {
                                            row.SetField<decimal>("Percent2", 0);
                                        }
                                        else
                                        {
                                            row.SetField<decimal>("Percent2", dclSharePrivate);
                                        }
                                        break;
                                    case "amount_paid":
                                        string strAmount = xr.ReadString();
                                        dclAmount = 0;
                                        // As with the private percentage, a failed amount parse
                                        // stores 0 and leaves dclAmount at 0 for the calculation.
                                        if (!decimal.TryParse(strAmount, out dclAmount))
                                        {
                                            row.SetField<decimal>("Value1", 0);
                                        }
                                        else
                                        {
                                            row.SetField<decimal>("Value1", dclAmount);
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

                    // The shares are computed once after the whole element stream has been read,
                    // using the last value seen for each field. An amount or percentage that is
                    // missing counts as 0, as does an unparseable amount or private percentage,
                    // while an unparseable share_percentage_deduction counts as 100.
                    dclShareAmount = dclAmount * dclShare / 100;
                    // Example: amount_paid 1000, share 80 and private 25 give a share amount of
                    // 800, then employment 800*75/100 = 600 and personal 800*25/100 = 200.
                    dclShareAmountEmployment = dclShareAmount * (100 - dclSharePrivate) / 100;
                    dclShareAmountPersonal = dclShareAmount * dclSharePrivate / 100;

                    row.SetField<decimal>("Value2", dclShareAmountPersonal);
                    row.SetField<decimal>("Value3", dclShareAmountEmployment);

                    // The ID and both profile links are set last, just before the single Add, and
                    // each import gets a new Guid.
                    row.SetField<string>("ID", Guid.NewGuid().ToString());
                    row.SetField<string>("ProfileID", _ProfileID);
                    row.SetField<string>("ProfileDataID", _Item.ID);
                    tList.rmList.Rows.Add(row);

                    // The workpaper is marked dirty only once the row has been added.
                    _isDirty = true;
                }
            }
            catch (Exception e)
            {
                throw new TXDataException(MFL.ErrorSeverity.Medium, e.Source, "EmploymentRelated import argument null error", e.Message);
            }

            return true;
        }

        /// <summary>
        /// Appends a heading, an eight-column table of every item row and a total row to sectEmp.
        /// The total row shows the fields last filled by SetTotals, not sums taken from the rows
        /// printed here.
        /// </summary>
        public void PrintToPdf(Section sectEmp)
        {
            Paragraph paraHeader = sectEmp.AddParagraph();
            paraHeader.AddFormattedText("Employment Related Expenses", TextFormat.Bold).Font.Size = 12;
            paraHeader.AddLineBreak();

            MigraDoc.DocumentObjectModel.Tables.Table tableTable = sectEmp.AddTable();

            tableTable.Style = "Table";
            // Outer left and right borders are drawn at twice the width of the inner ones.
            tableTable.Borders.Color = PDFSetStyles.TableBorder;
            tableTable.Borders.Width = 0.25;
            tableTable.Borders.Left.Width = 0.5;
            tableTable.Borders.Right.Width = 0.5;
            tableTable.Rows.LeftIndent = 0;

            // Before you can add a row, you must define the columns
            MigraDoc.DocumentObjectModel.Tables.Column column = tableTable.AddColumn("2.5cm");
            // There are eight columns with widths summing to 25.5 cm, all right-aligned by
            // default. The header row below overrides this by left-aligning its first four cells.
            column.Format.Alignment = ParagraphAlignment.Right;
            column = tableTable.AddColumn("4cm");
            column.Format.Alignment = ParagraphAlignment.Right;
            column = tableTable.AddColumn("4cm");
            column.Format.Alignment = ParagraphAlignment.Right;
            column = tableTable.AddColumn("2cm");
            column.Format.Alignment = ParagraphAlignment.Right;
            column = tableTable.AddColumn("2.5cm");
            column.Format.Alignment = ParagraphAlignment.Right;
            column = tableTable.AddColumn("3.5cm");
            column.Format.Alignment = ParagraphAlignment.Right;
            column = tableTable.AddColumn("3.5cm");
            column.Format.Alignment = ParagraphAlignment.Right;
            column = tableTable.AddColumn("3.5cm");
            column.Format.Alignment = ParagraphAlignment.Right;

            // Create the header of the table
            MigraDoc.DocumentObjectModel.Tables.Row row = tableTable.AddRow();
            // HeadingFormat makes MigraDoc repeat this row at the top of every page the table
            // spans.
            row.HeadingFormat = true;
            row.Format.Alignment = ParagraphAlignment.Center;
            row.Format.Font.Bold = true;
            row.Format.Font.Size = 10;
            row.Shading.Color = PDFSetStyles.TableBlue;
            row.Cells[0].AddParagraph("Date");
            row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
            row.Cells[0].Format.Font.Bold = true;
            row.Cells[1].AddParagraph("Description");
            row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[1].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
            row.Cells[1].Format.Font.Bold = true;
            row.Cells[2].AddParagraph("Deduction Type");
            row.Cells[2].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[2].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
            row.Cells[2].Format.Font.Bold = true;
            row.Cells[3].AddParagraph("Share Expenses");
            row.Cells[3].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[3].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
            row.Cells[3].Format.Font.Bold = true;
            row.Cells[4].AddParagraph("Share Expenses (Private)");
            row.Cells[4].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[4].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
            row.Cells[4].Format.Font.Bold = true;
            row.Cells[5].AddParagraph("Amount");
            row.Cells[5].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[5].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
            row.Cells[5].Format.Font.Bold = true;
            row.Cells[6].AddParagraph("Amount Share (Private)");
            row.Cells[6].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[6].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
            row.Cells[6].Format.Font.Bold = true;
            row.Cells[7].AddParagraph("Amount Share (Employment)");
            row.Cells[7].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[7].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
            row.Cells[7].Format.Font.Bold = true;
            tableTable.SetEdge(0, 0, 2, 0, Edge.Box, BorderStyle.Single, 0.75, Color.Empty);

            MigraDoc.DocumentObjectModel.Tables.Row rowData;

            // Create the item table
            if (_ItemTable.Rows.Count > 0)
            {
                for (int i = 0; i < _ItemTable.Rows.Count; i++)
                {
                    // Field<DateTime> and Field<decimal> throw on a null cell, so every printed
                    // row needs these six columns filled, as ConvertTransactionsToTable and the
                    // new-row defaults provide.
                    DateTime dtDate = _ItemTable.Rows[i].Field<DateTime>("Date");
                    decimal dclAmountPaid = _ItemTable.Rows[i].Field<decimal>("AmountPaid");
                    decimal dclShareAmountPersonal = _ItemTable.Rows[i].Field<decimal>("ShareAmountPersonal");
                    decimal dclShareAmountEmployment = _ItemTable.Rows[i].Field<decimal>("ShareAmountEmployment");
                    decimal dclShareExpenses = _ItemTable.Rows[i].Field<decimal>("ShareExpenses");
                    decimal dclShareExpensesPrivate = _ItemTable.Rows[i].Field<decimal>("ShareExpensesPrivate");

                    rowData = tableTable.AddRow();
                    rowData.Format.Font.Size = 10;
                    rowData.Format.Font.Bold = false;
                    rowData.TopPadding = 1.5;
                    rowData.Cells[0].Shading.Color = PDFSetStyles.TableGray;
                    rowData.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
                    // ToShortDateString uses the current culture, so the printed date format
                    // follows the machine's settings.
                    rowData.Cells[0].AddParagraph(dtDate.ToShortDateString());
                    rowData.Cells[1].Format.Alignment = ParagraphAlignment.Left;
                    rowData.Cells[1].AddParagraph(DataHelper.DecodeString(_ItemTable.Rows[i]["Description"].ToString()));
                    rowData.Cells[2].Format.Alignment = ParagraphAlignment.Left;
                    rowData.Cells[2].AddParagraph(DataHelper.DecodeString(_ItemTable.Rows[i]["DeductionType"].ToString()));
                    rowData.Cells[3].Format.Alignment = ParagraphAlignment.Right;
                    rowData.Cells[3].Shading.Color = PDFSetStyles.TableGray;
                    // Percentages print with four decimals and amounts with two, both through the
                    // "N" format with the current culture's group separator.
                    rowData.Cells[3].AddParagraph(dclShareExpenses.ToString("N4"));
                    rowData.Cells[4].Format.Alignment = ParagraphAlignment.Right;
                    rowData.Cells[4].Shading.Color = PDFSetStyles.TableGray;
                    rowData.Cells[4].AddParagraph(dclShareExpensesPrivate.ToString("N4"));
                    rowData.Cells[5].Format.Alignment = ParagraphAlignment.Right;
                    rowData.Cells[5].Shading.Color = PDFSetStyles.TableGray;
                    rowData.Cells[5].AddParagraph(dclAmountPaid.ToString("N2"));
                    rowData.Cells[6].Format.Alignment = ParagraphAlignment.Right;
                    rowData.Cells[6].AddParagraph(dclShareAmountPersonal.ToString("N2"));
                    rowData.Cells[6].Shading.Color = PDFSetStyles.TableGray;
                    rowData.Cells[7].Format.Alignment = ParagraphAlignment.Right;
                    rowData.Cells[7].AddParagraph(dclShareAmountEmployment.ToString("N2"));
                    rowData.Cells[7].Shading.Color = PDFSetStyles.TableGray;
                }
            }

            // The total row is added even when the table has no rows, and then it shows whatever
            // totals are stored.
            rowData = tableTable.AddRow();
            rowData.TopPadding = 1.5;
            rowData.Format.Font.Size = 10;
            rowData.Format.Font.Bold = true;
            rowData.Cells[0].Shading.Color = PDFSetStyles.TableGray;
            rowData.Cells[0].Format.Alignment = ParagraphAlignment.Left;
            rowData.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
            rowData.Cells[0].AddParagraph("Total");
            rowData.Cells[1].Format.Alignment = ParagraphAlignment.Left;
            rowData.Cells[1].Shading.Color = PDFSetStyles.TableGray;
            rowData.Cells[1].AddParagraph("");
            rowData.Cells[2].Format.Alignment = ParagraphAlignment.Left;
            rowData.Cells[2].Shading.Color = PDFSetStyles.TableGray;
            rowData.Cells[2].AddParagraph("");
            rowData.Cells[3].Format.Alignment = ParagraphAlignment.Left;
            rowData.Cells[3].Shading.Color = PDFSetStyles.TableGray;
            rowData.Cells[3].AddParagraph("");
            rowData.Cells[4].Format.Alignment = ParagraphAlignment.Left;
            rowData.Cells[4].Shading.Color = PDFSetStyles.TableGray;
            rowData.Cells[4].AddParagraph("");
            rowData.Cells[5].Shading.Color = PDFSetStyles.TableGray;
            rowData.Cells[5].AddParagraph(_TotalAmountPaid.ToString("N2"));
            rowData.Cells[5].Format.Alignment = ParagraphAlignment.Right;
            rowData.Cells[6].Shading.Color = PDFSetStyles.TableGray;
            rowData.Cells[6].AddParagraph(_TotalShareAmountPersonal.ToString("N2"));
            rowData.Cells[6].Format.Alignment = ParagraphAlignment.Right;
            rowData.Cells[7].Shading.Color = PDFSetStyles.TableGray;
            rowData.Cells[7].AddParagraph(_TotalShareAmountEmployment.ToString("N2"));
            rowData.Cells[7].Format.Alignment = ParagraphAlignment.Right;

            // The empty paragraph leaves space after the table before anything else added to
            // sectEmp.
            sectEmp.AddParagraph("");
        }
    }
}
