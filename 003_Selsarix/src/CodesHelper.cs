/*
 * Builds SQL text for the TaxstarCodes table, which has ID, Code and Category columns, and runs it
 * through SQLCEDatabase, creating a new database object for each query. Every caller-supplied
 * value is embedded between single quotes after EscapeSql doubles any quote inside it. SaveCodes
 * writes a table row by row, using ExistsCode to choose between an update and an insert.
 */
using System;
using System.Data;

using GalvaRo.Framework;
using GalvaRo.Framework.Library;
using System.Collections.Generic;
using System.Reflection;



namespace Selsarix
{
    public class CodesHelper
    {
        #region sql
        /// <summary>
        /// Doubling quotes keeps a value inside its literal: O'Neil becomes O''Neil; null stays
        /// null and concatenates as an empty string, giving ID=''.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
        /// <summary>
        /// The trailing space lets callers append a WHERE clause directly.
        /// </summary>
        public static string CodesSelectBase()
        {
            return "SELECT ID,Code,Category FROM TaxstarCodes ";
        }
        public static string CodesItemSelect(string strID)
        {
            return CodesSelectBase() + "WHERE ID='" + EscapeSql(strID) + "'";
        }
        /// <summary>
        /// Returns only the Code column, whereas GetCodes returns all three columns sorted by Code.
        /// </summary>
        public static string CodesListSelect(string strCat)
        {
            return "SELECT Code FROM TaxstarCodes WHERE Category='" + EscapeSql(strCat) + "' ORDER BY Category";
        }
        #endregion

        #region codes
        /// <summary>
        /// Matches the database table: three string columns with ID as the primary key.
        /// </summary>
        public static DataTable GetEmptyFilesTable()
        {

            DataTable dt = new DataTable("TaxstarCodes");

            DataColumn colID = new DataColumn("ID", System.Type.GetType("System.String"));
            dt.Columns.Add(colID);
            colID = new DataColumn("Code", System.Type.GetType("System.String"));
            dt.Columns.Add(colID);
            colID = new DataColumn("Category", System.Type.GetType("System.String"));
            dt.Columns.Add(colID);

            DataColumn[] columns = new DataColumn[1];
            columns[0] = dt.Columns["ID"];
            dt.PrimaryKey = columns;

            return dt;
        }
        public static bool SaveCodes(DataTable dtUpdated)
        {

            // An empty table counts as a failed save.
            if (dtUpdated.Rows.Count == 0)
            {
                return false; ;
            }
            Dictionary<string, object> dictionary =
                new Dictionary<string, object>();

            for (int x = 0; x < dtUpdated.Rows.Count; x++)
            {

                // Each row gets its own dictionary, keyed by column name, which Update or Insert
                // receives.
                dictionary = new Dictionary<string, object>();
                dictionary.Add("ID", dtUpdated.Rows[x]["ID"].ToString());
                dictionary.Add("Code", dtUpdated.Rows[x]["Code"].ToString());
                dictionary.Add("Category", dtUpdated.Rows[x]["Category"].ToString());

                SQLCEDatabase _db = new SQLCEDatabase("TaxstarCodes");
                try
                {
                    // Each row costs a SELECT before the write; an empty ID makes ExistsCode
                    // throw, which the catch below rewraps with Stop severity.
                    if (CodesHelper.ExistsCode(dtUpdated.Rows[x]["ID"].ToString()) == true)
                    {
                        if (_db.Update("TaxstarCodes", dictionary, " ID='" + EscapeSql(dtUpdated.Rows[x]["ID"].ToString()) + "'") == false)
                        {
                            // The method stops at the first failed row; rows already written are
                            // not rolled back here.
                            return false;
                        }
                    }
                    else
                    {
                        if (_db.Insert("TaxstarCodes", dictionary) == false)
                        {
                            return false;
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw new Selsarix.TXDataException(ErrorSeverity.Stop, ex.Source, "Codes save error", ex.Message);
                }
            }

            return true;
        }
        /// <summary>
        /// Throws for an empty ID; otherwise true when at least one row has that ID.
        /// </summary>
        public static Boolean ExistsCode(string _CodeID)
        {
            if (_CodeID == "")
            {
                throw new Selsarix.TXDataException(ErrorSeverity.Stop, "ExistsCode", "Missing parameter", "One or more parameters are missing data.");
            }
            SQLCEDatabase db = new SQLCEDatabase("TaxstarCodes");
            DataTable dtDataReader;
            string selectQuery = CodesItemSelect(_CodeID);

            dtDataReader = db.GetDataTable(selectQuery);

            return (dtDataReader.Rows.Count > 0);
        }

        /// <summary>
        /// Wraps any database failure as a Warning, unlike SaveCodes, which uses Stop.
        /// </summary>
        public static DataTable GetCodes(string _strCategory)
        {

            DataTable dt = new DataTable();

            try
            {
                SQLCEDatabase db = new SQLCEDatabase("TaxstarCodes");
                string selectQuery;
                selectQuery = CodesSelectBase() + " WHERE Category='" + EscapeSql(_strCategory) + "' ORDER BY Code";

                dt = db.GetDataTable(selectQuery);
            }
            catch (Exception ex)
            {
                throw new Selsarix.TXDataException(ErrorSeverity.Warning, ex.Source, "Codes List load error", ex.Message);
            }
            return dt;
        }
        public static DataTable GetCodesList(string _strCategory)
        {
            DataTable dtCodes = new DataTable();

            try
            {
                SQLCEDatabase _db = new SQLCEDatabase("TaxstarCodes");

                string selectQuery = CodesListSelect(_strCategory);
                dtCodes = _db.GetDataTable(selectQuery);
            }
            catch (Exception ex)
            {
                throw new Selsarix.TXDataException(ErrorSeverity.Warning, ex.Source, "Codes List load error", ex.Message);
            }
            return dtCodes;
        }

        #endregion
    }
}
