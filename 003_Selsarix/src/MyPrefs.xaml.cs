/*
 * Edits user preferences in a dialog. The constructor loads the save-on-exit and prompt-to-save
 * flags from TaxstarPreferences into checkboxes, and the TFN and account-number storage flags from
 * TaxstarConfig. The checkbox handlers change the config object and mark it dirty, while the
 * SaveOnExit and PromptToSave setters mark the preferences dirty. On OK, the preferences are
 * written to a Taxstar.pref XML file in the user's Personal folder and the config is saved, each
 * only if its own dirty flag is set. Cancel closes without writing either.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Xml;

namespace Selsarix
{
    /// <summary>
    /// Interaction logic for MyPrefs.xaml
    /// </summary>
    public partial class MyPrefs : Window
    {
         /// <summary>
         /// Backing fields; the constructor replaces these defaults with the stored preferences by
         /// assigning the fields directly, so loading alone never sets _isPrefsDirty.
         /// </summary>
         private bool _SaveOnExit=true;
        private bool _PromptToSave=true;
        
        public bool SaveOnExit
        {
            get
            {
                return _SaveOnExit;
            }
            set
            {
                // Any assignment, even of the value already held, marks the preferences dirty, so
                // OK will rewrite the file.
                _SaveOnExit = value; _isPrefsDirty = true;
            }
        }

        public bool PromptToSave
        {
            get
            {
                return _PromptToSave;
            }
            set
            {
                _PromptToSave = value;_isPrefsDirty = true;
            }
        }
        TaxstarPreferences tspref;
        TaxstarConfig txc;
        /// <summary>
        /// _isPrefsDirty and _isConfigDirty decide which of the two stores btnOk_Click writes;
        /// _isSet gates the checkbox handlers.
        /// </summary>
        private bool _isPrefsDirty;
        private bool _isConfigDirty;
        private bool _isSet=true;

        public MyPrefs()
        {
            InitializeComponent();
            // Cleared while the checkboxes are filled in, because setting IsChecked can raise the
            // Checked/Unchecked handlers, which would otherwise mark the config dirty for values
            // that were only loaded.
            _isSet = false;
            tspref = new TaxstarPreferences();
            _SaveOnExit = tspref.SaveOnExit;
            _PromptToSave = tspref.PromptToSave;
            chkSaveOnExit.IsChecked = _SaveOnExit;
            chkConfirmToSave.IsChecked = _PromptToSave;
            _PromptToSave = tspref.PromptToSave;
            txc = new TaxstarConfig();
            // Without a key the TFN and account-number options cannot be turned on: both boxes are
            // disabled and shown unchecked, and txc is not changed because _isSet is still false.
            if (txc.HasKey)
            {
                chkStoreTFN.IsChecked = txc.StoreTFN;
                chkAccountNumber.IsChecked = txc.StoreAccountNumber;
            }
            else
            {
                chkStoreTFN.IsEnabled = false;
                chkStoreTFN.IsChecked = false;
                chkAccountNumber.IsEnabled = false;
                chkAccountNumber.IsChecked = false;
            }
            txtCopyright.Text = txc.GetCopyright();
            // From here on, checkbox changes come from the user and are recorded in txc.
            _isSet = true;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // The XML stores each flag as the text True or False; each string starts at one value
            // and is switched only when the flag holds the other, e.g. _SaveOnExit false gives
            // "False".
            string strSaveOnExit="True";
            string strPromptToSave="False";
            if (_SaveOnExit == false) { strSaveOnExit = "False"; }
            if (_PromptToSave == true) { strPromptToSave = "True"; }
            //Write to file
            try
            {
                if (_isPrefsDirty)
                {
                    // The file is written to the user's Personal folder, replacing any earlier
                    // Taxstar.pref, with a Pref root holding one element per flag.
                    string strDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal).ToString();
                    XmlTextWriter xwriter = new XmlTextWriter(strDataFolder+"\\Taxstar.pref", null);
                    xwriter.Formatting = Formatting.Indented;
                    xwriter.WriteStartDocument(false);
                    xwriter.WriteComment("Taxstar preferences file");
                    xwriter.WriteStartElement("Pref");
                    xwriter.WriteElementString("SaveOnExit", strSaveOnExit);
                    xwriter.WriteElementString("PromptToSave", strPromptToSave);
                    xwriter.WriteEndElement();
                    xwriter.Flush();
                    xwriter.Close();
                }
                if (_isConfigDirty)
                {
                    // The config is saved only when a storage checkbox changed after loading.
                    txc.Save();
                    _isConfigDirty = false;
                }
            }
             catch (Exception err)
             {
                 // A failure in either write is reported here, and the dialog still closes below.
                 MessageBox.Show("An error occurred reading the data. Message is:\n\n" + err.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
             }
            this.Close(); 
        }

        /// <summary>
        /// Nothing is written; changes the checkbox handlers made to txc stay only in this dialog's
        /// object.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void chkStoreTFN_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_isSet) 
            {
                txc.StoreTFN = false; 
                _isConfigDirty = true;  
            }
        }

        private void chkStoreTFN_Checked(object sender, RoutedEventArgs e)
        {
            if (_isSet) 
            {
                txc.StoreTFN = true; 
                _isConfigDirty = true; 
            }
        }

        private void chkAccountNumber_Checked(object sender, RoutedEventArgs e)
        {
            if (_isSet) 
            {
                txc.StoreAccountNumber = true; 
                _isConfigDirty = true; 
            }
        }

        private void chkAccountNumber_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_isSet) 
            {
                txc.StoreAccountNumber = false;
                _isConfigDirty=true; 
            }
        }
    }
}
