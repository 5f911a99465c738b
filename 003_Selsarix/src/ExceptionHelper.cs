/*
 * Shows one message box per entry in an OLE DB exception's error collection, listing that entry's
 * index, message, native error code, source and SQL state; an empty collection shows nothing.
 */
using System;
using System.Data.SqlServerCe;
using System.Windows;
using System.Data.OleDb;

namespace Selsarix
{
    public class ExceptionHelper
    {
        public void DisplayOleDbErrorCollection(OleDbException exception)
        {
            for (int i = 0; i < exception.Errors.Count; i++)
            {
                MessageBox.Show("Index #" + i + "\n" +
                    "Message: " + exception.Errors[i].Message + "\n" +
                    "Native: " + exception.Errors[i].NativeError.ToString() + "\n" +
                    "Source: " + exception.Errors[i].Source + "\n" +
                    "SQL: " + exception.Errors[i].SQLState + "\n");
            }
        }
    }
}
