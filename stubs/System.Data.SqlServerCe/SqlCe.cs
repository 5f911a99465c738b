// Stand-in for SQL Server Compact (System.Data.SqlServerCe), which is not served: the SqlCe*
// classes that SQLCEDatabase calls, handing the work to SQLite through Microsoft.Data.Sqlite.
// Like SQL Server Compact, a select gives columns of the types declared in the schema.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeEngine : IDisposable
    {
        private readonly string _ConnectionString;

        public SqlCeEngine(string connectionString)
        {
            _ConnectionString = connectionString;
        }

        /// <summary>Creates the empty database file named by the connection string.</summary>
        public void CreateDatabase()
        {
            using (SqlCeConnection cnn = new SqlCeConnection(_ConnectionString))
            {
                cnn.Open();
            }
        }

        public void Dispose()
        {
        }
    }

    public sealed class SqlCeConnection : IDisposable
    {
        internal readonly SqliteConnection Inner;

        // On Windows, SQLite is the e_sqlite3 build shipped in the output's runtimes folder, loaded
        // for the process's bitness; elsewhere (Mono, where the tests run) the system's sqlite3.
        static SqlCeConnection()
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                string folder = Path.GetDirectoryName(typeof(SqlCeConnection).Assembly.Location);
                LoadLibrary(Path.Combine(folder, "runtimes", Environment.Is64BitProcess ? "win-x64" : "win-x86", "native", "e_sqlite3.dll"));
                SQLitePCL.raw.SetProvider(new SQLitePCL.SQLite3Provider_e_sqlite3());
            }
            else
            {
                SQLitePCL.raw.SetProvider(new SQLitePCL.SQLite3Provider_sqlite3());
            }
        }

        [DllImport("kernel32", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr LoadLibrary(string path);

        public SqlCeConnection(string connectionString)
        {
            // SQL Server Compact keeps no pool, so each connection opens the file anew.
            SqliteConnectionStringBuilder builder = new SqliteConnectionStringBuilder(connectionString);
            builder.Pooling = false;
            Inner = new SqliteConnection(builder.ToString());
        }

        public void Open()
        {
            Inner.Open();
        }

        public void Dispose()
        {
            Inner.Dispose();
        }
    }

    public sealed class SqlCeParameterCollection
    {
        private readonly SqliteParameterCollection _Inner;

        internal SqlCeParameterCollection(SqliteParameterCollection inner)
        {
            _Inner = inner;
        }

        public int Count
        {
            get { return _Inner.Count; }
        }

        public void AddWithValue(string parameterName, object value)
        {
            _Inner.AddWithValue(parameterName, value);
        }
    }

    public sealed class SqlCeCommand : IDisposable
    {
        internal readonly SqliteCommand Inner = new SqliteCommand();
        private SqlCeConnection _Connection;

        public SqlCeCommand()
        {
        }

        public SqlCeCommand(string commandText)
        {
            Inner.CommandText = commandText;
        }

        public SqlCeCommand(string commandText, SqlCeConnection connection) : this(commandText)
        {
            Connection = connection;
        }

        public string CommandText
        {
            get { return Inner.CommandText; }
            set { Inner.CommandText = value; }
        }

        public SqlCeConnection Connection
        {
            get { return _Connection; }
            set { _Connection = value; Inner.Connection = value == null ? null : value.Inner; }
        }

        public SqlCeParameterCollection Parameters
        {
            get { return new SqlCeParameterCollection(Inner.Parameters); }
        }

        public int ExecuteNonQuery()
        {
            return Inner.ExecuteNonQuery();
        }

        public void Dispose()
        {
            Inner.Dispose();
        }
    }

    public sealed class SqlCeDataAdapter : IDisposable
    {
        private readonly SqlCeCommand _Command;

        public SqlCeDataAdapter(SqlCeCommand selectCommand)
        {
            _Command = selectCommand;
        }

        /// <summary>
        /// Adds the selected rows to the table as unchanged rows, each column typed as the schema
        /// declares it. Returns the number of rows added.
        /// </summary>
        public int Fill(DataTable dataTable)
        {
            int count = 0;
            using (SqliteDataReader reader = _Command.Inner.ExecuteReader())
            {
                Type[] types = new Type[reader.FieldCount];
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    types[i] = DeclaredType(reader.GetDataTypeName(i));
                    if (!dataTable.Columns.Contains(reader.GetName(i)))
                    {
                        dataTable.Columns.Add(reader.GetName(i), types[i]);
                    }
                }
                while (reader.Read())
                {
                    DataRow row = dataTable.NewRow();
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        row[reader.GetName(i)] = reader.IsDBNull(i) ? DBNull.Value : ToDeclaredType(reader.GetValue(i), types[i]);
                    }
                    dataTable.Rows.Add(row);
                    row.AcceptChanges();
                    count++;
                }
            }
            return count;
        }

        private static Type DeclaredType(string declared)
        {
            string name = (declared ?? "").ToUpperInvariant();
            if (name.Contains("CHAR") || name.Contains("TEXT")) return typeof(string);
            if (name.StartsWith("BIGINT")) return typeof(long);
            if (name.StartsWith("INT")) return typeof(int);
            if (name.StartsWith("NUMERIC") || name.StartsWith("DECIMAL") || name.StartsWith("MONEY")) return typeof(decimal);
            if (name.StartsWith("FLOAT") || name.StartsWith("REAL")) return typeof(double);
            if (name.StartsWith("DATETIME")) return typeof(DateTime);
            if (name.StartsWith("BIT")) return typeof(bool);
            return typeof(object);
        }

        /// <summary>
        /// Converts a stored value the way SQL Server Compact converts text written into a typed
        /// column: a datetime takes yyyyMMdd or a date in the current culture's format.
        /// </summary>
        private static object ToDeclaredType(object value, Type type)
        {
            if (type == typeof(object)) return value;
            if (type == typeof(DateTime))
            {
                string text = Convert.ToString(value, CultureInfo.InvariantCulture);
                DateTime date;
                if (DateTime.TryParseExact(text, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date)) return date;
                return DateTime.Parse(text, CultureInfo.CurrentCulture);
            }
            if (type == typeof(bool) && value is string) return bool.Parse((string)value);
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        public void Dispose()
        {
        }
    }
}
