/*
 * Keeps a profile's personalisation switches, each a true/false flag that starts as true, and
 * stores them as one XML record through ProfileDataItem. Constructing with a profile ID loads the
 * record, parses any stored XML into the flags, and reads the current version from TaxstarConfig.
 * Each property setter marks the object dirty. Save rebuilds the whole XML document from the flags
 * and writes it only when a property was set since the last successful save. WriteXML emits the
 * same flag elements into a writer supplied by the caller, and load, parse and compile failures
 * surface as TXDataException.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using GalvaRo.Framework.Library;
using System.Text;
using System.Windows;

namespace Selsarix
{
    /// <summary>
    /// Loading writes the backing fields directly rather than through the properties, so a freshly
    /// loaded object is not dirty and Save does nothing until a property is set.
    /// </summary>
    internal class ProfilePersonalisation
    {
        /// <summary>
        /// Key for the stored record, also written back as the ProfileID element; it stays empty
        /// when the parameterless constructor is used.
        /// </summary>
        private string _ProfileID = "";
        /// <summary>
        /// Stored record holding the XML text. It is created only by GetData, so Save and
        /// ParseSettings rely on the ID constructor having run first.
        /// </summary>
        private ProfileDataItem _Settings;
        /// <summary>
        /// Serves as the workpaper name passed to ProfileDataItem, the Workpaper property set on
        /// save, and the WorkpaperType element text.
        /// </summary>
        private string _Workpaper = "Personalisation";
        /// <summary>
        /// Both dates start as today and are replaced by parsed Created and Updated elements.
        /// Created is written back as loaded, while the written Updated element is the date of the
        /// write.
        /// </summary>
        private DateTime _Created = DateTime.Today.Date;
        private DateTime _Updated = DateTime.Today.Date;
        /// <summary>
        /// Used once in GetData to read the version string.
        /// </summary>
        private TaxstarConfig txc;
        /// <summary>
        /// Version text from TaxstarConfig at load time. This value, not any Version element in the
        /// stored XML, is what CompileSettingsXML writes, because ParseSettings ignores that
        /// element.
        /// </summary>
        private string _Version = "";
        private Profile _Profile;
        /// <summary>
        /// Set by every flag setter, even when the new value equals the old one. It is cleared only
        /// after _Settings.Save succeeds, and SaveData skips all work while it is false.
        /// </summary>
        private bool _isDirty;

        //--PROPERTIES
        private bool _hasTaxAgent = true;
        /// <summary>
        /// Every flag property follows this shape: the getter returns the backing field, and the
        /// setter stores the value and marks the object dirty so the next Save writes the record.
        /// Each flag maps to one XML element, here TaxAgent, in ParseSettings, WriteXML and
        /// CompileSettingsXML, so adding a flag means changing all three.
        /// </summary>
        public bool hasTaxAgent
        {
            get { return _hasTaxAgent; }
            set
            {
                _hasTaxAgent = value;
                _isDirty = true;
            }
        }

        private bool _hasPAYG = true;
        public bool hasPAYG
        {
            get { return _hasPAYG; }
            set
            {
                _hasPAYG = value;
                _isDirty = true;
            }
        }

        private bool _hasSpouse = true;
        public bool hasSpouse
        {
            get { return _hasSpouse; }
            set
            {
                _hasSpouse = value;
                _isDirty = true;
            }
        }

        private bool _hasPaymentSummary = true;
        public bool hasPaymentSummary
        {
            get { return _hasPaymentSummary; }
            set
            {
                _hasPaymentSummary = value;
                _isDirty = true;
            }
        }

        private bool _hasAllowances = true;
        public bool hasAllowances
        {
            get { return _hasAllowances; }
            set
            {
                _hasAllowances = value;
                _isDirty = true;
            }
        }

        private bool _hasUnion = true;
        public bool hasUnion
        {
            get { return _hasUnion; }
            set
            {
                _hasUnion = value;
                _isDirty = true;
            }
        }

        private bool _hasETP = true;
        public bool hasETP
        {
            get { return _hasETP; }
            set
            {
                _hasETP = value;
                _isDirty = true;
            }
        }

        private bool _hasAUGovPension = true;
        public bool hasAUGovPension
        {
            get { return _hasAUGovPension; }
            set
            {
                _hasAUGovPension = value;
                _isDirty = true;
            }
        }

        private bool _hasAUOtherPension = true;
        public bool hasAUOtherPension
        {
            get { return _hasAUOtherPension; }
            set
            {
                _hasAUOtherPension = value;
                _isDirty = true;
            }
        }

        private bool _hasPersServ = true;
        public bool hasPersServ
        {
            get { return _hasPersServ; }
            set
            {
                _hasPersServ = value;
                _isDirty = true;
            }
        }

        private bool _hasInterest = true;
        public bool hasInterest
        {
            get { return _hasInterest; }
            set
            {
                _hasInterest = value;
                _isDirty = true;
            }
        }

        private bool _hasShares = true;
        public bool hasShares
        {
            get { return _hasShares; }
            set
            {
                _hasShares = value;
                _isDirty = true;
            }
        }

        private bool _hasProperty = true;
        public bool hasProperty
        {
            get { return _hasProperty; }
            set
            {
                _hasProperty = value;
                _isDirty = true;
            }
        }

        /// <summary>
        /// Written under the element name Pertnership; ParseSettings reads either Pertnership or
        /// Partnership into this flag.
        /// </summary>
        private bool _hasPartnership = true;
        public bool hasPartnership
        {
            get { return _hasPartnership; }
            set
            {
                _hasPartnership = value;
                _isDirty = true;
            }
        }

        private bool _hasFund = true;
        public bool hasFund
        {
            get { return _hasFund; }
            set
            {
                _hasFund = value;
                _isDirty = true;
            }
        }

        private bool _hasBusiness = true;
        public bool hasBusiness
        {
            get { return _hasBusiness; }
            set
            {
                _hasBusiness = value;
                _isDirty = true;
            }
        }

        /// <summary>
        /// Stored under the element name OtherAsset rather than the property name.
        /// </summary>
        private bool _hasOther = true;
        public bool hasOther
        {
            get { return _hasOther; }
            set
            {
                _hasOther = value;
                _isDirty = true;
            }
        }

        private bool _hasVehicle = true;
        public bool hasVehicle
        {
            get { return _hasVehicle; }
            set
            {
                _hasVehicle = value;
                _isDirty = true;
            }
        }

        private bool _hasEmpRelated = true;
        public bool hasEmpRelated
        {
            get { return _hasEmpRelated; }
            set
            {
                _hasEmpRelated = value;
                _isDirty = true;
            }
        }

        private bool _hasCapDeprec = true;
        public bool hasCapDeprec
        {
            get { return _hasCapDeprec; }
            set
            {
                _hasCapDeprec = value;
                _isDirty = true;
            }
        }

        private bool _hasGifts = true;
        public bool hasGifts
        {
            get { return _hasGifts; }
            set
            {
                _hasGifts = value;
                _isDirty = true;
            }
        }

        private bool _hasEducation = true;
        public bool hasEducation
        {
            get { return _hasEducation; }
            set
            {
                _hasEducation = value;
                _isDirty = true;
            }
        }

        private bool _hasOtherExpenses = true;
        public bool hasOtherExpenses
        {
            get { return _hasOtherExpenses; }
            set
            {
                _hasOtherExpenses = value;
                _isDirty = true;
            }
        }

        private bool _hasForeignIncome = true;
        public bool hasForeignIncome
        {
            get { return _hasForeignIncome; }
            set
            {
                _hasForeignIncome = value;
                _isDirty = true;
            }
        }

        private bool _hasOtherIncome = true;
        public bool hasOtherIncome
        {
            get { return _hasOtherIncome; }
            set
            {
                _hasOtherIncome = value;
                _isDirty = true;
            }
        }

        private bool _hasMedical = true;
        public bool hasMedical
        {
            get { return _hasMedical; }
            set
            {
                _hasMedical = value;
                _isDirty = true;
            }
        }

        private bool _hasChildCare = true;
        public bool hasChildCare
        {
            get { return _hasChildCare; }
            set
            {
                _hasChildCare = value;
                _isDirty = true;
            }
        }

        /// <summary>
        /// Last flag in element order. Both writers list the flags in the same order, so a new flag
        /// is added to each of them and given a new case in ParseSettings.
        /// </summary>
        private bool _hasStudentLoan = true;
        public bool hasStudentLoan
        {
            get { return _hasStudentLoan; }
            set
            {
                _hasStudentLoan = value;
                _isDirty = true;
            }
        }

        /// <summary>
        /// Exposes the underlying record as is; it is null when the object was built with the
        /// parameterless constructor.
        /// </summary>
        public ProfileDataItem Settings
        {
            get
            {
                return _Settings;
            }
        }

        //--CONSTRUCTOR
        public ProfilePersonalisation() { }
        /// <summary>
        /// Loads immediately, because GetData runs inside the constructor. A failure to read the
        /// record or the configuration therefore makes construction throw a TXDataException.
        /// </summary>
        public ProfilePersonalisation(string strProfileID)
        {
            _ProfileID = strProfileID;
            // GetData is private and called only here, so the record is fetched once, at
            // construction.
            this.GetData();
        }

        //--GET DATA
        private void GetData()
        {
            // Any exception here is wrapped again with medium severity and the inner message,
            // including a TXDataException already thrown by ParseSettings.
            try
            {
                //--fetches data from ProfileDataItem
                _Settings = new ProfileDataItem(_ProfileID, _Workpaper, "Personalisation");
                // The record must exist before its XMLData is read. An empty XMLData string leaves
                // every flag at its default of true. A null one still reaches ParseSettings, whose
                // own check then skips parsing.
                if (_Settings.XMLData != "")
                {
                    this.ParseSettings();
                }
                _Profile = new Profile(_ProfileID);

                txc = new TaxstarConfig();
                // The version is read after parsing and kept for CompileSettingsXML.
                _Version = txc.GetVersion(); 
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.Medium, ex.Source, "ProfilePersonalisation getdata error", ex.Message);
            }
        }

        /// <summary>
        /// Public entry point that delegates to SaveData, so calling it on an unchanged object
        /// writes nothing.
        /// </summary>
        public void Save()
        {
            this.SaveData();
        }

        //--SAVE DATA
        private void SaveData()
        {
            // Example: setting hasPAYG to false on a loaded object makes it dirty. This block then
            // builds the full XML with every flag, not just PAYG, and saves it.
            if (_isDirty)
            {
                // The record's descriptive fields are reassigned on every save, keeping them in
                // line with _Workpaper whatever the loaded record held.
                _Settings.XMLData = this.CompileSettingsXML();
                _Settings.DisplayName = "Personalisation";
                _Settings.Workpaper = _Workpaper;
                _Settings.Type = "Personalisation";
                try
                {
                    // If the save throws, the exception is wrapped and _isDirty is left true, so a
                    // later Save call tries again.
                    _Settings.Save();
                }
                catch (Exception ex)
                {
                    throw new TXDataException(ErrorSeverity.Medium, ex.Source, "Personalisation save error", ex.Message);
                }
                _isDirty = false;
            }
        }

        /// <summary>
        /// Writes the flag elements and the two dates into a writer the caller controls. It opens
        /// no element of its own and omits Version, ProfileID and WorkpaperType, so the caller
        /// supplies the enclosing element. Element names and order match CompileSettingsXML, so
        /// ParseSettings can read this output when the enclosing element is the document root.
        /// </summary>
        public void WriteXML(XmlTextWriter xwriter)
        {
            // bool.ToString yields True or False, which bool.TryParse in ParseSettings reads back.
            xwriter.WriteElementString("TaxAgent", _hasTaxAgent.ToString());
            xwriter.WriteElementString("PAYG", _hasPAYG.ToString());
            xwriter.WriteElementString("Spouse", _hasSpouse.ToString());
            xwriter.WriteElementString("PaymentSummary", _hasPaymentSummary.ToString());
            xwriter.WriteElementString("Allowances", _hasAllowances.ToString());
            xwriter.WriteElementString("Union", _hasUnion.ToString());
            xwriter.WriteElementString("ETP", _hasETP.ToString());
            xwriter.WriteElementString("AUGovPension", _hasAUGovPension.ToString());
            xwriter.WriteElementString("AUOtherPension", _hasAUOtherPension.ToString());
            xwriter.WriteElementString("PersServ", _hasPersServ.ToString());
            xwriter.WriteElementString("Interest", _hasInterest.ToString());
            xwriter.WriteElementString("Shares", _hasShares.ToString());
            xwriter.WriteElementString("Property", _hasProperty.ToString());
            xwriter.WriteElementString("Pertnership", _hasPartnership.ToString());
            xwriter.WriteElementString("Fund", _hasFund.ToString());
            xwriter.WriteElementString("Business", _hasBusiness.ToString());
            xwriter.WriteElementString("OtherAsset", _hasOther.ToString());       
            xwriter.WriteElementString("Vehicle", _hasVehicle.ToString());      
            xwriter.WriteElementString("EmpRelated", _hasEmpRelated.ToString());      
            xwriter.WriteElementString("CapDeprec", _hasCapDeprec.ToString());      
            xwriter.WriteElementString("Gifts", _hasGifts.ToString());      
            xwriter.WriteElementString("Education", _hasEducation.ToString());      
            xwriter.WriteElementString("OtherExpenses", _hasOtherExpenses.ToString());      
            xwriter.WriteElementString("ForeignIncome", _hasForeignIncome.ToString());      
            xwriter.WriteElementString("OtherIncome", _hasOtherIncome.ToString());      
            xwriter.WriteElementString("Medical", _hasMedical.ToString());      
            xwriter.WriteElementString("ChildCare", _hasChildCare.ToString());      
            xwriter.WriteElementString("StudentLoan", _hasStudentLoan.ToString()); 
            // ToShortDateString uses the current culture, and ParseSettings reads the date back
            // with DateTime.TryParse, which also uses the current culture.
            xwriter.WriteElementString("Created", _Created.ToShortDateString());
            // Updated is stamped with today's date on every write, not with the loaded _Updated
            // value.
            xwriter.WriteElementString("Updated", DateTime.Today.Date.ToShortDateString());
        }

        /// <summary>
        /// Reads the stored XML into the flags and dates. Only direct children of the root element
        /// are examined, matched by exact, case-sensitive name, and unknown names such as Version,
        /// ProfileID and WorkpaperType fall through the switch. A flag whose element is absent
        /// keeps its current value. If an element appears twice, the later one wins because
        /// children are visited in order.
        /// </summary>
        public void ParseSettings()
        {
            try
            {
                XmlDocument result = new XmlDocument();

                // Null or empty text skips parsing entirely, leaving every field as it was.
                if (_Settings.XMLData != null & _Settings.XMLData != "")
                {
                    // Malformed XML makes LoadXml throw, and the catch below turns that into a
                    // TXDataException.
                    result.LoadXml(_Settings.XMLData);

                    if (result == null || result.ToString() == "")
                    {
                        MessageBox.Show("There is no data to display.", "Data Load Error", MessageBoxButton.OK);
                        return;
                    }

                    // The root element's own name is not checked; the Workpaper root written by
                    // CompileSettingsXML is one shape this accepts.
                    XmlNode rootNode = result.DocumentElement;
                    if (rootNode.HasChildNodes)
                    {
                        // Comment nodes are also children, but their name #comment matches no
                        // case, so they are passed over.
                        for (int i = 0; i < rootNode.ChildNodes.Count; i++)
                        {
                            string nodeName = rootNode.ChildNodes[i].Name.ToString();
                            XmlNode nd = rootNode.ChildNodes[i];
                            // InnerText joins all text beneath the node, so a flag element with
                            // nested markup is judged on its combined text.
                            string nodeText = nd.InnerText;

                            // testBool and testDate only receive TryParse results; each case
                            // assigns its field on both branches.
                            bool testBool;
                            DateTime testDate;
                            //--Switch based on Node name
                            switch (nodeName)
                            {
                                case "TaxAgent":
                                    // bool.TryParse accepts True or False in any letter case,
                                    // ignoring surrounding white space. Anything else, including
                                    // an empty element, sets the flag to false rather than leaving
                                    // the default of true. For example, <TaxAgent>yes</TaxAgent>
                                    // gives false, while a missing TaxAgent element leaves the
                                    // flag true.
                                    if (bool.TryParse(nodeText, out testBool))
                                        _hasTaxAgent = testBool;
                                    else
                                        _hasTaxAgent = false;
                                    break;
                                case "PAYG":
                                    if (bool.TryParse(nodeText, out testBool))
                                        _hasPAYG = testBool;
                                    else
                                        _hasPAYG = false;
                                    break;
                                case "Spouse":
                                    if (bool.TryParse(nodeText, out testBool))
                                        _hasSpouse = testBool;
                                    else
                                        _hasSpouse = false;
                                    break;
                                case "PaymentSummary":
                                    if (bool.TryParse(nodeText, out testBool))
                                        _hasPaymentSummary = testBool;
                                    else
                                        _hasPaymentSummary = false;
                                    break;
                                case "Allowances":
                                    if (bool.TryParse(nodeText, out testBool))
                                        _hasAllowances = testBool;
                                    else
                                        _hasAllowances = false;
                                    break;
                                case "Union":
                                    if (bool.TryParse(nodeText, out testBool))
                                        _hasUnion = testBool;
                                    else
                                        _hasUnion = false;
                                    break;
                                case "ETP":
                                    if (bool.TryParse(nodeText, out testBool))
                                        _hasETP = testBool;
                                    else
                                        _hasETP = false;
                                    break;
                                case "AUGovPension":
                                    if (bool.TryParse(nodeText, out testBool))
                                        _hasAUGovPension = testBool;
                                    else
                                        _hasAUGovPension = false;
                                    break;
                                case "AUOtherPension":
                                    if (bool.TryParse(nodeText, out testBool))
                                        _hasAUOtherPension = testBool;
                                    else
                                        _hasAUOtherPension = false;
                                    break;
                                case "PersServ":
                                    if (bool.TryParse(nodeText, out testBool))
                                        _hasPersServ = testBool;
                                    else
                                        _hasPersServ = false;
                                    break;
                                case "Interest":
                                    if (bool.TryParse(nodeText, out testBool))
                                        _hasInterest = testBool;
                                    else
                                        _hasInterest = false;
                                    break;
                                case "Shares":
                                    if (bool.TryParse(nodeText, out testBool))
                                        _hasShares = testBool;
                                    else
                                        _hasShares = false;
                                    break;
                                case "Property":
                                    if (bool.TryParse(nodeText, out testBool))
                                        _hasProperty = testBool;
                                    else
                                        _hasProperty = false;
                                    break;
                                // Both spellings map to the same flag. The writers emit
                                // Pertnership, so removing that case would stop saved records from
                                // restoring this flag.
                                case "Partnership":
                                case "Pertnership":
                                    if (bool.TryParse(nodeText, out testBool))
                                        _hasPartnership = testBool;
                                    else
                                        _hasPartnership = false;
                                    break;
                                case "Fund":
                                    if (bool.TryParse(nodeText, out testBool))
                                        _hasFund = testBool;
                                    else
                                        _hasFund = false;
                                    break;
                                case "Business":
                                    if (bool.TryParse(nodeText, out testBool))
                                        _hasBusiness = testBool;
                                    else
                                        _hasBusiness = false;
                                    break;
                                // The OtherAsset element feeds _hasOther.
                                case "OtherAsset":
                                    if (bool.TryParse(nodeText, out testBool))
                                        _hasOther = testBool;
                                    else
                                        _hasOther = false;
                                    break;
                                case "Vehicle":
                                    if (bool.TryParse(nodeText, out testBool))
                                        _hasVehicle = testBool;
                                    else
                                        _hasVehicle = false;
                                    break;
                                case "EmpRelated":
                                    if (bool.TryParse(nodeText, out testBool))
                                        _hasEmpRelated = testBool;
                                    else
                                        _hasEmpRelated = false;
                                    break;
                                case "CapDeprec":
                                    if (bool.TryParse(nodeText, out testBool))
                                        _hasCapDeprec = testBool;
                                    else
                                        _hasCapDeprec = false;
                                    break;
                                case "Gifts":
                                    if (bool.TryParse(nodeText, out testBool))
                                        _hasGifts = testBool;
                                    else
                                        _hasGifts = false;
                                    break;
                                case "Education":
                                    if (bool.TryParse(nodeText, out testBool))
                                        _hasEducation = testBool;
                                    else
                                        _hasEducation = false;
                                    break;
                                case "OtherExpenses":
                                    if (bool.TryParse(nodeText, out testBool))
                                        _hasOtherExpenses = testBool;
                                    else
                                        _hasOtherExpenses = false;
                                    break;
                                case "ForeignIncome":
                                    if (bool.TryParse(nodeText, out testBool))
                                        _hasForeignIncome = testBool;
                                    else
                                        _hasForeignIncome = false;
                                    break;
                                case "OtherIncome":
                                    if (bool.TryParse(nodeText, out testBool))
                                        _hasOtherIncome = testBool;
                                    else
                                        _hasOtherIncome = false;
                                    break;
                                case "Medical":
                                    if (bool.TryParse(nodeText, out testBool))
                                        _hasMedical = testBool;
                                    else
                                        _hasMedical = false;
                                    break;
                                case "ChildCare":
                                    if (bool.TryParse(nodeText, out testBool))
                                        _hasChildCare = testBool;
                                    else
                                        _hasChildCare = false;
                                    break;
                                case "StudentLoan":
                                    if (bool.TryParse(nodeText, out testBool))
                                        _hasStudentLoan = testBool;
                                    else
                                        _hasStudentLoan = false;
                                    break;
                                case "Created":
                                    // On failure DateTime.TryParse sets its out value to
                                    // DateTime.MinValue, overwriting this initial value, so the
                                    // else branch reassigns today explicitly.
                                    testDate = DateTime.Today.Date;
                                    if (DateTime.TryParse(nodeText, out testDate))
                                        _Created = testDate;
                                    else
                                        _Created = DateTime.Today.Date;
                                    break;
                                case "Updated":
                                    // Same rule as Created: an unreadable date becomes today
                                    // rather than DateTime.MinValue.
                                    testDate = DateTime.Today.Date;
                                    if (DateTime.TryParse(nodeText, out testDate))
                                        _Updated = testDate;
                                    else
                                        _Updated = DateTime.Today.Date;
                                    break;

                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Every parse failure, whether from LoadXml or from node handling, is rethrown as
                // a medium-severity TXDataException carrying the original source and message.
                throw new TXDataException(ErrorSeverity.Medium, ex.Source, "Personalisation parse error", ex.Message);
            }
            }

        //--COMPILE XML
        private string CompileSettingsXML()
        {
            // Builds the full stored document: a Workpaper root holding Version, ProfileID and
            // WorkpaperType, then the same flag and date elements as WriteXML, in the same order.
            try
            {
                XmlWriterSettings xsettings = new XmlWriterSettings();
                xsettings.Encoding = Encoding.UTF8;
                xsettings.Indent = true;
                // Indentation only changes the layout of the stored text, since whitespace between
                // elements matches no case in ParseSettings.
                xsettings.IndentChars = "   ";
                StringBuilder output = new StringBuilder();
                // The writer fills the StringBuilder in memory; nothing reaches a file or stream
                // here.
                XmlWriter xwriter = XmlWriter.Create(output, xsettings);

                xwriter.WriteStartDocument();

                xwriter.WriteStartElement("Workpaper");

                //--VERSION
                xwriter.WriteElementString("Version", _Version);

                //--PROFILE ID
                xwriter.WriteElementString("ProfileID", _ProfileID);
                // WorkpaperType, Version and ProfileID are ignored when the record is parsed back;
                // only the flags and dates are restored.
                xwriter.WriteElementString("WorkpaperType", _Workpaper);
                xwriter.WriteElementString("TaxAgent", _hasTaxAgent.ToString());
                xwriter.WriteElementString("PAYG", _hasPAYG.ToString());
                xwriter.WriteElementString("Spouse", _hasSpouse.ToString());
                xwriter.WriteElementString("PaymentSummary", _hasPaymentSummary.ToString());
                xwriter.WriteElementString("Allowances", _hasAllowances.ToString());
                xwriter.WriteElementString("Union", _hasUnion.ToString());
                xwriter.WriteElementString("ETP", _hasETP.ToString());
                xwriter.WriteElementString("AUGovPension", _hasAUGovPension.ToString());
                xwriter.WriteElementString("AUOtherPension", _hasAUOtherPension.ToString());
                xwriter.WriteElementString("PersServ", _hasPersServ.ToString());
                xwriter.WriteElementString("Interest", _hasInterest.ToString());
                xwriter.WriteElementString("Shares", _hasShares.ToString());
                xwriter.WriteElementString("Property", _hasProperty.ToString());
                // Written as Pertnership, a spelling ParseSettings accepts.
                xwriter.WriteElementString("Pertnership", _hasPartnership.ToString());
                xwriter.WriteElementString("Fund", _hasFund.ToString());
                xwriter.WriteElementString("Business", _hasBusiness.ToString());
                xwriter.WriteElementString("OtherAsset", _hasOther.ToString());
                xwriter.WriteElementString("Vehicle", _hasVehicle.ToString());
                xwriter.WriteElementString("EmpRelated", _hasEmpRelated.ToString());
                xwriter.WriteElementString("CapDeprec", _hasCapDeprec.ToString());
                xwriter.WriteElementString("Gifts", _hasGifts.ToString());
                xwriter.WriteElementString("Education", _hasEducation.ToString());
                xwriter.WriteElementString("OtherExpenses", _hasOtherExpenses.ToString());
                xwriter.WriteElementString("ForeignIncome", _hasForeignIncome.ToString());
                xwriter.WriteElementString("OtherIncome", _hasOtherIncome.ToString());
                xwriter.WriteElementString("Medical", _hasMedical.ToString());
                xwriter.WriteElementString("ChildCare", _hasChildCare.ToString());
                xwriter.WriteElementString("StudentLoan", _hasStudentLoan.ToString());
                xwriter.WriteElementString("Created", _Created.ToShortDateString());
                // Updated takes today's date at compile time, so each save refreshes it.
                xwriter.WriteElementString("Updated", DateTime.Today.Date.ToShortDateString());

                // Closes the Workpaper root.
                xwriter.WriteEndElement();
                xwriter.WriteEndDocument();

                // Close flushes buffered output into the StringBuilder; reading output before this
                // could return incomplete text.
                xwriter.Close();

                return output.ToString();

            }
            catch (Exception ex)
            {
                // Writer failures are wrapped in a medium-severity TXDataException. SaveData calls
                // this method outside its own try, so the exception goes straight to the caller
                // with _isDirty still true and no partial text is saved.
                throw new TXDataException(ErrorSeverity.Medium, ex.Source, "Personalisation XML compile argument error", ex.Message);
            }
        }        
    }
}
