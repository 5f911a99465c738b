/*
 * Reads and writes named report settings in a ReportSettings table, and checks for ProfileData
 * rows under the 'Profile Report Settings' workpaper. Each query is built as an SQL string, with
 * text values passed through EscapeSqlLiteral, and run on a new SQLCEDatabase instance.
 * SaveReportSettings uses the two existence checks to choose between updating by ID, updating by
 * name, or inserting. Database failures are rethrown as TXDataException, at a severity that
 * depends on the operation.
 */
using System;
using System.Data;
using System.Data.SqlServerCe;
using GalvaRo.Framework;
using GalvaRo.Framework.Library;

namespace Selsarix
{
    internal class ProfileReportSettingsHelper
    {
        /// <summary>
        /// Column list shared by the existence checks and GetList, which append a WHERE clause
        /// straight after it, so it ends without a semicolon.
        /// </summary>
        public static string SelectListBase()
        {
            return "SELECT ID,SettingsName FROM ReportSettings";
        }

        public static string SelectListDetail()
        {
            // Adds XMLData to the base columns, giving the same column set as
            // GetEmptyReportSettingsListTable.
            return "SELECT ID,SettingsName,XMLData FROM ReportSettings";
        }

        private static string EscapeSqlLiteral(string value)
        {
            // Doubling each single quote keeps a value inside a quoted SQL literal, so it's
            // becomes it''s; null is passed back as null.
            return value == null ? null : value.Replace("'", "''");
        }

        public static string ProfileReportSettingsListSelect(string strDisplay)
        {
            // The workpaper value is fixed, so only the escaped display name varies.
            return "SELECT ID,ProfileID,Workpaper,DisplayName,Type FROM ProfileData WHERE Workpaper='Profile Report Settings' AND DisplayName='" + EscapeSqlLiteral(strDisplay) + "';";
        }

        public static System.Data.DataTable GetEmptyReportSettingsListTable()
        {
            // All three columns hold strings; making ID the primary key means the table rejects a
            // second row with the same ID.
            System.Data.DataTable dataTable = new System.Data.DataTable("ReportSettings");
            DataColumn column = new DataColumn("ID", System.Type.GetType("System.String"));
            dataTable.Columns.Add(column);
            column = new DataColumn("SettingsName", System.Type.GetType("System.String"));
            dataTable.Columns.Add(column);
            column = new DataColumn("XMLData", System.Type.GetType("System.String"));
            dataTable.Columns.Add(column);
            DataColumn[] primaryKey = new DataColumn[1];
            primaryKey[0] = dataTable.Columns["ID"];
            dataTable.PrimaryKey = primaryKey;
            return dataTable;
        }

        public static bool ExistsSettings(string strID)
        {
            // Only an empty string is rejected here; other values go straight into the query.
            if ((strID == ""))
            {
                throw new TXDataException(ErrorSeverity.Blocking, "ExistsProfile", "Missing parameter", "One or more parameters are missing data.");
            }
            SQLCEDatabase sqlceDatabase = new SQLCEDatabase();
            
            string sql = ("" 
                        + (SelectListBase() 
                        + (" WHERE ID=\'" 
                        + (EscapeSqlLiteral(strID) + "\'"))));
            System.Data.DataTable dataTable = sqlceDatabase.GetDataTable(sql);
            // True when at least one row matches, so several rows with the same ID also count as
            // existing.
            return (0 < dataTable.Rows.Count);
        }

        public static bool ExistsSettingsName(string strName)
        {
            // Uses the same check, label and message as ExistsSettings.
            if ((strName == ""))
            {
                throw new TXDataException(ErrorSeverity.Blocking, "ExistsProfile", "Missing parameter", "One or more parameters are missing data.");
            }

            SQLCEDatabase sqlceDatabase = new SQLCEDatabase();

            string sql = ("" 
                        + (SelectListBase() 
                        + (" WHERE SettingsName=\'" 
                        + (EscapeSqlLiteral(strName) + "\'"))));
            

            System.Data.DataTable dataTable = sqlceDatabase.GetDataTable(sql);
            return (0 < dataTable.Rows.Count);
        }

        public static bool SaveReportSettings(string _ID, string _Name, string _XMLData, ProfileReportSettings pr)
        {
            // Returns false without touching the database when the ID or name is empty; XMLData
            // may be empty.
            if ((_ID == "" |
                (_Name == "")))
            {
                return false;
            }
            // The keys are the ReportSettings column names, so one dictionary serves both Update
            // and Insert.
            System.Collections.Generic.Dictionary<string, object> dictionary = new System.Collections.Generic.Dictionary<string, object>();
            dictionary.Add("ID", _ID);
            dictionary.Add("SettingsName", _Name);
            dictionary.Add("XMLData", _XMLData);
            SQLCEDatabase sqlceDatabase = new SQLCEDatabase();
            try
            {
                // A matching ID is checked first, so a record can be renamed under its ID.
                // Otherwise a record with the same name is updated instead of adding a duplicate:
                // for a new ID 7 and an existing name Monthly, the dictionary holding ID 7 is
                // applied to the row named Monthly.
                if (ExistsSettings(_ID))
                {
                    //Call update query
                    return sqlceDatabase.Update("ReportSettings", dictionary, (" ID=\'" + (EscapeSqlLiteral(_ID) + "\'")));
                }
                else
                {
                    //check name now
                    if (ExistsSettingsName(_Name))
                    {
                        //Call update query
                        return sqlceDatabase.Update("ReportSettings", dictionary, (" SettingsName=\'" + (EscapeSqlLiteral(_Name) + "\'")));
                    }
                    //Call the insert query
                    return sqlceDatabase.Insert("ReportSettings", dictionary);
                }
            }
            catch (System.Exception ex)
            {
                // Any failure, including the existence checks' own exception, is rethrown as
                // Blocking with the original message kept.
                throw new TXDataException(ErrorSeverity.Blocking, ex.Source, "Report Settings save error", ex.Message);
            }
        }

        public System.Data.DataTable GetList()
        {
            // Unlike the other members this is an instance method, and the query result replaces
            // this table, so the returned table has only the columns from SelectListBase.
            System.Data.DataTable emptyReportSettingsListTable = GetEmptyReportSettingsListTable();
            try
            {
                SQLCEDatabase sqlceDatabase = new SQLCEDatabase();
                string sql = SelectListBase();
                emptyReportSettingsListTable = (sqlceDatabase.GetDataTable(sql));
                return emptyReportSettingsListTable;
            }
            catch (System.Exception ex)
            {
                // List load failures are reported at Warning severity.
                throw new TXDataException(ErrorSeverity.Warning, ex.Source, "Report Settings List load error", ex.Message);
            }
        }

        public static bool ExistsProfileReportSettingsItem(string strDisplay)
        {
            System.Data.DataTable dt;
            string strSQL = ProfileReportSettingsListSelect(strDisplay);
            // An empty display name is reported as existing without running the query.
            if (strDisplay == "")
                return true;

            try
            {
                SQLCEDatabase dbAccess = new SQLCEDatabase();
                dt = dbAccess.GetDataTable(strSQL);
                return (dt.Rows.Count > 0);
            }
            catch (System.Exception ex)
            {
                // Lookup failures here are reported at Information severity.
                throw new TXDataException(ErrorSeverity.Information, ex.Source, "Exists ProfileReportSettings item exception", ex.Message);
            }
        }
    }
}
