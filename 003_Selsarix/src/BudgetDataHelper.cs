/*
 * Builds SQL text against the BudgetTrans table and moves its rows between the SQL CE database and
 * DataTables. The readers build a SELECT, return an empty transaction table when the key is empty,
 * and otherwise add a Del column to whatever the query returns. SaveProfileDataBudgetTransaction
 * reads that Del flag row by row to choose between delete, update and insert. Every
 * caller-supplied value placed inside a quoted WHERE literal passes through EscapeSql first.
 * NewBudgetTable supplies the separate in-memory shape that BudgetSetter fills and then inserts
 * through its own Save.
 */
using System;
using System.Data;
using GalvaRo.Framework.Library;

namespace Selsarix
{
    public class BudgetDataHelper
    {
        // Escapes a value for use inside a quoted SQL literal
        private static string EscapeSql(string strValue)
        {
            return strValue == null ? "" : strValue.Replace("'", "''");
        }
        // Select statement for budget transaction items
        public static string ProfileDataBudgetTransactionItemSelect()
        {
            // No WHERE clause here: callers append their own condition after the trailing space,
            // and the column order matches the parameter names used when saving.
            return "SELECT [ID],[ProfileDataID],[ProfileID],[Date],[Text1],[Text2],[Text3],[Text4],[Text5],[Value1],[Value2],[Value3],[Value4],[Value5],[Percent1],[Percent2],[Percent3],[Percent4],[Percent5],[Cargo],[Int1],[Int2],[Int3],[Int4],[Int5],[Paid] " +
                   "FROM [BudgetTrans] ";
        }
        public static string ProfileDataBudgetTransactionListSelect(string strProfileDataID)
        {
            // Filters by ProfileDataID to return every budget row belonging to one profile data
            // entry; the key is escaped before it is placed between the quotes.
            return  "SELECT [ID],[ProfileDataID],[ProfileID],[Date],[Text1],[Text2],[Text3],[Text4],[Text5],[Value1],[Value2],[Value3],[Value4],[Value5],[Percent1],[Percent2],[Percent3],[Percent4],[Percent5],[Cargo],[Int1],[Int2],[Int3],[Int4],[Int5],[Paid] " +
                   "FROM [BudgetTrans] WHERE ProfileDataID='" + EscapeSql(strProfileDataID) + "';";
        }
        //Get a new budget table. This is used for budget points
        public static DataTable NewBudgetTable()
        {
            // The primary key on ID means adding a second row with the same ID throws, so callers
            // must give each row a distinct ID; BudgetSetter uses a new GUID per row.
            DataTable dt = new DataTable("Data");
            DataColumn col = new DataColumn("ID", Type.GetType("System.String"));
            // Any row added without setting ID gets "1", which would collide with the next such
            // row under the primary key.
            col.DefaultValue = "1";
            dt.Columns.Add(col);
            col = new DataColumn("Del", Type.GetType("System.Boolean"));
            // Del and Paid default to false so a freshly added row is neither marked for deletion
            // nor treated as paid.
            col.DefaultValue = false;    
            dt.Columns.Add(col);
            col = new DataColumn("BudgetDate", typeof(DateTime));
            dt.Columns.Add(col);
            col = new DataColumn("Detail", Type.GetType("System.String"));
            dt.Columns.Add(col);
            col = new DataColumn("BudgetType", Type.GetType("System.String"));
            dt.Columns.Add(col);
            col = new DataColumn("Category", Type.GetType("System.String"));
            dt.Columns.Add(col);
            col = new DataColumn("Amount", Type.GetType("System.Decimal"));
            dt.Columns.Add(col);
            col = new DataColumn("IncomeAmount", Type.GetType("System.Decimal"));
            dt.Columns.Add(col);
            col = new DataColumn("ExpenseAmount", Type.GetType("System.Decimal"));
            dt.Columns.Add(col);
            col = new DataColumn("ShareIncomeAmount", Type.GetType("System.Decimal"));
            dt.Columns.Add(col);
            col = new DataColumn("ShareExpenseAmount", Type.GetType("System.Decimal"));
            dt.Columns.Add(col);
            col = new DataColumn("RunningTotal", Type.GetType("System.Decimal"));
            dt.Columns.Add(col);
            col = new DataColumn("Paid", Type.GetType("System.Boolean"));
            col.DefaultValue = false;
            dt.Columns.Add(col);
            DataColumn[] pkc = new DataColumn[1];
            pkc[0] = dt.Columns["ID"];
            dt.PrimaryKey = pkc;
            return dt;
        }
        // Refreshes a budget transaction from the database
        public static DataTable GetBudgetTransaction(string strID)
        {
            // Starts from the empty transaction shape so the empty-ID early return and a null
            // query result both give callers a usable table instead of null.
            DataTable dt = TransactionDataHelper.GetEmptyTransactionTable();
            string SQL = BudgetDataHelper.ProfileDataBudgetTransactionItemSelect() +
                " WHERE ID='" + EscapeSql(strID) + "'";

            // An empty ID returns before any database work; a null ID does not match this check
            // and is queried as an empty literal.
            if (strID == "")
            {
                return dt;
            }
            try
            {
                var mDB = new SQLCEDatabase();
                dt = mDB.GetDataTable(SQL);
                if (dt == null)
                {
                    dt = TransactionDataHelper.GetEmptyTransactionTable();
                }
                else
                {
                    // Adding Del with a default gives every loaded row a false flag, which
                    // SaveProfileDataBudgetTransaction later reads to decide whether to delete.
                    dt.Columns.Add(new DataColumn("Del", typeof(Boolean)) { DefaultValue = false });
                }
                return dt;
            }
            catch (Exception ex)
            {
                // Any failure, including a bad connection or bad SQL, is rethrown as a
                // medium-severity TXDataException carrying the original source and message.
                throw new TXDataException(ErrorSeverity.Medium, ex.Source, "Get BudgetData items exception", ex.Message);
            }

        }
        // Refreshes a budget transaction list from the database
        public static DataTable GetBudgetTransactionList(string strProfileDataID)
        {
            // Same flow as GetBudgetTransaction, but returns all rows for one ProfileDataID rather
            // than a single row by ID.
            DataTable dt = TransactionDataHelper.GetEmptyTransactionTable();
            string SQL = BudgetDataHelper.ProfileDataBudgetTransactionListSelect(strProfileDataID);
            if (strProfileDataID == "")
            {
                return dt;
            }
            try
            {
                var mDB = new SQLCEDatabase();
                dt = mDB.GetDataTable(SQL);
                if (dt == null)
                {
                    dt = TransactionDataHelper.GetEmptyTransactionTable();
                }
                else
                {
                    dt.Columns.Add(new DataColumn("Del", typeof(Boolean)) { DefaultValue = false });
                }
                return dt;
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.Medium, ex.Source, "Get BudgetData items exception", ex.Message);
            }
        }
        // Checks if a budget transaction exists
        public static bool ExistsProfileDataBudgetTransactionItem(string strSQL)
        {
            // Takes a complete SQL statement rather than a key, and reports true when that query
            // returns at least one row.
            DataTable dtResults;
            string SQL = strSQL;
               try
            {
                if (strSQL == "")
                {
                    // This exception is thrown inside the try, so the catch below rethrows it as a
                    // medium-severity "Exists BudgetItem exception".
                    throw new TXDataException(ErrorSeverity.Critical,"ExistsBudgetItem", "Missing parameter","One or more parameters are missing data.");
                }

                var mDB = new SQLCEDatabase();
                dtResults = mDB.GetDataTable(SQL);
                return (dtResults.Rows.Count > 0);
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.Medium, ex.Source, "Exists BudgetItem exception", ex.Message);
            }
        }
        // save transactions
        public static bool SaveProfileDataBudgetTransaction(DataTable dsUpdated)
        {
            // Returns false if any single delete, update or insert reports failure, but the loop
            // still carries on with the remaining rows; an exception stops the loop at once.
            bool bResults = true;

            if (dsUpdated.Rows.Count > 0)
            {
                for (int i = 0; i < dsUpdated.Rows.Count; i++)
                {
                    DataRow dr = dsUpdated.Rows[i];
                    string SQL = BudgetDataHelper.ProfileDataBudgetTransactionItemSelect() +
                        " WHERE ID='" + EscapeSql(dr["ID"].ToString()) + "';";
                    var parameters = new System.Collections.Generic.Dictionary<string, object>();
                    parameters.Add("[ID]", dsUpdated.Rows[i]["ID"].ToString());
                    parameters.Add("[ProfileDataID]", dsUpdated.Rows[i]["ProfileDataID"].ToString());
                    parameters.Add("[ProfileID]", dsUpdated.Rows[i]["ProfileID"].ToString());
                    parameters.Add("[Date]", dsUpdated.Rows[i]["Date"].ToString());
                    // The row's Text fields are overwritten in place with their encoded form, so
                    // the caller's DataTable holds encoded text after the save, and the parameters
                    // below read those encoded values.
                    dsUpdated.Rows[i].SetField<string>("Text1", DataHelper.EncodeString(dsUpdated.Rows[i]["Text1"].ToString()));
                    dsUpdated.Rows[i].SetField<string>("Text2", DataHelper.EncodeString(dsUpdated.Rows[i]["Text2"].ToString()));
                    dsUpdated.Rows[i].SetField<string>("Text3", DataHelper.EncodeString(dsUpdated.Rows[i]["Text3"].ToString()));
                    dsUpdated.Rows[i].SetField<string>("Text4", DataHelper.EncodeString(dsUpdated.Rows[i]["Text4"].ToString()));
                    dsUpdated.Rows[i].SetField<string>("Text5", DataHelper.EncodeString(dsUpdated.Rows[i]["Text5"].ToString()));
                    parameters.Add("[Text1]", dsUpdated.Rows[i]["Text1"].ToString() );
                    parameters.Add("[Text2]", dsUpdated.Rows[i]["Text2"].ToString() );
                    parameters.Add("[Text3]", dsUpdated.Rows[i]["Text3"].ToString() );
                    parameters.Add("[Text4]", dsUpdated.Rows[i]["Text4"].ToString() );
                    parameters.Add("[Text5]", dsUpdated.Rows[i]["Text5"].ToString() );
                    // Every value is passed as its ToString form, so numbers, dates and the Paid
                    // flag reach the database layer as text.
                    parameters.Add("[Value1]", dsUpdated.Rows[i]["Value1"].ToString() );
                    parameters.Add("[Value2]", dsUpdated.Rows[i]["Value2"].ToString() );
                    parameters.Add("[Value3]", dsUpdated.Rows[i]["Value3"].ToString() );
                    parameters.Add("[Value4]", dsUpdated.Rows[i]["Value4"].ToString() );
                    parameters.Add("[Value5]", dsUpdated.Rows[i]["Value5"].ToString() );
                    parameters.Add("[Percent1]", dsUpdated.Rows[i]["Percent1"].ToString() );
                    parameters.Add("[Percent2]", dsUpdated.Rows[i]["Percent2"].ToString() );
                    parameters.Add("[Percent3]", dsUpdated.Rows[i]["Percent3"].ToString() );
                    parameters.Add("[Percent4]", dsUpdated.Rows[i]["Percent4"].ToString() );
                    parameters.Add("[Percent5]", dsUpdated.Rows[i]["Percent5"].ToString() );
                    parameters.Add("[Cargo]", dsUpdated.Rows[i]["Cargo"].ToString() );
                    parameters.Add("[Int1]", dsUpdated.Rows[i]["Int1"].ToString() );
                    parameters.Add("[Int2]", dsUpdated.Rows[i]["Int2"].ToString() );
                    parameters.Add("[Int3]", dsUpdated.Rows[i]["Int3"].ToString() );
                    parameters.Add("[Int4]", dsUpdated.Rows[i]["Int4"].ToString() );
                    parameters.Add("[Int5]", dsUpdated.Rows[i]["Int5"].ToString() );
                    parameters.Add("[Paid]", dsUpdated.Rows[i]["Paid"].ToString() ); 
                       
                    try
                    {
                        var mDB = new SQLCEDatabase();

                        // The existence check runs the BudgetTrans SELECT through the Transaction
                        // helper; the writes go to BudgetTrans, where GetBudgetTransactionList reads.
                        if (TransactionDataHelper.ExistsProfileDataTransactionItem(SQL))
                        {
                            // An existing row flagged Del is deleted; an existing row without the
                            // flag is updated in full from the parameter set.
                            if (dsUpdated.Rows[i].Field<Boolean>("Del").Equals(true))
                            {
                                if (!mDB.Delete("[BudgetTrans]", " ID='" + EscapeSql(dr["ID"].ToString()) + "'"))
                                {
                                    bResults = false;
                                }
                            }
                            else
                            {
                                if (!mDB.Update("[BudgetTrans]", parameters, " ID='" + EscapeSql(dr["ID"].ToString()) + "'"))
                                {
                                    bResults = false;
                                }
                            }
                        }
                        else if (dsUpdated.Rows[i].Field<Boolean>("Del").Equals(false))
                        {
                            // A row marked Del that is not found in the database is skipped.
                            if (!mDB.Insert("[BudgetTrans]", parameters))
                            {
                                bResults = false;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure on any row is rethrown as a medium-severity exception, leaving
                        // the rows before it already written.
                        throw new TXDataException(ErrorSeverity.Medium, ex.Source, "Save Transaction Update system exception", ex.Message);
                    }
                }
            }
            return bResults;
        }
    }
}
