/*
 * Writes one client profile, with all its data sections, into a single indented XML file the user
 * picks. ExportProfile does the interactive part. It loads the profile named by ProfileID, opens a
 * save dialog starting in the user's documents folder, may ask whether to include sensitive
 * fields, and then starts DoExport through a ProgressDialog worker. DoExport loads the profile
 * again from the same ProfileID. For most sections it builds the matching data object, calls
 * GetData and then ExportLocalXML on one shared XmlTextWriter, and reports a numbered status
 * before each one. DoExport reads the path from dlg and the choice from _exportSensitive, and both
 * are set only by ExportProfile, so ExportProfile must run first.
 */
using System;
using System.Data;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Xml;
using Microsoft.Win32;
using Selsarix;
using GalvaRo.Framework.Library;
using System.ComponentModel;

namespace Selsarix
{
    /// <summary>
    /// Exports one client profile to a Selsarix interchange (.ta2) XML file. ExportProfile runs on
    /// the UI thread: it asks for the file name and whether to include sensitive data. It then
    /// hands DoExport to a ProgressDialog worker thread.
    /// </summary>
    internal class ProfileExporter
    {

        /// <summary>
        /// Key of the profile to export, empty by default. ExportProfile and DoExport build their
        /// Profile and every section object from it, so it must be assigned before ExportProfile is
        /// called.
        /// </summary>
        public string ProfileID
        {
            get { return _ProfileID; }
            set { _ProfileID = value; }
        }
        private string _ProfileID = "";

        /// <summary>
        /// Reads the path straight from the save dialog. It throws a NullReferenceException until
        /// ExportProfile has created dlg. After the user confirms, it is the same path DoExport
        /// writes to.
        /// </summary>
        public string FileName
        { get { return dlg.FileName; } }

        /// <summary>
        /// Comes from the Profile loaded at the start of ExportProfile. Before that call _Profile
        /// is null and reading this property throws.
        /// </summary>
        public string ProfileName
        {
            get { return _Profile.ProfileName; }
        }

        /// <summary>
        /// Loaded by ExportProfile for the default file name and the ProfileName property; DoExport
        /// does not use it and loads its own Profile instead.
        /// </summary>
        private Profile _Profile;
        /// <summary>
        /// Kept as a field rather than a local because DoExport reads dlg.FileName later on the
        /// worker thread, and the FileName property exposes it too.
        /// </summary>
        private SaveFileDialog dlg;
        /// <summary>
        /// Starting folder for the save dialog, filled from the Personal special folder, which is
        /// the user's documents folder.
        /// </summary>
        private string strFolder = "";

        /// <summary>
        /// Whether the sensitive data named in the prompt (TFN, Account Number) is included. It is
        /// passed to the seven exporters that take a second argument: tax details, US
        /// distributions, US misc income, interest, business, property liabilities and
        /// partnerships. Only a Yes or No answer to the prompt sets it.
        /// </summary>
        private bool _exportSensitive;

        /// <summary>
        /// Does no setup; ProfileID has to be assigned separately before ExportProfile is called.
        /// </summary>
        public ProfileExporter()
        {

        }

        /// <summary>
        /// Returns true only when the user confirmed a file, did not cancel the sensitive-data
        /// prompt and the worker was started; every other path returns false and writes no file.
        /// True means the export was handed off, not that it succeeded, because DoExport shows its
        /// own errors and sets no result.
        /// </summary>
        public bool ExportProfile()
        {
            // Loaded before the dialog opens so the suggested file name can include the profile's
            // name.
            _Profile = new Profile(_ProfileID);

            // Get a location to store export files.
            try
            {
                // Any failure to resolve the folder is rethrown as a Severe TXDataException
                // carrying the original source and message, before any dialog appears.
                strFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal).ToString();
            }
            catch (Exception ex)
            {
                throw new TXDataException(
                    ErrorSeverity.Severe,
                    ex.Source,
                                "ExportProfile error", ex.Message);
            }


            //Prompt for export file name in Selsarix Interchange File (".ta2") format
            dlg = new SaveFileDialog();
            // Windows asks before an existing file is replaced; once the user confirms, the
            // XmlTextWriter in DoExport overwrites that file.
            dlg.OverwritePrompt = true;
            dlg.InitialDirectory = strFolder;
            // For a profile named Demo the suggested name is Profile_Demo, and with DefaultExt the
            // saved path ends in Profile_Demo.ta2 unless the user types another extension.
            dlg.FileName = "Profile_" + _Profile.ProfileName; // Default file name
            dlg.DefaultExt = ".ta2"; // Default file extension
            // The filter text is display name and pattern separated by a pipe, so only .ta2 files
            // are listed in the dialog.
            dlg.Filter = "Selsarix Interchange Files (.ta2)|*.ta2"; // Filter files by extension
            dlg.Title = "Export Selsarix Client Data";

            // ShowDialog returns a nullable bool: true when Save was pressed, false when the
            // dialog was cancelled. The null check and the true check together let only a
            // confirmed choice go on.
            bool? result = dlg.ShowDialog();
            if (result != null)
            {
                if (result == true)
                {
                    // This configuration is read only for its StoreTFN and StoreAccountNumber
                    // flags, which decide whether the sensitive-data question is asked.
                    TaxstarConfig cfg = new TaxstarConfig();
                    MessageBoxResult res = MessageBoxResult.No;
                    // The single | evaluates both flags. When neither is set, no prompt appears
                    // and _exportSensitive keeps its current value, which is false on a new
                    // instance.
                    if (cfg.StoreTFN | cfg.StoreAccountNumber)
                    {
                        res = MessageBox.Show(
                           "Do you wish to include sensitive data in the exported data " +
                           "(TFN, Account Number)? " +
                            $"CARE: if you click Yes, they will be exported in readable text.",
                           "Sensitive data", MessageBoxButton.YesNoCancel, MessageBoxImage.Warning);
                        // There are three outcomes. No exports without the sensitive fields,
                        // Cancel abandons the export, and Yes includes them as plain readable
                        // text, as the warning says.
                        if (res == MessageBoxResult.No)
                        {
                            _exportSensitive = false;
                        }

                        // Returning here leaves the chosen path untouched, because only DoExport
                        // opens the file.
                        if (res == MessageBoxResult.Cancel)
                        {
                            return false;
                        }

                        if (res == MessageBoxResult.Yes)
                        {
                            _exportSensitive = true;
                        }
                    }
                    
                    if (result == true)
                    {
                        // Sets up the progress window owned by the main window, then starts the
                        // export on a worker.
                        ProgressDialog pDlg = new ProgressDialog();
                        // Application.Current.MainWindow must exist when this runs; as the owner,
                        // it keeps the progress window above the main window.
                        pDlg.Owner = Application.Current.MainWindow;
                        pDlg.DialogText = "Export Taxstar Profile";
                        pDlg.txtDialogMessage.Text = "Please wait ... Exporting profile data.";
                        pDlg.lblStatus.Content = "Preparing to Export Profile data ...";
                        pDlg.IsCancellingEnabled = true;
                        pDlg.ProgressBarIncrement = 5;
                        pDlg.ShowProgressBar =false;

                        int param = 1;
                        // DoExport is wrapped as a DoWorkEventHandler. It casts its sender to
                        // BackgroundWorker, so RunWorkerThread must raise it from a
                        // BackgroundWorker.
                        pDlg.RunWorkerThread(param, new DoWorkEventHandler(DoExport));
                        // True here reports that the worker was started; the outcome of DoExport
                        // is not passed back.
                        return true;
                    }

                    return false;
                }
            }

            // Reached when the save dialog returned null or false, meaning the user closed it
            // without choosing a file.
            return false;
        }

        /// <summary>
        /// Worker-thread body of the export. It writes one root element, "SelsarixExport",
        /// containing the version, the profile and each data section in a fixed order. Before each
        /// section it reports progress with a step count that rises by one and a status message. An
        /// empty profile name skips the export entirely and leaves no file.
        /// </summary>
        private void DoExport(object sender, DoWorkEventArgs e)
        {
            // Create a new file
            string strFilePath = dlg.FileName;
            // Loads a fresh Profile from _ProfileID instead of reusing _Profile. Its ProfileName
            // gates the whole export and appears in every status message.
            Profile _profile = new Profile(_ProfileID);
            // config supplies the Version element, the first child written inside the root.
            TaxstarConfig config = new TaxstarConfig();

            // Save profile data
            if (_profile.ProfileName != "")
            {
                // Everything from the first status to closing the writer sits in one try. A
                // failure in any section stops all later sections and is shown to the user instead
                // of escaping the worker.
                try
                {
                    // The cast needs the worker that raised DoWork; ReportProgress on it raises
                    // ProgressChanged with the step number and the status text.
                    BackgroundWorker worker = (BackgroundWorker)sender;

                    // progress counts steps, not percent. It is incremented once before each of
                    // the 44 reports, so it runs from 1 (Create file) to 44 (Files).
                    int progress = 0;
                    progress++;
                    string msg = "Exporting from Profile " + _profile.ProfileName + ". Create file.";
                    // msg has no {0} placeholder, so progress is not inserted into the text; the
                    // number reaches listeners only as ReportProgress's first argument.
                    string status = string.Format(msg, progress);
                    worker.ReportProgress(progress, status);
                    
                    // Opening the writer creates the file at the chosen path, replacing any
                    // existing file. A null encoding makes XmlTextWriter write UTF-8 and leave the
                    // encoding attribute out of the declaration.
                    XmlTextWriter tw = new XmlTextWriter(strFilePath, null);
                    tw.Formatting = Formatting.Indented;
                    // WriteStartDocument(false) writes the XML declaration with standalone="no".
                    tw.WriteStartDocument(false);
                    tw.WriteComment("Selsarix export file");

                    // Root element: every section below is written inside it, and it is closed
                    // only near the end of the try, just before WriteEndDocument.
                    tw.WriteStartElement("SelsarixExport");

                    // Version number
                    tw.WriteElementString("Version", config.GetVersion());
                    progress++;
                    msg = "Exporting from Profile " + _profile.ProfileName + ". Profile data.";
                    status = string.Format(msg, progress);
                    // The same three steps come before every section: increment progress, build
                    // the status text from the profile name and a section label, then report it.
                    // Only the label changes from section to section.
                    worker.ReportProgress(progress, status);
                    // Profile Item
                    _profile.ExportLocalXML(tw);

                    progress++;
                    msg = "Exporting from Profile " + _profile.ProfileName + ". Personal Details.";
                    status = string.Format(msg, progress);
                    worker.ReportProgress(progress, status);
                    // dt1 holds plain per-section lists, dt2 holds the asset lists whose rows each
                    // get their own wrapper element, and dt3 holds the insurance and liability
                    // lists nested under one property.
                    DataTable dt1, dt2, dt3;
                    // Personal Details Item
                    PDPersonalDetails pd = new PDPersonalDetails(_ProfileID);
                    // Each section object follows the same two-step contract. GetData loads its
                    // records for the profile, then ExportLocalXML appends XML at the writer's
                    // current position, so the call order here is the element order in the file.
                    pd.GetData();
                    pd.ExportLocalXML(tw);

                    progress++;
                    msg = "Exporting from Profile " + _profile.ProfileName + ". Address.";
                    status = string.Format(msg, progress);
                    worker.ReportProgress(progress, status);
                    // Address Item
                    PDAddress da = new PDAddress(_ProfileID);
                    da.GetData();
                    da.ExportLocalXML(tw);

                    progress++;
                    msg = "Exporting from Profile " + _profile.ProfileName + ". PAYG.";
                    status = string.Format(msg, progress);
                    worker.ReportProgress(progress, status);
                    // PAYG Item
                    PDPAYG dp = new PDPAYG(_ProfileID);
                    dp.GetData();
                    dp.ExportLocalXML(tw);

                    // Flush the XML data.
                    tw.Flush();

                    progress++;
                    msg = "Exporting from Profile " + _profile.ProfileName + ". Tax Details.";
                    status = string.Format(msg, progress);
                    worker.ReportProgress(progress, status);
                    // Tax Details
                    PDTaxDetails dt = new PDTaxDetails(_ProfileID);
                    dt.GetData();
                    // Tax details are the first section to take the sensitive-data flag; what each
                    // exporter leaves out when it is false is decided inside that class.
                    dt.ExportLocalXML(tw, _exportSensitive);

                    progress++;
                    msg = "Exporting from Profile " + _profile.ProfileName + ". Spouse.";
                    status = string.Format(msg, progress);
                    worker.ReportProgress(progress, status);
                    // Spouse
                    dt1 = ProfileDataItemListHelper.GetProfileDataList(_ProfileID, "Spouse");
                    // A single Spouses element wraps all spouse entries, and it is written only
                    // when the list has rows, so a profile without a spouse has no Spouses element
                    // at all.
                    if (dt1.Rows.Count > 0)
                    {
                        tw.WriteStartElement("Spouses");
                        for (int i = 0; i < dt1.Rows.Count; i++)
                        {
                            // Each row's DisplayName selects which Dependant to load, so the
                            // returned list must have a DisplayName column.
                            Dependant d = new Dependant(_ProfileID, dt1.Rows[i]["DisplayName"].ToString());
                            d.GetData();
                            d.ExportLocalXML(tw);
                        }
                        tw.WriteEndElement();
                    }
                    // Flushing pushes the buffered XML into the file; with flushes between
                    // sections, output up to this point is already on disk if a later section
                    // throws.
                    tw.Flush();
                   
                    progress++;
                    msg = "Exporting from Profile " + _profile.ProfileName + ". Payment summaries.";
                    status = string.Format(msg, progress);
                    worker.ReportProgress(progress, status);
                    // PaymentSummaries
                    dt1 = ProfileDataItemListHelper.GetProfileDataList(_ProfileID, "Payment Summary Details");
                    if (dt1.Rows.Count > 0)
                    {
                        for (int i = 0; i < dt1.Rows.Count; i++)
                        {
                            // Unlike Spouses, each payment summary gets its own Payment_Summaries
                            // element, so two summaries produce two sibling Payment_Summaries
                            // elements.
                            tw.WriteStartElement("Payment_Summaries");
                            PaymentSummary ps = new PaymentSummary(_ProfileID, dt1.Rows[i]["DisplayName"].ToString());
                            ps.GetData();
                            ps.ExportLocalXML(tw);
                            tw.WriteEndElement();
                        }
                    }
                    
                    progress++;
                    msg = "Exporting from Profile " + _profile.ProfileName + ". Allowances.";
                    status = string.Format(msg, progress);
                    worker.ReportProgress(progress, status);
                    // Allowances
                    Allowances a = new Allowances(_ProfileID);
                    a.GetData();
                    a.ExportLocalXML(tw);

                    progress++;
                    msg = "Exporting from Profile " + _profile.ProfileName + ". AU Gov Pensions.";
                    status = string.Format(msg, progress);
                    worker.ReportProgress(progress, status);
                    // AUGovPensions
                    AUGovPensions aug = new AUGovPensions(_ProfileID);
                    aug.GetData();
                    aug.ExportLocalXML(tw);

                    progress++;
                    msg = "Exporting from Profile " + _profile.ProfileName + ". AU Other Pensions.";
                    status = string.Format(msg, progress);
                    worker.ReportProgress(progress, status);
                    // AUOtherPensions
                    AUOtherPensions ap = new AUOtherPensions(_ProfileID);
                    ap.GetData();
                    ap.ExportLocalXML(tw);

               

                    progress++;
                    msg = "Exporting from Profile " + _profile.ProfileName + ". ETP.";
                    status = string.Format(msg, progress);
                    worker.ReportProgress(progress, status);
                    // ETP
                    ETP pe = new ETP(_ProfileID);
                    pe.GetData();
                    pe.ExportLocalXML(tw);

                    progress++;
                    msg = "Exporting from Profile " + _profile.ProfileName + ". Personal Services.";
                    status = string.Format(msg, progress);
                    worker.ReportProgress(progress, status);
                    // PersonalServices
                    PersonalServices ps1 = new PersonalServices(_ProfileID);
                    ps1.GetData();
                    ps1.ExportLocalXML(tw);
                   
                    progress++;
                    msg = "Exporting from Profile " + _profile.ProfileName + ". Union Fees.";
                    status = string.Format(msg, progress);
                    worker.ReportProgress(progress, status);
                    // Union Fees
                    UnionFees uf = new UnionFees(_ProfileID);
                    uf.GetData();
                    uf.ExportLocalXML(tw);

                    progress++;
                    msg = "Exporting from Profile " + _profile.ProfileName + ". Employment Income US.";
                    status = string.Format(msg, progress);
                    worker.ReportProgress(progress, status);
                    // FormW2USA
                    dt1 = ProfileDataItemListHelper.GetProfileDataList(_ProfileID, "Form W2 Details");
                    // W2 entries are written one after another directly inside the root, with no
                    // wrapper element, one per row of the Form W2 Details list.
                    if (dt1.Rows.Count > 0)
                    {
                        for (int i = 0; i < dt1.Rows.Count; i++)
                        {
                            FormW2USA w2 = new FormW2USA(_ProfileID, dt1.Rows[i]["DisplayName"].ToString());
                            w2.GetData();
                            w2.ExportLocalXML(tw);
                        }
                    }

                    progress++;
                    msg = "Exporting from Profile " + _profile.ProfileName + ". Distributions.";
                    status = string.Format(msg, progress);
                    worker.ReportProgress(progress, status);
                    // DistributionsPensionsUS
                    dt1 = ProfileDataItemListHelper.GetProfileDataList(_ProfileID, "DistributionsPensionsUS");
                    // Distributions follow the same unwrapped per-row pattern as the W2 list, but
                    // each entry also receives the sensitive-data flag.
                    if (dt1.Rows.Count > 0)
                    {
                        for (int i = 0; i < dt1.Rows.Count; i++)
                        {
                            DistributionsPensionsUS dpus = new DistributionsPensionsUS(_ProfileID, dt1.Rows[i]["DisplayName"].ToString());
                            dpus.GetData();
                            dpus.ExportLocalXML(tw, _exportSensitive);
                        }
                    }

                    progress++;
                    msg = "Exporting from Profile " + _profile.ProfileName + ". Misc Income (US).";
                    status = string.Format(msg, progress);
                    worker.ReportProgress(progress, status);
                    // MiscIncomeUSA
                    MiscIncomeUSA miu = new MiscIncomeUSA(_ProfileID);
                    miu.GetData();
                    // Misc income is a single object that also takes the sensitive-data flag.
                    miu.ExportLocalXML(tw, _exportSensitive);

                    tw.Flush();

                    progress++;
                    msg = "Exporting from Profile " + _profile.ProfileName + ". Employment Related Expenses.";
                    status = string.Format(msg, progress);
                    worker.ReportProgress(progress, status);
                    // EmploymentRelatedExpenses
                    EmploymentRelatedExpenses ere = new EmploymentRelatedExpenses(_ProfileID);
                    ere.GetData();
                    ere.ExportLocalXML(tw);
                    tw.Flush();

                    progress++;
                    msg = "Exporting from Profile " + _profile.ProfileName + ". Employment Income (OS).";
                    status = string.Format(msg, progress);
                    worker.ReportProgress(progress, status);
                    // EmploymentIncomeOS
                    dt1 = ProfileDataItemListHelper.GetProfileDataList(_ProfileID, "EmploymentIncomeOS");
                    // Overseas employment income repeats the unwrapped per-row pattern, keyed by
                    // each row's DisplayName.
                    if (dt1.Rows.Count > 0)
                    {
                        for (int i = 0; i < dt1.Rows.Count; i++)
                        {
                            EmploymentIncomeOS fi = new EmploymentIncomeOS(_ProfileID, dt1.Rows[i]["DisplayName"].ToString());
                            fi.GetData();
                            fi.ExportLocalXML(tw);
                        }
                    }

                    progress++;
                    msg = "Exporting from Profile " + _profile.ProfileName + ". Foreign Allowances.";
                    status = string.Format(msg, progress);
                    worker.ReportProgress(progress, status);
                    // AllowanceOSFI
                    AllowancesOS fea = new AllowancesOS(_ProfileID);
                    // Foreign allowances come from AllowancesOS, a class of their own, separate
                    // from the Allowances section exported earlier.
                    fea.GetData();
                    fea.ExportLocalXML(tw);

                    progress++;
                    msg = "Exporting from Profile " + _profile.ProfileName + ". Employment Expenses (OS).";
                    status = string.Format(msg, progress);
                    worker.ReportProgress(progress, status);
                    // EmploymentRelatedExpensesOS
                    EmploymentRelatedExpensesOS ero = new EmploymentRelatedExpensesOS(_ProfileID);
                    ero.GetData();
                    ero.ExportLocalXML(tw);
                    tw.Flush();

                    progress++;
                    msg = "Exporting from Profile " + _profile.ProfileName + ". Capital Depreciable.";
                    status = string.Format(msg, progress);
                    worker.ReportProgress(progress, status);
                    // CapitalDepreciable
                    CapitalDepreciable cpd = new CapitalDepreciable(_ProfileID);
                    cpd.GetData();
                    cpd.ExportLocalXML(tw);

                    progress++;
                    msg = "Exporting from Profile " + _profile.ProfileName + ". Gifts and Donations.";
                    status = string.Format(msg, progress);
                    worker.ReportProgress(progress, status);
                    // GiftsDonations
                    GiftsDonations gd1 = new GiftsDonations(_ProfileID);
                    gd1.GetData();
                    gd1.ExportLocalXML(tw);

                    progress++;
                    msg = "Exporting from Profile " + _profile.ProfileName + ". Tax Related Expenses.";
                    status = string.Format(msg, progress);
                    worker.ReportProgress(progress, status);
                    // TaxRelatedExpenses
                    TaxRelatedExpenses tre = new TaxRelatedExpenses(_ProfileID);
                    tre.GetData();
                    tre.ExportLocalXML(tw);

                    progress++;
                    msg = "Exporting from Profile " + _profile.ProfileName + ". Education Expenses.";
                    status = string.Format(msg, progress);
                    worker.ReportProgress(progress, status);
                    // EducationExpenses
                    EducationExpenses ee1 = new EducationExpenses(_ProfileID);
                    ee1.GetData();
                    ee1.ExportLocalXML(tw);

                    progress++;
                    msg = "Exporting from Profile " + _profile.ProfileName + ". Education Credits.";
                    status = string.Format(msg, progress);
                    worker.ReportProgress(progress, status);
                    // EducationCredits
                    EducationCredits ec = new EducationCredits(_ProfileID);
                    ec.GetData();
                    ec.ExportLocalXML(tw);

                    progress++;
                    msg = "Exporting from Profile " + _profile.ProfileName + ". Other Expenses.";
                    status = string.Format(msg, progress);
                    worker.ReportProgress(progress, status);
                    // OtherExpenses
                    OtherExpenses oe = new OtherExpenses(_ProfileID);
                    oe.GetData();
                    oe.ExportLocalXML(tw);
                    tw.Flush();

                    progress++;
                    msg = "Exporting from Profile " + _profile.ProfileName + ". Foreign Income.";
                    status = string.Format(msg, progress);
                    worker.ReportProgress(progress, status);
                    // ForeignIncome
                    ForeignIncome fi1 = new ForeignIncome(_ProfileID);
                    fi1.GetData();
                    fi1.ExportLocalXML(tw);

                    progress++;
                    msg = "Exporting from Profile " + _profile.ProfileName + ". Other Income.";
                    status = string.Format(msg, progress);
                    worker.ReportProgress(progress, status);
                    // OtherIncome
                    OtherIncome oi = new OtherIncome(_ProfileID);
                    oi.GetData();
                    oi.ExportLocalXML(tw);

                    progress++;
                    msg = "Exporting from Profile " + _profile.ProfileName + ". Net Medical Expenses.";
                    status = string.Format(msg, progress);
                    worker.ReportProgress(progress, status);
                    // NetMedicalExpenses
                    NetMedicalExpenses nme = new NetMedicalExpenses(_ProfileID);
                    nme.GetData();
                    nme.ExportLocalXML(tw);

                    progress++;
                    msg = "Exporting from Profile " + _profile.ProfileName + ". Child Care.";
                    status = string.Format(msg, progress);
                    worker.ReportProgress(progress, status);
                    // ChildCare
                    ChildCare cc = new ChildCare(_ProfileID);
                    cc.GetData();
                    cc.ExportLocalXML(tw);

                    progress++;
                    msg = "Exporting from Profile " + _profile.ProfileName + ". Child Care Providers.";
                    status = string.Format(msg, progress);
                    worker.ReportProgress(progress, status);
                    // ChildarProviders
                    ChildCareProviders ccp = new ChildCareProviders(_ProfileID);
                    ccp.GetData();
                    ccp.ExportLocalXML(tw);

                    progress++;
                    msg = "Exporting from Profile " + _profile.ProfileName + ". Other Credits (US).";
                    status = string.Format(msg, progress);
                    worker.ReportProgress(progress, status);
                    // OtherCredits (US)
                    OtherCredits o = new OtherCredits(_ProfileID);
                    o.GetData();
                    o.ExportLocalXML(tw);

                    progress++;
                    msg = "Exporting from Profile " + _profile.ProfileName + ". Student Loans.";
                    status = string.Format(msg, progress);
                    worker.ReportProgress(progress, status);
                    // Student Loans
                    StudentLoan sl = new StudentLoan(_ProfileID, "Student Loan");
                    sl.GetData();
                    sl.ExportLocalXML(tw);

                    progress++;
                    msg = "Exporting from Profile " + _profile.ProfileName + ". Interest Assets.";
                    status = string.Format(msg, progress);
                    worker.ReportProgress(progress, status);
                    // Interest
                    dt2 = ProfileDataItemListHelper.GetProfileDataList(_ProfileID, "Interest Details");
                    // The row check only guards the loop; with zero rows nothing is written, not
                    // even an empty wrapper.
                    if (dt2.Rows.Count > 0)
                    {
                        for (int i = 0; i < dt2.Rows.Count; i++)
                        {
                            tw.WriteStartElement("Interest");
                            // Interest
                            Interest it = new Interest(_ProfileID, dt2.Rows[i]["DisplayName"].ToString());
                            it.GetData();
                            // Only the interest asset itself gets the sensitive-data flag; its
                            // income and expense parts are exported without it.
                            it.ExportLocalXML(tw, _exportSensitive);

                            // Interest Income
                            InterestIncome iti = new InterestIncome(_ProfileID, dt2.Rows[i]["DisplayName"].ToString());
                            iti.GetData();
                            iti.ExportLocalXML(tw);

                            // Interest Expense
                            InterestExpense ite = new InterestExpense(_ProfileID, dt2.Rows[i]["DisplayName"].ToString());
                            ite.GetData();
                            ite.ExportLocalXML(tw);

                            // Closes this row's Interest element. Each WriteStartElement in a loop
                            // body is matched by one WriteEndElement, so the next row or section
                            // starts back at root level.
                            tw.WriteEndElement();
                        }
                    }
                    tw.Flush();

                    progress++;
                    msg = "Exporting from Profile " + _profile.ProfileName + ". Share Assets.";
                    status = string.Format(msg, progress);
                    worker.ReportProgress(progress, status);
                    // Share
                    dt2 = ProfileDataItemListHelper.GetProfileDataList(_ProfileID, "Share Details");
                    if (dt2.Rows.Count > 0)
                    {
                        for (int i = 0; i < dt2.Rows.Count; i++)
                        {
                            tw.WriteStartElement("Share");
                            // Share
                            Share sh = new Share(_ProfileID, dt2.Rows[i]["DisplayName"].ToString());
                            sh.GetData();
                            sh.ExportLocalXML(tw);

                            // Share Income
                            ShareIncome shi = new ShareIncome(_ProfileID, dt2.Rows[i]["DisplayName"].ToString());
                            shi.GetData();
                            shi.ExportLocalXML(tw);

                            // Share Expense
                            ShareExpense she = new ShareExpense(_ProfileID, dt2.Rows[i]["DisplayName"].ToString());
                            she.GetData();
                            she.ExportLocalXML(tw);

                            // Share Capital
                            // Share Capital Cost
                            CapitalCostBase csc = new CapitalCostBase(_ProfileID, dt2.Rows[i]["DisplayName"].ToString(), "Share Capital Cost");
                            csc.GetData();
                            csc.ExportLocalXML(tw);
                            // Share Capital Sales
                            CapitalSalesBase css = new CapitalSalesBase(_ProfileID, dt2.Rows[i]["DisplayName"].ToString(), "Share Capital Sales");
                            css.GetData();
                            css.ExportLocalXML(tw);
                            // Share Capital Summary
                            CapitalSummaryBase sc = new CapitalSummaryBase(_ProfileID, dt2.Rows[i]["DisplayName"].ToString(), "Share Capital Summary");
                            sc.GetData();
                            sc.ExportLocalXML(tw);

                            tw.WriteEndElement();
                        }
                    }
                    tw.Flush();

                    progress++;
                    msg = "Exporting from Profile " + _profile.ProfileName + ". Business Assets.";
                    status = string.Format(msg, progress);
                    worker.ReportProgress(progress, status);
                    // Business
                    dt2 = ProfileDataItemListHelper.GetProfileDataList(_ProfileID, "Business Details");
                    if (dt2.Rows.Count > 0)
                    {
                        for (int i = 0; i < dt2.Rows.Count; i++)
                        {
                            tw.WriteStartElement("Business");
                            // Business
                            Business bs = new Business(_ProfileID, dt2.Rows[i]["DisplayName"].ToString());
                            bs.GetData();
                            // As with Interest and Partnership, only the top-level business object
                            // receives the sensitive flag; its income, expense and capital parts
                            // do not.
                            bs.ExportLocalXML(tw, _exportSensitive);

                            // Business Income
                            BusinessIncome bsi = new BusinessIncome(_ProfileID, dt2.Rows[i]["DisplayName"].ToString());
                            bsi.GetData();
                            bsi.ExportLocalXML(tw);

                            // Business Expense
                            BusinessExpense bse = new BusinessExpense(_ProfileID, dt2.Rows[i]["DisplayName"].ToString());
                            bse.GetData();
                            bse.ExportLocalXML(tw);

                            // Business Capital
                            // Business Capital Cost
                            CapitalCostBase bcc = new CapitalCostBase(_ProfileID, dt2.Rows[i]["DisplayName"].ToString(), "Business Capital Cost");
                            bcc.GetData();
                            bcc.ExportLocalXML(tw);
                            // Business Capital Sales
                            CapitalSalesBase bcs = new CapitalSalesBase(_ProfileID, dt2.Rows[i]["DisplayName"].ToString(), "Business Capital Sales");
                            bcs.GetData();
                            bcs.ExportLocalXML(tw);
                            // Business Capital Summary
                            CapitalSummaryBase bc = new CapitalSummaryBase(_ProfileID, dt2.Rows[i]["DisplayName"].ToString(), "Business Capital Summary");
                            bc.GetData();
                            bc.ExportLocalXML(tw);

                            tw.WriteEndElement();
                        }
                    }
                    tw.Flush();

                    progress++;
                    msg = "Exporting from Profile " + _profile.ProfileName + ". Managed Fund Assets.";
                    status = string.Format(msg, progress);
                    worker.ReportProgress(progress, status);
                    // Managed Fund
                    dt2 = ProfileDataItemListHelper.GetProfileDataList(_ProfileID, "Fund Details");
                    if (dt2.Rows.Count > 0)
                    {
                        for (int i = 0; i < dt2.Rows.Count; i++)
                        {
                            tw.WriteStartElement("Managed_Fund");
                            // Managed Fund
                            ManagedFund mf = new ManagedFund(_ProfileID, dt2.Rows[i]["DisplayName"].ToString());
                            mf.GetData();
                            mf.ExportLocalXML(tw);

                            // Managed Fund Income
                            ManagedFundIncome mfi = new ManagedFundIncome(_ProfileID, dt2.Rows[i]["DisplayName"].ToString());
                            mfi.GetData();
                            mfi.ExportLocalXML(tw);

                            // Managed Fund Expense
                            ManagedFundExpense mfe = new ManagedFundExpense(_ProfileID, dt2.Rows[i]["DisplayName"].ToString());
                            mfe.GetData();
                            mfe.ExportLocalXML(tw);

                            // Managed Fund Capital Gain
                            ManagedFundCapitalGain mfcg = new ManagedFundCapitalGain(_ProfileID, dt2.Rows[i]["DisplayName"].ToString());
                            // Managed funds add a capital-gain part between the expense and
                            // capital records, so seven exporters write into each Managed_Fund
                            // element.
                            mfcg.GetData();
                            mfcg.ExportLocalXML(tw);

                            // Managed Fund Capital
                            // Managed Fund Capital Cost
                            CapitalCostBase mfcc = new CapitalCostBase(_ProfileID, dt2.Rows[i]["DisplayName"].ToString(), "Fund Capital Cost");
                            mfcc.GetData();
                            mfcc.ExportLocalXML(tw);
                            // Managed Fund Capital Sales
                            CapitalSalesBase mfcs = new CapitalSalesBase(_ProfileID, dt2.Rows[i]["DisplayName"].ToString(), "Fund Capital Sales");
                            mfcs.GetData();
                            mfcs.ExportLocalXML(tw);
                            // Managed Fund Capital Summary
                            CapitalSummaryBase mfc = new CapitalSummaryBase(_ProfileID, dt2.Rows[i]["DisplayName"].ToString(), "Fund Capital Summary");
                            mfc.GetData();
                            mfc.ExportLocalXML(tw);

                            tw.WriteEndElement();
                        }
                    }
                    tw.Flush();

                    progress++;
                    msg = "Exporting from Profile " + _profile.ProfileName + ". Property Assets.";
                    status = string.Format(msg, progress);
                    worker.ReportProgress(progress, status);
                    // Property
                    dt2 = ProfileDataItemListHelper.GetProfileDataList(_ProfileID, "Property Details");
                    if (dt2.Rows.Count > 0)
                    {
                        for (int i = 0; i < dt2.Rows.Count; i++)
                        {
                            tw.WriteStartElement("Property");
                            // Property
                            Property pt = new Property(_ProfileID, dt2.Rows[i]["DisplayName"].ToString());
                            pt.GetData();
                            pt.ExportLocalXML(tw);

                            // Property Income
                            PropertyIncome pti = new PropertyIncome(_ProfileID, dt2.Rows[i]["DisplayName"].ToString());
                            pti.GetData();
                            pti.ExportLocalXML(tw);

                            // Property Expense
                            PropertyExpense pte = new PropertyExpense(_ProfileID, dt2.Rows[i]["DisplayName"].ToString());
                            pte.GetData();
                            pte.ExportLocalXML(tw);

                            // Property Insurance
                            dt3 = ProfileDataItemListHelper.GetProfileDataList(_ProfileID, pt.ItemID, "Insurance");
                            // There is no count check here: an empty list runs the loop zero
                            // times, and no wrapper element is written for insurance or
                            // liabilities.
                            for (int j = 0; j < dt3.Rows.Count; j++)
                            {
                                PropertyInsurance pi = new PropertyInsurance(_ProfileID, dt3.Rows[j]["DisplayName"].ToString(), dt3.Rows[j]["ID"].ToString(), pt.ItemID);
                                pi.GetData();
                                pi.ExportLocalXML(tw);
                            }

                            // Property Liability
                            dt3 = ProfileDataItemListHelper.GetProfileDataList(_ProfileID, pt.ItemID, "Liability");
                            for (int j = 0; j < dt3.Rows.Count; j++)
                            {
                                Liability li = new Liability(_ProfileID, dt3.Rows[j]["DisplayName"].ToString(), dt3.Rows[j]["ID"].ToString(), pt.ItemID);
                                li.GetData();
                                // Property liabilities receive the sensitive-data flag; the
                                // insurance records above do not.
                                li.ExportLocalXML(tw, _exportSensitive);
                            }

                            // Property Capital
                            // Property Capital Cost
                            CapitalCostBase ptcc = new CapitalCostBase(_ProfileID, dt2.Rows[i]["DisplayName"].ToString(), "Property Capital Cost");
                            ptcc.GetData();
                            ptcc.ExportLocalXML(tw);
                            // Property Capital Sales
                            CapitalSalesBase ptcs = new CapitalSalesBase(_ProfileID, dt2.Rows[i]["DisplayName"].ToString(), "Property Capital Sales");
                            ptcs.GetData();
                            ptcs.ExportLocalXML(tw);
                            // Property Capital Summary
                            CapitalSummaryBase ptc = new CapitalSummaryBase(_ProfileID, dt2.Rows[i]["DisplayName"].ToString(), "Property Capital Summary");
                            ptc.GetData();
                            ptc.ExportLocalXML(tw);

                            tw.WriteEndElement();
                        }
                    }
                    tw.Flush();

                    progress++;
                    msg = "Exporting from Profile " + _profile.ProfileName + ". Partnership Assets.";
                    status = string.Format(msg, progress);
                    worker.ReportProgress(progress, status);
                    // Partnership
                    dt2 = ProfileDataItemListHelper.GetProfileDataList(_ProfileID, "Partnership Details");
                    if (dt2.Rows.Count > 0)
                    {
                        for (int i = 0; i < dt2.Rows.Count; i++)
                        {
                            tw.WriteStartElement("Partnership");
                            // Partnership
                            Partnership pa = new Partnership(_ProfileID, dt2.Rows[i]["DisplayName"].ToString());
                            pa.GetData();
                            pa.ExportLocalXML(tw, _exportSensitive);

                            // Partnership Income
                            PartnershipIncome pai = new PartnershipIncome(_ProfileID, dt2.Rows[i]["DisplayName"].ToString());
                            pai.GetData();
                            pai.ExportLocalXML(tw);

                            // Partnership Income US
                            PartnershipIncomeUS paius = new PartnershipIncomeUS(_ProfileID, dt2.Rows[i]["DisplayName"].ToString());
                            // Partnerships export both the general income part and a separate US
                            // income part, each loaded with the same DisplayName, before the
                            // expense part.
                            paius.GetData();
                            paius.ExportLocalXML(tw);

                            // Partnership Expense
                            PartnershipExpense pae = new PartnershipExpense(_ProfileID, dt2.Rows[i]["DisplayName"].ToString());
                            pae.GetData();
                            pae.ExportLocalXML(tw);

                            // Partnership Capital
                            // Partnership Capital Cost
                            CapitalCostBase pcc = new CapitalCostBase(_ProfileID, dt2.Rows[i]["DisplayName"].ToString(), "Partnership Capital Cost");
                            pcc.GetData();
                            pcc.ExportLocalXML(tw);
                            // Partnership Capital Sales
                            CapitalSalesBase pcs = new CapitalSalesBase(_ProfileID, dt2.Rows[i]["DisplayName"].ToString(), "Partnership Capital Sales");
                            pcs.GetData();
                            pcs.ExportLocalXML(tw);
                            // Partnership Capital Summary
                            CapitalSummaryBase pc = new CapitalSummaryBase(_ProfileID, dt2.Rows[i]["DisplayName"].ToString(), "Partnership Capital Summary");
                            pc.GetData();
                            pc.ExportLocalXML(tw);

                            tw.WriteEndElement();
                        }
                    }
                    tw.Flush();

                    progress++;
                    msg = "Exporting from Profile " + _profile.ProfileName + ". Other Assets.";
                    status = string.Format(msg, progress);
                    worker.ReportProgress(progress, status);
                    // Other Asset
                    dt2 = ProfileDataItemListHelper.GetProfileDataList(_ProfileID, "OtherAssets Details");
                    if (dt2.Rows.Count > 0)
                    {
                        for (int i = 0; i < dt2.Rows.Count; i++)
                        {
                            tw.WriteStartElement("OtherAssets");
                            // Other Asset
                            OtherAsset oa = new OtherAsset(_ProfileID, dt2.Rows[i]["DisplayName"].ToString());
                            oa.GetData();
                            oa.ExportLocalXML(tw);

                            // Other Asset Capital
                            // Other Asset Capital Cost
                            CapitalCostBase oacc = new CapitalCostBase(_ProfileID, dt2.Rows[i]["DisplayName"].ToString(), "OtherAssets Capital Cost");
                            oacc.GetData();
                            oacc.ExportLocalXML(tw);
                            // Other Asset Capital Sales
                            CapitalSalesBase oacs = new CapitalSalesBase(_ProfileID, dt2.Rows[i]["DisplayName"].ToString(), "OtherAssets Capital Sales");
                            oacs.GetData();
                            oacs.ExportLocalXML(tw);
                            // Other Asset Capital Summary
                            CapitalSummaryBase oac = new CapitalSummaryBase(_ProfileID, dt2.Rows[i]["DisplayName"].ToString(), "OtherAssets Capital Summary");
                            oac.GetData();
                            oac.ExportLocalXML(tw);

                            tw.WriteEndElement();
                        }
                    }
                    tw.Flush();

                    progress++;
                    msg = "Exporting from Profile " + _profile.ProfileName + ". Vehicles.";
                    status = string.Format(msg, progress);
                    worker.ReportProgress(progress, status);
                    // Vehicles
                    dt2 = ProfileDataItemListHelper.GetProfileDataList(_ProfileID, "Vehicle Details");
                    if (dt2.Rows.Count > 0)
                    {
                        for (int i = 0; i < dt2.Rows.Count; i++)
                        {
                            tw.WriteStartElement("Vehicle");
                            // Vehicle
                            Vehicle ve = new Vehicle(_ProfileID, dt2.Rows[i]["DisplayName"].ToString());
                            ve.GetData();
                            ve.ExportLocalXML(tw);

                            // Vehicle Expense
                            VehicleExpense vee = new VehicleExpense(_ProfileID, dt2.Rows[i]["DisplayName"].ToString());
                            vee.GetData();
                            vee.ExportLocalXML(tw);

                            // Vehicle Log
                            VehicleLog vel = new VehicleLog(_ProfileID, dt2.Rows[i]["DisplayName"].ToString());
                            vel.GetData();
                            vel.ExportLocalXML(tw);

                            tw.WriteEndElement();
                        }
                    }
                    tw.Flush();

                    progress++;
                    msg = "Exporting from Profile " + _profile.ProfileName + ". Notes.";
                    status = string.Format(msg, progress);
                    worker.ReportProgress(progress, status);
                    // Notes
                    Notes n = new Notes(_ProfileID);
                    // Notes are read through NotesList with no GetData call, and the Notes wrapper
                    // is written only when that list has rows.
                    if (n.NotesList.Rows.Count > 0)
                    {
                        tw.WriteStartElement("Notes");
                        n.ExportLocalXML(tw);
                        tw.WriteEndElement();
                    }
                    tw.Flush();

                    progress++;
                    msg = "Exporting from Profile " + _profile.ProfileName + ". Files.";
                    status = string.Format(msg, progress);
                    worker.ReportProgress(progress, status);
                    // Files
                    FileAttachments f = new FileAttachments(_ProfileID);
                    // File attachments follow the same rule: the Files wrapper appears only if
                    // FilesList has rows, and FileAttachments writes inside it.
                    if (f.FilesList.Rows.Count > 0)
                    {
                        tw.WriteStartElement("Files");
                        f.ExportLocalXML(tw);
                        tw.WriteEndElement();
                    }
                    tw.Flush();

                    // Closes the SelsarixExport root opened at the start. WriteEndDocument then
                    // closes any element still open, and Close releases the file.
                    tw.WriteEndElement();
                    tw.WriteEndDocument();
                    tw.Flush();
                    tw.Close();
                }
                catch (Exception ex)
                {
                    // Any exception from a section lands here. The user sees its message, nothing
                    // is rethrown, and DoExport returns normally, so the worker finishes without
                    // an error.
                    MessageBox.Show(
                        "Taxstar experienced an error during the export process. Message:\n\n" +
                        ex.Message,
                        "Export failed", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }
    }
}
