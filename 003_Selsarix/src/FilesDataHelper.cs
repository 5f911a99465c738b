/*
 * Builds SQL text for reading FilesData records and writes an edited table of file records back to
 * the database. The select builders share one column list, which GetEmptyFilesTable mirrors plus a
 * DelRow flag, so empty and loaded tables have matching columns. SaveFilesData walks the rows:
 * deleted rows are removed by their original ID, and other rows are updated if ExistsFile finds
 * their ID or inserted if it does not. Quoted values go through EscapeSql, which doubles single
 * quotes.
 */
using System;
using System.Collections.Generic;
using System.Data;

using GalvaRo.Framework.Library;

namespace Selsarix
{
    class FilesDataHelper
    {


        public static string FilesDataSelectBase()
        {

            // The trailing space lets a caller append a clause straight onto this text; ExistsFile
            // adds its WHERE this way.
            string strSQL = "SELECT ID,OwnerItem,SubOwnerItem,FileName,FileDescription FROM FilesData ";
   
            return strSQL;

        }


        public static string FilesDataItemSelect(string strID)
        {

            string strSQL = "SELECT ID,OwnerItem,SubOwnerItem,FileName,FileDescription FROM FilesData WHERE ID='"  + EscapeSql(strID) + "'";
            return strSQL;
        }



        public static string FilesOwnerListSelect(string strOwnerID)
        {
            string strSQL = "SELECT ID,OwnerItem,SubOwnerItem,FileName,FileDescription FROM FilesData WHERE OwnerItem='" + EscapeSql(strOwnerID) + "';";
            return strSQL;
        }


        // Used to Create an Empty Table
        public static DataTable GetEmptyFilesTable()
        {
            // Create a new DataTable titled 'FileData.'
            DataTable FileData = new DataTable("FileData");

            // Add the column objects to the table.
            DataColumn idColumn = new DataColumn("ID", System.Type.GetType("System.String"));
            FileData.Columns.Add(idColumn);

            DataColumn ownerColumn = new DataColumn("OwnerItem", System.Type.GetType("System.String"));
            FileData.Columns.Add(ownerColumn);

            DataColumn subOwnerColumn = new DataColumn("SubOwnerItem", System.Type.GetType("System.String"));
            FileData.Columns.Add(subOwnerColumn);

            DataColumn fileColumn = new DataColumn("FileName", System.Type.GetType("System.String"));
            FileData.Columns.Add(fileColumn);

            DataColumn descColumn = new DataColumn("FileDescription", System.Type.GetType("System.String"));
            FileData.Columns.Add(descColumn);

            // DelRow is not among the selected columns; its false default means new rows start
            // unmarked.
            DataColumn delrow = new DataColumn("DelRow", typeof(bool));
            delrow.DefaultValue = false;
            FileData.Columns.Add(delrow);

            //Set the primary key column.
            DataColumn[] keys = new DataColumn[1];
            keys[0] = FileData.Columns["ID"];
            // With ID as the key, adding a row whose ID is null or repeats an existing ID raises a
            // constraint error.
            FileData.PrimaryKey = keys;

            return FileData;


        }


        public static bool SaveFilesData(DataTable dtUpdated, string strOwnerID)
        {

            // Returns false before any database call; a null owner ID passes this check because
            // only the empty string is tested.
            if (dtUpdated.Rows.Count == 0 || strOwnerID == "")
            {
                return false;

            }

            Dictionary<string, object> dir = new Dictionary<string, object>();

            for (int intRow = 0; intRow < dtUpdated.Rows.Count; intRow++)
            {

                // A new dictionary for each row keeps the previous row's values out, and avoids
                // Add throwing on a repeated key.
                dir = new Dictionary<string, object>();

                // A row deleted from the list removes its stored record, found by the ID it was
                // loaded with; a deleted row's values can only be read in that version.
                if (dtUpdated.Rows[intRow].RowState == DataRowState.Deleted)
                {
                    dir.Add("@ID", dtUpdated.Rows[intRow]["ID", DataRowVersion.Original]);
                    // A failed delete returns false at once, and rows handled before it stay
                    // written.
                    if (!(new SQLCEDatabase().Delete("FilesData", "ID=@ID", dir)))
                    {
                        return false;
                    }
                    continue;
                }

                // ToString turns a DBNull value into an empty string, so a missing value is stored
                // as empty.
                dir.Add("ID", dtUpdated.Rows[intRow]["ID"].ToString());
                dir.Add("OwnerItem", dtUpdated.Rows[intRow]["OwnerItem"].ToString());
                dir.Add("SubOwnerItem", dtUpdated.Rows[intRow]["SubOwnerItem"].ToString());
                dir.Add("FileName", dtUpdated.Rows[intRow]["FileName"].ToString());
                // Only the description is passed through DataHelper.EncodeString before storage.
                dir.Add("FileDescription", DataHelper.EncodeString(dtUpdated.Rows[intRow]["FileDescription"].ToString()));

                SQLCEDatabase database = new SQLCEDatabase();



                try
                {

                    // This runs one query per row; an empty ID makes ExistsFile throw, and the
                    // catch below rewraps that error.
                    if (ExistsFile(dtUpdated.Rows[intRow]["ID"].ToString()))
                    {

                        if (!(database.Update("FilesData", dir, " ID='" + EscapeSql(dtUpdated.Rows[intRow]["ID"].ToString()) + "'")))
                        {
                            return false;                       

                        }

                    }
                    else
                    {

                        if (!(database.Insert("FilesData", dir)))
                        {
                            return false;
                        }

                    }


                }
                catch (Exception e)
                {
                    // Any failure, including one from ExistsFile, surfaces as a high-severity save
                    // error that carries the original source and message.
                    throw new TXDataException(ErrorSeverity.High, e.Source, "File save error", e.Message);
                }

            }

            return true;

        }
        /// <summary>
        /// The value is matched against the ID column, not OwnerItem.
        /// </summary>
        public static bool ExistsFile(string _OwnerID)
        {

            // Null is not rejected here; EscapeSql returns it unchanged, and concatenating null
            // gives an empty string, so the query looks for ID=''.
            if (_OwnerID == "")
            {

                throw new TXDataException(ErrorSeverity.High, "ExistsFile", "Missing parameter", "One or more parameters are missing data.");

            }
            else
            {
                SQLCEDatabase database = new SQLCEDatabase();

                DataTable dt;

                string sql = FilesDataSelectBase() + " WHERE ID='" + EscapeSql(_OwnerID) + "'";

                dt = database.GetDataTable(sql);

                return dt.Rows.Count > 0;

            }


        }


        private static string EscapeSql(string value)
        {
            // For example, O'Brien becomes O''Brien, which SQL reads back as one quote inside the
            // literal.
            return value == null ? value : value.Replace("'", "''");
        }


    }
}
