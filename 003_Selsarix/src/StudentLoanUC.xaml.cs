/*
 * WPF control for editing the two decimal amounts, HELP and SFSS, of one StudentLoan record.
 * WPActivate reads the profile ID from the parent's Tag, loads the profile and the license, and
 * calls GetData to fill the text boxes. Text edits go through DataChanged, which marks the control
 * dirty and enables Save and Cancel only while the license has not expired and _isSet is true.
 * GetData clears _isSet while it writes the boxes, so its own writes do not count as edits. Save
 * copies the boxes into _Details and saves; Cancel reloads from storage.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Data;
using Microsoft.Win32;
using GalvaRo.Framework.Library;

namespace Selsarix
{
    /// <summary>
    /// Interaction logic for StudentLoanUC.xaml
    /// </summary>
    public partial class StudentLoanUC : UserControl
    {
        private string _ProfileID = "";
        public string ProfileID
        {
            get { return _ProfileID; }
        }
        private string _WorkpaperType = "Student Loan";
        private bool hasInitialised = false;
        private bool _isSet = true;
        private Profile _Profile;
        private string _DisplayName = "Student Loan";
        private bool _IsDirty = false;

        /// <summary>
        /// Stays null until WPActivate reads the license; DataChanged, btnSave_Click and SaveData
        /// all read its Expires.
        /// </summary>
        private TaxstarLicense lic = null;

        private StudentLoan _Details;   

        public StudentLoanUC()
        {
            InitializeComponent();
        }

        public void WPActivate()
        {
            // Later activations do nothing. hasInitialised is set even when loading failed, so
            // calling WPActivate again does not retry.
            if (!hasInitialised)
            {
                _isSet = false;
                try
                { _ProfileID = this.Parent.GetValue(FrameworkElement.TagProperty).ToString(); }
                catch (Exception ex)
                {   MessageBox.Show("An error occurred reading the data. Message is:\n\n" + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);  }
                _isSet = true;

                if (_ProfileID != "")
                {
                    try 
                    {   
                        _Profile = new Profile(_ProfileID);

                        lic = new TaxstarLicense();
                        lic.ReadLicense();

                        GetData(); 
                    }
                    catch (Exception ex)
                    {   MessageBox.Show("An error occurred reading the data. Message is:\n\n" + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);  }
                    
                    // Both buttons start disabled whatever the load outcome, until DataChanged
                    // enables them.
                    btnSave.IsEnabled = false;
                    btnCancel.IsEnabled = false;
                }
                else
                {   MessageBox.Show("There is a problem with this profile. Taxstar is unable to retrieve or create a " + _WorkpaperType + ".", "Load failed", MessageBoxButton.OK, MessageBoxImage.Error);  }

                hasInitialised = true;
            }
        }

        private void formStudentLoan_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void GetData()
        {
            _isSet = false;
            if (_ProfileID != "")
            {
                try
                {
                    // A new StudentLoan is built on every call, so Cancel discards in-memory edits
                    // by reloading.
                    _Details = new StudentLoan(_ProfileID, _DisplayName);
                    _Details.GetData();

                    SetDetailsData();
                }
                catch (Exception ex)
                { throw new TXDataException(ErrorSeverity.Major, ex.Source, "StudentLoan getdata error", ex.Message); }
            }

            lblCreated.Content = _Details.Created;
            lblUpdated.Content = _Details.Updated;
            _isSet = true;
        }

        private void SetDetailsData()
        {
            txtHELP.Text = _Details.HELP.ToString("F2");
            txtSFSS.Text = _Details.SFSS.ToString("F2");
        }

        private void SetClassDetailsData()
        {
            decimal decX;

            // A box is copied back only when its text differs from the value's ToString form. Text
            // that does not parse stores 0.
            if (txtHELP.Text != _Details.HELP.ToString())
            {
                if (!decimal.TryParse(txtHELP.Text, out decX))
                { _Details.HELP = 0; }
                else
                { _Details.HELP = decX; }  
            }

            if (txtSFSS.Text != _Details.SFSS.ToString())
            {
                if (!decimal.TryParse(txtSFSS.Text, out decX))
                { _Details.SFSS = 0; }
                else
                { _Details.SFSS = decX; }
            }


        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            { GetData(); }
            catch (Exception ex)
            {   MessageBox.Show("An error occurred reading the data. Message is:\n\n" + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);  }

            btnCancel.IsEnabled = false;
            btnSave.IsEnabled = false;
            _IsDirty = false;
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Saving is allowed up to and including the license's expiry day; after that the click
            // does nothing.
            if (lic.Expires >= DateTime.Today.Date)
            {
                try
                { SaveData();}
                catch (Exception ex)
                {   MessageBox.Show("An error occurred saving the data. Message is:\n\n" + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);  }
            }
        }

        private void DataChanged()
        {
            if (lic.Expires >= DateTime.Today.Date && _isSet)
            {
                _IsDirty = true;
                // The Updated label shows today's date as soon as an edit is made, before anything
                // is saved.
                lblUpdated.Content = DateTime.Today.Date.ToShortDateString();
                btnSave.IsEnabled = true;
                btnCancel.IsEnabled = true;
            }
        }

        public void SaveData()
        {
            // Does nothing unless there are unsaved edits and the license is current. If the save
            // throws, the buttons stay enabled and _IsDirty stays true, so the save can be tried
            // again.
            if (_IsDirty && lic.Expires >= DateTime.Today.Date)
            {
                try //save updated data
                {
                    SetClassDetailsData();

                    _Details.Save();
                }
                catch (Exception ex)
                {
                    throw new TXDataException(ErrorSeverity.Major, ex.Source, "StudentLoan savedata error", ex.Message);
                }

                btnSave.IsEnabled = false;
                btnCancel.IsEnabled = false;
                _IsDirty = false;
            }
        }

        private void txtHELP_TextChanged(object sender, TextChangedEventArgs e)
        {
            DataChanged();
        }

        private void txtSFSS_TextChanged(object sender, TextChangedEventArgs e)
        {
            DataChanged();
        }

        /// <summary>
        /// Shared LostFocus handler for the decimal boxes. Valid text is reformatted to two
        /// decimals in black; anything else becomes 0.00 in red, and it stays red until a valid
        /// value is entered and focus leaves again.
        /// </summary>
        private void DecimalField_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox txt = sender as TextBox;

            decimal decX = 0;
            txt.Text.Replace(",", "");
            if (decimal.TryParse(txt.Text, out decX))
            {
                txt.Text = decX.ToString("F2");
                txt.Foreground = System.Windows.Media.Brushes.Black;
            }
            else
            {
                txt.Text = "0.00";
                txt.Foreground = System.Windows.Media.Brushes.Red;
            }

        }


    }
}
