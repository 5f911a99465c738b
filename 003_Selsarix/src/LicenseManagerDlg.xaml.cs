using System;
using System.Windows;

namespace Selsarix
{
    /// <summary>
    /// Shows the licence that TaxstarLicense holds: licensee, customer, dates and the level of
    /// each module, as the licence file gives them. Nothing here changes the licence.
    /// </summary>
    public partial class LicenseManagerDlg : Window
    {
        public LicenseManagerDlg()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reads the licence the way TaxstarMain does at start: the licence file is read only when
        /// a validator is configured; otherwise the values of a new TaxstarLicense (the trial) show.
        /// </summary>
        public void GetData()
        {
            TaxstarConfig txc = new TaxstarConfig();
            TaxstarLicense lic = new TaxstarLicense();
            if (txc.Validator != "")
            {
                lic.ReadLicense();
            }

            txtLicensedTo.Text = lic.LicensedTo;
            txtCustomerRef.Text = lic.CustomerRef;
            txtCustomerSince.Text = lic.CustomerSince.ToShortDateString();
            txtLicenseFrom.Text = lic.LicenseFrom.ToShortDateString();
            txtExpires.Text = lic.Expires.ToShortDateString();
            txtDaysLeft.Text = lic.DaysLeft.ToString();
            txtModule.Text = lic.LicenseModule;
            txtPersonalLevel.Text = lic.PersonalLevel;
            txtPropertyLevel.Text = lic.PropertyLevel;
            txtInvestmentLevel.Text = lic.InvestmentLevel;
            txtVehicleLevel.Text = lic.VehicleLevel;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
