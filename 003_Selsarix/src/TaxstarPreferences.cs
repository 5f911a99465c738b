using System;
using System.IO;
using System.Xml;
using GalvaRo.Framework.Library;

namespace Selsarix
{
    /// <summary>
    /// The user's preferences, read from Taxstar.pref in the user's documents folder, the file
    /// the preferences window writes. Building one reads the file if it exists.
    /// </summary>
    public class TaxstarPreferences
    {
        /// <summary>
        /// These hold until the file gives other values; they match the preferences window's own
        /// starting values.
        /// </summary>
        private bool _SaveOnExit = true;
        private bool _PromptToSave = true;
        private bool _ShowWizard = true;

        /// <summary>
        /// The quick-start wizard is shown until preferences have been saved once, that is while
        /// there is no preferences file.
        /// </summary>
        public bool ShowWizard
        {
            get { return _ShowWizard; }
        }
        public bool SaveOnExit
        {
            get { return _SaveOnExit; }
        }
        public bool PromptToSave
        {
            get { return _PromptToSave; }
        }

        public TaxstarPreferences()
        {
            // The same path the preferences window writes to.
            string strFile = Environment.GetFolderPath(Environment.SpecialFolder.Personal).ToString() + "\\Taxstar.pref";
            if (!File.Exists(strFile))
            {
                return;
            }
            _ShowWizard = false;
            try
            {
                // Opened as a file rather than by name, so the reader takes exactly the file
                // tested above (a name given to the reader is taken as a URI).
                XmlTextReader reader = new XmlTextReader(new StreamReader(strFile));
                reader.XmlResolver = null;
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        // Only the exact text "True", as the preferences window writes it, turns
                        // a preference on.
                        switch (reader.Name)
                        {
                            case "SaveOnExit":
                                _SaveOnExit = reader.ReadElementContentAsString() == "True";
                                break;
                            case "PromptToSave":
                                _PromptToSave = reader.ReadElementContentAsString() == "True";
                                break;
                        }
                    }
                }
                reader.Close();
            }
            catch (Exception e)
            {
                throw new TXDataException(ErrorSeverity.Error, e.Source, "Preferences XML error", e.Message);
            }
        }
    }
}
