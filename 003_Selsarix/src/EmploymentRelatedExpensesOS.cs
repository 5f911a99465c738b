/*
 * Keeps a worksheet of overseas-paid expenses and derives personal and employment portions of each
 * amount, in the foreign amount and in a home amount. Each row carries a date, three text fields,
 * a foreign amount, two percentages, an exchange rate and the derived shares. The rows live in the
 * _ItemTable schema built by GetEmptyTable. ConvertTransactionsToTable and
 * ConvertTransactionsFromTable copy them to and from the generic transaction rows in tList.rmList,
 * while SetRowValues, the XML row writers and ExportLocalXML move the same columns through XML
 * elements with matching names. Row events recompute the derived shares and call SetTotals, which
 * refills the six total fields that PrintToPdf prints in the final row of a MigraDoc table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using GalvaRo.Framework.Library;

using System.Xml;
using MigraDocCore.Rendering;

using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;

namespace Selsarix
{
    /// <summary>
    /// Members used here but declared nowhere in this class, such as _ItemTable, tList, _Profile,
    /// _Item, _ProfileID, _isSet and _isDirty, come from TableItemBase. The overrides below supply
    /// this worksheet's column layout and calculations.
    /// </summary>
    class EmploymentRelatedExpensesOS : TableItemBase
    {
        /// <summary>
        /// Running totals over every row of _ItemTable. SetTotals zeroes and refills all six
        /// whenever TableRowChanged or TableNewRow runs, so a value assigned through the public
        /// setters lasts only until the next row event. PrintToPdf reads them as they stand.
        /// </summary>
        private decimal _TotalAmountPaidOS;
        private decimal _TotalAmountPaidHome;
        private decimal _TotalShareAmountPersonalOS;
        private decimal _TotalShareAmountEmploymentOS;
        private decimal _TotalShareAmountPersonalHome;
        private decimal _TotalShareAmountEmploymentHome;

        #region Properties ####################################################################
        public decimal TotalAmountPaidOS
        {
            get { return _TotalAmountPaidOS; }
            set { _TotalAmountPaidOS = value; }
        }
        /// <summary>
        /// The Home totals are sums of each row's own home-currency columns, not the foreign totals
        /// multiplied by one rate, because every row carries its own exchange rate.
        /// </summary>
        public decimal TotalAmountPaidHome
        {
            get { return _TotalAmountPaidHome; }
            set { _TotalAmountPaidHome = value; }
        }

        public decimal TotalShareAmountPersonalOS
        {
            get { return _TotalShareAmountPersonalOS; }
            set { _TotalShareAmountPersonalOS = value; }
        }
        public decimal TotalShareAmountPersonalHome
        {
            get { return _TotalShareAmountPersonalHome; }
            set { _TotalShareAmountPersonalHome = value; }
        }

        public decimal TotalShareAmountEmploymentOS
        {
            get { return _TotalShareAmountEmploymentOS; }
            set { _TotalShareAmountEmploymentOS = value; }
        }
        public decimal TotalShareAmountEmploymentHome
        {
            get { return _TotalShareAmountEmploymentHome; }
            set { _TotalShareAmountEmploymentHome = value; }
        }



        #endregion Properties ####################################################################

        #region Constructors ####################################################################
        /// <summary>
        /// Each constructor sets the workpaper type and display name to the same literal. The
        /// constructor body runs after the base constructor, so these assignments replace anything
        /// the base assigned to the same fields.
        /// </summary>
        public EmploymentRelatedExpensesOS()
        {
            _WorkpaperType = "EmploymentRelatedOS";
            _DisplayName = "EmploymentRelatedOS";
        }
        public EmploymentRelatedExpensesOS(string strProfileID)
            : base(strProfileID)
        {
            _WorkpaperType = "EmploymentRelatedOS";
            _DisplayName = "EmploymentRelatedOS";
        }
        /// <summary>
        /// strDisplayName is passed to the base constructor, but the body then assigns _DisplayName
        /// the fixed literal, so the stored display name does not come from this argument.
        /// </summary>
        public EmploymentRelatedExpensesOS(string strProfileID, string strDisplayName)
            : base(strProfileID, strDisplayName)
        {
            _WorkpaperType = "EmploymentRelatedOS";
            _DisplayName = "EmploymentRelatedOS";
        }
        #endregion Constructors ####################################################################


        #region DataMethods ####################################################################
        /// <summary>
        /// Rebuilds _ItemTable from the stored transaction rows in tList.rmList. The generic
        /// columns (Text1-3, Value1-5, Percent1-4) are mapped onto named worksheet columns. The
        /// text columns are decoded with DataHelper.DecodeString, the counterpart of the
        /// EncodeString calls used when saving.
        /// </summary>
        protected override void ConvertTransactionsToTable()
        {
            string strHiveXML = null;
            // Clearing first means each call fully replaces the worksheet, and a second call does
            // not duplicate rows.
            _ItemTable.Clear();
            if (tList.rmList.Rows.Count > 0)
            {
                for (int j = 0; j < tList.rmList.Rows.Count; j++)
                {
                    // This field mapping must mirror ConvertTransactionsFromTable column for
                    // column, including Percent3 holding the exchange rate and Percent4 holding
                    // AmountPaidHome. If either side changes alone, values land in the wrong
                    // columns after a save and reload.
                    DataRow row = _ItemTable.NewRow();
                    row.SetField<string>("ID", tList.rmList.Rows[j].Field<string>("ID"));
                    row.SetField<string>("Description", DataHelper.DecodeString(tList.rmList.Rows[j].Field<string>("Text1")));
                    row.SetField<string>("DeductionType", DataHelper.DecodeString(tList.rmList.Rows[j].Field<string>("Text2")));
                    row.SetField<string>("Currency", DataHelper.DecodeString(tList.rmList.Rows[j].Field<string>("Text3")));
                    row.SetField<decimal>("AmountPaidOS", tList.rmList.Rows[j].Field<decimal>("Value1"));
                    row.SetField<decimal>("ShareAmountPersonalOS", tList.rmList.Rows[j].Field<decimal>("Value2"));
                    row.SetField<decimal>("ShareAmountEmploymentOS", tList.rmList.Rows[j].Field<decimal>("Value3"));
                    row.SetField<decimal>("ShareAmountPersonalHome", tList.rmList.Rows[j].Field<decimal>("Value4"));
                    row.SetField<decimal>("ShareAmountEmploymentHome", tList.rmList.Rows[j].Field<decimal>("Value5"));
                    row.SetField<decimal>("ShareExpenses", tList.rmList.Rows[j].Field<decimal>("Percent1"));
                    row.SetField<decimal>("ShareExpensesPrivate", tList.rmList.Rows[j].Field<decimal>("Percent2"));
                    row.SetField<decimal>("ExchangeRate", tList.rmList.Rows[j].Field<decimal>("Percent3"));
                    row.SetField<decimal>("AmountPaidHome", tList.rmList.Rows[j].Field<decimal>("Percent4"));
                    // Date is stored as an 8-character yyyyMMdd string, the format
                    // ConvertTransactionsFromTable writes. The substrings give year, month and day
                    // in that order. A null value or any other length falls back to today's date,
                    // not to the profile start date that SetRowValues and TableNewRow use.
                    int mm = 1; int dd = 1; int yyyy = 1;
                    strHiveXML = tList.rmList.Rows[j].Field<string>("Date");
                    if (strHiveXML != null)
                    {
                        if (strHiveXML.Length == 8)
                        {
                            int.TryParse(strHiveXML.Substring(0, 4), out yyyy);
                            int.TryParse(strHiveXML.Substring(4, 2), out mm);
                            int.TryParse(strHiveXML.Substring(6, 2), out dd);
                            row.SetField<DateTime>("Date", new DateTime(yyyy, mm, dd));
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
                    // ID is the table's primary key, so two stored rows with the same ID make this
                    // Add throw a ConstraintException.
                    _ItemTable.Rows.Add(row);
                }
            }
        }
        /// <summary>
        /// Writes the worksheet back into tList.rmList after the base version has run. Each
        /// worksheet row is matched to a stored row by ID and is either updated in place or
        /// appended as a new transaction row. Stored rows with no worksheet counterpart are left
        /// untouched. Removal is carried only by the Del flag, and a row flagged Del is still
        /// copied like any other.
        /// </summary>
        protected override void ConvertTransactionsFromTable()
        {
            base.ConvertTransactionsFromTable();
            // An empty worksheet writes nothing back, and the stored rows stay as they were.
            if (_ItemTable.Rows.Count > 0)
            {
                int k = 0;
                for (int j = 0; j < _ItemTable.Rows.Count; j++)
                {
                    k = 0;
                    // This is a linear search by ID. When the loop ends without a break, k equals
                    // the stored row count, and that is the "not found" signal tested below. The
                    // cost grows with worksheet rows times stored rows.
                    for (k = 0; k < tList.rmList.Rows.Count; k++) //Find update row
                    {
                        if (tList.rmList.Rows[k].Field<string>("ID") == _ItemTable.Rows[j].Field<string>("ID"))
                        { break; }
                    }

                    DataRow row;
                    if (k < tList.rmList.Rows.Count)
                    {
                        // The date is written as yyyyMMdd (four year digits, then two month
                        // digits, then two day digits), which is the only length
                        // ConvertTransactionsToTable parses back into a date.
                        tList.rmList.Rows[k].SetField<string>("Date", _ItemTable.Rows[j].Field<DateTime>("Date").ToString("yyyyMMdd"));
                        tList.rmList.Rows[k].SetField<string>("Text1", DataHelper.EncodeString(_ItemTable.Rows[j].Field<string>("Description")));
                        tList.rmList.Rows[k].SetField<string>("Text2", DataHelper.EncodeString(_ItemTable.Rows[j].Field<string>("DeductionType")));
                        tList.rmList.Rows[k].SetField<string>("Text3", DataHelper.EncodeString(_ItemTable.Rows[j].Field<string>("Currency")));
                        tList.rmList.Rows[k].SetField<decimal>("Value1", _ItemTable.Rows[j].Field<decimal>("AmountPaidOS"));
                        tList.rmList.Rows[k].SetField<decimal>("Value2", _ItemTable.Rows[j].Field<decimal>("ShareAmountPersonalOS"));
                        tList.rmList.Rows[k].SetField<decimal>("Value3", _ItemTable.Rows[j].Field<decimal>("ShareAmountEmploymentOS"));
                        tList.rmList.Rows[k].SetField<decimal>("Value4", _ItemTable.Rows[j].Field<decimal>("ShareAmountPersonalHome"));
                        tList.rmList.Rows[k].SetField<decimal>("Value5", _ItemTable.Rows[j].Field<decimal>("ShareAmountEmploymentHome"));
                        tList.rmList.Rows[k].SetField<decimal>("Percent1", _ItemTable.Rows[j].Field<decimal>("ShareExpenses"));
                        tList.rmList.Rows[k].SetField<decimal>("Percent2", _ItemTable.Rows[j].Field<decimal>("ShareExpensesPrivate"));
                        tList.rmList.Rows[k].SetField<decimal>("Percent3", _ItemTable.Rows[j].Field<decimal>("ExchangeRate"));
                        tList.rmList.Rows[k].SetField<decimal>("Percent4", _ItemTable.Rows[j].Field<decimal>("AmountPaidHome"));
                        tList.rmList.Rows[k].SetField<bool>("Del", _ItemTable.Rows[j].Field<bool>("Del"));
                    }
                    else
                    {
                        // Only new stored rows receive ID, ProfileDataID from _Item.ID and
                        // ProfileID from _ProfileID. The update branch above leaves those three
                        // fields as they already were.
                        row = TransactionDataHelper.NewTransactionRow(tList.rmList);
                        row.SetField<string>("ID", _ItemTable.Rows[j].Field<string>("ID"));
                        row.SetField<string>("ProfileDataID", _Item.ID);
                        row.SetField<string>("ProfileID", _ProfileID);
                        row.SetField<string>("Date", _ItemTable.Rows[j].Field<DateTime>("Date").ToString("yyyyMMdd"));
                        row.SetField<string>("Text1", DataHelper.EncodeString(_ItemTable.Rows[j].Field<string>("Description")));
                        row.SetField<string>("Text2", DataHelper.EncodeString(_ItemTable.Rows[j].Field<string>("DeductionType")));
                        row.SetField<string>("Text3", DataHelper.EncodeString(_ItemTable.Rows[j].Field<string>("Currency")));
                        row.SetField<decimal>("Value1", _ItemTable.Rows[j].Field<decimal>("AmountPaidOS"));
                        row.SetField<decimal>("Value2", _ItemTable.Rows[j].Field<decimal>("ShareAmountPersonalOS"));
                        row.SetField<decimal>("Value3", _ItemTable.Rows[j].Field<decimal>("ShareAmountEmploymentOS"));
                        row.SetField<decimal>("Value4", _ItemTable.Rows[j].Field<decimal>("ShareAmountPersonalHome"));
                        row.SetField<decimal>("Value5", _ItemTable.Rows[j].Field<decimal>("ShareAmountEmploymentHome"));
                        row.SetField<decimal>("Percent1", _ItemTable.Rows[j].Field<decimal>("ShareExpenses"));
                        row.SetField<decimal>("Percent2", _ItemTable.Rows[j].Field<decimal>("ShareExpensesPrivate"));
                        row.SetField<decimal>("Percent3", _ItemTable.Rows[j].Field<decimal>("ExchangeRate"));
                        row.SetField<decimal>("Percent4", _ItemTable.Rows[j].Field<decimal>("AmountPaidHome"));
                        row.SetField<bool>("Del", _ItemTable.Rows[j].Field<bool>("Del"));
                        tList.rmList.Rows.Add(row);
                    }
                }
            }
        }
        /// <summary>
        /// Fills one column of row from one XML element, keyed by the element name that
        /// WriteLocalXMLRow and CompileLocalXMLRow emit. Names not listed fall through the switch
        /// and leave the row unchanged. Text is decoded to match the EncodeString used on the write
        /// side. Any decimal that decimal.TryParse rejects, including an empty string, is stored as
        /// 0.
        /// </summary>
        protected override DataRow SetRowValues(String strNodeName, String strNodeValue, DataRow row)
        {
            DateTime workingDate;
            decimal workingDecimal;
            decimal workingDecimal2;
            decimal workingDecimal3;
            decimal workingDecimal4;
            decimal workingDecimal5;
            decimal workingDecimal6;
            decimal workingDecimal7;
            decimal workingDecimal8;
            switch (strNodeName)
            {
                case "ID":
                    row["ID"] = strNodeValue;
                    break;
                // DateTime.TryParse uses the current culture, as row["Date"].ToString() does on
                // the write side, so a value written and read under the same culture reads back.
                // An unreadable value, including an empty one, becomes the profile's start date.
                // The first assignment is replaced by the out parameter in either case.
                case "Date":
                    workingDate = _Profile.StartDate;
                    if (DateTime.TryParse(strNodeValue, out workingDate))
                    { row["Date"] = workingDate; }
                    else
                    { row["Date"] = _Profile.StartDate; }
                    break;
                case "Description":
                    row["Description"] = DataHelper.DecodeString(strNodeValue);
                    break;
                case "DeductionType":
                    row["DeductionType"] = DataHelper.DecodeString(strNodeValue);
                    break;
                case "Currency":
                    row["Currency"] = DataHelper.DecodeString(strNodeValue);
                    break;
                case "ShareExpenses":
                    workingDecimal = 0;
                    if (decimal.TryParse(strNodeValue, out workingDecimal))
                    { row["ShareExpenses"] = workingDecimal; }
                    else
                    { row["ShareExpenses"] = 0; }
                    break;
                case "ShareExpensesPrivate":
                    workingDecimal2 = 0;
                    if (decimal.TryParse(strNodeValue, out workingDecimal2))
                    { row["ShareExpensesPrivate"] = workingDecimal2; }
                    else
                    { row["ShareExpensesPrivate"] = 0; }
                    break;
                case "AmountPaidOS":
                    workingDecimal3 = 0;
                    if (decimal.TryParse(strNodeValue, out workingDecimal3))
                    { row["AmountPaidOS"] = workingDecimal3; }
                    else
                    { row["AmountPaidOS"] = 0; }
                    break;
                case "AmountPaidHome":
                    workingDecimal4 = 0;
                    if (decimal.TryParse(strNodeValue, out workingDecimal4))
                    { row["AmountPaidHome"] = workingDecimal4; }
                    else
                    { row["AmountPaidHome"] = 0; }
                    break;
                // This case reuses workingDecimal. TryParse always assigns its out argument, so no
                // earlier value carries over. A failed parse gives a rate of 0, which makes both
                // home shares 0 the next time TableRowChanged recalculates the row.
                case "ExchangeRate":
                    if (decimal.TryParse(strNodeValue, out workingDecimal))
                    { row["ExchangeRate"] = workingDecimal; }
                    else
                    { row["ExchangeRate"] = 0; }
                    break;
                case "ShareAmountPersonalOS":
                    workingDecimal5 = 0;
                    if (decimal.TryParse(strNodeValue, out workingDecimal5))
                    { row["ShareAmountPersonalOS"] = workingDecimal5; }
                    else
                    { row["ShareAmountPersonalOS"] = 0; }
                    break;
                case "ShareAmountPersonalHome":
                    workingDecimal6 = 0;
                    if (decimal.TryParse(strNodeValue, out workingDecimal6))
                    { row["ShareAmountPersonalHome"] = workingDecimal6; }
                    else
                    { row["ShareAmountPersonalHome"] = 0; }
                    break;
                case "ShareAmountEmploymentOS":
                    workingDecimal7 = 0;
                    if (decimal.TryParse(strNodeValue, out workingDecimal7))
                    { row["ShareAmountEmploymentOS"] = workingDecimal7; }
                    else
                    { row["ShareAmountEmploymentOS"] = 0; }
                    break;
                case "ShareAmountEmploymentHome":
                    workingDecimal8 = 0;
                    if (decimal.TryParse(strNodeValue, out workingDecimal8))
                    { row["ShareAmountEmploymentHome"] = workingDecimal8; }
                    else
                    { row["ShareAmountEmploymentHome"] = 0; }
                    break;
            }
            return row;
        }
        /// <summary>
        /// Defines the worksheet schema that every method here relies on. The column names must
        /// match the strings used in the conversions, the XML writers, SetRowValues and PrintToPdf.
        /// ID defaults to "1" and Del to false. All other columns have no default and hold DBNull
        /// until something fills them.
        /// </summary>
        protected override DataTable GetEmptyTable()
        {
            DataTable mainTable = new DataTable("Data");
            DataColumn itemCol;
            itemCol = new DataColumn("ID", System.Type.GetType("System.String"));
            itemCol.DefaultValue = "1";
            mainTable.Columns.Add(itemCol);
            itemCol = new DataColumn("Del", System.Type.GetType("System.Boolean"));
            itemCol.DefaultValue = false;
            mainTable.Columns.Add(itemCol);
            itemCol = new DataColumn("Date", typeof(System.DateTime));
            mainTable.Columns.Add(itemCol);

            itemCol = new DataColumn("Description", System.Type.GetType("System.String"));
            mainTable.Columns.Add(itemCol);
            itemCol = new DataColumn("DeductionType", System.Type.GetType("System.String"));
            mainTable.Columns.Add(itemCol);
            itemCol = new DataColumn("Currency", System.Type.GetType("System.String"));
            mainTable.Columns.Add(itemCol);
            itemCol = new DataColumn("ShareExpenses", System.Type.GetType("System.Decimal"));
            mainTable.Columns.Add(itemCol);
            itemCol = new DataColumn("ShareExpensesPrivate", System.Type.GetType("System.Decimal"));
            mainTable.Columns.Add(itemCol);
            itemCol = new DataColumn("ExchangeRate", System.Type.GetType("System.Decimal"));
            mainTable.Columns.Add(itemCol);
            itemCol = new DataColumn("AmountPaidOS", System.Type.GetType("System.Decimal"));
            mainTable.Columns.Add(itemCol);
            itemCol = new DataColumn("ShareAmountPersonalOS", System.Type.GetType("System.Decimal"));
            mainTable.Columns.Add(itemCol);
            itemCol = new DataColumn("ShareAmountEmploymentOS", System.Type.GetType("System.Decimal"));
            mainTable.Columns.Add(itemCol);
            itemCol = new DataColumn("AmountPaidHome", System.Type.GetType("System.Decimal"));
            mainTable.Columns.Add(itemCol);
            itemCol = new DataColumn("ShareAmountPersonalHome", System.Type.GetType("System.Decimal"));
            mainTable.Columns.Add(itemCol);
            itemCol = new DataColumn("ShareAmountEmploymentHome", System.Type.GetType("System.Decimal"));
            mainTable.Columns.Add(itemCol);

            // With ID as primary key, the table rejects a second row whose ID is already present.
            // TableNewRow gives rows a fresh GUID only when _isSet is true. A row created
            // otherwise keeps the default "1", so a second such row collides.
            DataColumn[] PKCol = new DataColumn[1];
            PKCol[0] = mainTable.Columns["ID"];
            mainTable.PrimaryKey = PKCol;

            SetTableHandlers(mainTable);
            return mainTable;
        }
        /// <summary>
        /// Emits one Item element whose child names are exactly the SetRowValues case labels, so
        /// the output can be read back field by field. Text fields are encoded. Numbers and the
        /// date use ToString() under the current culture. A DBNull cell writes an empty string,
        /// which SetRowValues turns into 0, or into the profile start date for Date. Any failure is
        /// rethrown as a severe TXDataException carrying the original message.
        /// </summary>
        protected override void WriteLocalXMLRow(XmlTextWriter xwriter, DataRow row)
        {
            #region Arguments Checking
            try
            {
                xwriter.WriteStartElement("Item");
                xwriter.WriteElementString("ID", row["ID"].ToString());
                xwriter.WriteElementString("Date", row["Date"].ToString());
                xwriter.WriteElementString("Description", DataHelper.EncodeString(row["Description"].ToString()));
                xwriter.WriteElementString("DeductionType", DataHelper.EncodeString(row["DeductionType"].ToString()));
                xwriter.WriteElementString("Currency", DataHelper.EncodeString(row["Currency"].ToString()));
                xwriter.WriteElementString("ShareExpenses", row["ShareExpenses"].ToString());
                xwriter.WriteElementString("ShareExpensesPrivate", row["ShareExpensesPrivate"].ToString());
                xwriter.WriteElementString("ExchangeRate", row["ExchangeRate"].ToString());
                xwriter.WriteElementString("AmountPaidOS", row["AmountPaidOS"].ToString());
                xwriter.WriteElementString("ShareAmountPersonalOS", row["ShareAmountPersonalOS"].ToString());
                xwriter.WriteElementString("ShareAmountEmploymentOS", row["ShareAmountEmploymentOS"].ToString());
                xwriter.WriteElementString("AmountPaidHome", row["AmountPaidHome"].ToString());
                xwriter.WriteElementString("ShareAmountPersonalHome", row["ShareAmountPersonalHome"].ToString());
                xwriter.WriteElementString("ShareAmountEmploymentHome", row["ShareAmountEmploymentHome"].ToString());
                xwriter.WriteEndElement();
            }
            catch (Exception exc)
            {
                throw new TXDataException(ErrorSeverity.Severe, exc.Source, "EmploymentRelatedOS XML compile argument error", exc.Message);
            }
            #endregion Arguments Checking
        }
        /// <summary>
        /// Same element layout as WriteLocalXMLRow, written to a general XmlWriter and returning
        /// that writer. The two methods must be edited together to keep the element sets identical,
        /// because SetRowValues reads both.
        /// </summary>
        protected override XmlWriter CompileLocalXMLRow(XmlWriter xwriter, DataRow row)
        {
            #region Arguments Checking
            try
            {
                xwriter.WriteStartElement("Item");
                xwriter.WriteElementString("ID", row["ID"].ToString());
                xwriter.WriteElementString("Date", row["Date"].ToString());
                xwriter.WriteElementString("Description", DataHelper.EncodeString(row["Description"].ToString()));
                xwriter.WriteElementString("DeductionType", DataHelper.EncodeString(row["DeductionType"].ToString()));
                xwriter.WriteElementString("Currency", DataHelper.EncodeString(row["Currency"].ToString()));
                xwriter.WriteElementString("ShareExpenses", row["ShareExpenses"].ToString());
                xwriter.WriteElementString("ShareExpensesPrivate", row["ShareExpensesPrivate"].ToString());
                xwriter.WriteElementString("ExchangeRate", row["ExchangeRate"].ToString());
                xwriter.WriteElementString("AmountPaidOS", row["AmountPaidOS"].ToString());
                xwriter.WriteElementString("ShareAmountPersonalOS", row["ShareAmountPersonalOS"].ToString());
                xwriter.WriteElementString("ShareAmountEmploymentOS", row["ShareAmountEmploymentOS"].ToString());
                xwriter.WriteElementString("AmountPaidHome", row["AmountPaidHome"].ToString());
                xwriter.WriteElementString("ShareAmountPersonalHome", row["ShareAmountPersonalHome"].ToString());
                xwriter.WriteElementString("ShareAmountEmploymentHome", row["ShareAmountEmploymentHome"].ToString());
                xwriter.WriteEndElement();
                return xwriter;
            }
            catch (Exception exc)
            {
                throw new TXDataException(ErrorSeverity.Severe, exc.Source, "EmploymentRelatedOS XML compile argument error", exc.Message);
            }
            #endregion Arguments Checking
        }

        /// <summary>
        /// Writes nothing and returns the writer unchanged. The _List argument is not read.
        /// </summary>
        protected override XmlWriter CompileLocalXMLStruct(XmlWriter xwriter, List<object> _List)
        {
            return xwriter;
        }

        /// <summary>
        /// Writes the whole worksheet as one EmploymentRelatedExpensesOS element holding one Item
        /// per row, in table order, with the same children as WriteLocalXMLRow. An empty table
        /// produces no element at all, not even an empty wrapper. Any failure is rethrown as a
        /// severe TXDataException.
        /// </summary>
        public void ExportLocalXML(XmlTextWriter xwriter)
        {
            #region Arguments Checking
            try
            {
                if (_ItemTable.Rows.Count > 0)
                {
                    xwriter.WriteStartElement("EmploymentRelatedExpensesOS");
                    for (int j = 0; j < _ItemTable.Rows.Count; j++)
                    {
                        xwriter.WriteStartElement("Item");
                        xwriter.WriteElementString("ID", _ItemTable.Rows[j]["ID"].ToString());
                        xwriter.WriteElementString("Date", _ItemTable.Rows[j]["Date"].ToString());
                        xwriter.WriteElementString("Description", DataHelper.EncodeString(_ItemTable.Rows[j]["Description"].ToString()));
                        xwriter.WriteElementString("DeductionType", DataHelper.EncodeString(_ItemTable.Rows[j]["DeductionType"].ToString()));
                        xwriter.WriteElementString("Currency", DataHelper.EncodeString(_ItemTable.Rows[j]["Currency"].ToString()));
                        xwriter.WriteElementString("ShareExpenses", _ItemTable.Rows[j]["ShareExpenses"].ToString());
                        xwriter.WriteElementString("ShareExpensesPrivate", _ItemTable.Rows[j]["ShareExpensesPrivate"].ToString());
                        xwriter.WriteElementString("ExchangeRate", _ItemTable.Rows[j]["ExchangeRate"].ToString());
                        xwriter.WriteElementString("AmountPaidOS", _ItemTable.Rows[j]["AmountPaidOS"].ToString());
                        xwriter.WriteElementString("ShareAmountPersonalOS", _ItemTable.Rows[j]["ShareAmountPersonalOS"].ToString());
                        xwriter.WriteElementString("ShareAmountEmploymentOS", _ItemTable.Rows[j]["ShareAmountEmploymentOS"].ToString());
                        xwriter.WriteElementString("AmountPaidHome", _ItemTable.Rows[j]["AmountPaidHome"].ToString());
                        xwriter.WriteElementString("ShareAmountPersonalHome", _ItemTable.Rows[j]["ShareAmountPersonalHome"].ToString());
                        xwriter.WriteElementString("ShareAmountEmploymentHome", _ItemTable.Rows[j]["ShareAmountEmploymentHome"].ToString());
                        xwriter.WriteEndElement();
                    }
                    xwriter.WriteEndElement();
                }
            }
            catch (Exception exc)
            {
                throw new TXDataException(ErrorSeverity.Severe, exc.Source, "EmploymentRelatedOS XML compile argument error", exc.Message);
            }
            #endregion Arguments Checking
        }
        #endregion DataMethods ####################################################################

        #region Layout and Calc ####################################################################
        /// <summary>
        /// Recomputes a changed row's four derived shares from AmountPaidOS, ShareExpenses,
        /// ShareExpensesPrivate and ExchangeRate, then refreshes the totals. Each input is read
        /// through ToString and decimal.TryParse, so a DBNull or unreadable value counts as 0.
        /// AmountPaidHome is not derived here and keeps whatever value it was given.
        /// </summary>
        protected override void TableRowChanged(object sender, DataRowChangeEventArgs e)
        {
            DataRow row = e.Row;
            if (_isSet)
            {
                decimal decAmountPaidOS = 0;
                if (!decimal.TryParse(row["AmountPaidOS"].ToString(), out decAmountPaidOS))
                { decAmountPaidOS = 0; }

                decimal decShareExpenses = 0;
                if (!decimal.TryParse(row["ShareExpenses"].ToString(), out decShareExpenses))
                { decShareExpenses = 0; }

                decimal decShareExpensesPrivate = 0;
                if (!decimal.TryParse(row["ShareExpensesPrivate"].ToString(), out decShareExpensesPrivate))
                { decShareExpensesPrivate = 0; }

                decimal decExchangeRate = 0;
                if (!decimal.TryParse(row["ExchangeRate"].ToString(), out decExchangeRate))
                { decExchangeRate = 0; }

                // Percentages above 100 are capped to 100, both in the local value used below and
                // in the row itself. There is no lower bound, so a negative percentage reaches the
                // formulas unchanged.
                if (decShareExpenses > 100)
                {
                    decShareExpenses = 100;
                    row.SetField<decimal>("ShareExpenses", 100);
                }
                if (decShareExpensesPrivate > 100)
                {
                    decShareExpensesPrivate = 100;
                    row.SetField<decimal>("ShareExpensesPrivate", 100);
                }

                // _isSet is cleared while the derived fields are written, so any RowChanged raised
                // by these writes skips this block instead of recalculating again. The flag is
                // restored afterwards, and _isDirty marks the item as changed.
                _isSet = false;
                try
                {
                    // The foreign amount is scaled by the share percentage, then split by the
                    // private percentage. With AmountPaidOS 200, ShareExpenses 50 and
                    // ShareExpensesPrivate 20, the personal share is 200*50/100*20/100 = 20 and
                    // the employment share is 200*50/100*80/100 = 80.
                    row.SetField<decimal>("ShareAmountPersonalOS", decAmountPaidOS * decShareExpenses / 100 * decShareExpensesPrivate / 100);
                    row.SetField<decimal>("ShareAmountEmploymentOS", decAmountPaidOS * decShareExpenses / 100 * (100 - decShareExpensesPrivate) / 100);
                    // The home shares are the foreign shares multiplied by ExchangeRate. With a
                    // rate of 1.5 the example above gives 30 personal and 120 employment. A rate
                    // of 0 makes both home shares 0.
                    row.SetField<decimal>("ShareAmountPersonalHome", decAmountPaidOS * decShareExpenses / 100 * decShareExpensesPrivate / 100 * decExchangeRate);
                    row.SetField<decimal>("ShareAmountEmploymentHome", decAmountPaidOS * decShareExpenses / 100 * (100 - decShareExpensesPrivate) / 100 * decExchangeRate);
                }
                catch (Exception exc)
                {
                    throw new TXDataException(ErrorSeverity.Severe, exc.Source, "EmploymentRelatedOS changed row error", exc.Message);
                }
                _isSet = true;
                _isDirty = true;
            }
            // SetTotals runs even when the recalculation above is skipped, so the totals always
            // reflect the row's current contents.
            SetTotals();
        }
        /// <summary>
        /// Gives a newly created row its starting values when _isSet is true: a new GUID as ID, the
        /// profile start date, bracketed placeholder text, ShareExpenses 100, ShareExpensesPrivate
        /// 0, ExchangeRate 1 and zero amounts. With these defaults, a later AmountPaidOS of 200
        /// yields 200 employment in both currencies and 0 personal. When _isSet is false, the row
        /// keeps the column defaults, including ID "1".
        /// </summary>
        protected override void TableNewRow(object sender, DataTableNewRowEventArgs e)
        {
            DataRow row = e.Row;
            if (_isSet)
            {
                try
                {
                    row.SetField<string>("ID", Guid.NewGuid().ToString());
                    row.SetField<DateTime>("Date", this._Profile.StartDate);
                    row.SetField<string>("Description", "[Description]");
                    row.SetField<string>("DeductionType", "[Deduction Type]");
                    row.SetField<string>("Currency", "[Currency]");
                    // These integer literals go into decimal columns, and DataRow converts each
                    // one to the column's type as it is stored.
                    row.SetField<int>("ShareExpenses", 100);
                    row.SetField<int>("ShareExpensesPrivate", 0);
                    row.SetField<int>("ExchangeRate", 1);
                    row.SetField<int>("AmountPaidOS", 0);
                    row.SetField<int>("ShareAmountPersonalOS", 0);
                    row.SetField<int>("ShareAmountEmploymentOS", 0);
                    row.SetField<int>("AmountPaidHome", 0);
                    row.SetField<int>("ShareAmountPersonalHome", 0);
                    row.SetField<int>("ShareAmountEmploymentHome", 0);
                }
                catch (Exception exc)
                {
                    throw new TXDataException(ErrorSeverity.Severe, exc.Source, "EmploymentRelatedOS new row error", exc.Message);
                }
            }
            SetTotals();
        }
        /// <summary>
        /// Rebuilds the six totals from scratch by summing the matching column over every row of
        /// _ItemTable. Cells that are DBNull or fail to parse add 0. For example, two rows with
        /// AmountPaidOS 200 and 50 give _TotalAmountPaidOS 250. Rows flagged Del are summed like
        /// any other. Each loop covers all rows, so the loop order does not change the result.
        /// </summary>
        protected override void SetTotals()
        {
            _TotalAmountPaidOS = 0.0M;
            _TotalShareAmountPersonalOS = 0.0M;
            _TotalShareAmountEmploymentOS = 0.0M;
            _TotalAmountPaidHome = 0.0M;
            _TotalShareAmountPersonalHome = 0.0M;
            _TotalShareAmountEmploymentHome = 0.0M;
            int i;

            decimal decAmountPaidOS = 0.0M;
            decimal decShareGainOS = 0.0M;
            decimal decShareLossOS = 0.0M;
            decimal decGainHome = 0.0M;
            decimal decGainPrivHome = 0.0M;
            decimal decLossHome = 0.0M;

            for (i = 0; i < _ItemTable.Rows.Count; i++)
            {
                if (!decimal.TryParse(_ItemTable.Rows[i]["AmountPaidOS"].ToString(), out decAmountPaidOS)) { decAmountPaidOS = 0; }
                _TotalAmountPaidOS += decAmountPaidOS;

                if (!decimal.TryParse(_ItemTable.Rows[i]["AmountPaidHome"].ToString(), out decGainHome)) { decGainHome = 0; }
                _TotalAmountPaidHome += decGainHome;
            }

            for (i = 0; i < _ItemTable.Rows.Count; i++)
            {
                if (!decimal.TryParse(_ItemTable.Rows[i]["ShareAmountPersonalOS"].ToString(), out decShareGainOS)) { decShareGainOS = 0; }
                _TotalShareAmountPersonalOS += decShareGainOS;

                if (!decimal.TryParse(_ItemTable.Rows[i]["ShareAmountPersonalHome"].ToString(), out decGainPrivHome)) { decGainPrivHome = 0; }
                _TotalShareAmountPersonalHome += decGainPrivHome;
            }
            for (i = 0; i < _ItemTable.Rows.Count; i++)
            {
                if (!decimal.TryParse(_ItemTable.Rows[i]["ShareAmountEmploymentOS"].ToString(), out decShareLossOS)) { decShareLossOS = 0; }
                _TotalShareAmountEmploymentOS += decShareLossOS;

                if (!decimal.TryParse(_ItemTable.Rows[i]["ShareAmountEmploymentHome"].ToString(), out decLossHome)) { decLossHome = 0; }
                _TotalShareAmountEmploymentHome += decLossHome;
            }
        }

        /// <summary>
        /// Appends a bold heading, a ten-column MigraDoc table and a trailing empty paragraph to
        /// sectEmp. The table has a header row, one row per worksheet row in table order, and a
        /// Total row. It reads the total fields as they stand and does not call SetTotals, so the
        /// printed totals are those from the last row event.
        /// </summary>
        public void PrintToPdf(Section sectEmp)
        {
            Paragraph paragraph = sectEmp.AddParagraph();
            FormattedText frmttxt = paragraph.AddFormattedText("Employment Related Expenses (Overseas)", TextFormat.Bold);
            frmttxt.Font.Size = 12;
            paragraph.AddLineBreak();
            Table table = sectEmp.AddTable();
            table.Style = "Table";
            table.Borders.Color = PDFSetStyles.TableBorder;
            table.Borders.Width = 0.25;
            table.Borders.Left.Width = 0.5;
            table.Borders.Right.Width = 0.5;
            table.Rows.LeftIndent = 0;
            // The column widths add up to 26cm (2.5 + 4 + 2.5 + 2, plus six columns of 2.5).
            // Changing a width or the number of columns changes the table's overall width, and
            // every cell index below assumes exactly ten columns.
            Column clm = table.AddColumn("2.5cm");
            clm.Format.Alignment = ParagraphAlignment.Right;
            clm = table.AddColumn("4cm");
            clm.Format.Alignment = ParagraphAlignment.Right;
            clm = table.AddColumn("2.5cm");
            clm.Format.Alignment = ParagraphAlignment.Right;
            clm = table.AddColumn("2cm");
            clm.Format.Alignment = ParagraphAlignment.Right;
            clm = table.AddColumn("2.5cm");
            clm.Format.Alignment = ParagraphAlignment.Right;
            clm = table.AddColumn("2.5cm");
            clm.Format.Alignment = ParagraphAlignment.Right;
            clm = table.AddColumn("2.5cm");
            clm.Format.Alignment = ParagraphAlignment.Right;
            clm = table.AddColumn("2.5cm");
            clm.Format.Alignment = ParagraphAlignment.Right;
            clm = table.AddColumn("2.5cm");
            clm.Format.Alignment = ParagraphAlignment.Right;
            clm = table.AddColumn("2.5cm");
            clm.Format.Alignment = ParagraphAlignment.Right;
            Row row = table.AddRow();
            // HeadingFormat makes MigraDoc repeat this row at the top of each page the table runs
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
            row.Cells[1].AddParagraph("Description");
            row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[1].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[1].Format.Font.Bold = true;
            row.Cells[2].AddParagraph("Expense Type");
            row.Cells[2].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[2].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[2].Format.Font.Bold = true;
            row.Cells[3].AddParagraph("% My Share Expenses");
            row.Cells[3].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[3].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[3].Format.Font.Bold = true;
            row.Cells[4].AddParagraph("% Share Private");
            row.Cells[4].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[4].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[4].Format.Font.Bold = true;
            row.Cells[5].AddParagraph("Amount (Foreign)");
            row.Cells[5].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[5].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[5].Format.Font.Bold = true;
            row.Cells[6].AddParagraph("Share Employment (Foreign)");
            row.Cells[6].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[6].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[6].Format.Font.Bold = true;
            row.Cells[7].AddParagraph("Exchange Rate");
            row.Cells[7].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[7].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[7].Format.Font.Bold = true;
            row.Cells[8].AddParagraph("Amount (Home)");
            row.Cells[8].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[8].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[8].Format.Font.Bold = true;
            row.Cells[9].AddParagraph("Share Employment (Home)");
            row.Cells[9].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[9].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[9].Format.Font.Bold = true;
            table.SetEdge(0, 0, 2, 0, Edge.Box, BorderStyle.Single, 0.75);

            if (_ItemTable.Rows.Count > 0)
            {
                for (int i = 0; i < _ItemTable.Rows.Count; i++)
                {
                    // Field<T> throws on a DBNull cell for a non-nullable type, so each printed
                    // column needs a value. A row created through TableNewRow while _isSet is true
                    // has a value in every one of them.
                    DateTime workDate = _ItemTable.Rows[i].Field<DateTime>("Date");
                    decimal amtPaidOS = _ItemTable.Rows[i].Field<decimal>("AmountPaidOS");
                    decimal amtSharePersonalOS = _ItemTable.Rows[i].Field<decimal>("ShareAmountPersonalOS");
                    decimal amtShareEmployeeOS = _ItemTable.Rows[i].Field<decimal>("ShareAmountEmploymentOS");
                    decimal amtShareExpenses = _ItemTable.Rows[i].Field<decimal>("ShareExpenses");
                    decimal amtShareExpensesPrivate = _ItemTable.Rows[i].Field<decimal>("ShareExpensesPrivate");
                    decimal amtExchangeRate = _ItemTable.Rows[i].Field<decimal>("ExchangeRate");
                    decimal amtPaidHome = _ItemTable.Rows[i].Field<decimal>("AmountPaidHome");
                    decimal amtSharePersonalHome = _ItemTable.Rows[i].Field<decimal>("ShareAmountPersonalHome");
                    decimal amtShareEmployeeHome = _ItemTable.Rows[i].Field<decimal>("ShareAmountEmploymentHome");

                    row = table.AddRow();
                    row.Format.Font.Size = 10;
                    row.Format.Font.Bold = false;
                    row.TopPadding = 1.5;
                    row.Cells[0].Shading.Color = PDFSetStyles.TableGray;
                    row.Cells[0].VerticalAlignment = VerticalAlignment.Center;
                    // The date is printed in the current culture's short date form, which can
                    // differ from the XML's ToString() form and from the stored yyyyMMdd string.
                    row.Cells[0].AddParagraph(workDate.ToShortDateString());
                    row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
                    row.Cells[1].AddParagraph(DataHelper.DecodeString(_ItemTable.Rows[i]["Description"].ToString()));
                    row.Cells[2].Format.Alignment = ParagraphAlignment.Left;
                    row.Cells[2].AddParagraph(DataHelper.DecodeString(_ItemTable.Rows[i]["DeductionType"].ToString()));
                    row.Cells[3].Format.Alignment = ParagraphAlignment.Right;
                    row.Cells[3].Shading.Color = PDFSetStyles.TableGray;
                    // Percentages print with four decimals, while money and the exchange rate
                    // print with two, using the current culture's separators. A rate of 1.23456
                    // therefore appears as 1.23 even though the full value is used in the
                    // calculation.
                    row.Cells[3].AddParagraph(amtShareExpenses.ToString("N4"));
                    row.Cells[4].Format.Alignment = ParagraphAlignment.Right;
                    row.Cells[4].Shading.Color = PDFSetStyles.TableGray;
                    row.Cells[4].AddParagraph(amtShareExpensesPrivate.ToString("N4"));
                    row.Cells[5].Format.Alignment = ParagraphAlignment.Right;
                    row.Cells[5].Shading.Color = PDFSetStyles.TableGray;
                    row.Cells[5].AddParagraph(amtPaidOS.ToString("N2"));
                    row.Cells[6].Format.Alignment = ParagraphAlignment.Right;
                    row.Cells[6].AddParagraph(amtShareEmployeeOS.ToString("N2"));
                    row.Cells[6].Shading.Color = PDFSetStyles.TableGray;
                    row.Cells[7].Format.Alignment = ParagraphAlignment.Right;
                    row.Cells[7].AddParagraph(amtExchangeRate.ToString("N2"));
                    row.Cells[7].Shading.Color = PDFSetStyles.TableGray;
                    row.Cells[8].Format.Alignment = ParagraphAlignment.Right;
                    row.Cells[8].Shading.Color = PDFSetStyles.TableGray;
                    row.Cells[8].AddParagraph(amtPaidHome.ToString("N2"));
                    row.Cells[9].Format.Alignment = ParagraphAlignment.Right;
                    row.Cells[9].AddParagraph(amtShareEmployeeHome.ToString("N2"));
                    row.Cells[9].Shading.Color = PDFSetStyles.TableGray;
                }
            }
            // The Total row leaves cells 1 to 4 blank, and cell 7, the exchange rate column, gets
            // no paragraph, so no rate total is printed. Only the foreign amount, foreign
            // employment share, home amount and home employment share totals appear.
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
            row.Cells[3].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[3].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[3].AddParagraph("");
            row.Cells[4].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[4].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[4].AddParagraph("");
            row.Cells[5].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[5].AddParagraph(_TotalAmountPaidOS.ToString("N2"));
            row.Cells[5].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[6].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[6].AddParagraph(_TotalShareAmountEmploymentOS.ToString("N2"));
            row.Cells[6].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[8].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[8].AddParagraph(_TotalAmountPaidHome.ToString("N2"));
            row.Cells[8].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[9].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[9].AddParagraph(_TotalShareAmountEmploymentHome.ToString("N2"));
            row.Cells[9].Format.Alignment = ParagraphAlignment.Right;
            sectEmp.AddParagraph("");
        }

        #endregion Layout and Calc ####################################################################


    }
}
