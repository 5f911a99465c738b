using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using System.IO;

namespace Selsarix
{
    /// <summary>
    /// Reads and writes one of the program's SQL Server Compact databases in the data folder:
    /// TaxstarData (the default) or TaxstarCodes. A database file that is missing is created from
    /// the schema script shipped in the program's Data folder, so a first start works.
    /// Insert, Update and Delete report a failed statement as false; GetDataTable throws.
    /// </summary>
    public class SQLCEDatabase
    {
        private string dbConnection;

        public SQLCEDatabase() : this("TaxstarData")
        {
        }

        public SQLCEDatabase(string strDatabase)
        {
            string strFile = DataHelper.GetDataFileLocation(strDatabase);
            dbConnection = "Data Source=" + strFile;
            if (!File.Exists(strFile))
            {
                CreateDatabase(strDatabase);
            }
        }

        /// <summary>
        /// Creates the database file and runs its schema script, one statement per command since
        /// SQL Server Compact takes a single statement at a time.
        /// </summary>
        private void CreateDatabase(string strDatabase)
        {
            using (SqlCeEngine engine = new SqlCeEngine(dbConnection))
            {
                engine.CreateDatabase();
            }
            string strScript = File.ReadAllText(Path.Combine(DataHelper.GetAppFolder(), "Data", strDatabase + ".sql"));
            using (SqlCeConnection cnn = new SqlCeConnection(dbConnection))
            {
                cnn.Open();
                foreach (string strStatement in strScript.Split(';'))
                {
                    if (strStatement.Trim() != "")
                    {
                        using (SqlCeCommand mycommand = new SqlCeCommand(strStatement, cnn))
                        {
                            mycommand.ExecuteNonQuery();
                        }
                    }
                }
            }
        }

        public DataTable GetDataTable(string sql)
        {
            return GetDataTable(sql, new Dictionary<string, object>());
        }

        /// <summary>
        /// Runs a select whose values are passed as parameters, keyed by their names in the SQL.
        /// </summary>
        public DataTable GetDataTable(string sql, Dictionary<string, object> parameters)
        {
            DataTable dt = new DataTable();
            using (SqlCeConnection cnn = new SqlCeConnection(dbConnection))
            {
                cnn.Open();
                using (SqlCeCommand mycommand = new SqlCeCommand(sql, cnn))
                {
                    foreach (KeyValuePair<string, object> val in parameters)
                    {
                        mycommand.Parameters.AddWithValue(val.Key, val.Value ?? DBNull.Value);
                    }
                    using (SqlCeDataAdapter adapter = new SqlCeDataAdapter(mycommand))
                    {
                        adapter.Fill(dt);
                    }
                }
            }
            return dt;
        }

        /// <summary>
        /// Inserts one row; the keys are column names as the caller writes them (for example
        /// [ID]) and the values go in as parameters.
        /// </summary>
        public bool Insert(string tableName, Dictionary<string, object> data)
        {
            string columns = "";
            string values = "";
            SqlCeCommand mycommand = new SqlCeCommand();
            foreach (KeyValuePair<string, object> val in data)
            {
                string strParameter = "@p" + mycommand.Parameters.Count;
                columns += val.Key + ",";
                values += strParameter + ",";
                mycommand.Parameters.AddWithValue(strParameter, val.Value ?? DBNull.Value);
            }
            mycommand.CommandText = "INSERT INTO " + tableName + " (" + columns.TrimEnd(',') + ") VALUES (" + values.TrimEnd(',') + ");";
            return ExecuteNonQuery(mycommand);
        }

        /// <summary>
        /// Sets the given columns on the rows matching the where clause.
        /// </summary>
        public bool Update(string tableName, Dictionary<string, object> data, string where)
        {
            string vals = "";
            SqlCeCommand mycommand = new SqlCeCommand();
            foreach (KeyValuePair<string, object> val in data)
            {
                string strParameter = "@p" + mycommand.Parameters.Count;
                vals += val.Key + "=" + strParameter + ",";
                mycommand.Parameters.AddWithValue(strParameter, val.Value ?? DBNull.Value);
            }
            mycommand.CommandText = "UPDATE " + tableName + " SET " + vals.TrimEnd(',') + " WHERE " + where + ";";
            return ExecuteNonQuery(mycommand);
        }

        public bool Delete(string tableName, string where)
        {
            return Delete(tableName, where, new Dictionary<string, object>());
        }

        /// <summary>
        /// Deletes the rows matching a where clause whose values are passed as parameters.
        /// </summary>
        public bool Delete(string tableName, string where, Dictionary<string, object> parameters)
        {
            SqlCeCommand mycommand = new SqlCeCommand("DELETE FROM " + tableName + " WHERE " + where + ";");
            foreach (KeyValuePair<string, object> val in parameters)
            {
                mycommand.Parameters.AddWithValue(val.Key, val.Value ?? DBNull.Value);
            }
            return ExecuteNonQuery(mycommand);
        }

        private bool ExecuteNonQuery(SqlCeCommand mycommand)
        {
            try
            {
                using (SqlCeConnection cnn = new SqlCeConnection(dbConnection))
                {
                    cnn.Open();
                    mycommand.Connection = cnn;
                    mycommand.ExecuteNonQuery();
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                mycommand.Dispose();
            }
        }
    }
}
