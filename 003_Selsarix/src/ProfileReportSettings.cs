/*
 * Maps one stored report-settings record to a set of column flags and back again.
 * GetReportSettings looks the record up by its name, copies the ID, the name and an XML blob from
 * the first matching row, and hands the blob to ParseSettings, which sets the flag and date fields
 * from the root element's children. The SettingsName setter and every flag setter mark the object
 * dirty. Save goes ahead only when the object is dirty and both name and ID are non-empty;
 * SaveData then rebuilds the XML with CompileSettingsXML and passes it to
 * ProfileReportSettingsHelper.SaveReportSettings. Failures in loading, parsing and saving are
 * rethrown as TXDataException with a message naming the step.
 */
using System;
using System.Data;
using System.Windows;

using System.Xml;
using System.Text;

namespace Selsarix
{
    /// <summary>
    /// Object Representation of a Report Settings Database Record.
    /// </summary>
    internal class ProfileReportSettings
    {
        /// <summary>
        /// Set by the SettingsName setter and by every column-flag setter, but not by the ID setter
        /// or by loading, which write fields directly. It is cleared only after SaveData succeeds,
        /// so a failed save leaves it set and a later Save call tries again.
        /// </summary>
        bool _isDirty = false;

        /// <summary>
        /// The constructor replaces this empty value with a new GUID string. GetReportSettings
        /// overwrites it with the stored row's ID when a row matches the name.
        /// </summary>
        private string _ID = "";
        private string _SettingsName = "";
        /// <summary>
        /// Created and Updated start as today's date with no time part. ParseSettings overwrites
        /// them from the stored XML and falls back to today when the text does not parse as a date.
        /// </summary>
        private DateTime _Created = DateTime.Today.Date;
        /// <summary>
        /// No property exposes this field, and CompileSettingsXML does not read it: the Updated
        /// element it writes is always today's date.
        /// </summary>
        private DateTime _Updated = DateTime.Today.Date;

        /// <summary>
        /// Written as the Version element by CompileSettingsXML. ParseSettings has no case for
        /// Version, so that element reaches the default branch on load and changes nothing.
        /// </summary>
        private string _Version = "";
        /// <summary>
        /// Holds the XML last read from the database or last built by SaveData. GetReportSettings
        /// parses it only when it is not the empty string.
        /// </summary>
        private string _XMLData = "";

        #region Report Columns

        /// <summary>
        /// Every column flag defaults to true, so a new object includes all columns. On load, a
        /// flag whose element is absent keeps its current value. A flag whose element text is not a
        /// valid boolean is set to false.
        /// </summary>
        private bool _hasPersonalDetails = true;
        private bool _hasAddress = true;
        private bool _hasTaxDetails = true;
        private bool _hasPAYG = true;
        private bool _hasSpouse = true;
        private bool _hasPaymentSummary = true;
        private bool _hasAllowances = true;
        private bool _hasUnion = true;
        private bool _hasETP = true;

        private bool _hasAUGovPension = true;
        private bool _hasAUOtherPension = true;
        private bool _hasPensionsUS = true;
        private bool _hasPersServ = true;
        private bool _hasInterest = true;
        private bool _hasShares = true;
        private bool _hasProperty = true;
        private bool _hasPartnership = true;
        private bool _hasFund = true;
        private bool _hasBusiness = true;
        private bool _hasDistributionsUS = true;

        private bool _hasVehicle = true;
        private bool _hasEmpRelated = true;
        private bool _hasCapDeprec = true;
        private bool _hasGifts = true;
        private bool _hasEducation = true;
        private bool _hasOtherExpenses = true;
        private bool _hasForeignIncome = true;
        private bool _hasOtherIncome = true;
        private bool _hasMedical = true;
        private bool _hasChildCare = true;
        private bool _hasStudentLoan = true;
        private bool _hasTaxRelated = true;
        private bool _hasCreditsUS = true;

        private bool _hasWagesUS = true;
        private bool _hasMiscIncomeUS = true;

        private bool _hasOther = true;
        private bool _hasAssetDetails = true;
        private bool _hasAssetIncome = true;
        private bool _hasAssetExpenses = true;
        private bool _hasAssetCapitalCostSales = true;
        private bool _hasAssetCapitalSummary = true;

        #endregion Report Columns

        #region Properties

        /// <summary>
        /// Changing the ID does not mark the object dirty, so setting only the ID is not enough for
        /// Save to write anything.
        /// </summary>
        public string ID { get { return _ID; } set { _ID = value; } }

        /// <summary>
        /// Every flag property follows this pattern. The setter marks the object dirty even when
        /// the new value equals the old one: setting hasPersonalDetails to true on a fresh object,
        /// where it is already true, still makes the next Save write.
        /// </summary>
        public bool hasPersonalDetails
        {
            get { return _hasPersonalDetails; }
            set { _hasPersonalDetails = value; _isDirty = true; }
        }

        public bool hasAddress
        {
            get { return _hasAddress; }
            set { _hasAddress = value; _isDirty = true; }
        }

        public bool hasTaxDetails
        {
            get { return _hasTaxDetails; }
            set { _hasTaxDetails = value; _isDirty = true; }
        }

        public bool hasPAYG
        {
            get { return _hasPAYG; }
            set { _hasPAYG = value; _isDirty = true; }
        }
        public bool hasSpouse
        {
            get { return _hasSpouse; }
            set { _hasSpouse = value; _isDirty = true; }
        }
        public bool hasPaymentSummary
        {
            get { return _hasPaymentSummary; }
            set { _hasPaymentSummary = value; _isDirty = true; }
        }
        public bool hasAllowances
        {
            get { return _hasAllowances; }
            set { _hasAllowances = value; _isDirty = true; }
        }
        public bool hasUnion
        {
            get { return _hasUnion; }
            set { _hasUnion = value; _isDirty = true; }
        }
        public bool hasETP
        {
            get { return _hasETP; }
            set { _hasETP = value; _isDirty = true; }
        }

        public bool hasAUGovPension
        {
            get { return _hasAUGovPension; }
            set { _hasAUGovPension = value; _isDirty = true; }
        }
        public bool hasAUOtherPension
        {
            get { return _hasAUOtherPension; }
            set { _hasAUOtherPension = value; _isDirty = true; }
        }
        public bool hasPensionsUS
        {
            get { return _hasPensionsUS; }
            set { _hasPensionsUS = value; _isDirty = true; }
        }
        public bool hasPersServ
        {
            get { return _hasPersServ; }
            set { _hasPersServ = value; _isDirty = true; }
        }
        public bool hasInterest
        {
            get { return _hasInterest; }
            set { _hasInterest = value; _isDirty = true; }
        }

        public bool hasShares
        {
            get { return _hasShares; }
            set { _hasShares = value; _isDirty = true; }
        }

        public bool hasProperty
        {
            get { return _hasProperty; }
            set { _hasProperty = value; _isDirty = true; }
        }

        public bool hasPartnership
        {
            get { return _hasPartnership; }
            set { _hasPartnership = value; _isDirty = true; }
        }

        public bool hasFund
        {
            get { return _hasFund; }
            set { _hasFund = value; _isDirty = true; }
        }

        public bool hasBusiness
        {
            get { return _hasBusiness; }
            set { _hasBusiness = value; _isDirty = true; }
        }

        public bool hasDistributionsUS
        {
            get { return _hasDistributionsUS; }
            set { _hasDistributionsUS = value; _isDirty = true; }
        }

        /// <summary>
        /// This flag is stored under the element name OtherAsset, not Other. CompileSettingsXML and
        /// ParseSettings must keep that mapping the same, or the value is lost on the next load.
        /// </summary>
        public bool hasOther
        {
            get { return _hasOther; }
            set { _hasOther = value; _isDirty = true; }
        }
        public bool hasVehicle
        {
            get { return _hasVehicle; }
            set { _hasVehicle = value; _isDirty = true; }
        }
        public bool hasEmpRelated
        {
            get { return _hasEmpRelated; }
            set { _hasEmpRelated = value; _isDirty = true; }
        }
        public bool hasCreditsUS
        {
            get { return _hasCreditsUS; }
            set { _hasCreditsUS = value; _isDirty = true; }
        }
        public bool hasCapDeprec
        {
            get { return _hasCapDeprec; }
            set { _hasCapDeprec = value; _isDirty = true; }
        }
        public bool hasGifts
        {
            get { return _hasGifts; }
            set { _hasGifts = value; _isDirty = true; }
        }
        public bool hasEducation
        {
            get { return _hasEducation; }
            set { _hasEducation = value; _isDirty = true; }
        }
        public bool hasOtherExpenses
        {
            get { return _hasOtherExpenses; }
            set { _hasOtherExpenses = value; _isDirty = true; }
        }
        public bool hasForeignIncome
        {
            get { return _hasForeignIncome; }
            set { _hasForeignIncome = value; _isDirty = true; }
        }
        public bool hasOtherIncome
        {
            get { return _hasOtherIncome; }
            set { _hasOtherIncome = value; _isDirty = true; }
        }
        public bool hasMedical
        {
            get { return _hasMedical; }
            set { _hasMedical = value; _isDirty = true; }
        }
        public bool hasChildCare
        {
            get { return _hasChildCare; }
            set { _hasChildCare = value; _isDirty = true; }
        }
        public bool hasStudentLoan
        {
            get { return _hasStudentLoan; }
            set { _hasStudentLoan = value; _isDirty = true; }
        }
        public bool hasTaxRelated
        {
            get { return _hasTaxRelated; }
            set { _hasTaxRelated = value; _isDirty = true; }
        }

        public bool hasWagesUS
        {
            get { return _hasWagesUS; }
            set { _hasWagesUS = value; _isDirty = true; }
        }

        public bool hasMiscIncomeUS
        {
            get { return _hasMiscIncomeUS; }
            set { _hasMiscIncomeUS = value; _isDirty = true; }
        }

        public bool hasAssetDetails
        {
            get { return _hasAssetDetails; }
            set { _hasAssetDetails = value; _isDirty = true; }
        }
        public bool hasAssetIncome
        {
            get { return _hasAssetIncome; }
            set { _hasAssetIncome = value; _isDirty = true; }
        }
        public bool hasAssetExpenses
        {
            get { return _hasAssetExpenses; }
            set { _hasAssetExpenses = value; _isDirty = true; }
        }
        public bool hasAssetCapitalCostSales
        {
            get { return _hasAssetCapitalCostSales; }
            set { _hasAssetCapitalCostSales = value; _isDirty = true; }
        }
        public bool hasAssetCapitalSummary
        {
            get { return _hasAssetCapitalSummary; }
            set { _hasAssetCapitalSummary = value; _isDirty = true; }
        }



        /// <summary>
        /// Read-only. The value changes only when ParseSettings finds a Created element, so on a
        /// new object it stays at today's date.
        /// </summary>
        public DateTime Created { get { return _Created; } }

        /// <summary>
        /// The name is also the lookup key for GetReportSettings, and Save writes nothing while it
        /// is empty. Setting it marks the object dirty like the flags do.
        /// </summary>
        public string SettingsName { get { return _SettingsName; } set { _SettingsName = value; _isDirty = true; } }

        #endregion Properties

        #region CreateObject / Methods

        /// <summary>
        /// Each new object gets a fresh GUID string as its ID, so Save's non-empty ID test passes
        /// for a new object unless ID is later set to an empty string.
        /// </summary>
        public ProfileReportSettings()
        {
            _ID = System.Guid.NewGuid().ToString();
        }


        /// <summary>
        /// Does nothing when the name is empty. Otherwise it queries by name and uses only the
        /// first matching row. When no row matches, the ID and any XML already held are left as
        /// they were, and that held XML is parsed again if it is non-empty.
        /// </summary>
        public void GetReportSettings()
        {
            if (_SettingsName == "")
            {
                return;
            }

            var emptyTable = ProfileReportSettingsHelper.GetEmptyReportSettingsListTable();
            var db = new SQLCEDatabase();

            // Single quotes in the name are doubled before it goes into the SQL literal. For
            // example, Year's Summary becomes Year''s Summary, so the quote does not end the
            // string early.
            string selectList = ProfileReportSettingsHelper.SelectListDetail() + " WHERE SettingsName= '" + (_SettingsName ?? "").Replace("'", "''") + "'";
            emptyTable = db.GetDataTable(selectList);

            // Only row 0 is read. If several rows share the same name, the rest are ignored.
            if (emptyTable.Rows.Count > 0)
            {
                _ID = (string)emptyTable.Rows[0].Field<string>("ID");
                _SettingsName = DataHelper.DecodeString((string)emptyTable.Rows[0].Field<string>("SettingsName"));
                // A database NULL in XMLData yields null here. The test below then passes, but
                // ParseSettings does nothing because it checks for null itself.
                _XMLData = (string)emptyTable.Rows[0].Field<string>("XMLData");


            }

            // Parsing writes the fields directly rather than through the properties, so loading
            // leaves _isDirty unchanged.
            if (_XMLData != "")
            {
                ParseSettings();
            }
        }

        public void Save()
        {
            try
            {
                // The non-short-circuit & evaluates all three tests. None of them has side
                // effects, so the result is the same as with &&. All three must hold: a dirty
                // object with an empty name returns without saving and without raising an error.
                if (_isDirty &
                    _SettingsName != "" &
                    _ID != "")
                {
                    SaveData();
                }
            }
            catch (Exception ex)
            {
                // An exception from SaveData has already been wrapped as a TXDataException there,
                // and it is wrapped a second time here with the save-level message.
                throw new TXDataException(
                    GalvaRo.Framework.Library.ErrorSeverity.Event,
                    ex.Source,
                    "SaveProfileReportSettings error",
                    ex.Message);
            }
        }

        private void SaveData()
        {
            try
            {
                // The XML is rebuilt from the current fields on every save. The dirty flag is
                // cleared only after the helper call returns; an exception from either call skips
                // the reset.
                _XMLData = CompileSettingsXML();
                ProfileReportSettingsHelper.SaveReportSettings(_ID, _SettingsName, _XMLData, this);
                _isDirty = false;
            }
            catch (Exception ex)
            {
                throw new TXDataException(
                    GalvaRo.Framework.Library.ErrorSeverity.Event,
                    ex.Source,
                    "ProfilereportSave error",
                    ex.Message);
            }
        }

        /// <summary>
        /// Walks only the direct children of the root element, whatever that root is named, and
        /// matches each child by its element name. The order of elements in the XML therefore does
        /// not matter, and unknown elements fall to the default branch.
        /// </summary>
        private void ParseSettings()
        {
            try
            {
                XmlDocument xdoc = new XmlDocument();

                // Both null and empty XML leave every field unchanged without raising an error.
                if (_XMLData != null && _XMLData != "")
                {
                    // LoadXml throws on malformed text before any field is touched. The catch
                    // below rethrows that as a TXDataException, so a bad blob leaves the previous
                    // values in place.
                    xdoc.LoadXml(_XMLData);
                    if (xdoc == null || xdoc.ToString() == "")
                    {
                        MessageBox.Show("There is no data to display.", "Data Load Error", MessageBoxButton.OK);
                        return;
                    }

                    XmlNode root = xdoc.DocumentElement;

                    // A root element with no children also leaves every field unchanged.
                    if (root.HasChildNodes)
                    {
                        // Child nodes that are not elements, such as comments, have names like
                        // #comment and reach the default branch.
                        for (int i = 0; i < root.ChildNodes.Count; i++)
                        {
                            string nodeName = root.ChildNodes[i].Name.ToString();
                            XmlNode node = root.ChildNodes[i];
                            string nodeText = node.InnerText;
                            switch (nodeName)
                            {


                                // CompileSettingsXML writes neither an ID nor a SettingsName
                                // element, so these two cases change state only when the stored
                                // XML holds such elements.
                                case "ID": _ID = nodeText; break;

                                case "SettingsName": _SettingsName = DataHelper.DecodeString(nodeText); break;
                                // bool.TryParse accepts True or False in any letter case, with
                                // surrounding whitespace. This matches what bool.ToString writes
                                // in CompileSettingsXML. Any other text, such as yes, 1 or an
                                // empty element, sets the flag to false rather than keeping its
                                // default of true.
                                case "PersonalDetails": if (!bool.TryParse(nodeText, out bool hasPersonalDetails)) { _hasPersonalDetails = false; } else { _hasPersonalDetails = hasPersonalDetails; } break;
                                case "Address": if (!bool.TryParse(nodeText, out bool hasAddress)) { _hasAddress = false; } else { _hasAddress = hasAddress; } break;
                                case "TaxDetails": if (!bool.TryParse(nodeText, out bool hasTaxDetails)) { _hasTaxDetails = false; } else { _hasTaxDetails = hasTaxDetails; } break;
                                case "PAYG": if (!bool.TryParse(nodeText, out bool hasPAYG)) { _hasPAYG = false; } else { _hasPAYG = hasPAYG; } break;
                                case "Spouse": if (!bool.TryParse(nodeText, out bool hasSpouse)) { _hasSpouse = false; } else { _hasSpouse = hasSpouse; } break;
                                case "PaymentSummary": if (!bool.TryParse(nodeText, out bool hasPaymentSummary)) { _hasPaymentSummary = false; } else { _hasPaymentSummary = hasPaymentSummary; } break;
                                case "Allowances": if (!bool.TryParse(nodeText, out bool hasAllowances)) { _hasAllowances = false; } else { _hasAllowances = hasAllowances; } break;
                                case "Union": if (!bool.TryParse(nodeText, out bool hasUnion)) { _hasUnion = false; } else { _hasUnion = hasUnion; } break;
                                case "ETP": if (!bool.TryParse(nodeText, out bool hasETP)) { _hasETP = false; } else { _hasETP = hasETP; } break;

                                case "AUGovPension": if (!bool.TryParse(nodeText, out bool hasAUGovPension)) { _hasAUGovPension = false; } else { _hasAUGovPension = hasAUGovPension; } break;
                                case "AUOtherPension": if (!bool.TryParse(nodeText, out bool hasAUOtherPension)) { _hasAUOtherPension = false; } else { _hasAUOtherPension = hasAUOtherPension; } break;
                                case "PensionsUS": if (!bool.TryParse(nodeText, out bool hasPensionsUS)) { _hasPensionsUS = false; } else { _hasPensionsUS = hasPensionsUS; } break;
                                case "PersServ": if (!bool.TryParse(nodeText, out bool hasPersServ)) { _hasPersServ = false; } else { _hasPersServ = hasPersServ; } break;
                                case "Interest": if (!bool.TryParse(nodeText, out bool hasInterest)) { _hasInterest = false; } else { _hasInterest = hasInterest; } break;
                                case "Shares": if (!bool.TryParse(nodeText, out bool hasShares)) { _hasShares = false; } else { _hasShares = hasShares; } break;
                                case "Property": if (!bool.TryParse(nodeText, out bool hasProperty)) { _hasProperty = false; } else { _hasProperty = hasProperty; } break;
                                case "Partnership": if (!bool.TryParse(nodeText, out bool hasPartnership)) { _hasPartnership = false; } else { _hasPartnership = hasPartnership; } break;
                                case "Fund": if (!bool.TryParse(nodeText, out bool hasFund)) { _hasFund = false; } else { _hasFund = hasFund; } break;
                                case "Business": if (!bool.TryParse(nodeText, out bool hasBusiness)) { _hasBusiness = false; } else { _hasBusiness = hasBusiness; } break;
                                case "DistributionsUS": if (!bool.TryParse(nodeText, out bool hasDistributionsUS)) { _hasDistributionsUS = false; } else { _hasDistributionsUS = hasDistributionsUS; } break;
                                // The OtherAsset element feeds the hasOther flag; there is no
                                // element named Other.
                                case "OtherAsset": if (!bool.TryParse(nodeText, out bool hasOther)) { _hasOther = false; } else { _hasOther = hasOther; } break;
                                case "Vehicle": if (!bool.TryParse(nodeText, out bool hasVehicle)) { _hasVehicle = false; } else { _hasVehicle = hasVehicle; } break;
                                case "EmpRelated": if (!bool.TryParse(nodeText, out bool hasEmpRelated)) { _hasEmpRelated = false; } else { _hasEmpRelated = hasEmpRelated; } break;
                                case "CreditsUS": if (!bool.TryParse(nodeText, out bool hasCreditsUS)) { _hasCreditsUS = false; } else { _hasCreditsUS = hasCreditsUS; } break;
                                case "CapDeprec": if (!bool.TryParse(nodeText, out bool hasCapDeprec)) { _hasCapDeprec = false; } else { _hasCapDeprec = hasCapDeprec; } break;
                                case "Gifts": if (!bool.TryParse(nodeText, out bool hasGifts)) { _hasGifts = false; } else { _hasGifts = hasGifts; } break;
                                case "TaxRelated": if (!bool.TryParse(nodeText, out bool hasTaxRelated)) { _hasTaxRelated = false; } else { _hasTaxRelated = hasTaxRelated; } break;
                                case "Education": if (!bool.TryParse(nodeText, out bool hasEducation)) { _hasEducation = false; } else { _hasEducation = hasEducation; } break;
                                case "OtherExpenses": if (!bool.TryParse(nodeText, out bool hasOtherExpenses)) { _hasOtherExpenses = false; } else { _hasOtherExpenses = hasOtherExpenses; } break;
                                case "ForeignIncome": if (!bool.TryParse(nodeText, out bool hasForeignIncome)) { _hasForeignIncome = false; } else { _hasForeignIncome = hasForeignIncome; } break;
                                case "OtherIncome": if (!bool.TryParse(nodeText, out bool hasOtherIncome)) { _hasOtherIncome = false; } else { _hasOtherIncome = hasOtherIncome; } break;
                                case "Medical": if (!bool.TryParse(nodeText, out bool hasMedical)) { _hasMedical = false; } else { _hasMedical = hasMedical; } break;
                                case "ChildCare": if (!bool.TryParse(nodeText, out bool hasChildCare)) { _hasChildCare = false; } else { _hasChildCare = hasChildCare; } break;
                                case "StudentLoan": if (!bool.TryParse(nodeText, out bool hasStudentLoan)) { _hasStudentLoan = false; } else { _hasStudentLoan = hasStudentLoan; } break;
                                case "WagesUS": if (!bool.TryParse(nodeText, out bool hasWagesUS)) { _hasWagesUS = false; } else { _hasWagesUS = hasWagesUS; } break;
                                case "MiscIncomeUS": if (!bool.TryParse(nodeText, out bool hasMiscIncomeUS)) { _hasMiscIncomeUS = false; } else { _hasMiscIncomeUS = hasMiscIncomeUS; } break;

                                case "AssetDetails": if (!bool.TryParse(nodeText, out bool hasAssetDetails)) { _hasAssetDetails = false; } else { _hasAssetDetails = hasAssetDetails; } break;
                                case "AssetIncome": if (!bool.TryParse(nodeText, out bool hasAssetIncome)) { _hasAssetIncome = false; } else { _hasAssetIncome = hasAssetIncome; } break;
                                case "AssetExpenses": if (!bool.TryParse(nodeText, out bool hasAssetExpenses)) { _hasAssetExpenses = false; } else { _hasAssetExpenses = hasAssetExpenses; } break;
                                case "AssetCapitalCostSales": if (!bool.TryParse(nodeText, out bool hasAssetCapitalCostSales)) { _hasAssetCapitalCostSales = false; } else { _hasAssetCapitalCostSales = hasAssetCapitalCostSales; } break;
                                case "AssetCapitalSummary": if (!bool.TryParse(nodeText, out bool hasAssetCapitalSummary)) { _hasAssetCapitalSummary = false; } else { _hasAssetCapitalSummary = hasAssetCapitalSummary; } break;


                                // DateTime.TryParse reads the text in the current culture, and
                                // CompileSettingsXML wrote it with ToShortDateString in whatever
                                // culture was current then. A day-month string read under a
                                // month-day culture can parse to a different date or fail. On
                                // failure, today's date is used.
                                case "Created":
                                    DateTime dtCreated = DateTime.Today.Date;
                                    if (!DateTime.TryParse(nodeText, out dtCreated))
                                    {
                                        _Created = DateTime.Today.Date;
                                    }
                                    else
                                    {
                                        _Created = dtCreated;
                                    }
                                    break;


                                // Handled like Created. The parsed value is kept in _Updated, but
                                // CompileSettingsXML writes today's date rather than this value.
                                case "Updated":
                                    DateTime dtUpdated = DateTime.Today.Date;
                                    if (!DateTime.TryParse(nodeText, out dtUpdated))
                                    {
                                        _Updated = DateTime.Today.Date;
                                    }
                                    else
                                    {
                                        _Updated = dtUpdated;
                                    }
                                    break;

                                // Version and any element not listed above are skipped without
                                // changing state.
                                default:
                                    break;

                            }
                        }
                    }
                }
            }

            catch (Exception ex)
            {
                // Any failure during parsing, including malformed XML, surfaces as a
                // TXDataException. Fields already set by earlier elements keep their new values.
                throw new TXDataException(
                    GalvaRo.Framework.Library.ErrorSeverity.Event,
                    ex.Source,
                    "ParseProfileReportSettings error",
                    ex.Message);
            }
        }

        /// <summary>
        /// Builds an indented XML document with the root Workpaper. It holds Version, one element
        /// per column flag written as True or False, and then Created and Updated as short date
        /// strings. ParseSettings reads elements by name, so the order here can change freely, but
        /// each element name must match a case there.
        /// </summary>
        private string CompileSettingsXML()
        {
            string xmlStr = "";

            try
            {
                // write an xml document to hold the settings for the object
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Encoding = Encoding.UTF8;
                settings.Indent = true;

                settings.IndentChars = ("   ");

                var sb = new StringBuilder();
                // The writer buffers its output into the StringBuilder; nothing is visible in sb
                // until the writer is flushed or closed.
                XmlWriter writer = XmlWriter.Create(sb, settings);

                writer.WriteStartDocument();
                writer.WriteStartElement("Workpaper");

                // _Version is written as it stands. When it is an empty string, an empty Version
                // element is produced.
                writer.WriteElementString("Version", _Version);
                writer.WriteElementString("PersonalDetails", _hasPersonalDetails.ToString());
                writer.WriteElementString("Address", _hasAddress.ToString());
                writer.WriteElementString("TaxDetails", _hasTaxDetails.ToString());
                writer.WriteElementString("PAYG", _hasPAYG.ToString());
                writer.WriteElementString("Spouse", _hasSpouse.ToString());
                writer.WriteElementString("PaymentSummary", _hasPaymentSummary.ToString());
                writer.WriteElementString("Allowances", _hasAllowances.ToString());
                writer.WriteElementString("Union", _hasUnion.ToString());
                writer.WriteElementString("ETP", _hasETP.ToString());
                writer.WriteElementString("AUGovPension", _hasAUGovPension.ToString());
                writer.WriteElementString("AUOtherPension", _hasAUOtherPension.ToString());
                writer.WriteElementString("PersServ", _hasPersServ.ToString());
                writer.WriteElementString("PensionsUS", _hasPensionsUS.ToString());
                writer.WriteElementString("WagesUS", _hasWagesUS.ToString());
                writer.WriteElementString("MiscIncomeUS", _hasMiscIncomeUS.ToString());


                writer.WriteElementString("Interest", _hasInterest.ToString());
                writer.WriteElementString("Shares", _hasShares.ToString());
                writer.WriteElementString("Property", _hasProperty.ToString());
                writer.WriteElementString("Partnership", _hasPartnership.ToString());
                writer.WriteElementString("Fund", _hasFund.ToString());
                writer.WriteElementString("Business", _hasBusiness.ToString());
                writer.WriteElementString("OtherAsset", _hasOther.ToString());
                writer.WriteElementString("DistributionsUS", _hasDistributionsUS.ToString());
                writer.WriteElementString("Vehicle", _hasVehicle.ToString());
                writer.WriteElementString("EmpRelated", _hasEmpRelated.ToString());
                writer.WriteElementString("CapDeprec", _hasCapDeprec.ToString());
                writer.WriteElementString("Gifts", _hasGifts.ToString());
                writer.WriteElementString("TaxRelated", _hasTaxRelated.ToString());
                writer.WriteElementString("Education", _hasEducation.ToString());
                writer.WriteElementString("OtherExpenses", _hasOtherExpenses.ToString());
                writer.WriteElementString("ForeignIncome", _hasForeignIncome.ToString());
                writer.WriteElementString("OtherIncome", _hasOtherIncome.ToString());
                writer.WriteElementString("Medical", _hasMedical.ToString());
                writer.WriteElementString("ChildCare", _hasChildCare.ToString());
                writer.WriteElementString("StudentLoan", _hasStudentLoan.ToString());
                writer.WriteElementString("CreditsUS", _hasCreditsUS.ToString());
                writer.WriteElementString("AssetDetails", _hasAssetDetails.ToString());
                writer.WriteElementString("AssetIncome", _hasAssetIncome.ToString());
                writer.WriteElementString("AssetExpenses", _hasAssetExpenses.ToString());
                writer.WriteElementString("AssetCapitalCostSales", _hasAssetCapitalCostSales.ToString());
                writer.WriteElementString("AssetCapitalSummary", _hasAssetCapitalSummary.ToString());


                // ToShortDateString drops the time part and uses the current culture's date
                // format. The text is read back by DateTime.TryParse in ParseSettings under
                // whatever culture is current at load.
                writer.WriteElementString("Created", _Created.ToShortDateString());

                // Updated always records the day the XML is compiled, that is, the day of the
                // save, not the stored _Updated value.
                writer.WriteElementString("Updated", DateTime.Today.Date.ToShortDateString());

                writer.WriteEndElement();
                writer.WriteEndDocument();

                // Closing the writer ends the document and flushes its buffer. Reading sb before
                // this line could miss output.
                writer.Close();

                // Only reached after the writer has closed. On any failure the catch rethrows, so
                // the empty initial value of xmlStr is never returned to SaveData.
                xmlStr = sb.ToString();
            }   
            catch (Exception ex)
            {
                // Wrapped with its own message. SaveData then wraps it again, and Save wraps that
                // result once more.
                throw new TXDataException(
                    GalvaRo.Framework.Library.ErrorSeverity.Event,
                    ex.Source,
                    "CompileReportSettingsXML error",
                    ex.Message);
            }
            return xmlStr;
        }
        #endregion CreateObject / Methods
    }
}
