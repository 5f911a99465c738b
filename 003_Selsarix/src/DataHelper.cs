using System;
using System.IO;

namespace Selsarix
{
    /// <summary>
    /// Shared helpers for stored text and for the program's folders.
    /// </summary>
    public static class DataHelper
    {
        /// <summary>
        /// Encodes text for storing inside XMLData and the Text columns: each quote, angle bracket
        /// and line break becomes its XML character entity, so line breaks survive the XML round
        /// trip. Ampersands are left alone, so encoding encoded text changes nothing and text
        /// encoded twice on its way to the database still decodes once to what was given. Null and
        /// empty text pass through unchanged.
        /// </summary>
        public static string EncodeString(this string strValue)
        {
            if (string.IsNullOrEmpty(strValue))
            {
                return strValue;
            }
            return strValue.Replace("'", "&apos;").Replace("\"", "&quot;")
                .Replace("<", "&lt;").Replace(">", "&gt;").Replace("\r", "&#13;").Replace("\n", "&#10;");
        }

        /// <summary>
        /// Reverses EncodeString. An ampersand entity, as text from other writers may hold, is
        /// restored last.
        /// </summary>
        public static string DecodeString(this string strValue)
        {
            if (string.IsNullOrEmpty(strValue))
            {
                return strValue;
            }
            return strValue.Replace("&#10;", "\n").Replace("&#13;", "\r").Replace("&gt;", ">").Replace("&lt;", "<")
                .Replace("&quot;", "\"").Replace("&apos;", "'").Replace("&amp;", "&");
        }

        /// <summary>
        /// Marks a mandatory text box (the sender of a TextChanged event) while it is blank, and
        /// clears the mark once it holds text.
        /// </summary>
        public static void ValidateString(object sender)
        {
            System.Windows.Controls.TextBox txtBox = sender as System.Windows.Controls.TextBox;
            if (txtBox == null)
            {
                return;
            }
            if (txtBox.Text.Trim() == "")
            {
                txtBox.Background = System.Windows.Media.Brushes.MistyRose;
            }
            else
            {
                txtBox.ClearValue(System.Windows.Controls.Control.BackgroundProperty);
            }
        }

        /// <summary>
        /// The folder holding the databases and Mivarel.conf, under the user's local application
        /// data. It is created when missing, so a first start on a new machine finds it.
        /// </summary>
        public static string GetDataFolder()
        {
            string strFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Taxstar", "Selsarix");
            Directory.CreateDirectory(strFolder);
            return strFolder;
        }

        /// <summary>
        /// The folder the program runs from, without a trailing separator.
        /// </summary>
        public static string GetAppFolder()
        {
            return AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// The full path of a database file in the data folder, for example TaxstarData.sdf.
        /// </summary>
        public static string GetDataFileLocation(string strDatabase = "TaxstarData")
        {
            return Path.Combine(GetDataFolder(), strDatabase + ".sdf");
        }

        /// <summary>
        /// Builds the address's one-line AddressString from its parts and returns it.
        /// </summary>
        public static string CompileAddress(AddressBase address)
        {
            address.CompileAddress();
            return address.AddressString;
        }
    }
}
