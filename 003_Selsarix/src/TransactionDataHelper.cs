using System;
using System.Data;
using System.Windows;

namespace Selsarix
{
    /// <summary>
    /// This class builds SQL text for the Transaction table and moves rows between DataTables and
    /// the local SQL Server Compact database. Values are inlined as quoted literals, so every
    /// inserted value must go through EscapeSql.
    /// </summary>
    class TransactionDataHelper
    {

        /// <summary>
        /// Escapes a value for use inside a quoted SQL literal
        /// </summary>
        /// <param name="strValue">The value to escape</param>
        /// <returns>The escaped value</returns>
        private static string EscapeSql(string strValue)
        {
            // Doubling single quotes keeps a value inside its quoted literal. For example, O'Brien
            // becomes O''Brien. A null value becomes an empty string.
            return strValue == null ? "" : strValue.Replace("'", "''");
        }

        /// <summary>
        /// Query the 'Transaction' table
        /// </summary>
        /// <returns>The select SQL</returns>
        public static string ProfileDataTransactionItemSelect()
        {
            // The column list must stay in step with GetEmptyTransactionTable. "Del" is a
            // client-only column and is never selected.
            return "SELECT " +
                    "[ID],[ProfileDataID],[ProfileID],[Date],[Text1],[Text2],[Text3],[Text4],[Text5],[Value1],[Value2],[Value3],[Value4],[Value5],[Percent1],[Percent2],[Percent3],[Percent4],[Percent5],[Cargo],[Int1],[Int2],[Int3],[Int4],[Int5],[Paid] " +
                    "FROM [Transaction] ";
        }

        /// <summary>
        /// Query the 'Transaction' table with ID parameter
        /// </summary>
        /// <param name="strProfileDataID">The identity of parent profile</param>
        /// <returns>The select SQL</returns>
        public static string ProfileDataTransactionListSelect(string strProfileDataID)
        {
            return "SELECT " +
                    "[ID],[ProfileDataID],[ProfileID],[Date],[Text1],[Text2],[Text3],[Text4],[Text5],[Value1],[Value2],[Value3],[Value4],[Value5],[Percent1],[Percent2],[Percent3],[Percent4],[Percent5],[Cargo],[Int1],[Int2],[Int3],[Int4],[Int5],[Paid] " +
                    "FROM [Transaction] WHERE ProfileDataID='" + EscapeSql(strProfileDataID) + "';";
        }

        /// <summary>
        /// Query the 'Transaction' table with ID parameter and cargo condition
        /// </summary>
        /// <param name="strProfileDataID">The identity of parent data profile</param>
        /// <param name="_FilterCondition">The condition to apply to cargo</param>
        /// <returns>The select SQL</returns>
        public static string ProfileDataTransactionListSelect(string strProfileDataID, string _FilterCondition)
        {
            return "SELECT " +
                    "[ID],[ProfileDataID],[ProfileID],[Date],[Text1],[Text2],[Text3],[Text4],[Text5],[Value1],[Value2],[Value3],[Value4],[Value5],[Percent1],[Percent2],[Percent3],[Percent4],[Percent5],[Cargo],[Int1],[Int2],[Int3],[Int4],[Int5],[Paid] " +
                    "FROM [Transaction] WHERE ProfileDataID='" + EscapeSql(strProfileDataID) + "' and Cargo='" + EscapeSql(_FilterCondition) +"';";
        }

        /// <summary>
        /// Check the existence of ProfileData Transaction items
        /// </summary>
        /// <param name="strSQL">The select SQL to use for the exists check</param>
        /// <returns>True if existing False if not</returns>
        public static bool ExistsProfileDataTransactionItem(string strSQL)
        {
            DataTable dt = new DataTable();

            string strCriteria = strSQL;
            try
            {
                // An empty query is rejected before the database is touched. That rejection, like
                // any database error, surfaces as a ReportAndStop exception from the catch below.
                if (strSQL == "")
                {
                    throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Minor, "ExistsProfile",
                        "Missing parameter", "One or more parameters are missing data.");
                }
                SQLCEDatabase clsDataAccess = new SQLCEDatabase();
                dt = clsDataAccess.GetDataTable(strCriteria);
                return ((dt.Rows.Count > 0));
            }
            catch (Exception ex)
            {
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.ReportAndStop, ex.Source, "Exists ProfileData Transaction item exception", ex.Message);
            }
        }

        /// <summary>
        /// Retrieve an empty ProfileData Transaction item with the correct fields using an empty transaction ID
        /// </summary>
        public static DataTable GetEmptyTransactionTable()
        {
            // This schema mirrors the selected columns plus "Del", which marks rows for deletion
            // on save. "ID" is the primary key, so two rows with the same ID cannot be added.
            DataTable dtItem = new DataTable("Transaction");
            DataColumn dtItemColumn = new DataColumn("ID", System.Type.GetType("System.String"));
            dtItem.Columns.Add(dtItemColumn);

            dtItemColumn = new DataColumn("ProfileDataID", System.Type.GetType("System.String"));
            dtItem.Columns.Add(dtItemColumn);

            dtItemColumn = new DataColumn("ProfileID", System.Type.GetType("System.String"));
            dtItem.Columns.Add(dtItemColumn);

            dtItemColumn = new DataColumn("Date", System.Type.GetType("System.DateTime"));
            dtItem.Columns.Add(dtItemColumn);

            dtItemColumn = new DataColumn("Text1", System.Type.GetType("System.String"));
            dtItem.Columns.Add(dtItemColumn);

            dtItemColumn = new DataColumn("Text2", System.Type.GetType("System.String"));
            dtItem.Columns.Add(dtItemColumn);

            dtItemColumn = new DataColumn("Text3", System.Type.GetType("System.String"));
            dtItem.Columns.Add(dtItemColumn);

            dtItemColumn = new DataColumn("Text4", System.Type.GetType("System.String"));
            dtItem.Columns.Add(dtItemColumn);

            dtItemColumn = new DataColumn("Text5", System.Type.GetType("System.String"));
            dtItem.Columns.Add(dtItemColumn);

            dtItemColumn = new DataColumn("Value1", System.Type.GetType("System.Decimal"));
            dtItemColumn.DefaultValue = 0;
            dtItem.Columns.Add(dtItemColumn);

            dtItemColumn = new DataColumn("Value2", System.Type.GetType("System.Decimal"));
            dtItemColumn.DefaultValue = 0;
            dtItem.Columns.Add(dtItemColumn);

            dtItemColumn = new DataColumn("Value3", System.Type.GetType("System.Decimal"));
            dtItemColumn.DefaultValue = 0;
            dtItem.Columns.Add(dtItemColumn);

            dtItemColumn = new DataColumn("Value4", System.Type.GetType("System.Decimal"));
            dtItemColumn.DefaultValue = 0;
            dtItem.Columns.Add(dtItemColumn);

            dtItemColumn = new DataColumn("Value5", System.Type.GetType("System.Decimal"));
            dtItemColumn.DefaultValue = 0;
            dtItem.Columns.Add(dtItemColumn);

            dtItemColumn = new DataColumn("Percent1", System.Type.GetType("System.Decimal"));
            dtItem.Columns.Add(dtItemColumn);
            dtItemColumn.DefaultValue = 0;

            dtItemColumn = new DataColumn("Percent2", System.Type.GetType("System.Decimal"));
            dtItem.Columns.Add(dtItemColumn);
            dtItemColumn.DefaultValue = 0;

            dtItemColumn = new DataColumn("Percent3", System.Type.GetType("System.Decimal"));
            dtItem.Columns.Add(dtItemColumn);
            dtItemColumn.DefaultValue = 0;

            dtItemColumn = new DataColumn("Percent4", System.Type.GetType("System.Decimal"));
            dtItem.Columns.Add(dtItemColumn);
            dtItemColumn.DefaultValue = 0;

            dtItemColumn = new DataColumn("Percent5", System.Type.GetType("System.Decimal"));
            dtItem.Columns.Add(dtItemColumn);
            dtItemColumn.DefaultValue = 0;

            dtItemColumn = new DataColumn("Cargo", System.Type.GetType("System.String"));
            dtItem.Columns.Add(dtItemColumn);

            dtItemColumn = new DataColumn("Int1", System.Type.GetType("System.Int32"));
            dtItemColumn.DefaultValue = 0;
            dtItem.Columns.Add(dtItemColumn);

            dtItemColumn = new DataColumn("Int2", System.Type.GetType("System.Int32"));
            dtItemColumn.DefaultValue = 0;
            dtItem.Columns.Add(dtItemColumn);

            dtItemColumn = new DataColumn("Int3", System.Type.GetType("System.Int32"));
            dtItemColumn.DefaultValue = 0;
            dtItem.Columns.Add(dtItemColumn);

            dtItemColumn = new DataColumn("Int4", System.Type.GetType("System.Int32"));
            dtItemColumn.DefaultValue = 0;
            dtItem.Columns.Add(dtItemColumn);

            dtItemColumn = new DataColumn("Int5", System.Type.GetType("System.Int32"));
            dtItemColumn.DefaultValue = 0;
            dtItem.Columns.Add(dtItemColumn);

            // Paid defaults to "N", a text flag rather than a boolean.
            dtItemColumn = new DataColumn("Paid", System.Type.GetType("System.String"));
            dtItemColumn.DefaultValue = "N";
            dtItem.Columns.Add(dtItemColumn);

            dtItemColumn = new DataColumn("Del", System.Type.GetType("System.Boolean"));
            dtItemColumn.DefaultValue = false;
            dtItem.Columns.Add(dtItemColumn);

            DataColumn[] pk = new DataColumn[1];
            pk[0] = dtItem.Columns["ID"];
            dtItem.PrimaryKey = pk;
            return dtItem;
        }

        /// <summary>
        /// Gets a ProfileData Transaction item by identity
        /// </summary>
        /// <param name="strID">The ID of the transaction item as a string</param>
        /// <returns>The Transaction as a DataTable with one row</returns>
        public static DataTable GetTransaction(string strID)
        {

            DataTable dt = GetEmptyTransactionTable();

            string strSQL = ProfileDataTransactionItemSelect() + " WHERE ID='" + EscapeSql(strID) + "'";

            // An empty ID returns an empty, correctly shaped table without a query.
            if (strID == "")
            {
                return dt;
            }
            try
            {
                SQLCEDatabase clsDataAccess = new SQLCEDatabase();
                dt = clsDataAccess.GetDataTable(strSQL);
                if (dt == null)
                {
                    dt = GetEmptyTransactionTable();
                }
                else
                {
                    // Tables from the database lack "Del", so it is added here to give the same
                    // shape as the empty table. The default is set before the column is added,
                    // so rows already loaded get false in "Del" too.
                    dt.Columns.Add(new DataColumn("Del", typeof(System.Boolean)) { DefaultValue = false });
                }
                return dt;
            }
            catch (Exception ex)
            {
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.ReportAndStop, ex.Source, "Get ProfileData items exception", ex.Message);
            }
        }

        /// <summary>
        /// Gets a Transaction list from profile identity
        /// </summary>
        /// <param name="strProfileDataID">The ID of the profile data instance - if empty string then an empty table is returned</param>
        /// <returns>The Transactions as a DataTable</returns>
        public static DataTable GetTransactionList(string strProfileDataID)
        {

            DataTable dt = GetEmptyTransactionTable();

            string strSQL = ProfileDataTransactionListSelect(strProfileDataID);

            // An empty profile-data ID gives an empty table without touching the database.
            if (strProfileDataID == "")
            {
                return dt;
            }
            try
            {
                SQLCEDatabase clsDataAccess = new SQLCEDatabase();
                dt = clsDataAccess.GetDataTable(strSQL);
                if (dt == null)
                {
                    dt = GetEmptyTransactionTable();
                }
                else
                {
                    dt.Columns.Add(new DataColumn("Del", typeof(System.Boolean)) { DefaultValue = false });
                }
                return dt;
            }
            catch (Exception ex)
            {
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.ReportAndStop, ex.Source, "Get ProfileData items exception", ex.Message);
            }
        }

        /// <summary>
        /// Gets a Transaction list from profile identity
        /// </summary>
        /// <param name="strProfileDataID">The ID of the profile data instance</param>
        /// <param name="strFilterCondition">The cargo condition</param>
        /// <returns>The Transactions as a DataTable</returns>
        public static DataTable GetTransactionList(string strProfileDataID, string strFilterCondition)
        {

            DataTable dt = GetEmptyTransactionTable();

            string strSQL = ProfileDataTransactionListSelect(strProfileDataID, strFilterCondition);

            if (strProfileDataID == "")
            {
                return dt;
            }
            try
            {
                SQLCEDatabase clsDataAccess = new SQLCEDatabase();
                dt = clsDataAccess.GetDataTable(strSQL);
                if (dt == null)
                {
                    dt = GetEmptyTransactionTable();
                }
                else
                {
                    dt.Columns.Add(new DataColumn("Del", typeof(System.Boolean)) { DefaultValue = false });
                }
                return dt;
            }
            catch (Exception ex)
            {
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.ReportAndStop, ex.Source, "Get ProfileData items exception", ex.Message);
            }
        }

        /// <summary>
        /// Adds, updates or deletes ProfileData transaction items from the rows of a datatable
        /// </summary>
        /// <param name="dsUpdated">Passed datatable to insert or update</param>
        /// <returns></returns>
        public static bool SaveProfileDataTransaction(DataTable dsUpdated)
        {
            bool blnResult = true;
            // Each row is handled on its own. An existing ID is deleted or updated depending on
            // "Del", and an unknown ID is inserted unless it is ticked "Del". A failed Insert,
            // Update or Delete sets the result to false but the loop carries on, while an
            // exception stops the loop and earlier rows stay saved.
            if (dsUpdated.Rows.Count > 0)
            {
                for (int R = 0; R < dsUpdated.Rows.Count; R++)
                {
                    DataRow dctRow = dsUpdated.Rows[R];
                    string strSQL = ProfileDataTransactionItemSelect() + " WHERE ID='" + EscapeSql(dctRow["ID"].ToString()) + "';";
                    System.Collections.Generic.Dictionary<string, object> dctKeyValue = new System.Collections.Generic.Dictionary<string, object>();

                    /// Data fields                   
                    dctKeyValue.Add("[ID]", dsUpdated.Rows[R]["ID"].ToString());
                    dctKeyValue.Add("ProfileDataID", dsUpdated.Rows[R]["ProfileDataID"].ToString());
                    dctKeyValue.Add("ProfileID", dsUpdated.Rows[R]["ProfileID"].ToString());
                    // Date is sent as DateTime.ToString(), so its format follows the current
                    // culture. A DBNull date becomes an empty string.
                    dctKeyValue.Add("[Date]", dsUpdated.Rows[R]["Date"].ToString());
                    // Free text and Cargo are DataHelper-encoded before storage, while numbers and
                    // IDs are stored as their plain ToString() form.
                    dctKeyValue.Add("Text1", DataHelper.EncodeString(dsUpdated.Rows[R]["Text1"].ToString()));
                    dctKeyValue.Add("Text2", DataHelper.EncodeString(dsUpdated.Rows[R]["Text2"].ToString()));
                    dctKeyValue.Add("Text3", DataHelper.EncodeString(dsUpdated.Rows[R]["Text3"].ToString()));
                    dctKeyValue.Add("Text4", DataHelper.EncodeString(dsUpdated.Rows[R]["Text4"].ToString()));
                    dctKeyValue.Add("Text5", DataHelper.EncodeString(dsUpdated.Rows[R]["Text5"].ToString()));
                    dctKeyValue.Add("Value1", dsUpdated.Rows[R]["Value1"].ToString());
                    dctKeyValue.Add("Value2", dsUpdated.Rows[R]["Value2"].ToString());
                    dctKeyValue.Add("Value3", dsUpdated.Rows[R]["Value3"].ToString());
                    dctKeyValue.Add("Value4", dsUpdated.Rows[R]["Value4"].ToString());
                    dctKeyValue.Add("Value5", dsUpdated.Rows[R]["Value5"].ToString());
                    dctKeyValue.Add("Percent1", dsUpdated.Rows[R]["Percent1"].ToString());
                    dctKeyValue.Add("Percent2", dsUpdated.Rows[R]["Percent2"].ToString());
                    dctKeyValue.Add("Percent3", dsUpdated.Rows[R]["Percent3"].ToString());
                    dctKeyValue.Add("Percent4", dsUpdated.Rows[R]["Percent4"].ToString());
                    dctKeyValue.Add("Percent5", dsUpdated.Rows[R]["Percent5"].ToString());
                    dctKeyValue.Add("Cargo", DataHelper.EncodeString(dsUpdated.Rows[R]["Cargo"].ToString()));
                    dctKeyValue.Add("Int1", dsUpdated.Rows[R]["Int1"].ToString());
                    dctKeyValue.Add("Int2", dsUpdated.Rows[R]["Int2"].ToString());
                    dctKeyValue.Add("Int3", dsUpdated.Rows[R]["Int3"].ToString());
                    dctKeyValue.Add("Int4", dsUpdated.Rows[R]["Int4"].ToString());
                    dctKeyValue.Add("Int5", dsUpdated.Rows[R]["Int5"].ToString());
                    dctKeyValue.Add("Paid", dsUpdated.Rows[R]["Paid"].ToString());

                    /// Update in database
                    try
                    {
                        SQLCEDatabase clsDataAccess = new SQLCEDatabase();

                        // Update existing

                        if (ExistsProfileDataTransactionItem(strSQL) == true)
                        {
                            // Field<Boolean> throws on DBNull. Loaded rows get false from the
                            // column default, and new rows from NewTransactionRow.
                            if (dsUpdated.Rows[R].Field<Boolean>("Del") == true)
                            {
                                // The row must be deleted from the table
                                if (!clsDataAccess.Delete("[Transaction]", " ID='" +
                                    EscapeSql(dctRow["ID"].ToString()) + "'"))
                                {
                                    blnResult = false;
                                }
                            }
                            else
                            {
                                if (!clsDataAccess.Update("[Transaction]", dctKeyValue, " ID='" +
                                    EscapeSql(dctRow["ID"].ToString()) + "'"))
                                {
                                    blnResult = false;
                                }
                            }
                        }
                        else if (dsUpdated.Rows[R].Field<Boolean>("Del") == false)
                        {
                            // Insert new, unless it was ticked Del before it was ever stored
                            if (!clsDataAccess.Insert("[Transaction]", dctKeyValue))
                            {
                                blnResult = false;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.ReportAndStop, ex.Source, "Save Transaction Update system exception", ex.Message);
                    }
                }
            }
            return blnResult;
        }


        /// <summary>
        /// Adds a new ProfileData transaction item using the existing structure of the datatable
        /// </summary>
        /// <param name="dt">Existing datatable including (optionally with rows)</param>
        /// <returns>DataRow as row in DataTable</returns>
        public static DataRow NewTransactionRow(DataTable dt)
        {
            // The row is created but not added, so the caller must add it to the table. ID starts
            // empty and must be set before saving, or every such row would share the same key.
            DataRow R = dt.NewRow();
            R.SetField("ID", "");
            R.SetField("ProfileDataID", "");
            R.SetField("ProfileID", "");
            R.SetField("Text1", "");
            R.SetField("Text2", "");
            R.SetField("Text3", "");
            R.SetField("Text4", "");
            R.SetField("Text5", "");
            // The DateTime column starts as DBNull here and is left for the caller to set.
            R.SetField<DateTime?>("Date", null);
            R.SetField("Value1", 0m);
            R.SetField("Value2", 0m);
            R.SetField("Value3", 0m);
            R.SetField("Value4", 0m);
            R.SetField("Value5", 0m);
            R.SetField("Percent1", 0m);
            R.SetField("Percent2", 0m);
            R.SetField("Percent3", 0m);
            R.SetField("Percent4", 0m);
            R.SetField("Percent5", 0m);
            R.SetField("Cargo", "");
            R.SetField("Int1", 0);
            R.SetField("Int2", 0);
            R.SetField("Int3", 0);
            R.SetField("Int4", 0);
            R.SetField("Int5", 0);
            R.SetField("Paid", "N");
            R.SetField("Del", false);
            return R;
        }

        /// <summary>
        /// Method for deleting the transactions of a profile from the database
        /// </summary>
        /// <param name="_ProfileID">Identity of profile whose transactions are deleted</param>
        /// <returns></returns>        
        public static bool DeleteTransactions(string _ProfileID)
        {
            // An empty profile ID returns false without deleting anything, so it never matches
            // rows whose ProfileID is empty.
            if (_ProfileID == "")
            {
                return false;
            }
            SQLCEDatabase clsDataAccess = new SQLCEDatabase();

            // Remove the profile's transaction records
            if (!clsDataAccess.Delete("[Transaction]", " ProfileID='" + EscapeSql(_ProfileID) + "'"))
            {
                return false;
            }
            else
            {
                return true;
            }
        }


    }
}
