/*
 * Shows the file attachments linked to one profile in a data grid and lets the user link files,
 * open them, and save or discard edits. On first load, WPActivate reads the profile ID from the
 * parent's Tag, reads the license and calls GetData, which binds the grid to the attachments table
 * and listens for row changes. A row change enables Save and Cancel and marks the control dirty.
 * SaveData persists the table only when it is dirty. Editing and saving happen only while the
 * license Expires date is today or later.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Diagnostics;

using Microsoft.Win32;

using GalvaRo.Framework.Library;

namespace Selsarix
{
    /// <summary>
    /// Interaction logic for FilesUC.xaml
    /// </summary>
    public partial class FilesUC : UserControl
    {
        /// <summary>
        /// Set once setup has run, so later calls to WPActivate do nothing; the Loaded event can
        /// fire again when the control re-enters the visual tree.
        /// </summary>
        private bool hasInitialised = false;
        private Profile _Profile;
        private FileAttachments _Item;
        /// <summary>
        /// Set only by DataChanged while the license is valid; SaveData writes nothing unless this
        /// is true.
        /// </summary>
        private bool _IsDirty = false;
        private TaxstarLicense lic;

        public FilesUC()
        {
            InitializeComponent();
        }
        private string _ProfileID = "";
        public string ProfileID { get { return _ProfileID; } set { _ProfileID = value; } }
        /// <summary>
        /// Kept false while the table is being loaded, so row changes raised during loading do not
        /// enable Save or Cancel.
        /// </summary>
        private bool _isSet = true;
        public void WPActivate()
        {
            if (!hasInitialised)
            {
                _isSet = false;
                // The parent element's Tag holds the profile ID; a null Tag makes ToString throw
                // here.
                _ProfileID = this.Parent.GetValue(Grid.TagProperty).ToString();
                _Profile = new Profile(_ProfileID);
                //--check for license
                lic = new TaxstarLicense();
                lic.ReadLicense();
                _isSet = true;
                GetData();
                // Both buttons stay disabled until MyTableRowChanged reacts to a user edit.
                btnSave.IsEnabled = false;
                btnCancel.IsEnabled = false;
                hasInitialised = true;
            }
        }
        private void GetData()
        {
            _isSet = false;
            try
            {
                // A fresh FileAttachments replaces the current one, so unsaved edits in the old
                // table are dropped, and the handler is attached to the new table.
                _Item = new FileAttachments(_ProfileID);
                gridList.ItemsSource = _Item.FilesList.DefaultView;
                _Item.FilesList.RowChanged += new DataRowChangeEventHandler(MyTableRowChanged);
            }
            catch (Exception e)
            {
                MessageBox.Show("Error obtaining files list. Message is: " + e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            _isSet = true;
        }
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
        }
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Reloading through GetData is how Cancel discards pending edits before the
                // buttons and dirty flag are reset.
                GetData();
            }
            catch (Exception ee)
            {
                MessageBox.Show("Error obtaining files list. Message is: " + ee.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            btnCancel.IsEnabled = false;
            btnSave.IsEnabled = false;
            _IsDirty = false;
        }
        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
        }
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // The comparison passes when Expires equals today; if Expires was yesterday, the click
            // silently does nothing.
            if (lic.Expires >= DateTime.Today.Date)
            {
                try
                {
                    SaveData();
                }
                catch (Exception ee)
                {
                    MessageBox.Show("Error saving files list. Message is: " + ee.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }
        /// <summary>
        /// Save the data and rebuild the data rows
        /// </summary>
        public void SaveData()
        {
            bool deleteFlag = false;
            if (_IsDirty)
            {
                try
                {
                    _Item.Save();
                    // After the save, any row still in the table that is not in Deleted state but
                    // has DelRow true makes deleteFlag true, which triggers a reload.
                    for (int intL = 0; intL < _Item.FilesList.Rows.Count; intL++)
                    {
                        if (_Item.FilesList.Rows[intL].RowState != DataRowState.Deleted && _Item.FilesList.Rows[intL]["DelRow"].Equals(true))
                        {
                            deleteFlag = true;
                        }
                    }
                    if (deleteFlag)
                    {
                        // Reloading from storage rebuilds the grid so that it matches what was
                        // saved, and rewires the row-change handler to the new table.
                        _Item = new FileAttachments(_ProfileID);
                        gridList.ItemsSource = _Item.FilesList.DefaultView;
                        _Item.FilesList.RowChanged += new DataRowChangeEventHandler(MyTableRowChanged);
                    }
                }
                catch (Exception e)
                {
                    // Because the exception leaves here, the button and dirty-flag resets below
                    // are skipped and the user can try saving again.
                    throw new TXDataException(ErrorSeverity.Severe, e.Source, "Files getdata error", e.Message);
                }
                btnSave.IsEnabled = false;
                btnCancel.IsEnabled = false;
                _IsDirty = false;
            }
        }
        /// <summary>
        /// This method detects data changes
        /// </summary>
        /// <param name="sender">Object raising the event</param>
        /// <param name="e">Event arguments</param>
        private void MyTableRowChanged(object sender, DataRowChangeEventArgs e)
        {
            // Both conditions must hold, so changes made while _isSet is false during loading are
            // ignored.
            if (_isSet & lic.Expires >= DateTime.Today.Date)
            {
                btnSave.IsEnabled = true;
                btnCancel.IsEnabled = true;
                DataChanged();
            }
        }
        private void DataChanged()
        {
            if (lic.Expires >= DateTime.Today.Date)
            {
                _IsDirty = true;
            }
        }
        private void OpenButton_Click(object sender, RoutedEventArgs ee)
        {
            string strFile = "";
            // The DataGrid's blank new-row placeholder shows this text, so this check skips
            // opening when the empty last row is current.
            if (gridList.CurrentItem.ToString() != "{NewItemPlaceholder}")
            {
                DataRowView rowView = (DataRowView)gridList.CurrentItem;
                if (rowView != null)
                {
                    strFile = rowView.Row.Field<string>("FileName");
                }
                // When rowView is null, strFile stays empty, File.Exists returns false and the
                // error message is shown instead.
                if (File.Exists(strFile))
                {
                    try
                    {
                        // The stored path itself is passed as the process file name to start it.
                        Process aProcess = new Process();
                        aProcess.StartInfo.FileName = strFile;
                        aProcess.StartInfo.RedirectStandardOutput = false;
                        aProcess.Start();
                    }
                    catch (Exception e)
                    {
                        MessageBox.Show("Error opening selected file. Message is: " + e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                else
                {
                    MessageBox.Show("The selected file does not exist.", "File open error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }
        private string SelectFileDialog(string strFile)
        {
            // If the dialog is cancelled, the path passed in is returned unchanged; for example,
            // an empty string stays empty.
            string strReturn = strFile;
            OpenFileDialog aOpenFileDialog = new OpenFileDialog();
            aOpenFileDialog.FileName = strFile;
            aOpenFileDialog.Title = "Select the file to link";
            if (aOpenFileDialog.ShowDialog() == true)
            {
                strReturn = aOpenFileDialog.FileName;
            }
            return strReturn;
        }

        private void SelectFileButton_Click(object sender, RoutedEventArgs e)
        {
            if (lic.Expires >= DateTime.Today.Date)
            {
                try
                {
                    string strF = "";
                    // On the placeholder row the dialog opens with no preset file; otherwise it
                    // starts from the row's current FileName.
                    if (gridList.CurrentItem.ToString() != "{NewItemPlaceholder}")
                    {
                        DataRowView rowView = (DataRowView)gridList.CurrentItem;
                        if (rowView != null)
                        {
                            strF = rowView.Row.Field<string>("FileName");
                        }
                    }
                    else
                    {
                        strF = "";
                    }
                    strF = SelectFileDialog(strF);
                    // An empty result means there was no prior path and the dialog was cancelled,
                    // so no row is changed or added.
                    if (strF != "")
                    {
                        if (gridList.CurrentItem.ToString() != "{NewItemPlaceholder}")
                        {
                            DataRowView rowView = (DataRowView)gridList.CurrentItem;
                            if (rowView != null)
                            {
                                // Setting the field raises RowChanged, which enables Save and
                                // marks the control dirty.
                                rowView.Row.SetField("FileName", strF);
                            }
                        }
                        else
                        {
                            //==add new row 
                            DataRow aTableRow = _Item.FilesList.NewRow();
                            // A new row gets a new GUID as its ID, this profile as its owner,
                            // placeholder description text and DelRow false.
                            aTableRow.SetField("ID", Guid.NewGuid().ToString());
                            aTableRow.SetField("OwnerItem", _ProfileID);
                            aTableRow.SetField("SubOwnerItem", "");
                            aTableRow.SetField("FileName", strF);
                            aTableRow.SetField("FileDescription", "[Description of File]");
                            aTableRow.SetField("DelRow", false);
                            // Adding the row raises RowChanged, which enables Save and Cancel just
                            // as an edit would.
                            _Item.FilesList.Rows.Add(aTableRow);
                        }                        
                    }
                }
                catch (Exception ee)
                {
                    MessageBox.Show("Error saving files list. Message is: " + ee.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        private void formFiles_Loaded(object sender, RoutedEventArgs e)
        {
            // Setup is deferred to Loaded because it reads the parent's Tag, and WPActivate's flag
            // keeps it from repeating.
            WPActivate();
        }
    }
}
