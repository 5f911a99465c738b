/*
 * Keeps a list of capital cost items, each with an opening, addition, reduction and closing
 * quantity and cost, and moves that list between three shapes. The shapes are generic transaction
 * rows in tList.rmList (ID, Date, Text1, Value1–4, Int1–4, Del), the typed DataTable built by
 * GetEmptyTable, and flat Item XML elements. ConvertTransactionsToTable fills the typed table from
 * the transaction rows, and ConvertTransactionsFromTable writes edits back by matching rows on ID.
 * Row events recompute each row's closing figures as opening plus addition minus reduction, and
 * SetTotals sums the columns and scales the sums by the Ownership percentage into the share
 * fields. TX15Import appends one transaction row built from an XML fragment, and PrintToPdf
 * renders the rows, totals and shares as a MigraDoc table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml;

using GalvaRo.Framework.Library;

namespace Selsarix
{
    using MigraDoc = MigraDocCore;
    /// <summary>
    /// Workpaper item whose typed rows live in _ItemTable and whose stored form lives in
    /// tList.rmList, both reached through TableItemBase fields. The total and share fields below
    /// are caches: SetTotals recalculates them from _ItemTable, so they are only current after
    /// SetTotals has run.
    /// </summary>
    class CapitalCostBase : TableItemBase
    {
        /// <summary>
        /// Column sums over every row of _ItemTable, reset to zero and rebuilt by each SetTotals
        /// call. Quantities are summed as int and costs as decimal.
        /// </summary>
        private int _TotalOpeningQty;
        private decimal _TotalOpeningCost;

        private int _TotalAdditionQty;
        private decimal _TotalAdditionCost;

        private int _TotalReductionQty;
        private decimal _TotalReductionCost;

        private int _TotalClosingQty;
        private decimal _TotalClosingCost;

        /// <summary>
        /// Percentage that turns totals into shares: share = total × Ownership / 100. The default
        /// of 100 makes every share equal its total until a caller changes it.
        /// </summary>
        private decimal _Ownership = 100.00m;

        /// <summary>
        /// Share quantities are decimal rather than int because a percentage of a whole quantity
        /// can be fractional. For example, 7 items at 50 percent gives 3.5.
        /// </summary>
        private decimal _ShareOpeningQty;
        private decimal _ShareOpeningCost;

        private decimal _ShareAdditionQty;
        private decimal _ShareAdditionCost;

        private decimal _ShareReductionQty;
        private decimal _ShareReductionCost;

        private decimal _ShareClosingQty;
        private decimal _ShareClosingCost;

        #region Properties

        /// <summary>
        /// Setting any total or share property stores the value and marks the item dirty, but the
        /// next SetTotals call overwrites it with a figure recomputed from the rows. A value
        /// written here therefore lasts only until the table changes or DoTotals is called.
        /// </summary>
        public int TotalOpeningQty
        {
            get { return _TotalOpeningQty; }
            set { _TotalOpeningQty = value; _isDirty = true; }
        }

        public decimal TotalOpeningCost
        {
            get { return _TotalOpeningCost; }
            set { _TotalOpeningCost = value; _isDirty = true; }
        }

        public int TotalAdditionQty
        {
            get { return _TotalAdditionQty; }
            set { _TotalAdditionQty = value; _isDirty = true; }
        }

        public decimal TotalAdditionCost
        {
            get { return _TotalAdditionCost; }
            set { _TotalAdditionCost = value; _isDirty = true; }
        }

        public int TotalReductionQty
        {
            get { return _TotalReductionQty; }
            set { _TotalReductionQty = value; _isDirty = true; }
        }

        public decimal TotalReductionCost
        {
            get { return _TotalReductionCost; }
            set { _TotalReductionCost = value; _isDirty = true; }
        }

        public int TotalClosingQty
        {
            get { return _TotalClosingQty; }
            set { _TotalClosingQty = value; _isDirty = true; }
        }

        public decimal TotalClosingCost
        {
            get { return _TotalClosingCost; }
            set { _TotalClosingCost = value; _isDirty = true; }
        }

        /// <summary>
        /// The TotalShare* properties expose the _Share* fields, so they hold the Ownership-scaled
        /// figures, not the plain sums.
        /// </summary>
        public decimal TotalShareOpeningQty
        {
            get { return _ShareOpeningQty; }
            set { _ShareOpeningQty = value; _isDirty = true; }
        }

        public decimal TotalShareOpeningCost
        {
            get { return _ShareOpeningCost; }
            set { _ShareOpeningCost = value; _isDirty = true; }
        }

        public decimal TotalShareAdditionQty
        {
            get { return _ShareAdditionQty; }
            set { _ShareAdditionQty = value; _isDirty = true; }
        }

        public decimal TotalShareAdditionCost
        {
            get { return _ShareAdditionCost; }
            set { _ShareAdditionCost = value; _isDirty = true; }
        }

        public decimal TotalShareReductionQty
        {
            get { return _ShareReductionQty; }
            set { _ShareReductionQty = value; _isDirty = true; }
        }

        public decimal TotalShareReductionCost
        {
            get { return _ShareReductionCost; }
            set { _ShareReductionCost = value; _isDirty = true; }
        }

        public decimal TotalShareClosingQty
        {
            get { return _ShareClosingQty; }
            set { _ShareClosingQty = value; _isDirty = true; }
        }

        public decimal TotalShareClosingCost
        {
            get { return _ShareClosingCost; }
            set { _ShareClosingCost = value; _isDirty = true; }
        }

        /// <summary>
        /// Changing Ownership does not recompute the shares by itself. Callers must run DoTotals
        /// (or let a row event run SetTotals) before reading the share properties or printing.
        /// </summary>
        public decimal Ownership
        {
            get { return _Ownership; }
            set { _Ownership = value; _isDirty = true; }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// The two shorter constructors leave _WorkpaperType as the base class sets it. GetData
        /// replaces it with "Capital Cost" only when it is an empty string.
        /// </summary>
        public CapitalCostBase(string strProfileID)
            : base(strProfileID)
        {
        }

        public CapitalCostBase(string strProfileID, string strDisplayName)
            : base(strProfileID, strDisplayName)
        {
        }

        /// <summary>
        /// Only this overload sets the workpaper type. The display name still comes from
        /// strDisplayName, and GetData falls back to the workpaper type only when the display name
        /// is empty.
        /// </summary>
        public CapitalCostBase(string strProfileID, string strDisplayName, string strWorkpaperType)
            : base(strProfileID, strDisplayName)
        {
            this._WorkpaperType = strWorkpaperType;
        }
        #endregion  

        /// <summary>
        /// Loads the item through the base class, fills in default names, and refreshes the cached
        /// totals so the properties are valid as soon as loading returns.
        /// </summary>
        public override void GetData()
        {
            // The default workpaper type is set before base.GetData runs, so the base loading
            // already sees the final value.
            if (this._WorkpaperType == "")
            {
                this._WorkpaperType = "Capital Cost";
            }

            // Any failure in the base load is rethrown as a TXDataException with unexpected
            // severity that carries the source and message of the original error. Nothing after
            // this block runs in that case.
            try
            {
                base.GetData();
            }
            catch (Exception exc)
            {
                throw new TXDataException(ErrorSeverity.UnExpected, exc.Source,
                "CapCostBase getdata error", exc.Message);
            }

            // The display name defaults to the workpaper type only after loading, so a name
            // supplied by the loaded data or the constructor takes precedence.
            if (this._DisplayName == "")
            {
                this._DisplayName = this._WorkpaperType;
            }

            // Totals are recalculated last, so they reflect whatever rows the base load left in
            // _ItemTable.
            this.SetTotals();
        }

        /// <summary>
        /// Rebuilds _ItemTable from scratch out of tList.rmList, mapping Text1 to Description,
        /// Value1–4 to the four costs, Int1–4 to the four quantities, and the Date string to
        /// DateCreated. The table is cleared first, so repeated calls never duplicate rows.
        /// </summary>
        protected override void ConvertTransactionsToTable()
        {
            this._ItemTable.Clear();
            if (tList.rmList.Rows.Count > 0)
            {
                // j, k and n receive the year, month and day parsed from the Date string. The
                // initial 1 given to j is overwritten by TryParse before use.
                int i, k, n, j = 1;
                for (i = 0; i < tList.rmList.Rows.Count; i++)
                {
                    // NewRow raises the table's new-row event. If TableNewRow runs with _isSet
                    // true, its defaults (a fresh GUID ID and placeholder text) are overwritten
                    // immediately by the stored values below.
                    DataRow row = this._ItemTable.NewRow();
                    row.SetField("ID", tList.rmList.Rows[i].Field<string>("ID"));
                    // Text1 is held in stored form and decoded here for display. Every writer back
                    // to Text1 in ConvertTransactionsFromTable applies EncodeString, so the pair
                    // round-trips.
                    row.SetField("Description", tList.rmList.Rows[i].Field<string>("Text1").DecodeString());
                    row.SetField("OpeningCost", tList.rmList.Rows[i].Field<decimal>("Value1"));
                    row.SetField("AdditionCost", tList.rmList.Rows[i].Field<decimal>("Value2"));
                    row.SetField("ReductionCost", tList.rmList.Rows[i].Field<decimal>("Value3"));
                    row.SetField("ClosingCost", tList.rmList.Rows[i].Field<decimal>("Value4"));
                    row.SetField("OpeningQty", tList.rmList.Rows[i].Field<int>("Int1"));
                    row.SetField("AdditionQty", tList.rmList.Rows[i].Field<int>("Int2"));
                    row.SetField("ReductionQty", tList.rmList.Rows[i].Field<int>("Int3"));
                    row.SetField("ClosingQty", tList.rmList.Rows[i].Field<int>("Int4"));
                    // Date is stored as an eight-character yyyyMMdd string. Characters 0–3 are the
                    // year, 4–5 the month and 6–7 the day.
                    if (tList.rmList.Rows[i].Field<string>("Date") != null)
                    {
                        string strDate = tList.rmList.Rows[i].Field<string>("Date");
                        // Only an eight-character string is split into parts. A null or
                        // differently sized value falls back to today's date rather than leaving
                        // DateCreated empty.
                        if (strDate.Length == 8)
                        {
                            int.TryParse(strDate.Substring(0, 4), out j);
                            int.TryParse(strDate.Substring(4, 2), out k);
                            int.TryParse(strDate.Substring(6, 2), out n);
                            // The three parts are passed straight to the DateTime constructor, so
                            // the stored string must describe a real calendar day for this line to
                            // succeed.
                            row.SetField("DateCreated", new DateTime(j, k, n));
                        }
                        else
                        {
                            row.SetField("DateCreated", DateTime.Today.Date);
                        }
                    }
                    else
                    {
                        row.SetField("DateCreated", DateTime.Today.Date);
                    }
                    // Adding the row raises RowChanged. When TableRowChanged runs with _isSet
                    // true, it replaces the loaded ClosingQty and ClosingCost with opening +
                    // addition − reduction and runs SetTotals.
                    this._ItemTable.Rows.Add(row);
                }
            }
        }

        /// <summary>
        /// Writes every row of _ItemTable back into tList.rmList after the base class has done its
        /// own conversion. A row whose ID already exists in rmList is updated in place, and any
        /// other row is appended as a new transaction row.
        /// </summary>
        protected override void ConvertTransactionsFromTable()
        {
            base.ConvertTransactionsFromTable();
            int i = 0;
            // An empty item table leaves rmList exactly as the base call left it, with no rows
            // updated or added.
            if (_ItemTable.Rows.Count > 0)
            {
                for (int j = 0; j < _ItemTable.Rows.Count; j++)
                {
                    // i is reset for each item row because it doubles as the search cursor and the
                    // found index. When the loop ends without a break, i equals rmList.Rows.Count,
                    // which the test below reads as "not found".
                    i = 0;
                    // The search is a linear scan by ID, so the cost grows with both tables. For
                    // example, 3 item rows against 3 transaction rows take up to 9 comparisons. If
                    // rmList holds duplicate IDs, only the first one is updated.
                    for (; i < tList.rmList.Rows.Count; i++)
                    {
                        if (tList.rmList.Rows[i].Field<string>("ID") == _ItemTable.Rows[j].Field<string>("ID"))
                        {
                            break;
                        }
                    }
                    if (i < tList.rmList.Rows.Count)
                    {
                        // row exists, update it.
                        tList.rmList.Rows[i].SetField("Date", _ItemTable.Rows[j].Field<DateTime>("DateCreated").ToString("yyyyMMdd"));
                        tList.rmList.Rows[i].SetField("Text1", _ItemTable.Rows[j].Field<String>("Description").EncodeString());
                        tList.rmList.Rows[i].SetField("Value1", _ItemTable.Rows[j].Field<decimal>("OpeningCost"));
                        tList.rmList.Rows[i].SetField("Value2", _ItemTable.Rows[j].Field<decimal>("AdditionCost"));
                        tList.rmList.Rows[i].SetField("Value3", _ItemTable.Rows[j].Field<decimal>("ReductionCost"));
                        tList.rmList.Rows[i].SetField("Value4", _ItemTable.Rows[j].Field<decimal>("ClosingCost"));
                        tList.rmList.Rows[i].SetField("Int1", _ItemTable.Rows[j].Field<int>("OpeningQty"));
                        tList.rmList.Rows[i].SetField("Int2", _ItemTable.Rows[j].Field<int>("AdditionQty"));
                        tList.rmList.Rows[i].SetField("Int3", _ItemTable.Rows[j].Field<int>("ReductionQty"));
                        tList.rmList.Rows[i].SetField("Int4", _ItemTable.Rows[j].Field<int>("ClosingQty"));
                        // Deletion is carried as the Del flag rather than by removing the
                        // transaction row, so rows marked deleted in the grid stay in rmList with
                        // Del set.
                        tList.rmList.Rows[i].SetField("Del", _ItemTable.Rows[j].Field<bool>("Del"));
                    }
                    else
                    {
                        // new row. add a new transaction row.
                        DataRow row = TransactionDataHelper.NewTransactionRow(tList.rmList);
                        row.SetField("ID", _ItemTable.Rows[j].Field<String>("ID"));
                        // ProfileDataID and ProfileID tie the new transaction row to this item and
                        // its profile. These two fields are set only when a row is added, not when
                        // one is updated.
                        row.SetField("ProfileDataID", this._Item.ID);
                        row.SetField("ProfileID", this._ProfileID);
                        row.SetField("Text1", _ItemTable.Rows[j].Field<String>("Description").EncodeString());
                        row.SetField("Date", _ItemTable.Rows[j].Field<DateTime>("DateCreated").ToString("yyyyMMdd"));
                        row.SetField("Value1", _ItemTable.Rows[j].Field<decimal>("OpeningCost"));
                        row.SetField("Value2", _ItemTable.Rows[j].Field<decimal>("AdditionCost"));
                        row.SetField("Value3", _ItemTable.Rows[j].Field<decimal>("ReductionCost"));
                        row.SetField("Value4", _ItemTable.Rows[j].Field<decimal>("ClosingCost"));
                        row.SetField("Int1", _ItemTable.Rows[j].Field<int>("OpeningQty"));
                        row.SetField("Int2", _ItemTable.Rows[j].Field<int>("AdditionQty"));
                        row.SetField("Int3", _ItemTable.Rows[j].Field<int>("ReductionQty"));
                        row.SetField("Int4", _ItemTable.Rows[j].Field<int>("ClosingQty"));
                        row.SetField("Del", _ItemTable.Rows[j].Field<bool>("Del"));
                        // The row only becomes part of rmList here, after every field has been
                        // filled from the item row.
                        tList.rmList.Rows.Add(row);
                    }
                }
            }
        }

        /// <summary>
        /// Applies one XML element (name and text) to a typed row while the base class reads local
        /// XML. It accepts the element names that the Compile/Write methods produce and ignores any
        /// other name, including Del, which then keeps its column default.
        /// </summary>
        protected override DataRow SetRowValues(String nodeName, String nodeValue, DataRow row)
        {
            DateTime dateValue;
            int intVal;
            decimal decimalVal;
            switch (nodeName)
            {
                case "ID":
                    row["ID"] = nodeValue;
                    break;
                case "DateCreated":
                    // The Today value is only a placeholder, because TryParse always assigns
                    // dateValue. When parsing fails, the profile's StartDate is used, not today's
                    // date.
                    dateValue = DateTime.Today.Date;
                    // DateCreated is written by the XML methods with DateTime.ToString() in the
                    // current culture, and DateTime.TryParse reads it back under the current
                    // culture, so the round trip depends on both running with the same culture
                    // settings.
                    if (DateTime.TryParse(nodeValue, out dateValue))
                    {
                        row["DateCreated"] = dateValue;
                    }
                    else
                    {
                        row["DateCreated"] = this._Profile.StartDate;
                    }
                    break;
                case "Description":
                    // Descriptions are stored encoded in XML (the writers call EncodeString) and
                    // are decoded here, so the typed row holds plain text.
                    row["Description"] = nodeValue.DecodeString();
                    break;
                case "OpeningQty":
                    // Each quantity that is not a valid int, such as empty text, a decimal point
                    // or a value beyond the int range, is stored as 0 instead of failing the whole
                    // load.
                    intVal = 0;
                    if (int.TryParse(nodeValue, out intVal))
                    {
                        row["OpeningQty"] = intVal;
                    }
                    else
                    {
                        row["OpeningQty"] = 0;
                    }
                    break;
                case "OpeningCost":
                    // Costs follow the same rule as quantities: text that decimal.TryParse rejects
                    // becomes 0.
                    decimalVal = new decimal(0);
                    if (decimal.TryParse(nodeValue, out decimalVal))
                    {
                        row["OpeningCost"] = decimalVal;
                    }
                    else
                    {
                        row["OpeningCost"] = 0;
                    }
                    break;
                case "AdditionQty":
                    intVal = 0;
                    if (int.TryParse(nodeValue, out intVal))
                    {
                        row["AdditionQty"] = intVal;
                    }
                    else
                    {
                        row["AdditionQty"] = 0;
                    }
                    break;
                case "AdditionCost":
                    decimalVal = new decimal(0);
                    if (decimal.TryParse(nodeValue, out decimalVal))
                    {
                        row["AdditionCost"] = decimalVal;
                    }
                    else
                    {
                        row["AdditionCost"] = 0;
                    }
                    break;
                case "ReductionQty":
                    intVal = 0;
                    if (int.TryParse(nodeValue, out intVal))
                    {
                        row["ReductionQty"] = intVal;
                    }
                    else
                    {
                        row["ReductionQty"] = 0;
                    }
                    break;
                case "ReductionCost":
                    decimalVal = new decimal(0);
                    if (decimal.TryParse(nodeValue, out decimalVal))
                    {
                        row["ReductionCost"] = decimalVal;
                    }
                    else
                    {
                        row["ReductionCost"] = 0;
                    }
                    break;
                // ClosingQty and ClosingCost are read as stored, but when a row-changed event
                // fires with _isSet true, TableRowChanged recomputes both from the other six
                // values.
                case "ClosingQty":
                    intVal = 0;
                    if (int.TryParse(nodeValue, out intVal))
                    {
                        row["ClosingQty"] = intVal;
                    }
                    else
                    {
                        row["ClosingQty"] = 0;
                    }
                    break;
                case "ClosingCost":
                    decimalVal = new decimal(0);
                    if (decimal.TryParse(nodeValue, out decimalVal))
                    {
                        row["ClosingCost"] = decimalVal;
                    }
                    else
                    {
                        row["ClosingCost"] = 0;
                    }
                    break;
                default:
                    break;
            }
            // The same row instance is returned after being modified in place, so the caller can
            // keep applying elements to it.
            return row;
        }

        /// <summary>
        /// Writes one typed row as an Item element with child elements in a fixed order: ID,
        /// DateCreated, Description, then each quantity followed by its cost. SetRowValues reads
        /// these names back, so renaming an element here requires the same change there.
        /// </summary>
        protected override void WriteLocalXMLRow(XmlTextWriter xwriter, DataRow row)
        {

            try
            {
                xwriter.WriteStartElement("Item");

                xwriter.WriteElementString("ID", row["ID"].ToString());
                // DateCreated is written with DateTime.ToString() in the current culture, not
                // yyyyMMdd. SetRowValues reads it back with DateTime.TryParse.
                xwriter.WriteElementString("DateCreated", row["DateCreated"].ToString());
                // Description is encoded on write and decoded by SetRowValues on read.
                xwriter.WriteElementString("Description", row["Description"].ToString().EncodeString());
                xwriter.WriteElementString("OpeningQty", row["OpeningQty"].ToString());
                xwriter.WriteElementString("OpeningCost", row["OpeningCost"].ToString());
                xwriter.WriteElementString("AdditionQty", row["AdditionQty"].ToString());
                xwriter.WriteElementString("AdditionCost", row["AdditionCost"].ToString());
                xwriter.WriteElementString("ReductionQty", row["ReductionQty"].ToString());
                xwriter.WriteElementString("ReductionCost", row["ReductionCost"].ToString());
                xwriter.WriteElementString("ClosingQty", row["ClosingQty"].ToString());
                xwriter.WriteElementString("ClosingCost", row["ClosingCost"].ToString());

                xwriter.WriteEndElement();
            }
            catch (Exception exc)
            {
                // Any writer failure is wrapped in a TXDataException with unexpected severity. An
                // Item element may already have been started when this happens.
                throw new TXDataException(ErrorSeverity.UnExpected, exc.Source,
                "Allowances XML compile error", exc.Message);
            }
        }

        /// <summary>
        /// Produces the same Item element as WriteLocalXMLRow but through a general XmlWriter, and
        /// returns that writer so calls can be chained.
        /// </summary>
        protected override XmlWriter CompileLocalXMLRow(XmlWriter xwriter, DataRow row)
        {
            try
            {
                xwriter.WriteStartElement("Item");

                xwriter.WriteElementString("ID", row["ID"].ToString());
                xwriter.WriteElementString("DateCreated", row["DateCreated"].ToString());
                xwriter.WriteElementString("Description", row["Description"].ToString().EncodeString());
                xwriter.WriteElementString("OpeningQty", row["OpeningQty"].ToString());
                xwriter.WriteElementString("OpeningCost", row["OpeningCost"].ToString());
                xwriter.WriteElementString("AdditionQty", row["AdditionQty"].ToString());
                xwriter.WriteElementString("AdditionCost", row["AdditionCost"].ToString());
                xwriter.WriteElementString("ReductionQty", row["ReductionQty"].ToString());
                xwriter.WriteElementString("ReductionCost", row["ReductionCost"].ToString());
                xwriter.WriteElementString("ClosingQty", row["ClosingQty"].ToString());
                xwriter.WriteElementString("ClosingCost", row["ClosingCost"].ToString());

                xwriter.WriteEndElement();

                return xwriter;
            }
            catch (Exception exc)
            {
                throw new TXDataException(ErrorSeverity.UnExpected, exc.Source,
                "CapCostBase XML compile error", exc.Message);
            }
        }

        /// <summary>
        /// Writes one Item element per entry in _List, taking the values from AssetCostStruct
        /// fields instead of a DataRow. Every entry is cast to AssetCostStruct by the foreach, so
        /// an entry of any other type raises an error, which is rethrown as a TXDataException.
        /// </summary>
        protected override XmlWriter CompileLocalXMLStruct(XmlWriter xwriter, List<object> _List)
        {
            try
            {
                foreach (AssetCostStruct asset in _List)
                {
                    xwriter.WriteStartElement("Item");

                    // Each entry gets a freshly generated GUID as its ID, so compiling the same
                    // list twice yields different IDs, and SetRowValues later stores whatever ID
                    // it reads.
                    xwriter.WriteElementString("ID", System.Guid.NewGuid().ToString());
                    // DateCreated is written as the struct already holds it, with no conversion,
                    // so its text must be something DateTime.TryParse accepts or SetRowValues
                    // falls back to the profile StartDate.
                    xwriter.WriteElementString("DateCreated", asset.DateCreated);
                    xwriter.WriteElementString("Description", asset.Description.EncodeString());
                    xwriter.WriteElementString("OpeningQty", asset.OpeningQty.ToString());
                    xwriter.WriteElementString("OpeningCost", asset.OpeningCost.ToString());
                    xwriter.WriteElementString("AdditionQty", asset.AdditionQty.ToString());
                    xwriter.WriteElementString("AdditionCost", asset.AdditionCost.ToString());
                    xwriter.WriteElementString("ReductionQty", asset.ReductionQty.ToString());
                    xwriter.WriteElementString("ReductionCost", asset.ReductionCost.ToString());
                    xwriter.WriteElementString("ClosingQty", asset.ClosingQty.ToString());
                    xwriter.WriteElementString("ClosingCost", asset.ClosingCost.ToString());

                    xwriter.WriteEndElement();
                }
                return xwriter;
            }
            catch (Exception exc)
            {
                throw new TXDataException(ErrorSeverity.UnExpected, exc.Source,
                "CapCostBase XML compile error", exc.Message);
            }
        }

        /// <summary>
        /// Writes all rows inside one Capital_Cost wrapper element. When the table has no rows,
        /// nothing is written, not even an empty wrapper, so readers must allow the element to be
        /// missing.
        /// </summary>
        public void ExportLocalXML(XmlTextWriter xwriter)
        {
            if (this._ItemTable.Rows.Count > 0)
            {
                try
                {
                    xwriter.WriteStartElement("Capital_Cost");

                    // Each Item uses the same child names and order as WriteLocalXMLRow, including
                    // the culture-formatted DateCreated and the encoded Description.
                    for (int i = 0; i < this._ItemTable.Rows.Count; i++)
                    {
                        xwriter.WriteStartElement("Item");

                        xwriter.WriteElementString("ID", this._ItemTable.Rows[i]["ID"].ToString());
                        xwriter.WriteElementString("DateCreated", this._ItemTable.Rows[i]["DateCreated"].ToString());
                        xwriter.WriteElementString("Description", this._ItemTable.Rows[i]["Description"].ToString().EncodeString());
                        xwriter.WriteElementString("OpeningQty", this._ItemTable.Rows[i]["OpeningQty"].ToString());
                        xwriter.WriteElementString("OpeningCost", this._ItemTable.Rows[i]["OpeningCost"].ToString());
                        xwriter.WriteElementString("AdditionQty", this._ItemTable.Rows[i]["AdditionQty"].ToString());
                        xwriter.WriteElementString("AdditionCost", this._ItemTable.Rows[i]["AdditionCost"].ToString());
                        xwriter.WriteElementString("ReductionQty", this._ItemTable.Rows[i]["ReductionQty"].ToString());
                        xwriter.WriteElementString("ReductionCost", this._ItemTable.Rows[i]["ReductionCost"].ToString());
                        xwriter.WriteElementString("ClosingQty", this._ItemTable.Rows[i]["ClosingQty"].ToString());
                        xwriter.WriteElementString("ClosingCost", this._ItemTable.Rows[i]["ClosingCost"].ToString());

                        xwriter.WriteEndElement();
                    }
                    // Closes the Capital_Cost wrapper. An exception inside the loop skips this
                    // line and leaves the wrapper open in the writer.
                    xwriter.WriteEndElement();
                }
                catch (Exception exc)
                {
                    throw new TXDataException(ErrorSeverity.UnExpected, exc.Source,
                    "CapCostBase export XML compile error", exc.Message);
                }
            }
        }

        /// <summary>
        /// Builds the empty typed table: ID, Del, DateCreated, Description and eight quantity and
        /// cost columns, keyed on ID. Quantity columns are Int32 and cost columns Decimal, which
        /// the Field&lt;int&gt; and Field&lt;decimal&gt; reads elsewhere rely on.
        /// </summary>
        protected override DataTable GetEmptyTable()
        {
            DataTable table = new DataTable("Data");

            DataColumn c = new DataColumn("ID", System.Type.GetType("System.String"));
            // Every row defaults its ID to "1", and ID is the primary key, so a second row added
            // without a new ID breaks the key. TableNewRow assigns a GUID only while _isSet is
            // true, so rows added at other times need an explicit unique ID.
            c.DefaultValue = "1";
            table.Columns.Add(c);

            // Del defaults to false, so Field<bool>("Del") in ConvertTransactionsFromTable always
            // finds a value for rows that never set it.
            c = new DataColumn("Del", System.Type.GetType("System.Boolean"));
            c.DefaultValue = false;
            table.Columns.Add(c);

            // DateCreated and Description have no default, so they start as DBNull. Each row must
            // receive a date (from TableNewRow or a loader) before ConvertTransactionsFromTable or
            // PrintToPdf reads the column as DateTime.
            c = new DataColumn("DateCreated", typeof(System.DateTime));
            table.Columns.Add(c);

            c = new DataColumn("Description", System.Type.GetType("System.String"));
            table.Columns.Add(c);

            c = new DataColumn("OpeningQty", typeof(System.Int32));
            c.DefaultValue = 0;
            table.Columns.Add(c);

            c = new DataColumn("OpeningCost", System.Type.GetType("System.Decimal"));
            table.Columns.Add(c);
            // Setting the default after the column has been added has the same effect as setting
            // it before, so OpeningCost starts at 0 like the other amounts.
            c.DefaultValue = 0;

            c = new DataColumn("AdditionQty", typeof(System.Int32));
            c.DefaultValue = 0;
            table.Columns.Add(c);

            c = new DataColumn("AdditionCost", System.Type.GetType("System.Decimal"));
            c.DefaultValue = 0;
            table.Columns.Add(c);

            c = new DataColumn("ReductionQty", typeof(System.Int32));
            c.DefaultValue = 0;
            table.Columns.Add(c);

            c = new DataColumn("ReductionCost", System.Type.GetType("System.Decimal"));
            c.DefaultValue = 0;
            table.Columns.Add(c);

            c = new DataColumn("ClosingQty", typeof(System.Int32));
            c.DefaultValue = 0;
            table.Columns.Add(c);

            c = new DataColumn("ClosingCost", System.Type.GetType("System.Decimal"));
            c.DefaultValue = 0;
            table.Columns.Add(c);

            // The primary key on ID makes the table reject duplicate IDs and lets rows be found by
            // ID.
            DataColumn[] key = new DataColumn[1];
            key[0] = table.Columns["ID"];
            table.PrimaryKey = key;

            // The handlers are attached only after every column and the key exist, so any handler
            // that fires later can rely on all named columns being present.
            this.SetTableHandlers(table);

            return table;
        }

        /// <summary>
        /// Runs after a row changes. While _isSet is true, it rewrites the row's closing figures as
        /// opening + addition − reduction, marks the item dirty and refreshes the totals. For
        /// example, quantities 10 + 5 − 3 give a ClosingQty of 12, and costs 1000 + 250 − 100 give
        /// a ClosingCost of 1150.
        /// </summary>
        protected override void TableRowChanged(object sender, DataRowChangeEventArgs e)
        {
            DataRow row = e.Row;
            if (_isSet)
            {
                int intVal;
                // Values are read through ToString and TryParse, so a DBNull cell (empty text)
                // counts as 0 instead of throwing.
                if (!int.TryParse(row["OpeningQty"].ToString(), out intVal))
                {
                    intVal = 0;
                }

                int intVal2;
                if (!int.TryParse(row["AdditionQty"].ToString(), out intVal2))
                {
                    intVal2 = 0;
                }

                int intVal3;
                if (!int.TryParse(row["ReductionQty"].ToString(), out intVal3))
                {
                    intVal3 = 0;
                }

                decimal decVal;
                if (!decimal.TryParse(row["OpeningCost"].ToString(), out decVal))
                {
                    decVal = new decimal(0);
                }

                decimal decVal2;
                if (!decimal.TryParse(row["AdditionCost"].ToString(), out decVal2))
                {
                    decVal2 = new decimal(0);
                }

                decimal decVal3;
                if (!decimal.TryParse(row["ReductionCost"].ToString(), out decVal3))
                {
                    decVal3 = new decimal(0);
                }
                // _isSet is cleared while the two closing fields are written because those writes
                // raise row and column events of their own. Without this guard, the handler would
                // run again for its own changes.
                this._isSet = false;
                try
                {
                    // Quantities are computed in int and costs in decimal, matching the column
                    // types. A reduction larger than the opening and additions combined produces a
                    // negative closing value, which is stored as is.
                    row.SetField<int>("ClosingQty", (intVal + intVal2 - intVal3));
                    row.SetField<decimal>("ClosingCost", (decVal + decVal2 - decVal3));
                }
                catch (Exception exc)
                {
                    // If either write fails, the exception leaves before the next line, so _isSet
                    // stays false and the guarded handlers stop recomputing until it is set to
                    // true again.
                    throw new TXDataException(ErrorSeverity.UnExpected, exc.Source,
                    "CapCostBase changed row error", exc.Message);
                }
                this._isSet = true;
                this._isDirty = true;
            }
            // Totals are refreshed even when _isSet is false, so the cached sums follow every row
            // change, including those made while loading.
            this.SetTotals();
        }

        /// <summary>
        /// Gives a new row a GUID ID, the profile's StartDate, placeholder description text and
        /// zero amounts, but only while _isSet is true. In other cases the row keeps the column
        /// defaults, including the shared ID "1".
        /// </summary>
        protected override void TableNewRow(object sender, DataTableNewRowEventArgs e)
        {
            DataRow row = e.Row;
            if (_isSet)
            {
                try
                {
                    row.SetField<string>("ID", System.Guid.NewGuid().ToString());
                    row.SetField<DateTime>("DateCreated", this._Profile.StartDate);
                    row.SetField<string>("Description", "[Enter Description]");
                    row.SetField<int>("OpeningQty", 0);
                    // Cost columns are Decimal but receive an int 0 here. The DataRow converts the
                    // value to the column's type when storing it.
                    row.SetField<int>("OpeningCost", 0);
                    row.SetField<int>("AdditionQty", 0);
                    row.SetField<int>("AdditionCost", 0);
                    row.SetField<int>("ReductionQty", 0);
                    row.SetField<int>("ReductionCost", 0);
                    row.SetField<int>("ClosingQty", 0);
                    row.SetField<int>("ClosingCost", 0);
                }
                catch (Exception exc)
                {
                    throw new TXDataException(ErrorSeverity.UnExpected, exc.Source,
                    "CapCostBase new row error", exc.Message);
                }
            }
            // Totals are recalculated even for a row that has not yet been added to the table,
            // since SetTotals only walks rows already in _ItemTable.
            this.SetTotals();
        }

        /// <summary>
        /// A single cell edit marks the item dirty and refreshes the totals while _isSet is true.
        /// Closing figures are recomputed only by TableRowChanged, not here.
        /// </summary>
        protected override void TableColumnChanged(object sender, DataColumnChangeEventArgs e)
        {
            if (_isSet)
            {
                this._isDirty = true;
                this.SetTotals();
            }
        }

        /// <summary>
        /// Public entry point for recomputing totals and shares, used after changing Ownership or a
        /// total property from outside the table events.
        /// </summary>
        public void DoTotals()
        {
            this.SetTotals();
        }

        /// <summary>
        /// Resets all eight totals, then adds each row's value column by column, and finally
        /// derives the eight shares from the totals and Ownership. With no rows, every total and
        /// share is 0.
        /// </summary>
        protected override void SetTotals()
        {
            int i;
            this._TotalOpeningCost = new decimal(0);
            this._TotalAdditionCost = new decimal(0);
            this._TotalReductionCost = new decimal(0);
            this._TotalClosingCost = new decimal(0);

            this._TotalOpeningQty = 0;
            this._TotalAdditionQty = 0;
            this._TotalReductionQty = 0;
            this._TotalClosingQty = 0;

            decimal val = new decimal(0);
            int intVal = 0;

            for (i = 0; i < _ItemTable.Rows.Count; i++)
            {
                // Each cell goes through ToString and TryParse, so an empty or DBNull cell adds 0
                // instead of stopping the sum.
                if (!int.TryParse(_ItemTable.Rows[i]["OpeningQty"].ToString(), out intVal))
                {
                    intVal = 0;
                }
                this._TotalOpeningQty += intVal;
                if (!decimal.TryParse(_ItemTable.Rows[i]["OpeningCost"].ToString(), out val))
                {
                    val = new decimal(0);
                }
                this._TotalOpeningCost += val;

                if (!int.TryParse(_ItemTable.Rows[i]["AdditionQty"].ToString(), out intVal))
                {
                    intVal = 0;
                }
                this._TotalAdditionQty += intVal;

                if (!decimal.TryParse(_ItemTable.Rows[i]["AdditionCost"].ToString(), out val))
                {
                    val = new decimal(0);
                }
                this._TotalAdditionCost += val;

                if (!int.TryParse(_ItemTable.Rows[i]["ReductionQty"].ToString(), out intVal))
                {
                    intVal = 0;
                }
                this._TotalReductionQty += intVal;

                if (!decimal.TryParse(_ItemTable.Rows[i]["ReductionCost"].ToString(), out val))
                {
                    val = new decimal(0);
                }
                this._TotalReductionCost += val;

                if (!int.TryParse(_ItemTable.Rows[i]["ClosingQty"].ToString(), out intVal))
                {
                    intVal = 0;
                }
                this._TotalClosingQty += intVal;

                if (!decimal.TryParse(_ItemTable.Rows[i]["ClosingCost"].ToString(), out val))
                {
                    val = new decimal(0);
                }
                this._TotalClosingCost += val;
            }

            // Shares scale a total by Ownership as a percentage. For example, a total closing cost
            // of 1150 at Ownership 50 gives 1150 × 50 / 100 = 575, and a total quantity of 7 gives
            // 3.5. The int quantity is cast to decimal first so the fraction is kept.
            this._ShareOpeningQty = (decimal)this._TotalOpeningQty * this._Ownership / 100;
            this._ShareOpeningCost = this._TotalOpeningCost * this._Ownership / 100;

            this._ShareAdditionQty = (decimal)this._TotalAdditionQty * this._Ownership / 100;
            this._ShareAdditionCost = this._TotalAdditionCost * this._Ownership / 100;

            this._ShareReductionQty = (decimal)this._TotalReductionQty * this._Ownership / 100;
            this._ShareReductionCost = this._TotalReductionCost * this._Ownership / 100;

            this._ShareClosingQty = (decimal)this._TotalClosingQty * this._Ownership / 100;
            this._ShareClosingCost = this._TotalClosingCost * this._Ownership / 100;
        }

        /// <summary>
        /// Builds one transaction row from the whole XML fragment in xr, appends it to
        /// tList.rmList, and marks the item dirty. Every element in the reader feeds that single
        /// row, so a repeated element name overwrites the earlier value. A null reader adds
        /// nothing, and the method still returns true.
        /// </summary>
        public bool TX15Import(XmlReader xr)
        {
            // The locals keep the parsed amounts so the closing figures can be computed after the
            // loop. An element that never appears leaves its amount at 0.
            decimal openingCost = new decimal(0);
            decimal additionCost = new decimal(0);
            decimal reductionCost = new decimal(0);
            decimal closingCost = new decimal(0);

            int openingQty = 0;
            int additionQty = 0;
            int reductionQty = 0;
            int closingQty = 0;

            try
            {
                if (xr != null)
                {
                    // The row is created from rmList's schema but only added to rmList at the end,
                    // after every field has been filled.
                    DataRow row = TransactionDataHelper.NewTransactionRow(tList.rmList);
                    // The first Read positions the reader on the first node. The loop then
                    // advances either through ReadElementContentAsString, which moves past a
                    // recognised element's end tag, or through a single Read for any other node.
                    xr.Read();
                    while (!xr.EOF)
                    {
                        if (xr.NodeType == XmlNodeType.Element)
                        {
                            switch (xr.Name)
                            {
                                case "date":
                                    string dateString = xr.ReadElementContentAsString();
                                    // Only a ten-character date string is parsed. Anything else,
                                    // or a ten-character string DateTime.TryParse rejects, stores
                                    // the profile's StartDate. In both cases the value is saved as
                                    // yyyyMMdd, the eight-character form
                                    // ConvertTransactionsToTable splits into year, month and day.
                                    if (dateString.Length == 10)
                                    {
                                        DateTime dateResult;
                                        if (DateTime.TryParse(dateString, out dateResult))
                                        {
                                            row.SetField<string>("Date", dateResult.ToString("yyyyMMdd"));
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
                                    string strDesc = xr.ReadElementContentAsString();
                                    // The description is stored in Text1 exactly as read from the
                                    // XML.
                                    row.SetField<string>("Text1", strDesc);
                                    break;
                                case "opening_cost":
                                    string strCost = xr.ReadElementContentAsString();
                                    openingCost = new decimal(0);
                                    // TryParse sets openingCost to 0 when parsing fails, so the
                                    // stored Value1 and the local used for the closing cost agree
                                    // in both cases.
                                    if (decimal.TryParse(strCost, out openingCost))
                                    {
                                        row.SetField<decimal>("Value1", openingCost);
                                    }
                                    else
                                    {
                                        row.SetField<decimal>("Value1", new decimal(0));
                                    }
                                    break;
                                case "addition_cost":
                                    string strAddition = xr.ReadElementContentAsString();
                                    additionCost = new decimal(0);
                                    if (decimal.TryParse(strAddition, out additionCost))
                                    {
                                        row.SetField<decimal>("Value2", additionCost);
                                    }
                                    else
                                    {
                                        row.SetField<decimal>("Value2", new decimal(0));
                                    }
                                    break;
                                case "reduction_cost":
                                    string strReduction = xr.ReadElementContentAsString();
                                    reductionCost = new decimal(0);
                                    if (decimal.TryParse(strReduction, out reductionCost))
                                    {
                                        row.SetField<decimal>("Value3", reductionCost);
                                    }
                                    else
                                    {
                                        row.SetField<decimal>("Value3", new decimal(0));
                                    }
                                    break;
                                case "opening_qty":
                                    string strQty = xr.ReadElementContentAsString();
                                    openingQty = 0;
                                    // Quantities are parsed as int, so text such as a decimal
                                    // fraction fails and becomes 0 in both Int1 and openingQty.
                                    if (int.TryParse(strQty, out openingQty))
                                    {
                                        row.SetField<decimal>("Int1", openingQty);
                                    }
                                    else
                                    {
                                        row.SetField<decimal>("Int1", new decimal(0));
                                    }
                                    break;
                                case "addition_qty":
                                    string strAddQty = xr.ReadElementContentAsString();
                                    additionQty = 0;
                                    if (int.TryParse(strAddQty, out additionQty))
                                    {
                                        row.SetField<decimal>("Int2", additionQty);
                                    }
                                    else
                                    {
                                        row.SetField<decimal>("Int2", new decimal(0));
                                    }
                                    break;
                                case "reduction_qty":
                                    string strRedQty = xr.ReadElementContentAsString();
                                    reductionQty = 0;
                                    if (int.TryParse(strRedQty, out reductionQty))
                                    {
                                        row.SetField<decimal>("Int3", reductionQty);
                                    }
                                    else
                                    {
                                        row.SetField<decimal>("Int3", new decimal(0));
                                    }
                                    break;
                                // An unrecognised element moves only one node forward, into its
                                // content. Its child elements are still visited, so a known name
                                // nested inside an unknown wrapper is still picked up.
                                default:
                                    xr.Read();
                                    break;
                            }
                        }
                        else
                        {
                            xr.Read();
                        }
                    }
                    // calc the closing
                    closingQty = openingQty + additionQty - reductionQty;
                    closingCost = openingCost + additionCost - reductionCost;
                    // add to the row.
                    row.SetField<decimal>("Value4", closingCost);
                    row.SetField<decimal>("Int4", closingQty);


                    // Each import gets a new GUID, so importing the same fragment twice adds two
                    // separate rows.
                    row.SetField<string>("ID", System.Guid.NewGuid().ToString());
                    row.SetField<string>("ProfileID", this._ProfileID);
                    // ProfileID and ProfileDataID tie the imported row to this item so it can be
                    // found and loaded with the item's other rows.
                    row.SetField<string>("ProfileDataID", this._Item.ID);
                    tList.rmList.Rows.Add(row);
                    // The row goes into rmList, not _ItemTable. The typed table and totals show it
                    // only after ConvertTransactionsToTable runs again.
                    this._isDirty = true;
                }
            }
            catch (Exception exc)
            {
                // Any failure while reading or filling the row is rethrown as a TXDataException,
                // and the row is not added.
                throw new TXDataException(ErrorSeverity.UnExpected, exc.Source,
                "PropertyIncome import argument null error", exc.Message);
            }
            return true;
        }

        /// <summary>
        /// Appends a bold heading and a ten-column table to sectEmp, with one header row, one row
        /// per item, a Total row from the cached totals, and a Share row from the cached shares.
        /// The totals are not recalculated here, so SetTotals or DoTotals must have run since the
        /// last change for the last two rows to match the item rows.
        /// </summary>
        public void PrintToPdf(MigraDoc.DocumentObjectModel.Section sectEmp)
        {
            MigraDoc.DocumentObjectModel.Tables.Table tbl;

            MigraDoc.DocumentObjectModel.Paragraph para = sectEmp.AddParagraph();
            para.AddFormattedText("Capital Cost Base", MigraDoc.DocumentObjectModel.TextFormat.Bold).Font.Size = 12;
            para.AddLineBreak();

            tbl = sectEmp.AddTable();
            tbl.Style = "Table";
            tbl.Borders.Color = PDFSetStyles.TableBorder;
            tbl.Borders.Width = 0.25;
            tbl.Borders.Left.Width = 0.5;
            tbl.Borders.Right.Width = 0.5;
            tbl.Rows.LeftIndent = 0;

            // The column widths are 2.5, 4, 2, 3, 2, 3, 2, 3, 2 and 3 cm, 26.5 cm in all, which
            // matches the ten cells each row fills by index 0–9.
            MigraDoc.DocumentObjectModel.Tables.Column column = tbl.AddColumn("2.5cm");
            column.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;

            column = tbl.AddColumn("4cm");
            column.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;

            column = tbl.AddColumn("2cm");
            column.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;

            column = tbl.AddColumn("3.0cm");
            column.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;

            column = tbl.AddColumn("2cm");
            column.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;

            column = tbl.AddColumn("3.0cm");
            column.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;

            column = tbl.AddColumn("2cm");
            column.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;

            column = tbl.AddColumn("3.0cm");
            column.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;

            column = tbl.AddColumn("2cm");
            column.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;

            column = tbl.AddColumn("3.0cm");
            column.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;

            MigraDoc.DocumentObjectModel.Tables.Row row = tbl.AddRow();
            // HeadingFormat marks this as the table's heading row, which MigraDoc repeats at the
            // top of each page the table spans.
            row.HeadingFormat = true;
            row.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
            row.Format.Font.Bold = true;
            row.Format.Font.Size = 10;
            row.Shading.Color = PDFSetStyles.TableBlue;

            row.Cells[0].AddParagraph("Date");
            row.Cells[0].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
            row.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
            row.Cells[0].Format.Font.Bold = true;

            row.Cells[1].AddParagraph("Description");
            row.Cells[1].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
            row.Cells[1].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
            row.Cells[1].Format.Font.Bold = true;

            row.Cells[2].AddParagraph("Opening Qty");
            row.Cells[2].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;
            row.Cells[2].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
            row.Cells[2].Format.Font.Bold = true;

            row.Cells[3].AddParagraph("Opening Cost");
            row.Cells[3].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;
            row.Cells[3].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
            row.Cells[3].Format.Font.Bold = true;

            row.Cells[4].AddParagraph("Addition Qty");
            row.Cells[4].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;
            row.Cells[4].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
            row.Cells[4].Format.Font.Bold = true;

            row.Cells[5].AddParagraph("Addition Cost");
            row.Cells[5].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;
            row.Cells[5].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
            row.Cells[5].Format.Font.Bold = true;

            row.Cells[6].AddParagraph("Reduction Qty");
            row.Cells[6].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;
            row.Cells[6].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
            row.Cells[6].Format.Font.Bold = true;

            row.Cells[7].AddParagraph("Reduction Cost");
            row.Cells[7].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;
            row.Cells[7].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
            row.Cells[7].Format.Font.Bold = true;

            row.Cells[8].AddParagraph("Closing Qty");
            row.Cells[8].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;
            row.Cells[8].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
            row.Cells[8].Format.Font.Bold = true;

            row.Cells[9].AddParagraph("Closing Cost");
            row.Cells[9].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;
            row.Cells[9].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
            row.Cells[9].Format.Font.Bold = true;

            // Draws a 0.75-point single box border anchored at the top-left heading cell, with the
            // colour left empty.
            tbl.SetEdge(0, 0, 2, 0, MigraDoc.DocumentObjectModel.Tables.Edge.Box, MigraDoc.DocumentObjectModel.BorderStyle.Single, 0.75, MigraDoc.DocumentObjectModel.Color.Empty);

            // An empty table skips item rows entirely, but the Total and Share rows below are
            // still printed, showing zeros.
            if (this._ItemTable.Rows.Count > 0)
            {
                for (int i = 0; i < this._ItemTable.Rows.Count; i++)
                {
                    // Values are read with Field<DateTime>, Field<int> and Field<decimal>, so
                    // every row needs a DateCreated value and the column types set in
                    // GetEmptyTable.
                    DateTime dt = this._ItemTable.Rows[i].Field<DateTime>("DateCreated");
                    int intOpenQty = this._ItemTable.Rows[i].Field<int>("OpeningQty");
                    decimal decOpenCost = this._ItemTable.Rows[i].Field<decimal>("OpeningCost");
                    int intAddQty = this._ItemTable.Rows[i].Field<int>("AdditionQty");
                    decimal decAddCost = this._ItemTable.Rows[i].Field<decimal>("AdditionCost");
                    int intRedQty = this._ItemTable.Rows[i].Field<int>("ReductionQty");
                    decimal decRedCost = this._ItemTable.Rows[i].Field<decimal>("ReductionCost");
                    int intCloseQty = this._ItemTable.Rows[i].Field<int>("ClosingQty");
                    decimal decCloseCost = this._ItemTable.Rows[i].Field<decimal>("ClosingCost");

                    row = tbl.AddRow();
                    row.Format.Font.Size = 10;
                    row.Format.Font.Bold = false;
                    row.TopPadding = 1.5;

                    row.Cells[0].Shading.Color = PDFSetStyles.TableGray;
                    row.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
                    // The date is shown in the current culture's short date format.
                    row.Cells[0].AddParagraph(dt.ToShortDateString());

                    row.Cells[1].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
                    // Description is decoded before printing. Text that was never encoded goes
                    // through DecodeString as well.
                    row.Cells[1].AddParagraph(this._ItemTable.Rows[i]["Description"].ToString().DecodeString());

                    row.Cells[2].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;
                    row.Cells[2].Shading.Color = PDFSetStyles.TableGray;
                    // Quantities use N0 (grouped, no decimals) and costs use N2 (grouped, two
                    // decimals) in every row, including the totals and shares.
                    row.Cells[2].AddParagraph(intOpenQty.ToString("N0"));

                    row.Cells[3].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;
                    row.Cells[3].Shading.Color = PDFSetStyles.TableGray;
                    row.Cells[3].AddParagraph(decOpenCost.ToString("N2"));

                    row.Cells[4].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;
                    row.Cells[4].Shading.Color = PDFSetStyles.TableGray;
                    row.Cells[4].AddParagraph(intAddQty.ToString("N0"));

                    row.Cells[5].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;
                    row.Cells[5].Shading.Color = PDFSetStyles.TableGray;
                    row.Cells[5].AddParagraph(decAddCost.ToString("N2"));

                    row.Cells[6].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;
                    row.Cells[6].Shading.Color = PDFSetStyles.TableGray;
                    row.Cells[6].AddParagraph(intRedQty.ToString("N0"));

                    row.Cells[7].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;
                    row.Cells[7].Shading.Color = PDFSetStyles.TableGray;
                    row.Cells[7].AddParagraph(decRedCost.ToString("N2"));

                    row.Cells[8].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;
                    row.Cells[8].Shading.Color = PDFSetStyles.TableGray;
                    row.Cells[8].AddParagraph(intCloseQty.ToString("N0"));

                    row.Cells[9].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;
                    row.Cells[9].Shading.Color = PDFSetStyles.TableGray;
                    row.Cells[9].AddParagraph(decCloseCost.ToString("N2"));
                }
            }
            // The Total row prints the cached sums from SetTotals, not a fresh walk over the rows
            // printed above.
            row = tbl.AddRow();
            row.TopPadding = 1.5;
            row.Format.Font.Size = 10;
            row.Format.Font.Bold = true;

            row.Cells[0].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
            row.Cells[0].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
            row.Cells[0].AddParagraph("Total");

            row.Cells[1].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
            row.Cells[1].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[1].AddParagraph("");

            row.Cells[2].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[2].AddParagraph(this._TotalOpeningQty.ToString("N0"));
            row.Cells[2].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;
            row.Cells[3].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[3].AddParagraph(this._TotalOpeningCost.ToString("N2"));
            row.Cells[3].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;

            row.Cells[4].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[4].AddParagraph(this._TotalAdditionQty.ToString("N0"));
            row.Cells[4].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;
            row.Cells[5].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[5].AddParagraph(this._TotalAdditionCost.ToString("N2"));
            row.Cells[5].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;

            row.Cells[6].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[6].AddParagraph(this._TotalReductionQty.ToString("N0"));
            row.Cells[6].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;
            row.Cells[7].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[7].AddParagraph(this._TotalReductionCost.ToString("N2"));
            row.Cells[7].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;

            row.Cells[8].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[8].AddParagraph(this._TotalClosingQty.ToString("N0"));
            row.Cells[8].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;
            row.Cells[9].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[9].AddParagraph(this._TotalClosingCost.ToString("N2"));
            row.Cells[9].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;

            // The Share row prints the Ownership-scaled figures. Share quantities are decimal but
            // formatted with N0, so a share of 3.5 is shown rounded to a whole number.
            row = tbl.AddRow();
            row.TopPadding = 1.5;
            row.Format.Font.Size = 10;
            row.Format.Font.Bold = true;

            row.Cells[0].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
            row.Cells[0].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
            row.Cells[0].AddParagraph("Share");

            row.Cells[1].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
            row.Cells[1].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[1].AddParagraph("");

            row.Cells[2].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[2].AddParagraph(this._ShareOpeningQty.ToString("N0"));
            row.Cells[2].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;
            row.Cells[3].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[3].AddParagraph(this._ShareOpeningCost.ToString("N2"));
            row.Cells[3].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;

            row.Cells[4].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[4].AddParagraph(this._ShareAdditionQty.ToString("N0"));
            row.Cells[4].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;
            row.Cells[5].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[5].AddParagraph(this._ShareAdditionCost.ToString("N2"));
            row.Cells[5].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;

            row.Cells[6].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[6].AddParagraph(this._ShareReductionQty.ToString("N0"));
            row.Cells[6].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;
            row.Cells[7].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[7].AddParagraph(this._ShareReductionCost.ToString("N2"));
            row.Cells[7].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;

            row.Cells[8].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[8].AddParagraph(this._ShareClosingQty.ToString("N0"));
            row.Cells[8].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;
            row.Cells[9].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[9].AddParagraph(this._ShareClosingCost.ToString("N2"));
            row.Cells[9].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;

            // The empty paragraph after the table leaves space before whatever the caller adds
            // next to the section.
            para = sectEmp.AddParagraph("");
        }
    }
}
