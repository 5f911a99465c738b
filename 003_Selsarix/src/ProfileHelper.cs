/*
 * Reads and writes rows of the Profiles table through SQLCEDatabase. Each query is built as a
 * string from the shared column list in ProfileSelectBase, with text values escaped by SqlQuote.
 * GetEmptyProfileTable gives a DataTable with the same twelve columns, which SaveProfile can take
 * back as a single row. SaveProfile calls ExistsProfile first to choose between an update and an
 * insert. DeleteProfile removes the Profiles row before asking ProfileDataHelper to remove the
 * profile's other data. Empty IDs or names are refused: DeleteProfile and SaveProfile return
 * false, and the query methods throw TXDataException.
 */
using System;
using System.Collections.Generic;

namespace Selsarix
{
    class ProfileHelper
    {
        #region Static Methods
        /// <summary>
        /// Column order here matches GetEmptyProfileTable; callers append a WHERE clause straight
        /// after it, so the string must end with the table name.
        /// </summary>
        public static string ProfileSelectBase()
        {
            return "SELECT ID,ProfileName,ProfileOwner,YearStartDay,YearStartMonth,YearEndDay,YearEndMonth,ProfileYear,ModuleType,Created,Updated,Cargo FROM Profiles";
        }

        /// <summary>
        /// Doubles each single quote so a value can sit inside a '...' literal, e.g. O'Brien
        /// becomes O''Brien and the clause reads ProfileName='O''Brien'. A null input gives null,
        /// which string concatenation turns into an empty literal.
        /// </summary>
        private static string SqlQuote(string strValue)
        {
            return strValue == null ? null : strValue.Replace("'", "''");
        }

        #region DataTable Methods
        /// <summary>
        /// Builds a detached table whose columns mirror ProfileSelectBase in name and order; the
        /// four day and month columns are Int64 and all the others are strings, including the
        /// Created and Updated stamps.
        /// </summary>
        public static System.Data.DataTable GetEmptyProfileTable()
        {
            System.Data.DataTable dtReturn;

            dtReturn = new System.Data.DataTable("Profiles");
            System.Data.DataColumn myDataColumn = new System.Data.DataColumn("ID", System.Type.GetType("System.String"));
            dtReturn.Columns.Add(myDataColumn);
            myDataColumn = new System.Data.DataColumn("ProfileName", System.Type.GetType("System.String"));
            dtReturn.Columns.Add(myDataColumn);
            myDataColumn = new System.Data.DataColumn("ProfileOwner", System.Type.GetType("System.String"));
            dtReturn.Columns.Add(myDataColumn);
            myDataColumn = new System.Data.DataColumn("YearStartDay", System.Type.GetType("System.Int64"));
            dtReturn.Columns.Add(myDataColumn);
            myDataColumn = new System.Data.DataColumn("YearStartMonth", System.Type.GetType("System.Int64"));
            dtReturn.Columns.Add(myDataColumn);
            myDataColumn = new System.Data.DataColumn("YearEndDay", System.Type.GetType("System.Int64"));
            dtReturn.Columns.Add(myDataColumn);
            myDataColumn = new System.Data.DataColumn("YearEndMonth", System.Type.GetType("System.Int64"));
            dtReturn.Columns.Add(myDataColumn);
            myDataColumn = new System.Data.DataColumn("ProfileYear", System.Type.GetType("System.String"));
            dtReturn.Columns.Add(myDataColumn);
            myDataColumn = new System.Data.DataColumn("ModuleType", System.Type.GetType("System.String"));
            dtReturn.Columns.Add(myDataColumn);
            myDataColumn = new System.Data.DataColumn("Created", System.Type.GetType("System.String"));
            dtReturn.Columns.Add(myDataColumn);
            myDataColumn = new System.Data.DataColumn("Updated", System.Type.GetType("System.String"));
            dtReturn.Columns.Add(myDataColumn);
            myDataColumn = new System.Data.DataColumn("Cargo", System.Type.GetType("System.String"));
            dtReturn.Columns.Add(myDataColumn);


            // Making ID the primary key makes it unique and non-null in this table, so adding a
            // second row with the same ID throws, and Rows.Find can look rows up by ID.
            System.Data.DataColumn[] colPrimaryKey = new System.Data.DataColumn[1];
            colPrimaryKey[0] = dtReturn.Columns["ID"];
            dtReturn.PrimaryKey = colPrimaryKey;

            return dtReturn;
        }
        #endregion

        /// <summary>
        /// An empty ID returns false without touching the database; if the Profiles delete reports
        /// failure, the profile's other data is left in place.
        /// </summary>
        public static bool DeleteProfile(string _ID)
        {
            if (_ID == "")
                return false;

            SQLCEDatabase DB = new SQLCEDatabase("TaxstarData");

            if (!DB.Delete("Profiles", " ID='" + SqlQuote(_ID) + "'"))
                return false;

            // The result is whatever ProfileDataHelper reports, so true means both deletes
            // reported success.
            return ProfileDataHelper.deleteProfileData(_ID);
        }

        /// <summary>
        /// Any matching row counts, so the answer is true when one or more rows carry the ID.
        /// </summary>
        public static bool ExistsProfile(string strProfileID)
        {
            if (strProfileID == "")
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Error, "ExistsProfile", "Missing parameter", "One or more parameters are missing data.");

            // Opened with the parameterless constructor, while the other methods here pass the
            // named store "TaxstarData".
            SQLCEDatabase DB = new SQLCEDatabase();
            System.Data.DataTable dtResult;

            string strQuery = ProfileSelectBase() + " WHERE ID='" + SqlQuote(strProfileID) + "'";

            dtResult = DB.GetDataTable(strQuery);
            if (dtResult.Rows.Count > 0)
                return true;
            else
                return false;

        }

        /// <summary>
        /// True when one or more profiles carry the given name as written in the literal.
        /// </summary>
        public static bool ExistsProfileName(string strProfileName)
        {
            if (strProfileName == "")
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Error, "ExistsProfile", "Missing parameter", "One or more parameters are missing data.");

            SQLCEDatabase DB = new SQLCEDatabase("TaxstarData");
            System.Data.DataTable dtResult;

            string strQuery = ProfileSelectBase() + " WHERE ProfileName='" + SqlQuote(strProfileName) + "'";

            dtResult = DB.GetDataTable(strQuery);
            if (dtResult.Rows.Count > 0)
                return true;
            else
                return false;

        }

        /// <summary>
        /// Returns every profile except the given one; when the query yields null, an empty table
        /// with the profile columns is returned instead, so callers can still read Rows and
        /// Columns.
        /// </summary>
        public static System.Data.DataTable ProfileListExCurrent(string strProfileID)
        {
            if (strProfileID == "")
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Error, "ExistsProfile", "Missing parameter", "One or more parameters are missing data.");

            SQLCEDatabase DB = new SQLCEDatabase("TaxstarData");
            System.Data.DataTable dtResult;
            
            string strQuery = ProfileSelectBase() + " WHERE ID <>'" + SqlQuote(strProfileID) + "'";

            dtResult = DB.GetDataTable(strQuery);
            if (dtResult == null)
                return GetEmptyProfileTable();
            else
                return dtResult;

        }
        
        /// <summary>
        /// Returns the query result directly, holding whatever rows match the ID.
        /// </summary>
        public static System.Data.DataTable GetProfile(string strProfileID)
        {
            if (strProfileID == "")
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Error, "ExistsProfile", "Missing parameter", "One or more parameters are missing data.");

            System.Data.DataTable dtResult = GetEmptyProfileTable();
            SQLCEDatabase DB = new SQLCEDatabase("TaxstarData");
            
            string strQuery = ProfileSelectBase() + " WHERE ID = '" + SqlQuote(strProfileID) + "'";

            dtResult = DB.GetDataTable(strQuery);
            return dtResult;
        }

        #region Persistence
        /// <summary>
        /// Expects exactly one row; any other count or an empty ID returns false before anything is
        /// written. The row's own ID column is not read; _ID is used instead.
        /// </summary>
        public static bool SaveProfile(System.Data.DataTable dtUpdated, string _ID)
        {
            if (dtUpdated.Rows.Count != 1 || _ID == "")
                return false;

            // Every value goes through ToString, so the Int64 day and month columns are passed as
            // text and a DBNull cell becomes an empty string. A missing column throws here, before
            // the try block, so that error is not wrapped.
            System.Collections.Generic.Dictionary<string, object> dictColumns = new Dictionary<string, object>();
            dictColumns.Add("ID", _ID);
            dictColumns.Add("ProfileName", dtUpdated.Rows[0]["ProfileName"].ToString());
            dictColumns.Add("ProfileOwner", dtUpdated.Rows[0]["ProfileOwner"].ToString());
            dictColumns.Add("YearStartDay",dtUpdated.Rows[0]["YearStartDay"].ToString());
            dictColumns.Add("YearStartMonth",dtUpdated.Rows[0]["YearStartMonth"].ToString());
            dictColumns.Add("YearEndDay", dtUpdated.Rows[0]["YearEndDay"].ToString());
            dictColumns.Add("YearEndMonth",dtUpdated.Rows[0]["YearEndMonth"].ToString());
            dictColumns.Add("ProfileYear",dtUpdated.Rows[0]["ProfileYear"].ToString());
            dictColumns.Add("ModuleType",dtUpdated.Rows[0]["ModuleType"].ToString());
            dictColumns.Add("Created",dtUpdated.Rows[0]["Created"].ToString());
            dictColumns.Add("Updated",dtUpdated.Rows[0]["Updated"].ToString());
            dictColumns.Add("Cargo",dtUpdated.Rows[0]["Cargo"].ToString());

            SQLCEDatabase DB = new SQLCEDatabase("TaxstarData");
            
            try
            {
                // The existence check picks the statement: update by ID when a row is there,
                // insert otherwise. ID is in the dictionary for both, so an update rewrites it
                // with the same value.
                if (ExistsProfile(_ID))
                {                    
                    return DB.Update("Profiles", dictColumns, " ID='" + SqlQuote(_ID) + "'");
                }
                else
                {
                    return DB.Insert("Profiles", dictColumns);
                }

            }
            catch (Exception ex)
            {
                // Any failure from the check or the write is rethrown as TXDataException carrying
                // the original source and message.
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Error, ex.Source, "Profile save error", ex.Message);
            }


        }

        #endregion


        #endregion


    }
}
