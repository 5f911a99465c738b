using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using GalvaRo.Framework.Library;

namespace Selsarix
{
    /// <summary>
    /// Interaction logic for NotesUC.xaml
    /// The notes of the profile, edited in a grid bound to the Notes list. New rows get their ID
    /// and owner from Notes; rows ticked Delete are removed when saved.
    /// </summary>
    public partial class NotesUC : UserControl
    {
        private string _ProfileID = "";
        /// <summary>
        /// Guards WPActivate so the licence and the notes are loaded once per control.
        /// </summary>
        private bool hasInitialised = false;
        /// <summary>
        /// False while the list is loaded, so the row changes this causes do not mark the form dirty.
        /// </summary>
        private bool _isSet = true;
        private bool _IsDirty = false;

        private TaxstarLicense lic = null;

        private Notes _Item;

        public NotesUC()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The tiled console passes the profile ID; the tabbed window builds the control in XAML,
        /// and WPActivate then reads the ID from the parent's Tag.
        /// </summary>
        public NotesUC(string strProfileID)
        {
            InitializeComponent();
            _ProfileID = strProfileID;
        }

        public void WPActivate()
        {
            if (!hasInitialised)
            {
                if (_ProfileID == "")
                {
                    try
                    { _ProfileID = this.Parent.GetValue(FrameworkElement.TagProperty).ToString(); }
                    catch (Exception ex)
                    {   MessageBox.Show("An error occurred reading the data. Message is:\n\n" + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);  }
                }

                if (_ProfileID != "")
                {
                    try
                    {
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
                {   MessageBox.Show("There is a problem with this profile. Taxstar is unable to retrieve or create its Notes.", "Load failed", MessageBoxButton.OK, MessageBoxImage.Error);  }

                hasInitialised = true;
            }
        }

        /// <summary>
        /// Loads the profile's notes and binds them to the grid. Each load gives a new table, so
        /// the RowChanged handler is attached once per table.
        /// </summary>
        private void GetData()
        {
            _isSet = false;
            try
            {
                _Item = new Notes(_ProfileID);
                _Item.NotesList.RowChanged += new DataRowChangeEventHandler(NotesRowChanged);
                gridNotes.ItemsSource = _Item.NotesList.DefaultView;
            }
            catch (Exception ex)
            { throw new TXDataException(ErrorSeverity.Major, ex.Source, "Notes getdata error", ex.Message); }
            _isSet = true;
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

        private void NotesRowChanged(object sender, DataRowChangeEventArgs e)
        {
            if (_isSet && lic.Expires >= DateTime.Today.Date)
            {
                _IsDirty = true;
                btnSave.IsEnabled = true;
                btnCancel.IsEnabled = true;
            }
        }

        /// <summary>
        /// Does nothing unless there are unsaved edits, so a control that was never activated
        /// can be saved by its container. Notes removes the deleted rows from its list, so the
        /// grid needs no reload.
        /// </summary>
        public void SaveData()
        {
            if (_IsDirty && lic.Expires >= DateTime.Today.Date)
            {
                bool blnSaved;
                try
                {
                    blnSaved = _Item.Save();
                }
                catch (Exception ex)
                {
                    throw new TXDataException(ErrorSeverity.Major, ex.Source, "Notes savedata error", ex.Message);
                }
                if (!blnSaved)
                {
                    throw new TXDataException(ErrorSeverity.Major, "NotesUC", "Notes savedata error", "The notes could not be saved.");
                }

                btnSave.IsEnabled = false;
                btnCancel.IsEnabled = false;
                _IsDirty = false;
            }
        }
    }
}
