// Stand-in for SQL Server Compact (System.Data.SqlServerCe), which is not served: the SqlCe*
// classes that SQLCEDatabase calls, handing the work to SQLite through Microsoft.Data.Sqlite.
namespace System.Data.SqlServerCe
{
}
