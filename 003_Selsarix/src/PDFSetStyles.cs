/*
 * Holds three fixed MigraDoc colours, each built from an RGB triple, which table-drawing code
 * reads through read-only static properties; the fields are created once when the class is first
 * used.
 */
using MigraDocCore.Rendering;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;

namespace Selsarix
{
    public static class PDFSetStyles
    {
        
        private static Color _TableBorder = new Color(81, 125, 192);
        public static Color TableBorder
        {
            get { return _TableBorder; }
        }

        private static Color _TableBlue = new Color(235, 240, 249);
        public static Color TableBlue
        {
            get { return _TableBlue; }
        }
        private static Color _TableGray = new Color(242, 242, 242);
        public static Color TableGray
        {
            get { return _TableGray; }
        }
    }
}
