/*
 * Turns a list of capital sale items into three forms and back, and keeps running totals and a PDF
 * table for them. The three forms are generic transaction rows in tList.rmList (Text1, Value1 to
 * Value3, Int1, Percent1, Date), a typed in-memory DataTable _ItemTable, and XML "Item" elements.
 * GetData runs the base load and then SetTotals. ConvertTransactionsToTable and
 * ConvertTransactionsFromTable copy rows between rmList and _ItemTable. The DataTable event
 * handlers, guarded by the shared _isSet flag, fill defaults, keep ShareAmount equal to
 * SellingExpenses times the share percentage over 100, and refresh the cached totals. PrintToPdf
 * and the Total properties read those cached totals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Xml;

using GalvaRo.Framework.Library;

using MigraDocCore.Rendering;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;
using MigraDocCore.DocumentObjectModel.Shapes;
using PdfSharpCore;

namespace Selsarix
{
    /// <summary>
    /// Holds one capital sales list for a profile, with totals over its _ItemTable rows. Every
    /// public setter marks the item dirty; SetTotals writes the backing fields directly, so
    /// recalculating does not.
    /// </summary>
    internal class CapitalSalesBase : TableItemBase
    {
        #region Properties

        /// <summary>
        /// Sum of SaleQty over all rows, rebuilt from zero on every SetTotals call.
        /// </summary>
        private Decimal _TotalSaleQty = 0;
        public Decimal TotalSaleQty
        {
            get { return _TotalSaleQty; }
            set { _TotalSaleQty = value; _isDirty = true; }
        }

        /// <summary>
        /// Sum of SaleProceeds over all rows; DBNull or unparsable cells count as 0.
        /// </summary>
        private decimal _TotalSaleProceeds = 0;
        public decimal TotalSaleProceeds
        {
            get { return _TotalSaleProceeds; }
            set { _TotalSaleProceeds = value; _isDirty = true; }
        }

        /// <summary>
        /// Sum of the SellingExpenses column, before any share percentage is applied.
        /// </summary>
        private decimal _TotalSellingExpense = 0;
        public decimal TotalSellingExpense
        {
            get { return _TotalSellingExpense; }
            set { _TotalSellingExpense = value; _isDirty = true; }
        }

        /// <summary>
        /// Sum of the per-row ShareAmount values, which TableRowChanged derives from
        /// SellingExpenses and ShareSellingExpenses.
        /// </summary>
        private decimal _TotalShareAmount = 0;
        public decimal TotalShareAmount
        {
            get { return _TotalShareAmount; }
            set { _TotalShareAmount = value; _isDirty = true; }
        }

        /// <summary>
        /// TotalSaleQty scaled by Ownership, e.g. 200 units at 50 percent gives 100; stays 0 when
        /// the table has no rows.
        /// </summary>
        private decimal _TotalShareSaleQty = 0;
        public decimal TotalShareSaleQty
        {
            get { return _TotalShareSaleQty; }
            set { _TotalShareSaleQty = value; _isDirty = true; }
        }

        /// <summary>
        /// TotalSaleProceeds scaled by Ownership, e.g. 1000 at 50 percent gives 500.
        /// </summary>
        private decimal _TotalShareSaleProceeds = 0;
        public decimal TotalShareSaleProceeds
        {
            get { return _TotalShareSaleProceeds; }
            set { _TotalShareSaleProceeds = value; _isDirty = true; }
        }

        /// <summary>
        /// Ownership percentage, default 100. It seeds ShareSellingExpenses on new rows, is the
        /// fallback share when a row's share cell cannot be parsed, and scales the two share
        /// totals.
        /// </summary>
        private decimal _Ownership = 100.00M;
        public decimal Ownership
        {
            get { return _Ownership; }
            set { _Ownership = value; _isDirty = true; }
        }

        #endregion

        #region Constructors

        public CapitalSalesBase(string strProfileID) : base(strProfileID) { }

        public CapitalSalesBase(string strProfileID, string strDisplayName) : base (strProfileID, strDisplayName) { }

        /// <summary>
        /// Takes a workpaper type up front; GetData replaces it only when it is an empty string.
        /// </summary>
        public CapitalSalesBase(string strProfileID, string strDisplayName, string strWorkpaperType)
            : base(strProfileID, strDisplayName)
        {
            _WorkpaperType = strWorkpaperType;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Loads data, fills the default workpaper type and display name when they are empty, then
        /// recomputes the totals from the loaded table.
        /// </summary>
        public override void GetData()
        {
            // Set before base.GetData so the base load already sees a workpaper type.
            if (_WorkpaperType == "") { _WorkpaperType = "Capital Sales"; }

            // A TXDataException from the base load is rethrown with its severity and source kept,
            // and the original message passed along as detail.
            try { base.GetData(); }
            catch (TXDataException e)
            {
                throw (new TXDataException(e.Severity, e.Source, "CapSaleBase getdata error", e.Message)) ;
            }

            // Needs _Profile to be set by the base load, because the default name includes the
            // profile name.
            if (_DisplayName == "") { _DisplayName = "Capital Sales for " + _Profile.ProfileName; }

            // Totals are recomputed last, so they match whatever rows the load left in _ItemTable.
            SetTotals();
        }

        /// <summary>
        /// Rebuilds _ItemTable from the transaction rows by mapping the generic columns to named
        /// ones (Text1 to Description, Value1 to SaleProceeds, Value2 to SellingExpenses, Value3 to
        /// ShareAmount, Int1 to SaleQty, Percent1 to ShareSellingExpenses).
        /// </summary>
        protected override void ConvertTransactionsToTable()
        {
            // Clearing first means any edits in _ItemTable that were not written back through
            // ConvertTransactionsFromTable are dropped.
            _ItemTable.Clear();

            if (tList.rmList.Rows.Count > 0)
            {
                int day;
                int month = 1;
                int year;

                //populate in-memory data table holding LocalTransactions XML info
                for (int nCt = 0; nCt < this.tList.rmList.Rows.Count; nCt++)
                {
                    // DataTable.NewRow raises TableNewRow, so any defaults set there (a new GUID,
                    // placeholder text) are overwritten by the stored values below.
                    DataRow NewRow = _ItemTable.NewRow();

                    // Keeping the transaction ID is what lets ConvertTransactionsFromTable find
                    // this row again later.
                    NewRow.SetField<string>("ID", tList.rmList.Rows[nCt].Field<string>("ID"));
                    // Text1 is kept encoded in the transaction list and decoded only for the
                    // table; ConvertTransactionsFromTable encodes it again.
                    NewRow.SetField<string>("Description", DataHelper.DecodeString(tList.rmList.Rows[nCt].Field<string>("Text1")));
                    NewRow.SetField<decimal>("SaleProceeds", tList.rmList.Rows[nCt].Field<decimal>("Value1"));
                    NewRow.SetField<decimal>("SellingExpenses", tList.rmList.Rows[nCt].Field<decimal>("Value2"));
                    NewRow.SetField<decimal>("ShareAmount", tList.rmList.Rows[nCt].Field<decimal>("Value3"));
                    NewRow.SetField<int>("SaleQty", tList.rmList.Rows[nCt].Field<int>("Int1"));
                    // Percent1 holds the share percentage applied to selling expenses, e.g. 25 for
                    // a quarter share.
                    NewRow.SetField<decimal>("ShareSellingExpenses", tList.rmList.Rows[nCt].Field<decimal>("Percent1"));

                    // The Date column holds a compact yyyyMMdd string. It is the same format
                    // ConvertTransactionsFromTable and TX15Import write.
                    if (tList.rmList.Rows[nCt].Field<string>("Date") != null)
                    {
                        String sDate = tList.rmList.Rows[nCt].Field<string>("Date");
                        // An eight-character value is split 4/2/2 into year, month and day. Any
                        // other length, like a null value, falls back to today's date.
                        if (sDate.Length == 8)
                        {
                            Int32.TryParse(sDate.Substring(0, 4), out year);
                            Int32.TryParse(sDate.Substring(4, 2), out month);
                            Int32.TryParse(sDate.Substring(6, 2), out day);
                            NewRow.SetField<DateTime>("DateCreated", new DateTime(year, month, day));
                        }
                        else
                        {
                            NewRow.SetField<DateTime>("DateCreated", DateTime.Today.Date);
                        }
                    }
                    else
                    {
                        NewRow.SetField<DateTime>("DateCreated", DateTime.Today.Date);
                    }

                    // Adding the row raises RowChanged. When TableRowChanged runs with _isSet
                    // true, it recomputes ShareAmount from the copied selling expenses and share
                    // percentage.
                    _ItemTable.Rows.Add(NewRow);
                }
            }
        }

        /// <summary>
        /// Writes _ItemTable back into the transaction list after the base step. Rows are matched
        /// on ID: matches are updated in place and unmatched table rows become new transactions.
        /// Transaction rows with no matching table row are left as they are.
        /// </summary>
        protected override void ConvertTransactionsFromTable()
        {
            base.ConvertTransactionsFromTable();

            if (_ItemTable.Rows.Count > 0)
            {
                int inx = 0;
                // A linear search per table row, so the cost grows with table rows times
                // transaction rows.
                for (int nCt = 0; nCt < _ItemTable.Rows.Count; nCt++)
                {
                    // When no ID matches, the loop ends with inx equal to the row count, and the
                    // check below uses that to choose the insert branch.
                    for (inx = 0; inx < this.tList.rmList.Rows.Count; inx++)
                    {
                        if (tList.rmList.Rows[inx].Field<string>("ID") == _ItemTable.Rows[nCt].Field<string>("ID"))
                        {
                            break;
                        }
                    }
                    if (inx < this.tList.rmList.Rows.Count)
                    {
                        // Dates go back as yyyyMMdd so the eight-character parse in
                        // ConvertTransactionsToTable can read them again.
                        tList.rmList.Rows[inx].SetField<string>("Date", _ItemTable.Rows[nCt].Field<DateTime>("DateCreated").ToString("yyyyMMdd"));
                        tList.rmList.Rows[inx].SetField<string>("Text1", DataHelper.EncodeString(_ItemTable.Rows[nCt].Field<string>("Description")));
                        tList.rmList.Rows[inx].SetField<decimal>("Value1", _ItemTable.Rows[nCt].Field<decimal>("SaleProceeds"));
                        tList.rmList.Rows[inx].SetField<decimal>("Value2", _ItemTable.Rows[nCt].Field<decimal>("SellingExpenses"));
                        tList.rmList.Rows[inx].SetField<decimal>("Value3", _ItemTable.Rows[nCt].Field<decimal>("ShareAmount"));
                        tList.rmList.Rows[inx].SetField<int>("Int1", _ItemTable.Rows[nCt].Field<int>("SaleQty"));
                        tList.rmList.Rows[inx].SetField<decimal>("Percent1", _ItemTable.Rows[nCt].Field<decimal>("ShareSellingExpenses"));
                        // The Del flag is copied too, so a deletion marked in the table reaches
                        // the stored transaction.
                        tList.rmList.Rows[inx].SetField<bool>("Del", _ItemTable.Rows[nCt].Field<bool>("Del"));
                    }
                    else
                    {
                        // A new transaction row is linked to this item through ProfileDataID
                        // (_Item.ID) and to the profile through ProfileID.
                        DataRow rowNew = TransactionDataHelper.NewTransactionRow(tList.rmList);
                        rowNew.SetField<string>("ID", _ItemTable.Rows[nCt].Field<string>("ID"));
                        rowNew.SetField<string>("ProfileDataID", _Item.ID);
                        rowNew.SetField<string>("ProfileID", _ProfileID);
                        rowNew.SetField<string>("Text1", DataHelper.EncodeString(_ItemTable.Rows[nCt].Field<string>("Description")));
                        rowNew.SetField<string>("Date", _ItemTable.Rows[nCt].Field<DateTime>("DateCreated").ToString("yyyyMMdd"));
                        rowNew.SetField<decimal>("Value1", _ItemTable.Rows[nCt].Field<decimal>("SaleProceeds"));
                        rowNew.SetField<decimal>("Value2", _ItemTable.Rows[nCt].Field<decimal>("SellingExpenses"));
                        rowNew.SetField<decimal>("Value3", _ItemTable.Rows[nCt].Field<decimal>("ShareAmount"));
                        rowNew.SetField<int>("Int1", _ItemTable.Rows[nCt].Field<int>("SaleQty"));
                        rowNew.SetField<decimal>("Percent1", _ItemTable.Rows[nCt].Field<decimal>("ShareSellingExpenses"));
                        rowNew.SetField<bool>("Del", _ItemTable.Rows[nCt].Field<bool>("Del"));
                        tList.rmList.Rows.Add(rowNew);
                    }
                }
            }
        }

        /// <summary>
        /// Sets one named XML node value into a table row. Numeric values that fail to parse become
        /// 0, a date that fails to parse becomes the profile start date, and unknown node names are
        /// ignored. The row is returned so callers can chain calls.
        /// </summary>
        protected override DataRow SetRowValues(string nodeName, string nodeValue, DataRow row)
        {
            switch (nodeName)
            {
                case "ID":
                    row["ID"] = nodeValue;
                    break;
                case "DateCreated":
                    // On failure TryParse overwrites dtr, so the start-date fallback is written
                    // explicitly in the branch below.
                    DateTime dtr = _Profile.StartDate;
                    if (!DateTime.TryParse(nodeValue, out dtr))
                    {
                        row["DateCreated"] = _Profile.StartDate;
                    }
                    else
                    {
                        row["DateCreated"] = dtr;
                    }
                    break;
                case "Description":
                    // Decoding here pairs with the EncodeString calls in the XML writers, so a
                    // description survives a write and read unchanged.
                    row["Description"] = DataHelper.DecodeString(nodeValue);
                    break;
                case "SaleQty":
                    // Only whole numbers are accepted; a value such as "12.5" fails int.TryParse
                    // and the quantity becomes 0.
                    int inSale = 0;
                    if (!int.TryParse(nodeValue, out inSale))
                    {
                        row["SaleQty"] = 0;
                    }
                    else
                    {
                        row["SaleQty"] = inSale;
                    }
                    break;
                case "SaleProceeds":
                    decimal deSale = 0;
                    if (!decimal.TryParse(nodeValue, out deSale))
                    {
                        row["SaleProceeds"] = 0;
                    }
                    else
                    {
                        row["SaleProceeds"] = deSale;
                    }
                    break;
                case "ShareSellingExpenses":
                    decimal deSSE = 0;
                    if (!decimal.TryParse(nodeValue, out deSSE))
                    {
                        row["ShareSellingExpenses"] = 0;
                    }
                    else
                    {
                        row["ShareSellingExpenses"] = deSSE;
                    }
                    break;
                case "SellingExpenses":
                    decimal deSX = 0;
                    if (!decimal.TryParse(nodeValue, out deSX))
                    {
                        row["SellingExpenses"] = 0;
                    }
                    else
                    {
                        row["SellingExpenses"] = deSX;
                    }
                    break;
                case "ShareAmount":
                    decimal deShare = 0;
                    if (!decimal.TryParse(nodeValue, out deShare))
                    {
                        row["ShareAmount"] = 0;
                    }
                    else
                    {
                        row["ShareAmount"] = deShare;
                    }
                    break;
                default:
                    break;
            }

            return row;
        }

        /// <summary>
        /// Writes one table row as an Item element. The element names match the cases in
        /// SetRowValues, so the same row can be read back. DateCreated is written with the current
        /// culture's ToString and read back with DateTime.TryParse, which also uses the current
        /// culture.
        /// </summary>
        protected override void WriteLocalXMLRow(XmlTextWriter xwriter, DataRow row)
        {
            //write one row (Item element) of _ItemTable to the ItemList section of LocalTransactions
            try
            {
                xwriter.WriteStartElement("Item");
                xwriter.WriteElementString("ID", row["ID"].ToString());
                xwriter.WriteElementString("DateCreated", row["DateCreated"].ToString());
                // Description is encoded on write and decoded by SetRowValues on read.
                xwriter.WriteElementString("Description", DataHelper.EncodeString(row["Description"].ToString()));
                xwriter.WriteElementString("SaleQty", row["SaleQty"].ToString());
                xwriter.WriteElementString("SaleProceeds", row["SaleProceeds"].ToString());
                xwriter.WriteElementString("ShareSellingExpenses", row["ShareSellingExpenses"].ToString());
                xwriter.WriteElementString("SellingExpenses", row["SellingExpenses"].ToString());
                xwriter.WriteElementString("ShareAmount", row["ShareAmount"].ToString());
                xwriter.WriteEndElement();
            }
            catch (Exception ex)
            {
                // Any writer failure is rethrown as a fatal TXDataException that carries the
                // original source and message.
                throw new TXDataException(ErrorSeverity.Fatal, ex.Source, "Allowances XML compile error", ex.Message);
            }
        }

        /// <summary>
        /// Same Item layout as WriteLocalXMLRow, but on a plain XmlWriter, which is returned so
        /// several rows can be written in sequence.
        /// </summary>
        protected override XmlWriter CompileLocalXMLRow(XmlWriter xwriter, DataRow row)
        {
            try
            {
                xwriter.WriteStartElement("Item");
                xwriter.WriteElementString("ID", row["ID"].ToString());
                xwriter.WriteElementString("DateCreated", row["DateCreated"].ToString());
                xwriter.WriteElementString("Description", DataHelper.EncodeString(row["Description"].ToString()));
                xwriter.WriteElementString("SaleQty", row["SaleQty"].ToString());
                xwriter.WriteElementString("SaleProceeds", row["SaleProceeds"].ToString());
                xwriter.WriteElementString("ShareSellingExpenses", row["ShareSellingExpenses"].ToString());
                xwriter.WriteElementString("SellingExpenses", row["SellingExpenses"].ToString());
                xwriter.WriteElementString("ShareAmount", row["ShareAmount"].ToString());
                xwriter.WriteEndElement();
                return xwriter;
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.Fatal, ex.Source, "CapSaleBase XML compile error", ex.Message);
            }
        }

        /// <summary>
        /// Writes one Item per entry in the list. Each entry is cast to AssetSalesStruct by the
        /// foreach, so an entry of another type throws and ends up in the fatal wrapper below. The
        /// struct's string fields are written as they are, without parsing.
        /// </summary>
        protected override XmlWriter CompileLocalXMLStruct(XmlWriter xwriter, List<object> _List)
        {
            try
            {
                foreach (AssetSalesStruct s in _List)
                {
                    xwriter.WriteStartElement("Item");
                    // A fresh GUID is made per entry, so compiling the same list twice gives
                    // different IDs.
                    xwriter.WriteElementString("ID", System.Guid.NewGuid().ToString());
                    xwriter.WriteElementString("DateCreated", s.DateCreated);
                    xwriter.WriteElementString("Description", DataHelper.EncodeString(s.Description));
                    xwriter.WriteElementString("SaleQty", s.SaleQty);
                    xwriter.WriteElementString("SaleProceeds", s.SaleProceeds);
                    xwriter.WriteElementString("ShareSellingExpenses", s.ShareSellingExpenses);
                    xwriter.WriteElementString("SellingExpenses", s.SellingExpenses);
                    xwriter.WriteElementString("ShareAmount", s.ShareAmount);
                    xwriter.WriteEndElement();
                }
                return xwriter;
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.Fatal, ex.Source, "CapSaleBase XML compile error", ex.Message);
            }
        }

        /// <summary>
        /// Exports every table row inside one Capital_Sales element. An empty table writes nothing,
        /// not even the wrapper element.
        /// </summary>
        public void ExportLocalXML(XmlTextWriter xwriter)
        {
            try
            {
                if (_ItemTable.Rows.Count > 0)
                {
                    xwriter.WriteStartElement("Capital_Sales");
                    for (int nCt = 0; nCt < _ItemTable.Rows.Count; nCt++)
                    {
                        xwriter.WriteStartElement("Item");
                        xwriter.WriteElementString("ID", _ItemTable.Rows[nCt]["ID"].ToString());
                        // DateCreated and the numeric columns use the current culture's ToString,
                        // the same as WriteLocalXMLRow.
                        xwriter.WriteElementString("DateCreated", _ItemTable.Rows[nCt]["DateCreated"].ToString());
                        xwriter.WriteElementString("Description", DataHelper.EncodeString(_ItemTable.Rows[nCt]["Description"].ToString()));
                        xwriter.WriteElementString("SaleQty", _ItemTable.Rows[nCt]["SaleQty"].ToString());
                        xwriter.WriteElementString("SaleProceeds", _ItemTable.Rows[nCt]["SaleProceeds"].ToString());
                        xwriter.WriteElementString("ShareSellingExpenses", _ItemTable.Rows[nCt]["ShareSellingExpenses"].ToString());
                        xwriter.WriteElementString("SellingExpenses", _ItemTable.Rows[nCt]["SellingExpenses"].ToString());
                        xwriter.WriteElementString("ShareAmount", _ItemTable.Rows[nCt]["ShareAmount"].ToString());
                        xwriter.WriteEndElement();
                    }
                    xwriter.WriteEndElement();  //</Capital_Sales>
                }
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.Fatal, ex.Source, "CapSaleBase export XML compile error", ex.Message);
            }
        }

        /// <summary>
        /// Builds the typed schema that every other method reads by column name. The name strings
        /// here must match those used in the conversion, XML and PDF code.
        /// </summary>
        protected override DataTable GetEmptyTable()
        {
            DataTable EmptyTable = new DataTable("Data");
            DataColumn nwCol = new DataColumn("ID", System.Type.GetType("System.String"));
            // ID defaults to "1" and is the primary key, so a second row left on that default
            // would break uniqueness; TableNewRow gives each new row a GUID instead.
            nwCol.DefaultValue = "1";
            EmptyTable.Columns.Add(nwCol);

            nwCol = new DataColumn("Del", System.Type.GetType("System.Boolean"));
            // Del starts as false, so rows are kept unless they are marked otherwise;
            // ConvertTransactionsFromTable copies the flag back.
            nwCol.DefaultValue = false;
            EmptyTable.Columns.Add(nwCol);

            // DateCreated has no default; TableNewRow sets it to the profile start date, and the
            // conversions always supply one.
            nwCol = new DataColumn("DateCreated", typeof(DateTime));
            EmptyTable.Columns.Add(nwCol);

            nwCol = new DataColumn("Description", System.Type.GetType("System.String"));
            EmptyTable.Columns.Add(nwCol);

            nwCol = new DataColumn("SaleQty", typeof(int));
            EmptyTable.Columns.Add(nwCol);

            nwCol = new DataColumn("SaleProceeds", System.Type.GetType("System.Decimal"));
            EmptyTable.Columns.Add(nwCol);

            nwCol = new DataColumn("ShareSellingExpenses", System.Type.GetType("System.Decimal"));
            EmptyTable.Columns.Add(nwCol);

            nwCol = new DataColumn("SellingExpenses", System.Type.GetType("System.Decimal"));
            EmptyTable.Columns.Add(nwCol);

            nwCol = new DataColumn("ShareAmount", System.Type.GetType("System.Decimal"));
            EmptyTable.Columns.Add(nwCol);

            // The single-column key makes DataTable reject a duplicate ID when a row is added.
            DataColumn[] PriKey = new DataColumn[1];
            PriKey[0] = EmptyTable.Columns["ID"];
            EmptyTable.PrimaryKey = PriKey;

            SetTableHandlers(EmptyTable);

            return EmptyTable;
        }

        /// <summary>
        /// Keeps ShareAmount equal to SellingExpenses times the share percentage over 100, e.g. 400
        /// at 25 percent gives 100. It then refreshes the totals.
        /// </summary>
        protected override void TableRowChanged(Object sender, DataRowChangeEventArgs e)
        {
            DataRow row = e.Row;
            if (_isSet)
            {
                decimal nbr;
                decimal shr = 0;

                // An empty (DBNull) cell becomes "" through ToString and fails the parse, so
                // missing selling expenses count as 0.
                if (!decimal.TryParse(row["SellingExpenses"].ToString(), out nbr))
                {
                    nbr = 0;
                }

                // A missing share percentage falls back to the item's Ownership rather than 0.
                if (!decimal.TryParse(row["ShareSellingExpenses"].ToString(), out shr))
                {
                    shr = _Ownership;
                }

                // Shares above 100 percent are capped at 100 and the capped value is written back,
                // so the row shows what was actually used.
                if (shr > 100)
                {
                    shr = 100;
                    row.SetField<decimal>("ShareSellingExpenses", 100);
                }

                // Clearing _isSet before the write stops the SetField below, which raises change
                // events again, from running this recalculation a second time; the flag is
                // restored afterwards.
                _isSet = false;
                try
                {
                    row.SetField<decimal>("ShareAmount", nbr * shr / 100);
                }
                catch (Exception ex)
                {
                    throw new TXDataException(ErrorSeverity.Fatal, ex.Source, "CapSaleBase changed row error", ex.Message);
                }
                _isSet = true;
                // Marked dirty only when the recalculation ran.
                _isDirty = true;
            }
            // Totals refresh even when _isSet is false, so bulk loads still keep the cached totals
            // current.
            SetTotals();
        }

        /// <summary>
        /// Fills defaults for a row created through NewRow when _isSet is true. These are a unique
        /// GUID ID (needed by the primary key), the profile start date, a placeholder description,
        /// zero amounts, and the item's Ownership as the share percentage.
        /// </summary>
        protected override void TableNewRow(Object sender, DataTableNewRowEventArgs e)
        {
            DataRow row = e.Row;
            if (_isSet)
            {
                try
                {
                    row.SetField<string>("ID", System.Guid.NewGuid().ToString());
                    row.SetField<DateTime>("DateCreated", _Profile.StartDate);
                    row.SetField<string>("Description", "[Enter Description]");
                    row.SetField<int>("SaleQty", 0);
                    row.SetField<int>("SaleProceeds", 0);
                    row.SetField<decimal>("ShareSellingExpenses", _Ownership);
                    row.SetField<int>("SellingExpenses", 0);
                    row.SetField<int>("ShareAmount", 0);
                }
                catch (Exception ex)
                {
                    throw new TXDataException(ErrorSeverity.Fatal, ex.Source, "CapSaleBase new row error", ex.Message);
                }
            }
            // The new row is still detached here, so these totals cover only the rows already in
            // the table.
            SetTotals();
        }

        /// <summary>
        /// Any column edit made while _isSet is true marks the item dirty and refreshes the totals.
        /// </summary>
        protected override void TableColumnChanged(Object sender, DataColumnChangeEventArgs e)
        {
            if (_isSet)
            {
                _isDirty = true;
                SetTotals();
            }
        }

        /// <summary>
        /// Public entry point to SetTotals, e.g. before PrintToPdf reads the cached totals.
        /// </summary>
        public void DoTotals()
        {
            SetTotals();
        }

        /// <summary>
        /// Zeroes all six totals and sums the four columns over every row, counting DBNull or
        /// unparsable cells as 0. It writes the backing fields, so it never sets _isDirty.
        /// </summary>
        protected override void SetTotals()
        {
            _TotalSaleProceeds = 0;
            _TotalSellingExpense = 0;
            _TotalShareAmount = 0;
            _TotalSaleQty = 0;
            _TotalShareSaleQty = 0;
            _TotalShareSaleProceeds = 0;

            decimal nbr = 0;
            int units = 0;

            for (int nCt = 0; nCt < this._ItemTable.Rows.Count; nCt++)
            {
                // Parsing the cell's string form covers DBNull as well as typed values.
                if (!int.TryParse(_ItemTable.Rows[nCt]["SaleQty"].ToString(), out units))
                {
                    units = 0;
                }
                _TotalSaleQty += units;

                if (!decimal.TryParse(_ItemTable.Rows[nCt]["SaleProceeds"].ToString(), out nbr))
                {
                    nbr = 0;
                }
                _TotalSaleProceeds += nbr;

                if (!decimal.TryParse(_ItemTable.Rows[nCt]["SellingExpenses"].ToString(), out nbr))
                {
                    nbr = 0;
                }
                _TotalSellingExpense += nbr;

                if (!decimal.TryParse(_ItemTable.Rows[nCt]["ShareAmount"].ToString(), out nbr))
                {
                    nbr = 0;
                }
                _TotalShareAmount += nbr;

                // The share totals are recomputed on every pass, so after the last row they
                // reflect the full sums; with no rows they remain 0.
                _TotalShareSaleQty = _TotalSaleQty * _Ownership / 100;
                _TotalShareSaleProceeds = _TotalSaleProceeds * _Ownership / 100;
            }
        }

        /// <summary>
        /// Reads one item from a TX15 XML fragment into a new transaction row, mapping lowercase
        /// element names to the generic columns. It then derives the share amount, assigns IDs and
        /// appends the row to rmList. It returns true unless an exception occurs.
        /// </summary>
        public bool TX15Import(XmlReader xr)
        {
            decimal dShare = 0;
            decimal dSellingExp = 0;
            decimal dProceeds = 0;
            decimal dShareExp = 0;

            int sQty = 0;

            try
            {
                // With a null reader nothing is added, and the method still returns true.
                if (xr != null)
                {
                    DataRow NewRow = TransactionDataHelper.NewTransactionRow(this.tList.rmList);

                    // ReadElementContentAsString already moves the reader to the next node. When
                    // that node is an element it is handled without another Read, which would
                    // otherwise skip it.
                    while (xr.NodeType == XmlNodeType.Element || xr.Read())
                    {
                        if (xr.NodeType == XmlNodeType.Element)
                        {
                            switch (xr.Name)
                            {
                                case "date":
                                    string sDate = xr.ReadElementContentAsString();
                                    // Only a ten-character value is parsed, using
                                    // DateTime.TryParse with the current culture. Any other length
                                    // or a failed parse stores the profile start date.
                                    if (sDate.Length == 10)
                                    {
                                        DateTime dt;
                                        if (DateTime.TryParse(sDate, out dt))
                                        {
                                            NewRow.SetField<string>("Date", dt.ToString("yyyyMMdd"));
                                        }
                                        else
                                        {
                                            NewRow.SetField<string>("Date", _Profile.StartDate.ToString("yyyyMMdd"));
                                        }
                                    }
                                    else
                                    {
                                        NewRow.SetField<string>("Date", _Profile.StartDate.ToString("yyyyMMdd"));
                                    }
                                    break;
                                case "description":
                                    string sDesc = xr.ReadElementContentAsString();
                                    NewRow.SetField<string>("Text1", sDesc);
                                    break;
                                case "share_percentage_selling_expenses":
                                    string sShExp = xr.ReadElementContentAsString();
                                    dShare = 0;
                                    if (decimal.TryParse(sShExp, out dShare))
                                    {
                                        NewRow.SetField<decimal>("Percent1", dShare);
                                    }
                                    else
                                    {
                                        NewRow.SetField<decimal>("Percent1", 0);
                                    }
                                    break;
                                case "sale_proceeds":
                                    string sProceeds = xr.ReadElementContentAsString();
                                    dProceeds = 0;
                                    if (decimal.TryParse(sProceeds, out dProceeds))
                                    {
                                        NewRow.SetField<decimal>("Value1", dProceeds);
                                    }
                                    else
                                    {
                                        NewRow.SetField<decimal>("Value1", 0);
                                    }
                                    break;
                                case "selling_expenses":
                                    string sSEx = xr.ReadElementContentAsString();
                                    dSellingExp = 0;
                                    if (decimal.TryParse(sSEx, out dSellingExp))
                                    {
                                        NewRow.SetField<decimal>("Value2", dSellingExp);
                                    }
                                    else
                                    {
                                        NewRow.SetField<decimal>("Value2", 0);
                                    }
                                    break;
                                case "sale_qty":
                                    string sSQty = xr.ReadElementContentAsString();
                                    sQty = 0;
                                    if (int.TryParse(sSQty, out sQty))
                                    {
                                        // The quantity is written to Int1; a value that does not
                                        // parse as a whole number stores 0.
                                        NewRow.SetField<decimal>("Int1", sQty);
                                    }
                                    else
                                    {
                                        NewRow.SetField<decimal>("Int1", 0);
                                    }
                                    break;
                                default:
                                    // An unknown element is stepped into, not skipped, so its
                                    // child elements are still checked against the names above.
                                    xr.Read();
                                    break;
                            }
                        }
                    }
                    // Uses the last parsed selling expenses and share, e.g. 400 at 25 percent
                    // gives 100. If the share element is missing, dShare stays 0 and so does the
                    // share amount.
                    dShareExp = dSellingExp * dShare / 100;
                    NewRow.SetField<decimal>("Value3", dShareExp);

                    // A new GUID means importing the same fragment twice adds two separate
                    // transactions.
                    NewRow.SetField<string>("ID", System.Guid.NewGuid().ToString());
                    NewRow.SetField<string>("ProfileID", _ProfileID);
                    NewRow.SetField<string>("ProfileDataID", _Item.ID);

                    // Only rmList receives the row; _ItemTable and the totals catch up once
                    // ConvertTransactionsToTable and SetTotals run.
                    tList.rmList.Rows.Add(NewRow);

                    this._isDirty = true;
                }
            }
            catch (Exception ex)
            {
                // Any failure during the read, parse or insert is rethrown as a fatal
                // TXDataException that keeps the original source and message.
                throw new TXDataException(ErrorSeverity.Fatal, ex.Source, "PropertyIncome import argument null error", ex.Message);
            }
            return true;
        }

        /// <summary>
        /// Adds a bold heading and a seven-column table to the given section. The table has a
        /// heading row, one row per item, a Total row and a Share row. The totals come from the
        /// cached fields, so SetTotals must have run after the last change.
        /// </summary>
        public void PrintToPdf(Section sectEmp)
        {
            Paragraph pHeader = sectEmp.AddParagraph();
            pHeader.AddFormattedText("Capital Sales", TextFormat.Bold).Font.Size = 12;
            pHeader.AddLineBreak();

            Table tableCap = sectEmp.AddTable();
            tableCap.Style = "Table";
            tableCap.Borders.Color = PDFSetStyles.TableBorder;
            tableCap.Borders.Width = 0.25;
            tableCap.Borders.Left.Width = 0.5;
            tableCap.Borders.Right.Width = 0.5;
            tableCap.Rows.LeftIndent = 0;

            // Seven columns, 2.5 cm, 4 cm and five of 3.5 cm, 24 cm in all. Each data and total
            // row below fills cells 0 to 6 in this order.
            Column clm = tableCap.AddColumn("2.5cm");
            clm.Format.Alignment = ParagraphAlignment.Right;

            clm = tableCap.AddColumn("4cm");
            clm.Format.Alignment = ParagraphAlignment.Right;

            clm = tableCap.AddColumn("3.5cm");
            clm.Format.Alignment = ParagraphAlignment.Right;

            clm = tableCap.AddColumn("3.5cm");
            clm.Format.Alignment = ParagraphAlignment.Right;

            clm = tableCap.AddColumn("3.5cm");
            clm.Format.Alignment = ParagraphAlignment.Right;

            clm = tableCap.AddColumn("3.5cm");
            clm.Format.Alignment = ParagraphAlignment.Right;

            clm = tableCap.AddColumn("3.5cm");
            clm.Format.Alignment = ParagraphAlignment.Right;

            Row rwHeading = tableCap.AddRow();
            // HeadingFormat makes MigraDoc repeat this row at the top of each page the table
            // spans.
            rwHeading.HeadingFormat = true;
            rwHeading.Format.Alignment = ParagraphAlignment.Center;
            rwHeading.Format.Font.Bold = true;
            rwHeading.Format.Font.Size = 10;
            rwHeading.Shading.Color = PDFSetStyles.TableBlue;

            rwHeading.Cells[0].AddParagraph("Date");
            rwHeading.Cells[0].Format.Alignment = ParagraphAlignment.Left;
            rwHeading.Cells[0].VerticalAlignment = VerticalAlignment.Bottom;
            rwHeading.Cells[0].Format.Font.Bold = true;

            rwHeading.Cells[1].AddParagraph("Description");
            rwHeading.Cells[1].Format.Alignment = ParagraphAlignment.Left;
            rwHeading.Cells[1].VerticalAlignment = VerticalAlignment.Bottom;
            rwHeading.Cells[1].Format.Font.Bold = true;

            rwHeading.Cells[2].AddParagraph("Sale Quantity");
            rwHeading.Cells[2].Format.Alignment = ParagraphAlignment.Right;
            rwHeading.Cells[2].VerticalAlignment = VerticalAlignment.Bottom;
            rwHeading.Cells[2].Format.Font.Bold = true;

            rwHeading.Cells[3].AddParagraph("Sales Proceeds");
            rwHeading.Cells[3].Format.Alignment = ParagraphAlignment.Right;
            rwHeading.Cells[3].VerticalAlignment = VerticalAlignment.Bottom;
            rwHeading.Cells[3].Format.Font.Bold = true;

            rwHeading.Cells[4].AddParagraph("Share of Selling Expenses");
            rwHeading.Cells[4].Format.Alignment = ParagraphAlignment.Right;
            rwHeading.Cells[4].VerticalAlignment = VerticalAlignment.Bottom;
            rwHeading.Cells[4].Format.Font.Bold = true;

            rwHeading.Cells[5].AddParagraph("Selling Expenses");
            rwHeading.Cells[5].Format.Alignment = ParagraphAlignment.Right;
            rwHeading.Cells[5].VerticalAlignment = VerticalAlignment.Bottom;
            rwHeading.Cells[5].Format.Font.Bold = true;

            rwHeading.Cells[6].AddParagraph("Share amount");
            rwHeading.Cells[6].Format.Alignment = ParagraphAlignment.Right;
            rwHeading.Cells[6].VerticalAlignment = VerticalAlignment.Bottom;
            rwHeading.Cells[6].Format.Font.Bold = true;
                        
            tableCap.SetEdge(0, 0, 2, 0, Edge.Box, BorderStyle.Single, 0.75);

            if (this._ItemTable.Rows.Count > 0)
            {
                for (int nCnt = 0; nCnt < _ItemTable.Rows.Count; nCnt++)
                {
                    // Field<T> with a non-nullable type requires each of these cells to hold a
                    // value; a DBNull cell throws.
                    DateTime dtCreate = _ItemTable.Rows[nCnt].Field<DateTime>("DateCreated");
                    int units = _ItemTable.Rows[nCnt].Field<int>("SaleQty");
                    decimal proceeds = _ItemTable.Rows[nCnt].Field<decimal>("SaleProceeds");
                    decimal shareExp = _ItemTable.Rows[nCnt].Field<decimal>("ShareSellingExpenses");
                    decimal sellingExp = _ItemTable.Rows[nCnt].Field<decimal>("SellingExpenses");
                    decimal shareAmt = _ItemTable.Rows[nCnt].Field<decimal>("ShareAmount");
                                        
                    Row rwItem = tableCap.AddRow();
                    rwItem.Format.Font.Size = 10;
                    rwItem.Format.Font.Bold = false;
                    rwItem.TopPadding = 1.5;

                    rwItem.Cells[0].Shading.Color = PDFSetStyles.TableGray;
                    rwItem.Cells[0].VerticalAlignment = VerticalAlignment.Center;
                    // The date is shown in the current culture's short date format.
                    rwItem.Cells[0].AddParagraph(dtCreate.ToShortDateString());

                    rwItem.Cells[1].Format.Alignment = ParagraphAlignment.Left;
                    rwItem.Cells[1].AddParagraph(DataHelper.DecodeString(_ItemTable.Rows[nCnt]["Description"].ToString()));

                    rwItem.Cells[2].Format.Alignment = ParagraphAlignment.Right;
                    rwItem.Cells[2].Shading.Color = PDFSetStyles.TableGray;
                    // Quantities use N0, money columns N2, and the share percentage N4 to keep its
                    // finer precision.
                    rwItem.Cells[2].AddParagraph((units).ToString("N0"));

                    rwItem.Cells[3].Format.Alignment = ParagraphAlignment.Right;
                    rwItem.Cells[3].Shading.Color = PDFSetStyles.TableGray;
                    rwItem.Cells[3].AddParagraph((proceeds).ToString("N2"));

                    rwItem.Cells[4].Format.Alignment = ParagraphAlignment.Right;
                    rwItem.Cells[4].AddParagraph((shareExp).ToString("N4"));
                    rwItem.Cells[4].Shading.Color = PDFSetStyles.TableGray;

                    rwItem.Cells[5].Format.Alignment = ParagraphAlignment.Right;
                    rwItem.Cells[5].Shading.Color = PDFSetStyles.TableGray;
                    rwItem.Cells[5].AddParagraph((sellingExp).ToString("N2"));

                    rwItem.Cells[6].Format.Alignment = ParagraphAlignment.Right;
                    rwItem.Cells[6].Shading.Color = PDFSetStyles.TableGray;
                    rwItem.Cells[6].AddParagraph((shareAmt).ToString("N2"));
                }
            }

            // The Total row leaves the Description and share percentage cells empty, because those
            // have no sum.
            Row rw = tableCap.AddRow();
            rw.TopPadding = 1.5;
            rw.Format.Font.Size = 10;
            rw.Format.Font.Bold = true;
            rw.Cells[0].Shading.Color = PDFSetStyles.TableGray;
            rw.Cells[0].VerticalAlignment = VerticalAlignment.Center;
            rw.Cells[0].Format.Alignment = ParagraphAlignment.Left;
            rw.Cells[0].AddParagraph("Total");

            rw.Cells[1].Format.Alignment = ParagraphAlignment.Left;
            rw.Cells[1].Shading.Color = PDFSetStyles.TableGray;
            rw.Cells[1].AddParagraph("");

            rw.Cells[2].Shading.Color = PDFSetStyles.TableGray;
            rw.Cells[2].AddParagraph(this._TotalSaleQty.ToString("N0"));
            rw.Cells[2].Format.Alignment = ParagraphAlignment.Right;

            rw.Cells[3].Shading.Color = PDFSetStyles.TableGray;
            rw.Cells[3].AddParagraph(this._TotalSaleProceeds.ToString("N2"));
            rw.Cells[3].Format.Alignment = ParagraphAlignment.Right;

            rw.Cells[4].Format.Alignment = ParagraphAlignment.Left;
            rw.Cells[4].Shading.Color = PDFSetStyles.TableGray;
            rw.Cells[4].AddParagraph("");

            rw.Cells[5].Shading.Color = PDFSetStyles.TableGray;
            rw.Cells[5].AddParagraph(this._TotalSellingExpense.ToString("N2"));
            rw.Cells[5].Format.Alignment = ParagraphAlignment.Right;

            rw.Cells[6].Shading.Color = PDFSetStyles.TableGray;
            rw.Cells[6].AddParagraph(this._TotalShareAmount.ToString("N2"));
            rw.Cells[6].Format.Alignment = ParagraphAlignment.Right;

            // The Share row shows the quantity and proceeds totals scaled by Ownership; the
            // expense columns are left blank.
            rw = tableCap.AddRow();
            rw.TopPadding = 1.5;
            rw.Format.Font.Size = 10;
            rw.Format.Font.Bold = true;
            rw.Cells[0].Shading.Color = PDFSetStyles.TableGray;
            rw.Cells[0].VerticalAlignment = VerticalAlignment.Center;
            rw.Cells[0].Format.Alignment = ParagraphAlignment.Left;
            rw.Cells[0].AddParagraph("Share");

            rw.Cells[1].Format.Alignment = ParagraphAlignment.Left;
            rw.Cells[1].Shading.Color = PDFSetStyles.TableGray;
            rw.Cells[1].AddParagraph("");

            rw.Cells[2].Shading.Color = PDFSetStyles.TableGray;
            rw.Cells[2].AddParagraph(this._TotalShareSaleQty.ToString("N0"));
            rw.Cells[2].Format.Alignment = ParagraphAlignment.Right;

            rw.Cells[3].Shading.Color = PDFSetStyles.TableGray;
            rw.Cells[3].AddParagraph(this._TotalShareSaleProceeds.ToString("N2"));
            rw.Cells[3].Format.Alignment = ParagraphAlignment.Right;

            rw.Cells[4].Format.Alignment = ParagraphAlignment.Left;
            rw.Cells[4].Shading.Color = PDFSetStyles.TableGray;
            rw.Cells[4].AddParagraph("");

            rw.Cells[5].Shading.Color = PDFSetStyles.TableGray;
            rw.Cells[5].AddParagraph("");
            rw.Cells[5].Format.Alignment = ParagraphAlignment.Right;

            rw.Cells[6].Shading.Color = PDFSetStyles.TableGray;
            rw.Cells[6].AddParagraph("");
            rw.Cells[6].Format.Alignment = ParagraphAlignment.Right;

            // An empty paragraph after the table keeps it apart from whatever is added to the
            // section next.
            sectEmp.AddParagraph("");
        }

        #endregion
    }
}
