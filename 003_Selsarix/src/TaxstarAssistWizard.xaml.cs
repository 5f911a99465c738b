using System;
using System.Windows;
using System.Windows.Controls;
using System.Xml;

namespace Selsarix
{
    /// <summary>
    /// Quick start shown over the profile panel of TaxstarMain while the preferences say
    /// ShowWizard, that is until a preferences file has been written. Finish writes that file with
    /// the two choices made here, so the wizard is shown at the first start only.
    /// </summary>
    public partial class TaxstarAssistWizard : UserControl
    {
        public TaxstarAssistWizard()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Fills the choices from the current preferences and shows the wizard. The profile grid
        /// is disabled meanwhile, which blocks the commands, as the roll-from and import panels do.
        /// </summary>
        public void GetData()
        {
            TaxstarPreferences txp = new TaxstarPreferences();
            chkSaveOnExit.IsChecked = txp.SaveOnExit;
            chkPromptToSave.IsChecked = txp.PromptToSave;
            txtCopyright.Text = new TaxstarConfig().GetCopyright();

            GetMainWindow().gridProfile.IsEnabled = false;
            this.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// The parent chain DockPanel, Grid, DockPanel that the other panels of TaxstarMain use.
        /// </summary>
        private TaxstarMain GetMainWindow()
        {
            DockPanel dp = (DockPanel)this.Parent;
            Grid gd = (Grid)dp.Parent;
            DockPanel dp2 = (DockPanel)gd.Parent;
            return (TaxstarMain)dp2.Parent;
        }

        private void btnFinish_Click(object sender, RoutedEventArgs e)
        {
            // The same file, elements and True/False text that the preferences window writes.
            string strSaveOnExit = chkSaveOnExit.IsChecked == true ? "True" : "False";
            string strPromptToSave = chkPromptToSave.IsChecked == true ? "True" : "False";
            try
            {
                string strDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal).ToString();
                XmlTextWriter xwriter = new XmlTextWriter(strDataFolder + "\\Taxstar.pref", null);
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
            catch (Exception err)
            {
                MessageBox.Show("An error occurred writing the preferences. Message is:\n\n" + err.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            GetMainWindow().gridProfile.IsEnabled = true;
            this.Visibility = Visibility.Hidden;
        }
    }
}
