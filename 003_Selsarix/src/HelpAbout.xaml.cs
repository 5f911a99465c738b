using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Controls;

using GalvaRo.Framework.Library;

namespace Selsarix
{
    /// <summary>
    /// Interaction logic for HelpAbout.xaml
    /// </summary>
    public partial class HelpAbout : System.Windows.Window
    {
        #region Private data

        /// <summary>
        /// Shared by GetData and DisplayData. Until GetData runs, the text boxes show no license
        /// values.
        /// </summary>
        MivarelLicense lic = new MivarelLicense();

        #endregion

        #region Constructor

        public HelpAbout()
        {
            InitializeComponent();
        }

        #endregion

        #region Methods
        
        public void GetData()
        {
            MivarelConfig tsconf = new MivarelConfig();

            lblCopyright.Content = tsconf.GetCopyright();

            // A failed read is only reported. DisplayData still runs afterwards against whatever
            // state lic is left in.
            try
            {
                // get the license
                lic.ReadLicense();
            }
            catch (Exception err)
            {
                System.Windows.MessageBox.Show("An error occurred reading the data. Message is: " + err.Message, "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }

            DisplayData();
        }

        /// <summary>
        /// Display the license data object onto the user interface
        /// </summary>
        private void DisplayData()
        {
            // licensee details and tax year license levels
            txtPersonalLevel.Text = lic.PersonalLevel;
            txtPropertyLevel.Text = lic.PropertyLevel;
            txtInvestmentLevel.Text = lic.InvestmentLevel;
            txtVehicleLevel.Text = lic.VehicleLevel;

            txtLicensedTo.Text = lic.LicensedTo;
            // Dates use the current culture's short date format.
            txtExpires.Text = lic.Expires.ToShortDateString();
            txtCustomerRef.Text = lic.CustomerRef;
            txtCustomerSince.Text = lic.CustomerSince.ToShortDateString();
            txtDaysLeft.Text = lic.DaysLeft.ToString();
            txtModule.Text = lic.LicenseModule;
            txtLicenseFrom.Text = lic.LicenseFrom.ToShortDateString();
        }

        #endregion

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The site address is passed as the process file name. Any failure to start is
                // shown to the user instead of propagating.
                Process test = new Process();
                test.StartInfo.FileName = "http://www.vendor.example";
                test.StartInfo.RedirectStandardOutput = false;
                test.Start();
            }
            catch (Exception ec)
            {
                System.Windows.MessageBox.Show("An error occurred opening the site. Message is: " + ec.Message, "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }
    }
}
