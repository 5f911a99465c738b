/*
 * Runs a WPF window where the user picks which parts of a tax profile to include, keeps those
 * choices as named report settings, and renders the chosen parts into a landscape PDF with
 * MigraDocCore and PdfSharpCore. GetData must run first: it loads the profile, the default
 * settings, the configuration and the saved setting names, and adjusts the checkboxes to the
 * profile's tax jurisdiction. Print asks about sensitive data, then runs DoPrint on a progress
 * dialog's background worker, which reads the flags in _ProfileReportSettings, saves the PDF to
 * the Personal folder and opens it. The Save As, Save, Cancel and combo handlers share _isNew to
 * switch between picking a saved name and typing a new one.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;
using MigraDocCore.DocumentObjectModel.Shapes;
using MigraDocCore.Rendering;
using PdfSharpCore.Fonts;

using Microsoft.Win32;

using Image = MigraDocCore.DocumentObjectModel.Shapes.Image;
using Paragraph = MigraDocCore.DocumentObjectModel.Paragraph;
using Section = MigraDocCore.DocumentObjectModel.Section;
using Color = MigraDocCore.DocumentObjectModel.Color;
using ImageSource = MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes.ImageSource;

namespace Selsarix
{
    using MigraDoc = MigraDocCore;
    /// <summary>
    /// Interaction logic for PrintPDF.xaml
    /// </summary>
    public partial class PrintPDF : Window
    {
        #region Class-wide declarations

        /// <summary>
        /// Profile being printed. GetData builds it from _ProfileID, and its name, dates and
        /// TaxJurisdiction are read throughout DoPrint and SetVisibility.
        /// </summary>
        private Profile _Profile;
        /// <summary>
        /// Current report settings. Its has... flags decide which parts DoPrint builds,
        /// SetRetrievedSettings copies them onto the checkboxes, and StoreDisplaySettings copies
        /// the checkboxes back before a save. It is replaced by a fresh object whenever another
        /// saved name is picked in the combo box.
        /// </summary>
        private ProfileReportSettings _ProfileReportSettings;
        /// <summary>
        /// Personalisation for the profile, loaded in GetData only when the profile has a non-empty
        /// name.
        /// </summary>
        private ProfilePersonalisation _ProfilePers;
        /// <summary>
        /// Saved report setting names. Its rmList table backs comboSettingsName, and its row count
        /// decides whether the combo box and the Delete button are enabled.
        /// </summary>
        private ProfileReportSettingsList _SettingsList;
        /// <summary>
        /// True while the user is typing a name for a new settings set after Save As. It changes
        /// how Save, Cancel, text edits and combo selection behave, and goes back to false after a
        /// successful save or a cancel.
        /// </summary>
        private bool _isNew = false;
        private MivarelConfig txc;
        /// <summary>
        /// Answer to the sensitive-data prompt, passed to the PrintToPdf overloads that take it. It
        /// only changes when that prompt is shown, so otherwise it keeps its last value, which is
        /// false at start.
        /// </summary>
        private bool _exportSensitive = false;

        /// <summary>
        /// Identifier of the profile to print. It must be set before GetData, which builds the
        /// profile and personalisation from it.
        /// </summary>
        public string ProfileID
        {
            get { return _ProfileID; }
            set { _ProfileID = value; }
        }
        /// <summary>
        /// An empty value means no profile has been chosen; GetData only builds a new Profile when
        /// this is non-empty.
        /// </summary>
        private string _ProfileID = "";

        /// <summary>
        /// Only builds the XAML controls. No data is loaded until the caller sets ProfileID and
        /// calls GetData.
        /// </summary>
        public PrintPDF()
        {
            InitializeComponent();
        }

        #endregion

        #region Data Access

        public bool GetData()
        {
            try
            {
                if (_ProfileID != "")
                {
                    _Profile = new Profile(_ProfileID);
                }
                // A profile with an empty name leaves _ProfilePers unset, and GetData then returns
                // false.
                if (_Profile.ProfileName != "")
                {
                    _ProfilePers = new ProfilePersonalisation(_ProfileID);
                }

                // A fresh settings object with no SettingsName assigned is loaded here. The
                // checkbox defaults therefore come from whatever GetReportSettings gives for that
                // object, until a saved set is picked in the combo box.
                _ProfileReportSettings = new ProfileReportSettings();
                _ProfileReportSettings.GetReportSettings();

                txc = new MivarelConfig();

                txtCopyright.Text = txc.GetCopyright();

                // These calls come last because SetVisibility reads _Profile.TaxJurisdiction, so
                // the profile must already be built.
                GetSettingsList();
                SetVisibility();
            }
            catch (Exception ex)
            {
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Critical, ex.Source, "Print getdata error", ex.Message);
            }

            // Initial button state: Save and Delete stay disabled until the user changes a
            // checkbox, picks a saved set or starts Save As, which is enabled from the start.
            btnSave.IsEnabled = false;
            btnDelete.IsEnabled = false;
            btnSaveAs.IsEnabled = true;

            // The return value only reports whether a named profile was loaded; the button states
            // above are set in either case.
            if (_Profile.ProfileName != "")
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Shows or hides checkboxes by tax jurisdiction. For Australia only the credits box is
        /// hidden and the student loan box is shown. For the USA the US wage, miscellaneous income,
        /// distributions, pensions and credits boxes are shown and the Australian-only boxes are
        /// hidden. Any other jurisdiction keeps the visibility set in the XAML. The comparisons are
        /// exact, case-sensitive string matches.
        /// </summary>
        private void SetVisibility()
        {
            if (_Profile.TaxJurisdiction == "Australia")
            {
                chkCredits.Visibility = Visibility.Collapsed;
                chkStudent.Visibility = Visibility.Visible;
            }
            if (_Profile.TaxJurisdiction == "USA")
            {
                chkWagesUS.Visibility = Visibility.Visible;
                chkMiscIncomeUS.Visibility = Visibility.Visible;
                chkAllowances.Visibility = Visibility.Collapsed;
                chkAUGovPensions.Visibility = Visibility.Collapsed;
                chkAUOtherPensions.Visibility = Visibility.Collapsed;
                chkCredits.Visibility = Visibility.Visible;
                chkDistributionsUS.Visibility = Visibility.Visible;
                chkETP.Visibility = Visibility.Collapsed;
                chkPAYG.Visibility = Visibility.Collapsed;
                chkPaymentSummaries.Visibility = Visibility.Collapsed;
                chkPensionsUS.Visibility = Visibility.Visible;
                chkPersonalServices.Visibility = Visibility.Collapsed;
                chkUnion.Visibility = Visibility.Collapsed;
                chkStudent.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Loads the saved settings names and binds them to the combo box through the table's
        /// DefaultView. Both branches bind the view, but the combo box is enabled only when at
        /// least one saved set exists. A failure is rethrown as a critical TXDataException.
        /// </summary>
        private void GetSettingsList()
        {
            try
            {
                _SettingsList = new ProfileReportSettingsList();
                _SettingsList.GetList();

                if (_SettingsList.rmList.Rows.Count > 0)
                {
                    comboSettingsName.ItemsSource = _SettingsList.rmList.DefaultView;
                    comboSettingsName.IsEnabled = true;
                }
                else
                {
                    comboSettingsName.ItemsSource = _SettingsList.rmList.DefaultView;
                    comboSettingsName.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Critical, ex.Source, "Print getsettings error", ex.Message);
            }
        }

        #endregion

        #region Print Actions

        /// <summary>
        /// Starts a print run. It asks whether sensitive numbers should be printed when the
        /// configuration stores them, then opens a progress dialog whose background worker runs
        /// DoPrint. GetData must already have run, because txc is read here and DoPrint relies on
        /// the loaded profile and settings.
        /// </summary>
        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            if (_ProfileID == null)
            {
                MessageBox.Show("There is no Profile to process.", "Data error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            // The result starts as No. When the prompt is skipped it stays No and _exportSensitive
            // is left unchanged.
            MessageBoxResult result = new MessageBoxResult();
            result = MessageBoxResult.No;

            // The prompt appears only if the configuration stores at least one of the two
            // sensitive values. Yes sets _exportSensitive, No clears it, and Cancel leaves it
            // untouched and ends the run before any dialog opens.
            if ((txc.StoreTFN || txc.StoreAccountNumber))
            {
                result = MessageBox.Show("Do you wish to include sensitive data in the printed data (TFN, Account Number)? CARE: if you click Yes, they will be printed in readable text.", "Sensitive data", MessageBoxButton.YesNoCancel, MessageBoxImage.Warning);
                if (result == MessageBoxResult.No)
                {
                    _exportSensitive = false;
                }
                if (result == MessageBoxResult.Cancel)
                {
                    return;
                }
                if (result == MessageBoxResult.Yes)
                {
                    _exportSensitive = true;
                }
            }

            // The dialog is owned by the application's main window, allows cancelling and hides
            // its progress bar. RunWorkerThread gets one progress level and DoPrint as the work
            // method, and DoPrint reports its steps back through the worker's ReportProgress.
            ProgressDialog progressDialog = new ProgressDialog();
            progressDialog.Owner = Application.Current.MainWindow;
            progressDialog.DialogText = "Print Mivarel Profile";
            progressDialog.txtDialogMessage.Text = "Please wait ... printing profile data.";
            progressDialog.lblStatus.Content = "Preparing to print Profile data ...";
            progressDialog.IsCancellingEnabled = true;
            progressDialog.ProgressBarIncrement = 5;
            progressDialog.ShowProgressBar = false;
            int progressLevels = 1;
            progressDialog.RunWorkerThread(progressLevels, DoPrint);
        }
        /// <summary>
        /// Builds the whole PDF on the background worker. It creates a landscape document with a
        /// header logo and a page footer and writes the profile identification block. It then adds
        /// one part for each group of enabled settings flags: personal information, employment,
        /// foreign employment, interest, shares, property, partnerships, managed funds, businesses,
        /// other assets, vehicles, other expenses, other information and notes. Each data object is
        /// loaded with GetData and then writes itself into the current section with PrintToPdf. Any
        /// exception is shown in a message box and ends the run.
        /// </summary>
        private void DoPrint(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            try
            {
                DataTable dt;
                BackgroundWorker worker = (BackgroundWorker)sender;
                // Counts progress steps, and each part that is entered adds one. With every part
                // entered the count goes 1 (create file) and 2 (profile data), then 3 to 16 for
                // the fourteen parts and 17 for preparing the PDF. With none entered it ends at 3.
                int pgIncrement = 0;

                pgIncrement = pgIncrement + 1;
                string statusMessage = "Printing from Profile " + _Profile.ProfileName + ". Create file.";
                string progressMessage = string.Format(statusMessage, pgIncrement);
                // ReportProgress passes the step number and the message, which holds the profile
                // name and the step title, to the worker's ProgressChanged subscribers.
                worker.ReportProgress(pgIncrement, progressMessage);

                // Everything up to the employment part goes into this document's first section;
                // later parts add sections of their own.
                Document doc = new Document();

                // These values go into the PDF's document properties rather than onto the pages.
                doc.Info.Title = "Mivarel Tax Profile Report";
                doc.Info.Subject = "Full print of profile " + _Profile.ProfileName;
                doc.Info.Author = "Mivarel 2";

                // Landscape is set as the document default and again on every section this method
                // creates, so each section is explicitly landscape.
                doc.DefaultPageSetup.Orientation = MigraDoc.DocumentObjectModel.Orientation.Landscape;

                Section section = doc.AddSection();
                // The logo header and the footer below are attached to this first section.
                section.PageSetup.Orientation = MigraDoc.DocumentObjectModel.Orientation.Landscape;

                // Add image to header. MigraDocCore reads image files through the image source
                // implementation, which is set once.
                if (ImageSource.ImageSourceImpl == null)
                {
                    // The image source implementation is a static setting shared by every
                    // MigraDocCore document in the process, which is why it is only assigned while
                    // still null. This one reads images through ImageSharp as RGBA32 pixels.
                    ImageSource.ImageSourceImpl = new PdfSharpCore.Utils.ImageSharpImageSource<SixLabors.ImageSharp.PixelFormats.Rgba32>();
                }
                // The logo is read from the Logos folder under the folder DataHelper.GetAppFolder
                // returns and placed in the primary header.
                Image img = section.Headers.Primary.AddImage(ImageSource.FromFile(DataHelper.GetAppFolder() + "//Logos//18x18white.png"));
                // The height is fixed at 2 cm and the width follows from the image's aspect ratio.
                // The image is anchored to the top right of the margin area and wraps Through, so
                // it overlaps other header content rather than pushing it aside.
                img.Height = "2.0cm";
                img.LockAspectRatio = true;
                img.RelativeVertical = RelativeVertical.Line;
                img.RelativeHorizontal = RelativeHorizontal.Margin;
                img.Top = ShapePosition.Top;
                img.Left = ShapePosition.Right;
                img.WrapFormat.Style = WrapStyle.Through;

                // Footer
                Paragraph paragraph = section.Footers.Primary.AddParagraph();
                // The print date uses the machine's short date format, so this footer text follows
                // the regional settings.
                paragraph.AddText("© Mivarel Pty Limited 2012 | Print Date " + DateTime.Today.Date.ToShortDateString());
                paragraph.AddLineBreak();
                // Builds the text "Page N of M". The page field and the page-count field are
                // filled in by the renderer during layout, so they stay correct however many pages
                // each section produces.
                paragraph.AddFormattedText("Page ", TextFormat.NotBold);
                paragraph.AddPageField();
                paragraph.AddFormattedText(" of ", TextFormat.NotBold);
                paragraph.AddNumPagesField();

                // The size and centring apply to the whole footer paragraph, both lines included.
                paragraph.Format.Font.Size = 9;
                paragraph.Format.Alignment = ParagraphAlignment.Center;

                pgIncrement = pgIncrement + 1;
                statusMessage = "Printing from Profile " + _Profile.ProfileName + ". Profile data.";
                progressMessage = string.Format(statusMessage, pgIncrement);
                worker.ReportProgress(pgIncrement, progressMessage);

                // Identification headers
                Paragraph para = section.AddParagraph();
                // The CMYK colour applies to every run in this identification paragraph. Font
                // sizes are set per run: 14 for the title line and 10 for the detail lines.
                para.Format.Font.Color = Color.FromCmyk(100, 30, 20, 50);
                para.AddFormattedText("Mivarel 2 Profile: ", TextFormat.Bold).Font.Size = 14;
                // Tabs line up values after labels of different lengths: one tab follows the
                // longer labels and two follow the shorter ones.
                para.AddTab();
                para.AddFormattedText(_Profile.ProfileName, TextFormat.Bold).Font.Size = 14;
                para.AddLineBreak();
                para.AddFormattedText("Profile year: ", TextFormat.NotBold).Font.Size = 10;
                para.AddTab();
                para.AddTab();
                para.AddFormattedText(_Profile.ProfileYear, TextFormat.NotBold).Font.Size = 10;
                para.AddLineBreak();
                para.AddFormattedText("Period from: ", TextFormat.NotBold).Font.Size = 10;
                para.AddTab();
                para.AddTab();
                para.AddFormattedText(_Profile.StartDate.ToShortDateString() + " to " + _Profile.EndDate.ToShortDateString(), TextFormat.NotBold).Font.Size = 10;
                para.AddLineBreak();
                para.AddFormattedText("Tax jurisdiction: ", TextFormat.NotBold).Font.Size = 10;
                para.AddTab();
                para.AddFormattedText(_Profile.TaxJurisdiction, TextFormat.NotBold).Font.Size = 10;
                para.AddLineBreak();
                // Created and Updated are joined to the text with their default string conversion,
                // so their format depends on their types and the current culture.
                para.AddFormattedText("Created on " + _Profile.Created + ", last updated " + _Profile.Updated, TextFormat.NotBold).Font.Size = 10;
                para.AddLineBreak();
                para.AddLineBreak();

                // Personal Information
                if (_ProfileReportSettings.hasAddress || _ProfileReportSettings.hasPersonalDetails || _ProfileReportSettings.hasSpouse || _ProfileReportSettings.hasTaxDetails || _ProfileReportSettings.hasPAYG)
                {
                    pgIncrement = pgIncrement + 1;
                    statusMessage = "Printing from Profile " + _Profile.ProfileName + ". Personal Information.";
                    progressMessage = string.Format(statusMessage, pgIncrement);
                    worker.ReportProgress(pgIncrement, progressMessage);

                    Paragraph parapers = section.AddParagraph();
                    parapers.AddFormattedText("Personal Information", TextFormat.Bold).Font.Size = 14;
                    parapers.AddLineBreak();

                    if (_ProfileReportSettings.hasPersonalDetails)
                    {
                        // Personal details, address, tax details and PAYG are printed without a
                        // row-count check here, unlike the item tables further down.
                        PDPersonalDetails oPDPersonalDetails = new PDPersonalDetails(_ProfileID);
                        oPDPersonalDetails.GetData();
                        oPDPersonalDetails.PrintToPdf(section);
                    }
                    if (_ProfileReportSettings.hasAddress)
                    {
                        PDAddress oPDAddress = new PDAddress(_ProfileID);
                        oPDAddress.GetData();
                        oPDAddress.PrintToPdf(section);
                    }
                    if (_ProfileReportSettings.hasTaxDetails)
                    {
                        PDTaxDetails oPDTaxDetails = new PDTaxDetails(_ProfileID);
                        oPDTaxDetails.GetData();
                        // Tax details take _exportSensitive, so the answer to the sensitive-data
                        // prompt decides how those numbers appear.
                        oPDTaxDetails.PrintToPdf(section, _exportSensitive);
                    }
                    // PAYG is Australia-only. The single & evaluates both sides, which for two
                    // bools gives the same result as &&.
                    if (_ProfileReportSettings.hasPAYG & _Profile.TaxJurisdiction == "Australia")
                    {
                        PDPAYG oPDPAYG = new PDPAYG(_ProfileID);
                        oPDPAYG.GetData();
                        oPDPAYG.PrintToPdf(section);
                    }

                    if (_ProfileReportSettings.hasSpouse)
                    {
                        // Each row of the Spouse list is one record, and its DisplayName keys the
                        // Dependant that is loaded and printed for it. The Dependent heading is
                        // added only when at least one row exists.
                        dt = ProfileDataItemListHelper.GetProfileDataList(_ProfileID, "Spouse");
                        if (dt.Rows.Count > 0)
                        {
                            Paragraph parasp = section.AddParagraph();
                            parasp.AddFormattedText("Dependent", TextFormat.Bold).Font.Size = 12;
                            parasp.AddLineBreak();

                            for (int i = 0; i < dt.Rows.Count; i++)
                            {
                                Dependant oSpouse = new Dependant(_ProfileID, dt.Rows[i]["DisplayName"].ToString());
                                oSpouse.GetData();
                                oSpouse.PrintToPdf(section);
                            }
                        }
                    }
                }

                // Employment Details
                if (_ProfileReportSettings.hasPaymentSummary || _ProfileReportSettings.hasAllowances || _ProfileReportSettings.hasUnion || _ProfileReportSettings.hasAUGovPension || _ProfileReportSettings.hasAUOtherPension || _ProfileReportSettings.hasETP || _ProfileReportSettings.hasPersServ || _ProfileReportSettings.hasPensionsUS || _ProfileReportSettings.hasWagesUS || _ProfileReportSettings.hasMiscIncomeUS)
                {
                    // This part is entered when any of its ten flags is set. Several items below
                    // add their own jurisdiction test, so a profile can get an Employment Income
                    // heading with nothing printed under it. hasDistributionsUS is not part of
                    // this gate, but the distributions test below also needs hasPensionsUS, which
                    // is.
                    pgIncrement = pgIncrement + 1;
                    statusMessage = "Printing from Profile " + _Profile.ProfileName + ". Employment Details.";
                    progressMessage = string.Format(statusMessage, pgIncrement);
                    worker.ReportProgress(pgIncrement, progressMessage);

                    // Employment starts a new section, which MigraDoc begins on a new page by
                    // default.
                    Section secEmp = doc.AddSection();
                    secEmp.PageSetup.Orientation = MigraDoc.DocumentObjectModel.Orientation.Landscape;

                    Paragraph paraEmp = secEmp.AddParagraph();
                    paraEmp.AddFormattedText("Employment Income", TextFormat.Bold).Font.Size = 14;
                    paraEmp.AddLineBreak();

                    // Payment summaries
                    if (_ProfileReportSettings.hasPaymentSummary && _Profile.TaxJurisdiction == "Australia")
                    {
                        // Payment summaries are listed by name, one object per row. Their
                        // sub-heading is added to the employment heading paragraph rather than to
                        // a new paragraph.
                        dt = ProfileDataItemListHelper.GetProfileDataList(_ProfileID, "Payment Summary Details");

                        if (dt.Rows.Count > 0)
                        {
                            paraEmp.AddFormattedText("Payment Summaries", TextFormat.Bold).Font.Size = 12;
                            paraEmp.AddLineBreak();

                            for (int i = 0; i < dt.Rows.Count; i++)
                            {
                                PaymentSummary oPS = new PaymentSummary(_ProfileID, dt.Rows[i]["DisplayName"].ToString());
                                oPS.GetData();
                                oPS.PrintToPdf(secEmp);
                            }
                        }
                    }
                    // PaymentSummariesUSA -> W2
                    if (_ProfileReportSettings.hasWagesUS && _Profile.TaxJurisdiction == "USA")
                    {
                        // The USA counterpart to payment summaries: each W2 row is printed with no
                        // sub-heading of its own.
                        dt = ProfileDataItemListHelper.GetProfileDataList(_ProfileID, "Form W2 Details");

                        if (dt.Rows.Count > 0)
                        {
                            for (int i = 0; i < dt.Rows.Count; i++)
                            {
                                FormW2USA oPSU = new FormW2USA(_ProfileID, dt.Rows[i]["DisplayName"].ToString());
                                oPSU.GetData();
                                oPSU.PrintToPdf(secEmp);
                            }
                        }
                    }

                    // Allowances
                    if (_ProfileReportSettings.hasAllowances && _Profile.TaxJurisdiction == "Australia")
                    {
                        // Single-table items such as allowances are loaded whole and printed only
                        // when their ItemTable has at least one row, so an empty category leaves
                        // nothing in the PDF.
                        Allowances oALL = new Allowances(_ProfileID);
                        oALL.GetData();
                        if (oALL.ItemTable.Rows.Count > 0)
                        {
                            oALL.PrintToPdf(secEmp);
                        }
                    }

                    // Union fees
                    if (_ProfileReportSettings.hasUnion && _Profile.TaxJurisdiction == "Australia")
                    {
                        UnionFees oUF = new UnionFees(_ProfileID);
                        oUF.GetData();
                        if (oUF.ItemTable.Rows.Count > 0)
                        {
                            oUF.PrintToPdf(secEmp);
                        }
                    }

                    // AUGovPensions
                    if (_ProfileReportSettings.hasAUGovPension && _Profile.TaxJurisdiction == "Australia")
                    {
                        // Both Australian pension tables follow the same Australia-only, row-count
                        // rule as allowances and union fees.
                        AUGovPensions oGP = new AUGovPensions(_ProfileID);
                        oGP.GetData();
                        if (oGP.ItemTable.Rows.Count > 0)
                        {
                            oGP.PrintToPdf(secEmp);
                        }
                    }

                    // AUOtherPensions
                    if (_ProfileReportSettings.hasAUOtherPension && _Profile.TaxJurisdiction == "Australia")
                    {
                        AUOtherPensions oOP = new AUOtherPensions(_ProfileID);
                        oOP.GetData();
                        if (oOP.ItemTable.Rows.Count > 0)
                        {
                            oOP.PrintToPdf(secEmp);
                        }
                    }

                    // ETP
                    if (_ProfileReportSettings.hasETP && _Profile.TaxJurisdiction == "Australia")
                    {
                        ETP oETP = new ETP(_ProfileID);
                        oETP.GetData();
                        if (oETP.ItemTable.Rows.Count > 0)
                        {
                            oETP.PrintToPdf(secEmp);
                        }
                    }

                    // Personal Services Income
                    if (_ProfileReportSettings.hasPersServ && _Profile.TaxJurisdiction == "Australia")
                    {
                        PersonalServices oPS = new PersonalServices(_ProfileID);
                        oPS.GetData();
                        if (oPS.ItemTable.Rows.Count > 0)
                        {
                            oPS.PrintToPdf(secEmp);
                        }
                    }

                    // MiscIncomeUS
                    if (_ProfileReportSettings.hasMiscIncomeUS && _Profile.TaxJurisdiction == "USA")
                    {
                        // US miscellaneous income follows the same row-count rule, limited to USA
                        // profiles.
                        MiscIncomeUSA oMIU = new MiscIncomeUSA(_ProfileID);
                        oMIU.GetData();
                        if (oMIU.ItemTable.Rows.Count > 0)
                        {
                            oMIU.PrintToPdf(secEmp);
                        }
                    }

                    // Distributions from Pensions, Annuities, IRAs, etc
                    if (_ProfileReportSettings.hasDistributionsUS && _Profile.TaxJurisdiction == "USA" && _ProfileReportSettings.hasPensionsUS)
                    {
                        // Reached only when the distributions and pensions flags are both set and
                        // the profile is USA. Rows come from the DistributionsPensionsUS list and
                        // are printed under one shared heading.
                        dt = ProfileDataItemListHelper.GetProfileDataList(_ProfileID, "DistributionsPensionsUS");

                        if (dt.Rows.Count > 0)
                        {
                            Paragraph paradist = secEmp.AddParagraph();
                            paradist.AddFormattedText("Distributions from Pensions, Annuities, Retirement or Profit-Sharing Plans, IRAs, Insurance Contracts, etc", TextFormat.Bold).Font.Size = 12;
                            paradist.AddLineBreak();

                            for (int i = 0; i < dt.Rows.Count; i++)
                            {
                                DistributionsPensionsUS oDPU = new DistributionsPensionsUS(_ProfileID, dt.Rows[i]["DisplayName"].ToString());
                                oDPU.GetData();
                                oDPU.PrintToPdf(secEmp);
                            }
                        }
                    }
                }

                // Foreign Employment
                if (_ProfileReportSettings.hasForeignIncome)
                {
                    // The step is reported whenever the flag is set, but the section is created
                    // only when overseas employment rows exist.
                    pgIncrement = pgIncrement + 1;
                    statusMessage = "Printing from Profile " + _Profile.ProfileName + ". Foreign Employment.";
                    progressMessage = string.Format(statusMessage, pgIncrement);
                    worker.ReportProgress(pgIncrement, progressMessage);

                    dt = ProfileDataItemListHelper.GetProfileDataList(_ProfileID, "EmploymentIncomeOS");

                    // Allowances, other foreign income and related expenses sit inside this test,
                    // so none of them print for a profile with no overseas employment rows, even
                    // if they hold data.
                    if (dt.Rows.Count > 0)
                    {
                        Section secOE = doc.AddSection();
                        secOE.PageSetup.Orientation = MigraDoc.DocumentObjectModel.Orientation.Landscape;

                        Paragraph paraFEmp = secOE.AddParagraph();
                        paraFEmp.AddFormattedText("Foreign Employment Income", TextFormat.Bold).Font.Size = 14;
                        paraFEmp.AddLineBreak();

                        // para is reused for a second heading, written as its own paragraph after
                        // the Foreign Employment Income one.
                        para = secOE.AddParagraph();
                        para.AddFormattedText("Overseas Employment", TextFormat.Bold).Font.Size = 14;
                        para.AddLineBreak();

                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            EmploymentIncomeOS oEIOS = new EmploymentIncomeOS(_ProfileID, dt.Rows[i]["DisplayName"].ToString());
                            oEIOS.GetData();
                            oEIOS.PrintToPdf(secOE);
                        }

                        // Employment allowances
                        AllowancesOS oEAllOS = new AllowancesOS(_ProfileID);
                        oEAllOS.GetData();
                        if (oEAllOS.ItemTable.Rows.Count > 0)
                        {
                            oEAllOS.PrintToPdf(secOE);
                        }

                        // Foreign other income
                        ForeignIncome oFI = new ForeignIncome(_ProfileID);
                        oFI.GetData();
                        if (oFI.ItemTable.Rows.Count > 0)
                        {
                            oFI.PrintToPdf(secOE);
                        }

                        // Foreign related expenses
                        EmploymentRelatedExpensesOS oFRE = new EmploymentRelatedExpensesOS(_ProfileID);
                        oFRE.GetData();
                        if (oFRE.ItemTable.Rows.Count > 0)
                        {
                            oFRE.PrintToPdf(secOE); ;
                        }
                    }
                }
 
                // Interest
                if (_ProfileReportSettings.hasInterest)
                {
                    pgIncrement = pgIncrement + 1;
                    statusMessage = "Printing from Profile " + _Profile.ProfileName + ". Interest.";
                    progressMessage = string.Format(statusMessage, pgIncrement);
                    worker.ReportProgress(pgIncrement, progressMessage);

                    // Each asset part follows one pattern: the flag gates the step, the named list
                    // supplies the assets, and a new section and heading appear only when the list
                    // has rows. For each asset, the five detail flags choose which of details,
                    // income, expenses, cost and sales, and summary are printed.
                    dt = ProfileDataItemListHelper.GetProfileDataList(_ProfileID, "Interest Details");

                    if (dt.Rows.Count > 0)
                    {
                        // section is reassigned here, so from now on it refers to the newest
                        // section and the first section receives no more content.
                        section = doc.AddSection();
                        section.PageSetup.Orientation = MigraDoc.DocumentObjectModel.Orientation.Landscape;

                        para = section.AddParagraph();
                        para.AddFormattedText("Interest Earning Assets", TextFormat.Bold).Font.Size = 14;
                        para.AddLineBreak();

                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            // The asset is always loaded, even when its details are not printed,
                            // because its ShareOfIncome is read by the income and expense objects
                            // below.
                            Interest oInterest = new Interest(_ProfileID, dt.Rows[i]["DisplayName"].ToString());
                            oInterest.GetData();
                            if (_ProfileReportSettings.hasAssetDetails)
                            {
                                // Interest details take _exportSensitive, as tax details do.
                                oInterest.PrintToPdf(section, _exportSensitive);
                            }
                            if (_ProfileReportSettings.hasAssetIncome)
                            {
                                InterestIncome oIncome = new InterestIncome(_ProfileID, dt.Rows[i]["DisplayName"].ToString());
                                oIncome.GetData();
                                // Ownership is assigned before DoTotals, and DoTotals runs before
                                // PrintToPdf. Interest uses ShareOfIncome for this, while the
                                // other asset types below use their Ownership value.
                                oIncome.Ownership = oInterest.ShareOfIncome;
                                oIncome.DoTotals();
                                oIncome.PrintToPdf(section);
                            }
                            if (_ProfileReportSettings.hasAssetExpenses)
                            {
                                InterestExpense oExpense = new InterestExpense(_ProfileID, dt.Rows[i]["DisplayName"].ToString());
                                oExpense.GetData();
                                oExpense.Ownership = oInterest.ShareOfIncome;
                                oExpense.DoTotals();
                                oExpense.PrintToPdf(section);
                            }
                        }
                    }
                }

                // Shares
                if (_ProfileReportSettings.hasShares)
                {
                    pgIncrement = pgIncrement + 1;
                    statusMessage = "Printing from Profile " + _Profile.ProfileName + ". Shares.";
                    progressMessage = string.Format(statusMessage, pgIncrement);
                    worker.ReportProgress(pgIncrement, progressMessage);

                    dt = ProfileDataItemListHelper.GetProfileDataList(_ProfileID, "Share Details");

                    if (dt.Rows.Count > 0)
                    {
                        section = doc.AddSection();
                        section.PageSetup.Orientation = MigraDoc.DocumentObjectModel.Orientation.Landscape;

                        para = section.AddParagraph();
                        para.AddFormattedText("Share Assets", TextFormat.Bold).Font.Size = 14;
                        para.AddLineBreak();

                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            // As with interest, the share record is loaded unconditionally because
                            // its Ownership is copied to the income, expense, cost and sales
                            // objects.
                            Share oShare = new Share(_ProfileID, dt.Rows[i]["DisplayName"].ToString());
                            oShare.GetData();
                            if (_ProfileReportSettings.hasAssetDetails)
                            {
                                oShare.PrintToPdf(section);
                            }
                            if (_ProfileReportSettings.hasAssetIncome)
                            {
                                ShareIncome oIncome = new ShareIncome(_ProfileID, dt.Rows[i]["DisplayName"].ToString());
                                oIncome.GetData();
                                oIncome.Ownership = oShare.Ownership;
                                oIncome.DoTotals();
                                oIncome.PrintToPdf(section);
                            }
                            if (_ProfileReportSettings.hasAssetExpenses)
                            {
                                ShareExpense oExpense = new ShareExpense(_ProfileID, dt.Rows[i]["DisplayName"].ToString());
                                oExpense.GetData();
                                oExpense.Ownership = oShare.Ownership;
                                oExpense.DoTotals();
                                oExpense.PrintToPdf(section);
                            }
                            if (_ProfileReportSettings.hasAssetCapitalCostSales)
                            {
                                // Cost and sales share one flag. Each is built from the asset name
                                // plus a category string for shares, and each receives the share's
                                // Ownership before totalling.
                                CapitalCostBase oCC = new CapitalCostBase(_ProfileID, dt.Rows[i]["DisplayName"].ToString(), "Share Capital Cost");
                                oCC.GetData();
                                oCC.Ownership = oShare.Ownership;
                                oCC.DoTotals();
                                oCC.PrintToPdf(section);

                                CapitalSalesBase oCS = new CapitalSalesBase(_ProfileID, dt.Rows[i]["DisplayName"].ToString(), "Share Capital Sales");
                                oCS.GetData();
                                oCS.Ownership = oShare.Ownership;
                                oCS.DoTotals();
                                oCS.PrintToPdf(section);
                            }
                            if (_ProfileReportSettings.hasAssetCapitalSummary)
                            {
                                // The capital summary gets no Ownership and no DoTotals call; it
                                // is loaded and printed as it is.
                                CapitalSummaryBase oCSB = new CapitalSummaryBase(_ProfileID, dt.Rows[i]["DisplayName"].ToString(), "Share Capital Summary");
                                oCSB.GetData();
                                oCSB.PrintToPdf(section);
                            }
                        }
                    }
                }

                // Properties
                if (_ProfileReportSettings.hasProperty)
                {
                    pgIncrement = pgIncrement + 1;
                    statusMessage = "Printing from Profile " + _Profile.ProfileName + ". Property.";
                    progressMessage = string.Format(statusMessage, pgIncrement);
                    worker.ReportProgress(pgIncrement, progressMessage);

                    dt = ProfileDataItemListHelper.GetProfileDataList(_ProfileID, "Property Details");

                    if (dt.Rows.Count > 0)
                    {
                        section = doc.AddSection();
                        section.PageSetup.Orientation = MigraDoc.DocumentObjectModel.Orientation.Landscape;

                        para = section.AddParagraph();
                        para.AddFormattedText("Property Assets", TextFormat.Bold).Font.Size = 14;
                        para.AddLineBreak();

                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            // The same pattern as shares, with Property category strings for the
                            // capital tables.
                            Property oProperty = new Property(_ProfileID, dt.Rows[i]["DisplayName"].ToString());
                            oProperty.GetData();
                            if (_ProfileReportSettings.hasAssetDetails)
                            {
                                oProperty.PrintToPdf(section);
                            }
                            if (_ProfileReportSettings.hasAssetIncome)
                            {
                                PropertyIncome oIncome = new PropertyIncome(_ProfileID, dt.Rows[i]["DisplayName"].ToString());
                                oIncome.GetData();
                                oIncome.Ownership = oProperty.Ownership;
                                oIncome.DoTotals();
                                oIncome.PrintToPdf(section);
                            }
                            if (_ProfileReportSettings.hasAssetExpenses)
                            {
                                PropertyExpense oExpense = new PropertyExpense(_ProfileID, dt.Rows[i]["DisplayName"].ToString());
                                oExpense.GetData();
                                oExpense.Ownership = oProperty.Ownership;
                                oExpense.DoTotals();
                                oExpense.PrintToPdf(section);
                            }
                            if (_ProfileReportSettings.hasAssetCapitalCostSales)
                            {
                                CapitalCostBase oCC = new CapitalCostBase(_ProfileID, dt.Rows[i]["DisplayName"].ToString(), "Property Capital Cost");
                                oCC.GetData();
                                oCC.Ownership = oProperty.Ownership;
                                oCC.DoTotals();
                                oCC.PrintToPdf(section);

                                CapitalSalesBase oCS = new CapitalSalesBase(_ProfileID, dt.Rows[i]["DisplayName"].ToString(), "Property Capital Sales");
                                oCS.GetData();
                                oCS.Ownership = oProperty.Ownership;
                                oCS.DoTotals();
                                oCS.PrintToPdf(section);
                            }
                            if (_ProfileReportSettings.hasAssetCapitalSummary)
                            {
                                CapitalSummaryBase oCSB = new CapitalSummaryBase(_ProfileID, dt.Rows[i]["DisplayName"].ToString(), "Property Capital Summary");
                                oCSB.GetData();
                                oCSB.PrintToPdf(section);
                            }
                        }
                    }
                }

                // Partnerships
                if (_ProfileReportSettings.hasPartnership)
                {
                    pgIncrement = pgIncrement + 1;
                    statusMessage = "Printing from Profile " + _Profile.ProfileName + ". Partnership.";
                    progressMessage = string.Format(statusMessage, pgIncrement);
                    worker.ReportProgress(pgIncrement, progressMessage);

                    dt = ProfileDataItemListHelper.GetProfileDataList(_ProfileID, "Partnership Details");

                    if (dt.Rows.Count > 0)
                    {
                        section = doc.AddSection();
                        section.PageSetup.Orientation = MigraDoc.DocumentObjectModel.Orientation.Landscape;

                        para = section.AddParagraph();
                        para.AddFormattedText("Partnership Assets", TextFormat.Bold).Font.Size = 14;
                        para.AddLineBreak();

                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            Partnership oPartner = new Partnership(_ProfileID, dt.Rows[i]["DisplayName"].ToString());
                            oPartner.GetData();
                            if (_ProfileReportSettings.hasAssetDetails)
                            {
                                // Partnership details take _exportSensitive.
                                oPartner.PrintToPdf(section, _exportSensitive);
                            }
                            if (_ProfileReportSettings.hasAssetIncome)
                            {
                                // Partnership income depends on jurisdiction. Australian profiles
                                // use PartnershipIncome with SetShareIncome before printing, USA
                                // profiles use PartnershipIncomeUS printed right after loading,
                                // and any other jurisdiction prints no partnership income.
                                if (_Profile.TaxJurisdiction == "Australia")
                                {
                                    PartnershipIncome oIncome = new PartnershipIncome(_ProfileID, dt.Rows[i]["DisplayName"].ToString());
                                    oIncome.GetData();
                                    oIncome.SetShareIncome();
                                    oIncome.PrintToPdf(section);                                   
                                }
                                if (_Profile.TaxJurisdiction == "USA")
                                {
                                    PartnershipIncomeUS oIncome = new PartnershipIncomeUS(_ProfileID, dt.Rows[i]["DisplayName"].ToString());
                                    oIncome.GetData();
                                    oIncome.PrintToPdf(section);
                                }
                            }
                            // Partnership expenses are Australia-only and receive the partner's
                            // Ownership before DoTotals.
                            if (_ProfileReportSettings.hasAssetExpenses && _Profile.TaxJurisdiction == "Australia")
                            {
                                PartnershipExpense oExpense = new PartnershipExpense(_ProfileID, dt.Rows[i]["DisplayName"].ToString());
                                oExpense.GetData();
                                oExpense.Ownership = oPartner.Ownership;
                                oExpense.DoTotals();
                                oExpense.PrintToPdf(section);
                            }
                            if (_ProfileReportSettings.hasAssetCapitalCostSales)
                            {
                                CapitalCostBase oCC = new CapitalCostBase(_ProfileID, dt.Rows[i]["DisplayName"].ToString(), "Partnership Capital Cost");
                                oCC.GetData();
                                oCC.Ownership = oPartner.Ownership;
                                oCC.DoTotals();
                                oCC.PrintToPdf(section);

                                CapitalSalesBase oCS = new CapitalSalesBase(_ProfileID, dt.Rows[i]["DisplayName"].ToString(), "Partnership Capital Sales");
                                oCS.GetData();
                                oCS.Ownership = oPartner.Ownership;
                                oCS.DoTotals();
                                oCS.PrintToPdf(section);
                            }
                            if (_ProfileReportSettings.hasAssetCapitalSummary)
                            {
                                CapitalSummaryBase oCSB = new CapitalSummaryBase(_ProfileID, dt.Rows[i]["DisplayName"].ToString(), "Partnership Capital Summary");
                                oCSB.GetData();
                                oCSB.PrintToPdf(section);
                            }
                        }
                    }
                }

                // Managed funds
                if (_ProfileReportSettings.hasFund && _Profile.TaxJurisdiction == "Australia")
                {
                    // Managed funds are Australia-only: for other jurisdictions the whole part is
                    // skipped, including its progress step.
                    pgIncrement = pgIncrement + 1;
                    statusMessage = "Printing from Profile " + _Profile.ProfileName + ". Managed Fund.";
                    progressMessage = string.Format(statusMessage, pgIncrement);
                    worker.ReportProgress(pgIncrement, progressMessage);

                    dt = ProfileDataItemListHelper.GetProfileDataList(_ProfileID, "Fund Details");

                    if (dt.Rows.Count > 0)
                    {
                        section = doc.AddSection();
                        section.PageSetup.Orientation = MigraDoc.DocumentObjectModel.Orientation.Landscape;

                        para = section.AddParagraph();
                        para.AddFormattedText("Managed Fund Assets", TextFormat.Bold).Font.Size = 14;
                        para.AddLineBreak();

                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            ManagedFund oFund = new ManagedFund(_ProfileID, dt.Rows[i]["DisplayName"].ToString());
                            oFund.GetData();
                            if (_ProfileReportSettings.hasAssetDetails)
                            {
                                oFund.PrintToPdf(section);
                            }
                            if (_ProfileReportSettings.hasAssetIncome)
                            {
                                // Fund income and capital gains are printed without an Ownership
                                // value or a DoTotals call. Only the fund's expenses, cost and
                                // sales take its Ownership.
                                ManagedFundIncome oIncome = new ManagedFundIncome(_ProfileID, dt.Rows[i]["DisplayName"].ToString());
                                oIncome.GetData();
                                oIncome.PrintToPdf(section);

                            }
                            if (_ProfileReportSettings.hasAssetExpenses)
                            {
                                ManagedFundExpense oExpense = new ManagedFundExpense(_ProfileID, dt.Rows[i]["DisplayName"].ToString());
                                oExpense.GetData();
                                oExpense.Ownership = oFund.Ownership;
                                oExpense.DoTotals();
                                oExpense.PrintToPdf(section);
                            }
                            // Capital gains are gated by the income flag, not a flag of their own,
                            // and print after the expenses table.
                            if (_ProfileReportSettings.hasAssetIncome)
                            {
                                ManagedFundCapitalGain oGain = new ManagedFundCapitalGain(_ProfileID, dt.Rows[i]["DisplayName"].ToString());
                                oGain.GetData();
                                oGain.PrintToPdf(section);
                            }
                            if (_ProfileReportSettings.hasAssetCapitalCostSales)
                            {
                                CapitalCostBase oCC = new CapitalCostBase(_ProfileID, dt.Rows[i]["DisplayName"].ToString(), "Fund Capital Cost");
                                oCC.GetData();
                                oCC.Ownership = oFund.Ownership;
                                oCC.DoTotals();
                                oCC.PrintToPdf(section);

                                CapitalSalesBase oCS = new CapitalSalesBase(_ProfileID, dt.Rows[i]["DisplayName"].ToString(), "Fund Capital Sales");
                                oCS.GetData();
                                oCS.Ownership = oFund.Ownership;
                                oCS.DoTotals();
                                oCS.PrintToPdf(section);
                            }
                            if (_ProfileReportSettings.hasAssetCapitalSummary)
                            {
                                CapitalSummaryBase oCSB = new CapitalSummaryBase(_ProfileID, dt.Rows[i]["DisplayName"].ToString(), "Fund Capital Summary");
                                oCSB.GetData();
                                oCSB.PrintToPdf(section);
                            }
                        }
                    }
                }

                // Businesses
                if (_ProfileReportSettings.hasBusiness)
                {
                    pgIncrement = pgIncrement + 1;
                    statusMessage = "Printing from Profile " + _Profile.ProfileName + ". Business.";
                    progressMessage = string.Format(statusMessage, pgIncrement);
                    worker.ReportProgress(pgIncrement, progressMessage);

                    dt = ProfileDataItemListHelper.GetProfileDataList(_ProfileID, "Business Details");

                    if (dt.Rows.Count > 0)
                    {
                        section = doc.AddSection();
                        section.PageSetup.Orientation = MigraDoc.DocumentObjectModel.Orientation.Landscape;

                        para = section.AddParagraph();
                        para.AddFormattedText("Business Assets", TextFormat.Bold).Font.Size = 14;
                        para.AddLineBreak();

                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            Business oBus = new Business(_ProfileID, dt.Rows[i]["DisplayName"].ToString());
                            oBus.GetData();
                            if (_ProfileReportSettings.hasAssetDetails)
                            {
                                // Business details take _exportSensitive. Business income and
                                // expenses print without Ownership or DoTotals, while cost and
                                // sales still take the business's Ownership.
                                oBus.PrintToPdf(section, _exportSensitive);
                            }
                            if (_ProfileReportSettings.hasAssetIncome)
                            {
                                BusinessIncome oIncome = new BusinessIncome(_ProfileID, dt.Rows[i]["DisplayName"].ToString());
                                oIncome.GetData();
                                oIncome.PrintToPdf(section);
                            }
                            if (_ProfileReportSettings.hasAssetExpenses)
                            {
                                BusinessExpense oExpense = new BusinessExpense(_ProfileID, dt.Rows[i]["DisplayName"].ToString());
                                oExpense.GetData();
                                oExpense.PrintToPdf(section);
                            }
                            if (_ProfileReportSettings.hasAssetCapitalCostSales)
                            {
                                CapitalCostBase oCC = new CapitalCostBase(_ProfileID, dt.Rows[i]["DisplayName"].ToString(), "Business Capital Cost");
                                oCC.GetData();
                                oCC.Ownership = oBus.Ownership;
                                oCC.DoTotals();
                                oCC.PrintToPdf(section);

                                CapitalSalesBase oCS = new CapitalSalesBase(_ProfileID, dt.Rows[i]["DisplayName"].ToString(), "Business Capital Sales");
                                oCS.GetData();
                                oCS.Ownership = oBus.Ownership;
                                oCS.DoTotals();
                                oCS.PrintToPdf(section);
                            }
                            if (_ProfileReportSettings.hasAssetCapitalSummary)
                            {
                                CapitalSummaryBase oCSB = new CapitalSummaryBase(_ProfileID, dt.Rows[i]["DisplayName"].ToString(), "Business Capital Summary");
                                oCSB.GetData();
                                oCSB.PrintToPdf(section);
                            }
                        }
                    }
                }

                // Other
                if (_ProfileReportSettings.hasOther)
                {
                    pgIncrement = pgIncrement + 1;
                    statusMessage = "Printing from Profile " + _Profile.ProfileName + ". Other Assets.";
                    progressMessage = string.Format(statusMessage, pgIncrement);
                    worker.ReportProgress(pgIncrement, progressMessage);

                    dt = ProfileDataItemListHelper.GetProfileDataList(_ProfileID, "OtherAssets Details");

                    if (dt.Rows.Count > 0)
                    {
                        section = doc.AddSection();
                        section.PageSetup.Orientation = MigraDoc.DocumentObjectModel.Orientation.Landscape;

                        para = section.AddParagraph();
                        para.AddFormattedText("Other Assets", TextFormat.Bold).Font.Size = 14;
                        para.AddLineBreak();

                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            // Other assets have no income or expense tables, only details, cost
                            // and sales, and the summary.
                            OtherAsset oOther = new OtherAsset(_ProfileID, dt.Rows[i]["DisplayName"].ToString());
                            oOther.GetData();
                            if (_ProfileReportSettings.hasAssetDetails)
                            {
                                oOther.PrintToPdf(section);
                            }
                            if (_ProfileReportSettings.hasAssetCapitalCostSales)
                            {
                                CapitalCostBase oCC = new CapitalCostBase(_ProfileID, dt.Rows[i]["DisplayName"].ToString(), "OtherAssets Capital Cost");
                                oCC.GetData();
                                oCC.Ownership = oOther.Ownership;
                                oCC.DoTotals();
                                oCC.PrintToPdf(section);

                                CapitalSalesBase oCS = new CapitalSalesBase(_ProfileID, dt.Rows[i]["DisplayName"].ToString(), "OtherAssets Capital Sales");
                                oCS.GetData();
                                oCS.Ownership = oOther.Ownership;
                                oCS.DoTotals();
                                oCS.PrintToPdf(section);
                            }
                            if (_ProfileReportSettings.hasAssetCapitalSummary)
                            {
                                CapitalSummaryBase oCSB = new CapitalSummaryBase(_ProfileID, dt.Rows[i]["DisplayName"].ToString(), "OtherAssets Capital Summary");
                                oCSB.GetData();
                                oCSB.PrintToPdf(section);
                            }
                        }
                    }
                }

                // Vehicle
                if (_ProfileReportSettings.hasVehicle)
                {
                    pgIncrement = pgIncrement + 1;
                    statusMessage = "Printing from Profile " + _Profile.ProfileName + ". Motor Vehicle.";
                    progressMessage = string.Format(statusMessage, pgIncrement);
                    worker.ReportProgress(pgIncrement, progressMessage);

                    dt = ProfileDataItemListHelper.GetProfileDataList(_ProfileID, "Vehicle Details");

                    if (dt.Rows.Count > 0)
                    {
                        section = doc.AddSection();
                        section.PageSetup.Orientation = MigraDoc.DocumentObjectModel.Orientation.Landscape;

                        para = section.AddParagraph();
                        para.AddFormattedText("Motor Vehicles", TextFormat.Bold).Font.Size = 14;
                        para.AddLineBreak();

                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            // Vehicles ignore the per-asset detail flags. Once the vehicle flag is
                            // set and rows exist, the details, expenses and log are printed for
                            // every vehicle.
                            Vehicle oVeh = new Vehicle(_ProfileID, dt.Rows[i]["DisplayName"].ToString());
                            oVeh.GetData();
                            oVeh.PrintToPdf(section);

                            VehicleExpense oExpense = new VehicleExpense(_ProfileID, dt.Rows[i]["DisplayName"].ToString());
                            oExpense.GetData();
                            oExpense.PrintToPdf(section);

                            VehicleLog oVehLog = new VehicleLog(_ProfileID, dt.Rows[i]["DisplayName"].ToString());
                            oVehLog.GetData();
                            oVehLog.PrintToPdf(section);
                        }
                    }
                }

                // Other
                if (_ProfileReportSettings.hasEmpRelated || _ProfileReportSettings.hasCapDeprec || _ProfileReportSettings.hasGifts || _ProfileReportSettings.hasTaxRelated || _ProfileReportSettings.hasEducation || _ProfileReportSettings.hasOtherExpenses)
                {
                    // Once any of its six flags is set, this part always adds a section and an
                    // Other Expenses heading, even if every table below turns out empty.
                    pgIncrement = pgIncrement + 1;
                    statusMessage = "Printing from Profile " + _Profile.ProfileName + ". Other Expenses.";
                    progressMessage = string.Format(statusMessage, pgIncrement);
                    worker.ReportProgress(pgIncrement, progressMessage);

                    section = doc.AddSection();
                    section.PageSetup.Orientation = MigraDoc.DocumentObjectModel.Orientation.Landscape;

                    para = section.AddParagraph();
                    para.AddFormattedText("Other Expenses", TextFormat.Bold).Font.Size = 14;
                    para.AddLineBreak();

                    if (_ProfileReportSettings.hasEmpRelated)
                    {
                        EmploymentRelatedExpenses oERE = new EmploymentRelatedExpenses(_ProfileID);
                        oERE.GetData();

                        if (oERE.ItemTable.Rows.Count > 0)
                        {
                            oERE.PrintToPdf(section);
                        }
                    }
                    if (_ProfileReportSettings.hasCapDeprec)
                    {
                        CapitalDepreciable oCD = new CapitalDepreciable(_ProfileID);
                        oCD.GetData();

                        if (oCD.ItemTable.Rows.Count > 0)
                        {
                            oCD.PrintToPdf(section);
                        }
                    }
                    if (_ProfileReportSettings.hasGifts)
                    {
                        GiftsDonations oGD = new GiftsDonations(_ProfileID);
                        oGD.GetData();

                        if (oGD.ItemTable.Rows.Count > 0)
                        {
                            oGD.PrintToPdf(section);
                        }
                    }
                    if (_ProfileReportSettings.hasTaxRelated)
                    {
                        TaxRelatedExpenses oTax = new TaxRelatedExpenses(_ProfileID);
                        oTax.GetData();

                        if (oTax.ItemTable.Rows.Count > 0)
                        {
                            oTax.PrintToPdf(section);
                        }
                    }
                    if (_ProfileReportSettings.hasEducation)
                    {
                        EducationExpenses oEd = new EducationExpenses(_ProfileID);
                        oEd.GetData();

                        if (oEd.ItemTable.Rows.Count > 0)
                        {
                            oEd.PrintToPdf(section);
                        }

                        // Education credits are an extra USA-only table under the education flag;
                        // Australian profiles print only the expenses table.
                        if (_Profile.TaxJurisdiction == "USA")
                        {
                            EducationCredits oEd2 = new EducationCredits(_ProfileID);
                            oEd2.GetData();

                            if (oEd2.ItemTable.Rows.Count > 0)
                            {
                                oEd2.PrintToPdf(section);
                            }
                        }
                    }
                    
                    if (_ProfileReportSettings.hasOtherExpenses)
                    {
                        OtherExpenses oOE = new OtherExpenses(_ProfileID);
                        oOE.GetData();

                        if (oOE.ItemTable.Rows.Count > 0)
                        {
                            oOE.PrintToPdf(section);
                        }                      
                    }
                }

                // Additional info
                if (_ProfileReportSettings.hasMedical || _ProfileReportSettings.hasChildCare || _ProfileReportSettings.hasOtherIncome || _ProfileReportSettings.hasStudentLoan || _ProfileReportSettings.hasCreditsUS)
                {
                    // The same shape as other expenses: any of the five flags gives a new section
                    // and heading.
                    pgIncrement = pgIncrement + 1;
                    statusMessage = "Printing from Profile " + _Profile.ProfileName + ". Other Information.";
                    progressMessage = string.Format(statusMessage, pgIncrement);
                    worker.ReportProgress(pgIncrement, progressMessage);

                    section = doc.AddSection();
                    section.PageSetup.Orientation = MigraDoc.DocumentObjectModel.Orientation.Landscape;

                    para = section.AddParagraph();
                    para.AddFormattedText("Other Information", TextFormat.Bold).Font.Size = 14;
                    para.AddLineBreak();

                    if (_ProfileReportSettings.hasMedical)
                    {
                        NetMedicalExpenses oAei = new NetMedicalExpenses(_ProfileID);
                        oAei.GetData();

                        if (oAei.ItemTable.Rows.Count > 0)
                        {
                            oAei.PrintToPdf(section);
                        }
                    }
                    if (_ProfileReportSettings.hasChildCare)
                    {
                        ChildCare oCC = new ChildCare(_ProfileID);
                        oCC.GetData();

                        if (oCC.ItemTable.Rows.Count > 0)
                        {
                            oCC.PrintToPdf(section);
                        }

                        // Child care providers are checked and printed separately from the child
                        // care items, so either can appear without the other.
                        ChildCareProviders oPCC = new ChildCareProviders(_ProfileID);
                        oPCC.GetData();

                        if (oPCC.ItemTable.Rows.Count > 0)
                        {
                            oPCC.PrintToPdf(section);
                        }
                    }

                    if (_ProfileReportSettings.hasOtherIncome)
                    {
                        OtherIncome oAI = new OtherIncome(_ProfileID);
                        oAI.GetData();

                        if (oAI.ItemTable.Rows.Count > 0)
                        {
                            oAI.PrintToPdf(section);
                        }
                    }
                    // The student loan is Australia-only. It is printed when either its HELP or
                    // its SFSS amount is non-zero, not by a row count.
                    if (_ProfileReportSettings.hasStudentLoan && _Profile.TaxJurisdiction == "Australia")
                    {
                        StudentLoan oSL = new StudentLoan(_ProfileID, "Student Loan");
                        oSL.GetData();

                        if (oSL.HELP != 0 || oSL.SFSS != 0)
                        {
                            oSL.PrintToPdf(section);
                        }
                    }
                    if (_ProfileReportSettings.hasCreditsUS && _Profile.TaxJurisdiction == "USA")
                    {
                        // Other credits are USA-only and follow the row-count rule.
                        OtherCredits oOCred = new OtherCredits(_ProfileID);
                        oOCred.GetData();

                        if (oOCred.ItemTable.Rows.Count > 0)
                        {
                            oOCred.PrintToPdf(section);
                        }
                    }
                }

                //Notes
                Notes oNotes = new Notes(_ProfileID);

                // Notes have no settings flag. The notes part, with its progress step and section,
                // appears whenever the profile has at least one note.
                if (oNotes.NotesList.Rows.Count > 0)
                {
                    pgIncrement = pgIncrement + 1;
                    statusMessage = "Printing from Profile " + _Profile.ProfileName + ". Notes.";
                    progressMessage = string.Format(statusMessage, pgIncrement);
                    worker.ReportProgress(pgIncrement, progressMessage);

                    section = doc.AddSection();
                    section.PageSetup.Orientation = MigraDoc.DocumentObjectModel.Orientation.Landscape;
                    Paragraph notesPara = section.AddParagraph();
                    notesPara.AddFormattedText("Notes", TextFormat.Bold).Font.Size = 14;
                    notesPara.AddLineBreak();

                    oNotes.PrintToPdf(section);
                }
                
                // Render and launch to client
                pgIncrement = pgIncrement + 1;
                // This final step always runs; with no optional parts entered it is step 3.
                statusMessage = "Printing from Profile " + _Profile.ProfileName + ". Preparing PDF.";
                progressMessage = string.Format(statusMessage, pgIncrement);
                worker.ReportProgress(pgIncrement, progressMessage);

                // The argument (false) makes the renderer produce non-Unicode text.
                PdfDocumentRenderer renderer = new PdfDocumentRenderer(false);
                // RenderDocument lays the MigraDoc document out into renderer.PdfDocument, which
                // only then holds pages that can be saved.
                renderer.Document = doc;
                renderer.RenderDocument();

                string outputPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                string filePath = outputPath + @"\Selsarix - " + _Profile.ProfileName + " " + DateTime.Today.Date.ToString("yyyyMMdd") + ".pdf";
                // Suffix counter for name clashes; it is used only if the base file name is
                // already taken.
                int fileIndex = 1;
                // The name starts as "Selsarix - <ProfileName> <yyyyMMdd>.pdf" in the Personal (My
                // Documents) folder. If that file exists, the loop tries "<yyyyMMdd> (1).pdf",
                // then "(2)", and so on until a free name is found, so an earlier report from the
                // same day is never overwritten.
                while (File.Exists(filePath))
                {
                    // The date format string contains the opening bracket. If the base name and
                    // the (1) name both exist, the loop builds (1), finds it taken, raises
                    // fileIndex to 2, builds (2) and stops, leaving fileIndex at 3.
                    filePath = outputPath + @"\Selsarix - " + _Profile.ProfileName + " " + DateTime.Today.Date.ToString("yyyyMMdd (") + fileIndex.ToString() + ").pdf"; 
                    ++fileIndex;
                }
                // Save writes the rendered PDF under the free name found above, and Process.Start
                // is then called with that path to open the saved file.
                renderer.PdfDocument.Save(filePath);
                Process.Start(filePath);
            }

            catch (Exception ex)
            {
                // Failures in loading, rendering, saving or opening are shown with their message.
                // DoPrint then returns normally, so the worker itself completes without an error.
                MessageBox.Show("Mivarel experienced an error during the export process. Message:" + "\n" + "\n" + ex.Message, "Export failed", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
        }

        #endregion

        #region Properties actions

        /// <summary>
        /// Cancel has two roles. While a new name is being typed, it leaves name entry and returns
        /// to the combo box without saving. At any other time it closes the window.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            if (_isNew)
            {
                txtSettingsName.IsEnabled = false;
                txtSettingsName.Visibility = Visibility.Collapsed;
                comboSettingsName.Visibility = Visibility.Visible;

                // When saved sets exist, the combo box is re-enabled and the checkboxes are reset
                // from _ProfileReportSettings, discarding checkbox edits. When none exist, the
                // checkboxes stay as edited.
                if (_SettingsList.rmList.Rows.Count > 0)
                {
                    comboSettingsName.IsEnabled = true;
                    SetRetrievedSettings();
                }
                else
                {
                    comboSettingsName.IsEnabled = false;
                }
                // The return keeps the window open after name entry ends.
                btnSaveAs.IsEnabled = true;
                _isNew = false;

                return;
            }
            Close();
        }
        /// <summary>
        /// Copies the flags of _ProfileReportSettings onto the matching checkboxes. It is used
        /// after a saved set is loaded and when name entry is cancelled.
        /// </summary>
        private void SetRetrievedSettings()
        {
            chkAddress.IsChecked = _ProfileReportSettings.hasAddress;
            chkAllowances.IsChecked = _ProfileReportSettings.hasAllowances;
            chkAUGovPensions.IsChecked = _ProfileReportSettings.hasAUGovPension;
            chkAUOtherPensions.IsChecked = _ProfileReportSettings.hasAUOtherPension;
            chkBusinesses.IsChecked = _ProfileReportSettings.hasBusiness;
            chkCapDeprec.IsChecked = _ProfileReportSettings.hasCapDeprec;
            chkChildCare.IsChecked = _ProfileReportSettings.hasChildCare;
            chkEducation.IsChecked = _ProfileReportSettings.hasEducation;
            chkEmploymentRelated.IsChecked = _ProfileReportSettings.hasEmpRelated;
            chkETP.IsChecked = _ProfileReportSettings.hasETP;
            chkForeignIncome.IsChecked = _ProfileReportSettings.hasForeignIncome;
            chkManagedFunds.IsChecked = _ProfileReportSettings.hasFund;
            chkGifts.IsChecked = _ProfileReportSettings.hasGifts;
            chkInterest.IsChecked = _ProfileReportSettings.hasInterest;
            chkNetMedical.IsChecked = _ProfileReportSettings.hasMedical;
            chkOtherAssets.IsChecked = _ProfileReportSettings.hasOther;
            chkOtherExpenses.IsChecked = _ProfileReportSettings.hasOtherExpenses;
            chkOtherIncome.IsChecked = _ProfileReportSettings.hasOtherIncome;
            chkPartnerships.IsChecked = _ProfileReportSettings.hasPartnership;
            chkPAYG.IsChecked = _ProfileReportSettings.hasPAYG;
            chkPaymentSummaries.IsChecked = _ProfileReportSettings.hasPaymentSummary;
            chkPersonalDetails.IsChecked = _ProfileReportSettings.hasPersonalDetails;
            chkPersonalServices.IsChecked = _ProfileReportSettings.hasPersServ;
            chkProperties.IsChecked = _ProfileReportSettings.hasProperty;
            chkShares.IsChecked = _ProfileReportSettings.hasShares;
            chkSpouse.IsChecked = _ProfileReportSettings.hasSpouse;
            chkStudent.IsChecked = _ProfileReportSettings.hasStudentLoan;
            chkTaxDetails.IsChecked = _ProfileReportSettings.hasTaxDetails;
            chkTaxRelated.IsChecked = _ProfileReportSettings.hasTaxRelated;
            chkUnion.IsChecked = _ProfileReportSettings.hasUnion;
            chkVehicle.IsChecked = _ProfileReportSettings.hasVehicle;

            // These five flags apply to every asset type in DoPrint: details, income, expenses,
            // capital cost and sales, and capital summary.
            chkDetails.IsChecked = _ProfileReportSettings.hasAssetDetails;
            chkIncome.IsChecked = _ProfileReportSettings.hasAssetIncome;
            chkExpenses.IsChecked = _ProfileReportSettings.hasAssetExpenses;
            chkCapitalCostSales.IsChecked = _ProfileReportSettings.hasAssetCapitalCostSales;
            chkCapitalSummary.IsChecked = _ProfileReportSettings.hasAssetCapitalSummary;
        }
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// Saves the checkbox choices as report settings, and does nothing when the name box is
        /// empty. The checkbox values are copied into _ProfileReportSettings first, so they stay in
        /// memory even if the save is then refused. A new set must have a name not already in use;
        /// it gets a new GUID as its ID and the typed name. After a successful save the window
        /// returns to combo-box mode.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (txtSettingsName.Text != "")
            {
                try
                {
                    StoreDisplaySettings();

                    if (_isNew)
                    {
                        // The duplicate check runs before an ID is assigned, so a refused name
                        // leaves the object's ID and name unchanged and the user stays in name
                        // entry to try again.
                        if (ProfileReportSettingsHelper.ExistsSettingsName(txtSettingsName.Text))
                        {
                            MessageBox.Show("The selected name is already used. Please choose a different name.", "Unable to Save Settings", MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }
                        _ProfileReportSettings.ID = System.Guid.NewGuid().ToString();
                        _ProfileReportSettings.SettingsName = txtSettingsName.Text;
                    }
                    try
                    {
                        // A failure in Save alone gets a generic warning and returns with the
                        // window still in its current mode. Errors anywhere else in this method go
                        // to the outer catch.
                        _ProfileReportSettings.Save();
                    }
                    catch
                    {

                        MessageBox.Show("An unknown error occurred when saving the settings.", "Unable to Save Settings", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                    if (_isNew)
                    {
                        
                        _SettingsList.RefreshList();
                        comboSettingsName.ItemsSource = _SettingsList.rmList.DefaultView;
                        // Selects the just-saved name by scanning the refreshed table for an exact
                        // SettingsName match. Setting SelectedIndex raises SelectionChanged, but
                        // _isNew is still true at that point, so the handler does not reload the
                        // set just saved and only updates the Delete button.
                        for (int i = 0; i < _SettingsList.rmList.Rows.Count; ++i)
                        {
                            if (_SettingsList.rmList.Rows[i]["SettingsName"].ToString() == txtSettingsName.Text)
                            {
                                comboSettingsName.SelectedIndex = i;
                                break;
                            }
                        }
                    }
                    // Back to normal mode: the combo box is shown, and Save and Cancel stay
                    // disabled until the next checkbox change or Save As.
                    txtSettingsName.IsEnabled = false;
                    txtSettingsName.Visibility = Visibility.Collapsed;
                    comboSettingsName.IsEnabled = true;
                    comboSettingsName.Visibility = Visibility.Visible;
                    btnCancel.IsEnabled = false;
                    btnSave.IsEnabled = false;
                    btnSaveAs.IsEnabled = true;
                    _isNew = false;
                }
                catch (Exception ex)
                {
                    MessageBox.Show("An error occurred saving the data. Message is:" + "\n" + "\n" + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }
        /// <summary>
        /// Switches to name entry for a new set. The text box is cleared before _isNew is set, so
        /// the TextChanged event from clearing does not enable Save; Save becomes available only
        /// once the user types. Cancel is enabled to leave this mode, and keyboard focus moves to
        /// the name box.
        /// </summary>
        private void btnSaveAs_Click(object sender, RoutedEventArgs e)
        {
            comboSettingsName.Visibility = Visibility.Collapsed;
            comboSettingsName.IsEnabled = false;

            txtSettingsName.Text = "";
            txtSettingsName.Visibility = Visibility.Visible;
            txtSettingsName.IsEnabled = true;

            btnCancel.IsEnabled = true;
            btnSave.IsEnabled = false;
            btnSaveAs.IsEnabled = false;

            _isNew = true;

            Keyboard.Focus(txtSettingsName);
        }
        /// <summary>
        /// Copies each checkbox's IsChecked value into the matching settings flag, writing a flag
        /// only when it differs, so afterwards every listed flag equals its checkbox. It covers the
        /// shared and Australian items, the US credits, distributions and pensions flags, and the
        /// five per-asset detail flags.
        /// </summary>
        private void StoreDisplaySettings()
        {
            if (_ProfileReportSettings.hasAddress != chkAddress.IsChecked.Value)
            {
                _ProfileReportSettings.hasAddress = chkAddress.IsChecked.Value;
            }
            if (_ProfileReportSettings.hasAllowances != chkAllowances.IsChecked.Value)
            {
                _ProfileReportSettings.hasAllowances = chkAllowances.IsChecked.Value;
            }
            if (_ProfileReportSettings.hasAUGovPension != chkAUGovPensions.IsChecked.Value)
            {
                _ProfileReportSettings.hasAUGovPension = chkAUGovPensions.IsChecked.Value;
            }
            if (_ProfileReportSettings.hasAUOtherPension != chkAUOtherPensions.IsChecked.Value)
            {
                _ProfileReportSettings.hasAUOtherPension = chkAUOtherPensions.IsChecked.Value;
            }
            if (_ProfileReportSettings.hasBusiness != chkBusinesses.IsChecked.Value)
            {
                _ProfileReportSettings.hasBusiness = chkBusinesses.IsChecked.Value;
            }
            if (_ProfileReportSettings.hasCapDeprec != chkCapDeprec.IsChecked.Value)
            {
                _ProfileReportSettings.hasCapDeprec = chkCapDeprec.IsChecked.Value;
            }
            if (_ProfileReportSettings.hasChildCare != chkChildCare.IsChecked.Value)
            {
                _ProfileReportSettings.hasChildCare = chkChildCare.IsChecked.Value;
            }
            if (_ProfileReportSettings.hasEducation != chkEducation.IsChecked.Value)
            {
                _ProfileReportSettings.hasEducation = chkEducation.IsChecked.Value;
            }
            if (_ProfileReportSettings.hasEmpRelated != chkEmploymentRelated.IsChecked.Value)
            {
                _ProfileReportSettings.hasEmpRelated = chkEmploymentRelated.IsChecked.Value;
            }
            if (_ProfileReportSettings.hasETP != chkETP.IsChecked.Value)
            {
                _ProfileReportSettings.hasETP = chkETP.IsChecked.Value;
            }
            if (_ProfileReportSettings.hasForeignIncome != chkForeignIncome.IsChecked.Value)
            {
                _ProfileReportSettings.hasForeignIncome = chkForeignIncome.IsChecked.Value;
            }
            if (_ProfileReportSettings.hasFund != chkManagedFunds.IsChecked.Value)
            {
                _ProfileReportSettings.hasFund = chkManagedFunds.IsChecked.Value;
            }
            if (_ProfileReportSettings.hasGifts != chkGifts.IsChecked.Value)
            {
                _ProfileReportSettings.hasGifts = chkGifts.IsChecked.Value;
            }
            if (_ProfileReportSettings.hasInterest != chkInterest.IsChecked.Value)
            {
                _ProfileReportSettings.hasInterest = chkInterest.IsChecked.Value;
            }
            if (_ProfileReportSettings.hasMedical != chkNetMedical.IsChecked.Value)
            {
                _ProfileReportSettings.hasMedical = chkNetMedical.IsChecked.Value;
            }
            if (_ProfileReportSettings.hasOther != chkOtherAssets.IsChecked.Value)
            {
                _ProfileReportSettings.hasOther = chkOtherAssets.IsChecked.Value;
            }
            if (_ProfileReportSettings.hasOtherExpenses != chkOtherExpenses.IsChecked.Value)
            {
                _ProfileReportSettings.hasOtherExpenses = chkOtherExpenses.IsChecked.Value;
            }
            if (_ProfileReportSettings.hasOtherIncome != chkOtherIncome.IsChecked.Value)
            {
                _ProfileReportSettings.hasOtherIncome = chkOtherIncome.IsChecked.Value;
            }
            if (_ProfileReportSettings.hasPartnership != chkPartnerships.IsChecked.Value)
            {
                _ProfileReportSettings.hasPartnership = chkPartnerships.IsChecked.Value;
            }
            if (_ProfileReportSettings.hasPAYG != chkPAYG.IsChecked.Value)
            {
                _ProfileReportSettings.hasPAYG = chkPAYG.IsChecked.Value;
            }
            if (_ProfileReportSettings.hasPaymentSummary != chkPaymentSummaries.IsChecked.Value)
            {
                _ProfileReportSettings.hasPaymentSummary = chkPaymentSummaries.IsChecked.Value;
            }
            if (_ProfileReportSettings.hasPersonalDetails != chkPersonalDetails.IsChecked.Value)
            {
                _ProfileReportSettings.hasPersonalDetails = chkPersonalDetails.IsChecked.Value;
            }
            if (_ProfileReportSettings.hasPersServ != chkPersonalServices.IsChecked.Value)
            {
                _ProfileReportSettings.hasPersServ = chkPersonalServices.IsChecked.Value;
            }
            if (_ProfileReportSettings.hasProperty != chkProperties.IsChecked.Value)
            {
                _ProfileReportSettings.hasProperty = chkProperties.IsChecked.Value;
            }
            if (_ProfileReportSettings.hasShares != chkShares.IsChecked.Value)
            {
                _ProfileReportSettings.hasShares = chkShares.IsChecked.Value;
            }
            if (_ProfileReportSettings.hasSpouse != chkSpouse.IsChecked.Value)
            {
                _ProfileReportSettings.hasSpouse = chkSpouse.IsChecked.Value;
            }
            if (_ProfileReportSettings.hasStudentLoan != chkStudent.IsChecked.Value)
            {
                _ProfileReportSettings.hasStudentLoan = chkStudent.IsChecked.Value;
            }
            if (_ProfileReportSettings.hasTaxDetails != chkTaxDetails.IsChecked.Value)
            {
                _ProfileReportSettings.hasTaxDetails = chkTaxDetails.IsChecked.Value;
            }
            if (_ProfileReportSettings.hasTaxRelated != chkTaxRelated.IsChecked.Value)
            {
                _ProfileReportSettings.hasTaxRelated = chkTaxRelated.IsChecked.Value;
            }
            if (_ProfileReportSettings.hasUnion != chkUnion.IsChecked.Value)
            {
                _ProfileReportSettings.hasUnion = chkUnion.IsChecked.Value;
            }
            if (_ProfileReportSettings.hasVehicle != chkVehicle.IsChecked.Value)
            {
                _ProfileReportSettings.hasVehicle = chkVehicle.IsChecked.Value;
            }

            // US flags are read from the US-only checkboxes. A collapsed WPF checkbox keeps its
            // IsChecked value, so hidden boxes still feed the saved set.
            if (_ProfileReportSettings.hasCreditsUS != chkCredits.IsChecked.Value)
            {
                _ProfileReportSettings.hasCreditsUS = chkCredits.IsChecked.Value;
            }
            if (_ProfileReportSettings.hasDistributionsUS != chkDistributionsUS.IsChecked.Value)
            {
                _ProfileReportSettings.hasDistributionsUS = chkDistributionsUS.IsChecked.Value;
            }
            if (_ProfileReportSettings.hasPensionsUS != chkPensionsUS.IsChecked.Value)
            {
                _ProfileReportSettings.hasPensionsUS = chkPensionsUS.IsChecked.Value;
            }

            // The per-asset detail flags, shared by every asset part in DoPrint.
            if (_ProfileReportSettings.hasAssetDetails != chkDetails.IsChecked.Value)
            {
                _ProfileReportSettings.hasAssetDetails = chkDetails.IsChecked.Value;
            }
            if (_ProfileReportSettings.hasAssetIncome != chkIncome.IsChecked.Value)
            {
                _ProfileReportSettings.hasAssetIncome = chkIncome.IsChecked.Value;
            }
            if (_ProfileReportSettings.hasAssetExpenses != chkExpenses.IsChecked.Value)
            {
                _ProfileReportSettings.hasAssetExpenses = chkExpenses.IsChecked.Value;
            }
            if (_ProfileReportSettings.hasAssetCapitalCostSales != chkCapitalCostSales.IsChecked.Value)
            {
                _ProfileReportSettings.hasAssetCapitalCostSales = chkCapitalCostSales.IsChecked.Value;
            }
            if (_ProfileReportSettings.hasAssetCapitalSummary != chkCapitalSummary.IsChecked.Value)
            {
                _ProfileReportSettings.hasAssetCapitalSummary = chkCapitalSummary.IsChecked.Value;
            }
        }
        /// <summary>
        /// Typing enables Save only during name entry. When selecting a saved set writes its name
        /// into this box, the resulting text change leaves Save as it is.
        /// </summary>
        private void txtSettingsName_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_isNew)
            {
                btnSave.IsEnabled = true;
            }
        }
        /// <summary>
        /// When the user is not naming a new set, the picked saved set is loaded: a fresh settings
        /// object gets the row's SettingsName, loads its flags, pushes them to the checkboxes, and
        /// copies the name into the hidden text box. That copied name is what lets Save pass its
        /// non-empty check later. A read failure is shown in a message box.
        /// </summary>
        private void comboSettingsName_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_isNew == false && comboSettingsName.SelectedIndex != -1)
            {
                try
                {
                    DataRow dr;
                    // Items come from rmList.DefaultView, so each SelectedItem is a DataRowView
                    // whose Row holds the SettingsName column.
                    dr = (comboSettingsName.SelectedItem as DataRowView).Row;
                    _ProfileReportSettings = new ProfileReportSettings();
                    _ProfileReportSettings.SettingsName = dr.Field<string>("SettingsName");
                    _ProfileReportSettings.GetReportSettings();
                    SetRetrievedSettings();
                    txtSettingsName.Text = _ProfileReportSettings.SettingsName;
                }
                catch (Exception ex)
                {
                    MessageBox.Show("An error occurred reading the data. Message is:" + "\n" + "\n" + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            // Delete is enabled whenever the list has any rows, whatever the selection is, and
            // this check also runs during name entry.
            if (_SettingsList.rmList.Rows.Count > 0)
            {
                btnDelete.IsEnabled = true;
            }
            else
            {
                btnDelete.IsEnabled = false;
            }
        }
        /// <summary>
        /// Shared handler for checkbox changes. Any change enables Save, so with _isNew false a
        /// save writes the current choices back to the set already loaded.
        /// </summary>
        private void chkItem_Check_Changed(object sender, RoutedEventArgs e)
        {
            btnSave.IsEnabled = true;
        }
        private void btnPrint_Click_1(object sender, RoutedEventArgs e)
        {
        }

        #endregion
    }
}
