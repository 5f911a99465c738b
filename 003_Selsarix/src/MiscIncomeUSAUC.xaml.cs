using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using GalvaRo.Framework.Library;

namespace Selsarix
{
    /// <summary>
    /// Interaction logic for MiscIncomeUSAUC.xaml
    /// The MiscIncomeUSA rows of the profile, edited in a grid bound to the item table.
    /// </summary>
    public partial class MiscIncomeUSAUC : UserControl
    {
        private string _ProfileID = "";
        public string ProfileID
        {
            get { return _ProfileID; }
        }
        private string _WorkpaperType = "Other Income";
        /// <summary>
        /// Guards WPActivate so profile and licence loading happen once per control.
        /// </summary>
        private bool hasInitialised = false;
        /// <summary>
        /// False while the table is loaded, so the row changes this causes do not mark the form dirty.
        /// </summary>
        private bool _isSet = true;
        private Profile _Profile;
        private bool _IsDirty = false;

        private TaxstarLicense lic = null;

        private MiscIncomeUSA _Details;

        public MiscIncomeUSAUC()
        {
            InitializeComponent();
        }

        public void WPActivate()
        {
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

                    btnSave.IsEnabled = false;
                    btnCancel.IsEnabled = false;
                }
                else
                {   MessageBox.Show("There is a problem with this profile. Taxstar is unable to retrieve or create a " + _WorkpaperType + ".", "Load failed", MessageBoxButton.OK, MessageBoxImage.Error);  }

                hasInitialised = true;
            }
        }

        /// <summary>
        /// Loads the profile's item and binds its table to the grid. Each load gives a new table,
        /// so the RowChanged handler is attached once per table.
        /// </summary>
        private void GetData()
        {
            _isSet = false;
            try
            {
                _Details = new MiscIncomeUSA(_ProfileID);
                _Details.GetData();

                _Details.ItemTable.RowChanged += new DataRowChangeEventHandler(ItemTableRowChanged);
                gridMiscIncome.ItemsSource = _Details.ItemTable.DefaultView;

                SetTotals();
                lblCreated.Content = _Details.Created;
                lblUpdated.Content = _Details.Updated;
            }
            catch (Exception ex)
            { throw new TXDataException(ErrorSeverity.Major, ex.Source, "MiscIncomeUSA getdata error", ex.Message); }
            _isSet = true;
        }

        private void SetTotals()
        {
            txtTotalAmount.Text = _Details.TotalAmount.ToString("N2");
            txtTotalStateTax.Text = _Details.TotalStateTax.ToString("N2");
            txtTotalFederalTax.Text = _Details.TotalFederalTax.ToString("N2");
        }

        /// <summary>
        /// Cancel reloads from storage, discarding unsaved edits.
        /// </summary>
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
            if (lic.Expires >= DateTime.Today.Date)
            {
                try
                { SaveData(); }
                catch (Exception ex)
                {   MessageBox.Show("An error occurred saving the data. Message is:\n\n" + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);  }
            }
        }

        /// <summary>
        /// Every committed row change refreshes the totals; only user edits with a current licence
        /// mark the form dirty.
        /// </summary>
        private void ItemTableRowChanged(object sender, DataRowChangeEventArgs e)
        {
            if (_isSet && lic.Expires >= DateTime.Today.Date)
            {
                _IsDirty = true;
                lblUpdated.Content = DateTime.Today.Date.ToShortDateString();
                btnSave.IsEnabled = true;
                btnCancel.IsEnabled = true;
            }

            SetTotals();
        }

        /// <summary>
        /// Does nothing unless there are unsaved edits, so a control that was never activated
        /// can be saved by its container. Saving reloads the rows, which raises RowChanged, so
        /// the buttons and the dirty flag are reset after the save.
        /// </summary>
        public void SaveData()
        {
            if (_IsDirty && lic.Expires >= DateTime.Today.Date)
            {
                try
                {
                    _Details.Save();
                }
                catch (Exception ex)
                {
                    throw new TXDataException(ErrorSeverity.Major, ex.Source, "MiscIncomeUSA savedata error", ex.Message);
                }

                btnSave.IsEnabled = false;
                btnCancel.IsEnabled = false;
                _IsDirty = false;
            }
        }
    }
}
