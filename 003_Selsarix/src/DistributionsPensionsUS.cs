/*
 * Holds one pension-distribution record: payer and recipient details, money amounts, Y/N flags and
 * codes, with change-tracking properties. Loading runs node by node through SetNodeValues, which
 * decodes text, parses amounts with fallbacks and decrypts the account number. PostParseItem then
 * compiles the payer address once all its parts are in. Before saving, PreSave compiles the
 * address again, and CompileLocalXML writes the stored form. WriteXML and ExportLocalXML write the
 * same elements in the same order but handle the account number differently. PrintToPdf lays the
 * in-memory values out as a two-column labelled table in a MigraDoc section.
 */
using System;
using System.Xml;
using System.Data;
using GalvaRo.Framework.Library;

namespace Selsarix
{
    using MigraDoc = MigraDocCore;
    /// <summary>
    /// Derives from ItemBase and uses its protected state (_isDirty, _WorkpaperType, _DisplayName,
    /// _ProfileID, _VersionReceived, _Created, _Updated). It overrides the base load and save
    /// hooks, so the base decides when each runs; this class only fills in the per-item steps.
    /// </summary>
    class DistributionsPensionsUS : ItemBase
    {

        /// <summary>
        /// Text fields start as empty strings, not null, so a new record gives the XML writers and
        /// PDF cells a value even when its node was never loaded.
        /// </summary>
        private string _Description = "";
        /// <summary>
        /// The address object is created here and SetNodeValues fills its parts in place. A new
        /// record therefore starts with a blank address object rather than null, and PreSave and
        /// PostParseItem can compile it without a null check.
        /// </summary>
        private AddressBase _PayerAddress = new AddressBase();
        private string _PayerName = "";
        /// <summary>
        /// Kept apart from _PayerAddress: loaded and saved under its own element, and it is the
        /// text printed in the address row. Nothing in this class builds it from the address parts.
        /// </summary>
        private string _PayerAddressString = "";
        private string _PayerID = "";
        private string _RecipientID = "";
        /// <summary>
        /// Held in memory as plain text. Only CompileLocalXML encrypts it, and only SetNodeValues
        /// decrypts it.
        /// </summary>
        private string _AccountNumber = "";
        private string _DistributionCodes = "";
        private string _FirstYear = "";
        /// <summary>
        /// Money amounts start at 0 and are written with decimal.ToString(), so their stored text
        /// follows the current culture.
        /// </summary>
        private decimal _GrossDistribution;
        private decimal _TaxableAmount;
        /// <summary>
        /// The three flags start false, and any stored text other than exactly "Y" loads them back
        /// as false.
        /// </summary>
        private bool _isNotDetermined;
        private bool _isTotalDistribution;
        private decimal _CapitalGain;
        private decimal _FederalTax;
        private decimal _EmployeeContributions;
        private decimal _NetUnrealised;
        private bool _isIRSSepSimple;
        private decimal _OtherAmount;
        /// <summary>
        /// _OtherPercent and _PercentTotal start at 0 on a new record, but a node that fails to
        /// parse loads them as 100, so a blank node and a missing node give different values.
        /// </summary>
        private decimal _OtherPercent;
        private decimal _PercentTotal;
        private decimal _TotalEmployeeContributions;
        private decimal _AmountIRR;
        private decimal _StateTax;
        private decimal _LocalTax;
        /// <summary>
        /// Starts at 100, and an unreadable Ownership node also loads as 100, so the initialiser
        /// and the load fallback agree.
        /// </summary>
        private decimal _Ownership = 100M;
        /// <summary>
        /// The three tables start empty with no columns and can be replaced whole through their
        /// properties.
        /// </summary>
        DataTable _StateTaxList = new DataTable();
        DataTable _LocalTaxList = new DataTable();
        DataTable _DistibutionCodeList = new DataTable();

        /// <summary>
        /// Each value setter compares before it assigns, so writing back an equal value leaves
        /// _isDirty as it was. Strings compare by content, so a separate but equal string also
        /// counts as unchanged.
        /// </summary>
        public string Description
        {
            get { return _Description; }
            set { if (value != _Description) { _Description = value; _isDirty = true; } }
        }

        public string PayerName
        {
            get{ return _PayerName; }
            set{ if (value != _PayerName) { _PayerName = value; _isDirty = true; }}
        }
        /// <summary>
        /// This setter has no comparison and marks the item dirty on every assignment, even with
        /// the same instance. Changes made to the parts of the existing address go around it and do
        /// not mark the item dirty.
        /// </summary>
        public AddressBase PayerAddress
        {
            get { return _PayerAddress; }
            set { _PayerAddress = value; _isDirty = true; }
        }
        /// <summary>
        /// Printed in the PDF address row as stored; it is independent of the parts held in
        /// PayerAddress.
        /// </summary>
        public string PayerAddressString
        {
            get{ return _PayerAddressString; }
            set{ if (value != _PayerAddressString) { _PayerAddressString = value; _isDirty = true; }}
        }

        public string PayerID
        {
            get{ return _PayerID; }
            set{ if (value != _PayerID) { _PayerID = value; _isDirty = true; }}
        }
        public string RecipientID
        {
            get{ return _RecipientID; }
            set{ if (value != _RecipientID) { _RecipientID = value; _isDirty = true; }}
        }
        public string AccountNumber
        {
            get{ return _AccountNumber; }
            set{ if (value != _AccountNumber) { _AccountNumber = value; _isDirty = true; }}
        }
        /// <summary>
        /// One free-text string, written and printed as is; the DistributionCodesList table is a
        /// separate member with its own setter.
        /// </summary>
        public string DistributionCodes
        {
            get{ return _DistributionCodes; }
            set{ if (value != _DistributionCodes) { _DistributionCodes = value; _isDirty = true; }}
        }
        public string FirstYear
        {
            get{ return _FirstYear; }
            set{ if (value != _FirstYear) { _FirstYear = value; _isDirty = true; }}
        }
        /// <summary>
        /// Set through this property, the flag reaches XML as "Y" or "N" in all three writers.
        /// </summary>
        public bool IsNotDetermined
        {
            get{ return _isNotDetermined; }
            set{ if (value != _isNotDetermined) { _isNotDetermined = value; _isDirty = true; }}
        }
        public bool IsTotalDistribution
        {
            get { return _isTotalDistribution; }
            set { if (value != _isTotalDistribution) { _isTotalDistribution = value; _isDirty = true; } }
        }
        /// <summary>
        /// The property name differs from its field, _isIRSSepSimple, which travels in XML under
        /// the IsIRSSepSimple element name.
        /// </summary>
        public bool IsIRRSepSimple
        {
            get { return _isIRSSepSimple; }
            set { if (value != _isIRSSepSimple) { _isIRSSepSimple = value; _isDirty = true; } }
        }
        public decimal GrossDistribution
        {
            get { return _GrossDistribution; }
            set { if (value != _GrossDistribution) { _GrossDistribution = value; _isDirty = true; } }
        }
        public decimal TaxableAmount
        {
            get { return _TaxableAmount; }
            set { if (value != _TaxableAmount) { _TaxableAmount = value; _isDirty = true; } }
        }
        public decimal CapitalGain
        {
            get { return _CapitalGain; }
            set { if (value != _CapitalGain) { _CapitalGain = value; _isDirty = true; } }
        }
        public decimal FederalTax
        {
            get { return _FederalTax; }
            set { if (value != _FederalTax) { _FederalTax = value; _isDirty = true; } }
        }
        public decimal EmployeeContributions
        {
            get { return _EmployeeContributions; }
            set { if (value != _EmployeeContributions) { _EmployeeContributions = value; _isDirty = true; } }
        }
        public decimal NetUnrealised
        {
            get { return _NetUnrealised; }
            set { if (value != _NetUnrealised) { _NetUnrealised = value; _isDirty = true; } }
        }
        public decimal OtherAmount
        {
            get { return _OtherAmount; }
            set { if (value != _OtherAmount) { _OtherAmount = value; _isDirty = true; } }
        }
        /// <summary>
        /// Printed with four decimals; a load that cannot parse the node sets it to 100 rather than
        /// 0.
        /// </summary>
        public decimal OtherPercent
        {
            get { return _OtherPercent; }
            set { if (value != _OtherPercent) { _OtherPercent = value; _isDirty = true; } }
        }
        public decimal PercentTotal
        {
            get { return _PercentTotal; }
            set { if (value != _PercentTotal) { _PercentTotal = value; _isDirty = true; } }
        }
        public decimal TotalEmployeeContributions
        {
            get { return _TotalEmployeeContributions; }
            set { if (value != _TotalEmployeeContributions) { _TotalEmployeeContributions = value; _isDirty = true; } }
        }
        public decimal AmountIRR
        {
            get { return _AmountIRR; }
            set { if (value != _AmountIRR) { _AmountIRR = value; _isDirty = true; } }
        }
        /// <summary>
        /// StateTaxTotal and LocalTaxTotal are backed by _StateTax and _LocalTax, which load and
        /// save under the StateTax and LocalTax element names.
        /// </summary>
        public decimal StateTaxTotal
        {
            get { return _StateTax; }
            set { if (value != _StateTax) { _StateTax = value; _isDirty = true; } }
        }
        public decimal LocalTaxTotal
        {
            get { return _LocalTax; }
            set { if (value != _LocalTax) { _LocalTax = value; _isDirty = true; } }
        }
        /// <summary>
        /// Uses the same compare-then-mark pattern. It is read from the Ownership node with a
        /// fallback of 100.
        /// </summary>
        public decimal Ownership
        {
            get { return _Ownership; }
            set { if (value != _Ownership) { _Ownership = value; _isDirty = true; } }
        }
        /// <summary>
        /// The table setters swap the reference without touching _isDirty, so replacing a table
        /// alone does not mark the item changed.
        /// </summary>
        public DataTable StateTaxList
        {
            get { return _StateTaxList; }
            set { _StateTaxList = value; }
        }
        public DataTable LocalTaxList
        {
            get { return _LocalTaxList; }
            set { _LocalTaxList = value; }
        }
        public DataTable DistributionCodesList
        {
            get { return _DistibutionCodeList; }
            set { _DistibutionCodeList = value; }
        }

        /// <summary>
        /// Each constructor sets the workpaper type only after the base constructor has run.
        /// SetDisplayKey later uses that type name as the fallback display name.
        /// </summary>
        public DistributionsPensionsUS()
            : base()
        {
            base._WorkpaperType = "DistributionsPensionsUS";
        }
        /// <summary>
        /// Passes the profile to the base constructor, then sets the same workpaper type as the
        /// other overloads.
        /// </summary>
        public DistributionsPensionsUS(string strProfile)
            : base(strProfile)
        {
            base._WorkpaperType = "DistributionsPensionsUS";
        }
        /// <summary>
        /// Passes both the profile and the display name to the base. A non-empty display name given
        /// here survives SetDisplayKey unchanged.
        /// </summary>
        public DistributionsPensionsUS(string strProfile, string _DisplayName)
            : base(strProfile, _DisplayName)
        {
            base._WorkpaperType = "DistributionsPensionsUS";
        }
        /// <summary>
        /// Defers entirely to the base implementation and adds no step of its own.
        /// </summary>
        protected override void DoPrerequisites()
        {
            base.DoPrerequisites();
        }
        /// <summary>
        /// Runs the base pre-save step first, then CompileAddress on the payer address, so whatever
        /// CompileAddress derives from the parts is current before the save goes on.
        /// </summary>
        protected override void PreSave()
        {
            base.PreSave();
            DataHelper.CompileAddress(_PayerAddress);
        }
        /// <summary>
        /// Defers entirely to the base post-save step.
        /// </summary>
        protected override void PostSave()
        {
            base.PostSave();
        }
        /// <summary>
        /// Called once per XML node with its name and raw text. The switch stores the value in the
        /// matching field, and a field whose node never appears keeps its current value, for a new
        /// instance its initialiser. Because matching is by name, node order does not matter, and a
        /// repeated node simply overwrites the earlier value. Values are stored straight into
        /// fields, not through the properties, so loading never raises _isDirty.
        /// </summary>
        protected override void SetNodeValues(string strNodeName, string strNodeValue)
        {
            switch (strNodeName)
            {
                // Version and ProfileID go raw into base fields, without DecodeString.
                case "Version":
                    _VersionReceived = strNodeValue;
                    break;
                case "ProfileID":
                    _ProfileID = strNodeValue;
                    break;
                // Free-text values pass through DataHelper.DecodeString before they are stored.
                case "Description":
                    _Description = DataHelper.DecodeString(strNodeValue);
                    break;
                case "PayerName":
                    _PayerName = DataHelper.DecodeString(strNodeValue);
                    break;
                case "PayerID":
                    _PayerID = DataHelper.DecodeString(strNodeValue);
                    break;
                // Each address node writes one part into the existing _PayerAddress instance. The
                // parts are compiled together in PostParseItem, after every node has been applied.
                case "AddressType":
                    _PayerAddress.AddressType = DataHelper.DecodeString(strNodeValue);
                    break;
                case "AddressUnitApt":
                    _PayerAddress.AddressUnitApt = DataHelper.DecodeString(strNodeValue);
                    break;
                case "AddressStreet":
                    _PayerAddress.AddressStreet = DataHelper.DecodeString(strNodeValue);
                    break;
                case "AddressStreet2":
                    _PayerAddress.AddressStreet2 = DataHelper.DecodeString(strNodeValue);
                    break;
                case "AddressSuburb":
                    _PayerAddress.AddressSuburb = DataHelper.DecodeString(strNodeValue);
                    break;
                case "AddressPostcode":
                    _PayerAddress.AddressPostcode = DataHelper.DecodeString(strNodeValue);
                    break;
                case "AddressState":
                    _PayerAddress.AddressState = DataHelper.DecodeString(strNodeValue);
                    break;
                case "AddressCountry":
                    _PayerAddress.AddressCountry = DataHelper.DecodeString(strNodeValue);
                    break;
                case "PayerAddressString":
                    _PayerAddressString = DataHelper.DecodeString(strNodeValue);
                    break;
                case "RecipientID":
                    _RecipientID = DataHelper.DecodeString(strNodeValue);
                    break;
                // The stored account number is restored only when StoreAccountNumber on txc is
                // true; otherwise the field loads empty whatever the node holds.
                case "AccountNumber":
                    if (txc.StoreAccountNumber)
                    {
                        // Only text of exactly 24 characters goes to decryption. Any other length,
                        // including an empty node, loads as an empty account number.
                        if (strNodeValue.Length == 24)
                        {
                            try
                            {
                                // Uses the same arguments as the Encrypt call in CompileLocalXML,
                                // and the round trip depends on both sides matching. Validator
                                // must be at least 16 characters for both Substring calls to
                                // succeed; a shorter one throws here and is caught below.
                                _AccountNumber = TaxstarCrypto.Decrypt(strNodeValue, txc.Validator, txc.Validator.Substring(5, 10), "SHA1", 2, txc.Validator.Substring(0, 16), 256);
                            }
                            catch (Exception)
                            {
                                // Any exception from the decryption or the Substring calls leaves
                                // the account number empty instead of stopping the load of the
                                // other fields.
                                _AccountNumber = "";
                            }
                        }
                        else
                        {
                            _AccountNumber = "";
                        }
                    }
                    else
                    {
                        _AccountNumber = "";
                    }
                    break;
                // Amounts are parsed with Decimal.TryParse under the current culture. For example,
                // "1234.50" loads as 1234.50 where a point is the decimal separator, while empty
                // or unparsable text loads as 0.
                case "AmountIRR":
                    {
                        if (Decimal.TryParse(strNodeValue, out decimal AmountIRR))
                        {
                            _AmountIRR = AmountIRR;
                        }
                        else
                        {
                            _AmountIRR = 0;
                        }
                    }
                    break;
                case "CapitalGain":
                    {
                        if (Decimal.TryParse(strNodeValue, out decimal CapitalGain))
                        {
                            _CapitalGain = CapitalGain;
                        }
                        else
                        {
                            _CapitalGain = 0;
                        }
                    }
                    break;
                // Decoded like the other text fields; the codes are not checked or split here.
                case "DistributionCodes":
                    _DistributionCodes = DataHelper.DecodeString(strNodeValue);
                    break;
                case "EmployeeContributions":
                    {
                        if (Decimal.TryParse(strNodeValue, out decimal EmployeeContributions))
                        {
                            _EmployeeContributions = EmployeeContributions;
                        }
                        else
                        {
                            _EmployeeContributions = 0;
                        }
                    }
                    break;
                case "FederalTax":
                    {
                        if (Decimal.TryParse(strNodeValue, out decimal FederalTax))
                        {
                            _FederalTax = FederalTax;
                        }
                        else
                        {
                            _FederalTax = 0;
                        }
                    }
                    break;
                // Kept as decoded text, not parsed as a number, so any value is accepted and
                // printed as is.
                case "FirstYear":
                    _FirstYear = DataHelper.DecodeString(strNodeValue);
                    break;
                case "GrossDistribution":
                    {
                        if (Decimal.TryParse(strNodeValue, out decimal GrossDistribution))
                        {
                            _GrossDistribution = GrossDistribution;
                        }
                        else
                        {
                            _GrossDistribution = 0;
                        }
                    }
                    break;
                // Only the exact text "Y" gives true; "N", "y", "true", an empty node or anything
                // else gives false.
                case "IsIRSSepSimple":
                    {
                        _isIRSSepSimple = (strNodeValue == "Y");
                    }
                    break;
                case "IsNotDetermined":
                    {
                        _isNotDetermined = (strNodeValue == "Y");
                    }
                    break;
                case "IsTotalDistribution":
                    {
                        _isTotalDistribution = (strNodeValue == "Y");
                    }
                    break;
                case "LocalTax":
                    {
                        if (Decimal.TryParse(strNodeValue, out decimal LocalTax))
                        {
                            _LocalTax = LocalTax;
                        }
                        else
                        {
                            _LocalTax = 0;
                        }
                    }
                    break;
                case "NetUnrealised":
                    {
                        if (Decimal.TryParse(strNodeValue, out decimal NetUnrealised))
                        {
                            _NetUnrealised = NetUnrealised;
                        }
                        else
                        {
                            _NetUnrealised = 0;
                        }
                    }
                    break;
                case "OtherAmount":
                    {
                        if (Decimal.TryParse(strNodeValue, out decimal OtherAmount))
                        {
                            _OtherAmount = OtherAmount;
                        }
                        else
                        {
                            _OtherAmount = 0;
                        }
                    }
                    break;
                // Unlike the money amounts, OtherPercent falls back to 100 when its text does not
                // parse, so a blank node loads as 100 and prints as "100.0000".
                case "OtherPercent":
                    {
                        if (Decimal.TryParse(strNodeValue, out decimal OtherPercent))
                        {
                            _OtherPercent = OtherPercent;
                        }
                        else
                        {
                            _OtherPercent = 100;
                        }
                    }
                    break;
                // PercentTotal uses the same fallback of 100 as OtherPercent.
                case "PercentTotal":
                {
                    if (Decimal.TryParse(strNodeValue, out decimal PercentTotal))
                    {
                        _PercentTotal = PercentTotal;
                    }
                    else
                    {
                        _PercentTotal = 100;
                    }
                }
                break;
                case "StateTax":
                    {
                        if (Decimal.TryParse(strNodeValue, out decimal StateTax))
                        {
                            _StateTax = StateTax;
                        }
                        else
                        {
                            _StateTax = 0;
                        }
                    }
                    break;
                case "TaxableAmount":
                    {
                        if (Decimal.TryParse(strNodeValue, out decimal TaxableAmount))
                        {
                            _TaxableAmount = TaxableAmount;
                        }
                        else
                        {
                            _TaxableAmount = 0;
                        }
                    }
                    break;
                case "TotalEmployeeContributions":
                    {
                        if (Decimal.TryParse(strNodeValue, out decimal TotalEmployeeContributions))
                        {
                            _TotalEmployeeContributions = TotalEmployeeContributions;
                        }
                        else
                        {
                            // An unreadable TotalEmployeeContributions loads as 0, as the other
                            // money amounts do.
                            _TotalEmployeeContributions = 0;
                        }
                    }
                    break;
                // Falls back to 100, the same value as the field initialiser, so an unreadable
                // node leaves the value a new record would have.
                case "Ownership":
                    {
                        if (Decimal.TryParse(strNodeValue, out decimal Ownership))
                        {
                            _Ownership = Ownership;
                        }
                        else
                        {
                            _Ownership = 100;
                        }
                    }
                    break;
                // Created and Updated are decoded into base fields; of the writers in this class,
                // only ExportLocalXML writes them back.
                case "Created":
                    _Created = DataHelper.DecodeString(strNodeValue);
                    break;
                case "Updated":
                    _Updated = DataHelper.DecodeString(strNodeValue);
                    break;
                // Unknown node names are ignored, so extra elements in the XML cause no error.
                default:
                    break;
            }
        }

        /// <summary>
        /// Compiling here rather than in each address case lets CompileAddress see every address
        /// part that was loaded, whatever order the nodes came in.
        /// </summary>
        protected override void PostParseItem()
        {
            base.PostParseItem();
            DataHelper.CompileAddress(_PayerAddress);
        }
        /// <summary>
        /// Writes the item's elements without a wrapping element. The account number goes out
        /// exactly as held in memory, with no StoreAccountNumber check and no encryption. The
        /// element order is the same as in CompileLocalXML and ExportLocalXML.
        /// </summary>
        protected override void WriteXML(XmlTextWriter xwriter)
        {
            try
            {
                xwriter.WriteElementString("Description", _Description);
                xwriter.WriteElementString("AccountNumber", _AccountNumber);
                // decimal.ToString() follows the current culture: 1234.5 writes as "1234.5" under
                // a point-decimal culture and "1234,5" under a comma-decimal one. The
                // culture-sensitive TryParse on load reads it back correctly when both run under
                // the same culture.
                xwriter.WriteElementString("AmountIRR", _AmountIRR.ToString());
                xwriter.WriteElementString("CapitalGain", _CapitalGain.ToString());
                xwriter.WriteElementString("DistributionCodes", _DistributionCodes);
                xwriter.WriteElementString("EmployeeContributions", _EmployeeContributions.ToString());
                xwriter.WriteElementString("FederalTax", _FederalTax.ToString());
                xwriter.WriteElementString("FirstYear", _FirstYear);
                xwriter.WriteElementString("GrossDistribution", _GrossDistribution.ToString());
                // Each flag becomes "Y" or "N", the two forms SetNodeValues maps back to true and
                // false.
                if (_isIRSSepSimple)
                {
                    xwriter.WriteElementString("IsIRSSepSimple", "Y");
                }
                else
                {
                    xwriter.WriteElementString("IsIRSSepSimple", "N");
                }
                if (_isNotDetermined)
                {
                    xwriter.WriteElementString("IsNotDetermined", "Y");
                }
                else
                {
                    xwriter.WriteElementString("IsNotDetermined", "N");
                }
                if (_isTotalDistribution)
                {
                    xwriter.WriteElementString("IsTotalDistribution", "Y");
                }
                else
                {
                    xwriter.WriteElementString("IsTotalDistribution", "N");
                }
                
                xwriter.WriteElementString("LocalTax", _LocalTax.ToString());
                xwriter.WriteElementString("NetUnrealised", _NetUnrealised.ToString());
                xwriter.WriteElementString("OtherAmount", _OtherAmount.ToString());
                xwriter.WriteElementString("OtherPercent", _OtherPercent.ToString());
                // Address parts pass through EncodeString, the counterpart of the DecodeString
                // applied to them on load.
                xwriter.WriteElementString("PayerAddressString", _PayerAddressString);
                xwriter.WriteElementString("AddressType", DataHelper.EncodeString(_PayerAddress.AddressType));
                xwriter.WriteElementString("AddressUnitApt", DataHelper.EncodeString(_PayerAddress.AddressUnitApt));
                xwriter.WriteElementString("AddressStreet", DataHelper.EncodeString(_PayerAddress.AddressStreet));
                xwriter.WriteElementString("AddressStreet2", DataHelper.EncodeString(_PayerAddress.AddressStreet2));
                xwriter.WriteElementString("AddressSuburb", DataHelper.EncodeString(_PayerAddress.AddressSuburb));
                xwriter.WriteElementString("AddressPostcode", DataHelper.EncodeString(_PayerAddress.AddressPostcode));
                xwriter.WriteElementString("AddressState", DataHelper.EncodeString(_PayerAddress.AddressState));
                xwriter.WriteElementString("AddressCountry", DataHelper.EncodeString(_PayerAddress.AddressCountry));
                xwriter.WriteElementString("PayerID", _PayerID);
                xwriter.WriteElementString("PayerName", _PayerName);
                xwriter.WriteElementString("PercentTotal", _PercentTotal.ToString());
                // The same field also fills the recipient identification row in PrintToPdf.
                xwriter.WriteElementString("RecipientID", _RecipientID.ToString());
                xwriter.WriteElementString("StateTax", _StateTax.ToString());
                xwriter.WriteElementString("TaxableAmount", _TaxableAmount.ToString());
                xwriter.WriteElementString("TotalEmployeeContributions", _TotalEmployeeContributions.ToString());
            }
            catch (Exception e)
            {
                throw (new TXDataException(ErrorSeverity.High, e.Source, "DistributionsPensionsUS XML compile error", e.Message));
            }
        }
        /// <summary>
        /// Builds the stored form of the item and returns the same writer, so the caller can keep
        /// appending. It writes no start or end element, leaving the surrounding element to the
        /// caller, and differs from WriteXML only in how it writes the account number.
        /// </summary>
        protected override XmlWriter CompileLocalXML(XmlWriter xwriter)
        {

            try
            {
                xwriter.WriteElementString("Description", _Description);
                // With StoreAccountNumber set, the account number is encrypted with the same
                // arguments Decrypt uses on load. Since the loader decrypts only text of exactly
                // 24 characters, encrypted text of any other length would load back empty.
                if (txc.StoreAccountNumber)
                {
                    xwriter.WriteElementString("AccountNumber", TaxstarCrypto.Encrypt(_AccountNumber, txc.Validator, txc.Validator.Substring(5, 10), "SHA1", 2, txc.Validator.Substring(0, 16), 256));
                }
                else
                {
                    // Writes an empty element when storing is off. This also loads back as empty,
                    // because SetNodeValues clears the field whenever the flag is off or the text
                    // is not 24 characters.
                    xwriter.WriteElementString("AccountNumber", "");
                }
                xwriter.WriteElementString("AmountIRR", _AmountIRR.ToString());
                xwriter.WriteElementString("CapitalGain", _CapitalGain.ToString());
                xwriter.WriteElementString("DistributionCodes", _DistributionCodes);
                xwriter.WriteElementString("EmployeeContributions", _EmployeeContributions.ToString());
                xwriter.WriteElementString("FederalTax", _FederalTax.ToString());
                xwriter.WriteElementString("FirstYear", _FirstYear);
                xwriter.WriteElementString("GrossDistribution", _GrossDistribution.ToString());
                // Flags are written as "Y" or "N", as in WriteXML, keeping the stored form
                // readable by the same SetNodeValues cases.
                if (_isIRSSepSimple)
                {
                    xwriter.WriteElementString("IsIRSSepSimple", "Y");
                }
                else
                {
                    xwriter.WriteElementString("IsIRSSepSimple", "N");
                }
                if (_isNotDetermined)
                {
                    xwriter.WriteElementString("IsNotDetermined", "Y");
                }
                else
                {
                    xwriter.WriteElementString("IsNotDetermined", "N");
                }
                if (_isTotalDistribution)
                {
                    xwriter.WriteElementString("IsTotalDistribution", "Y");
                }
                else
                {
                    xwriter.WriteElementString("IsTotalDistribution", "N");
                }
                xwriter.WriteElementString("LocalTax", _LocalTax.ToString());
                xwriter.WriteElementString("NetUnrealised", _NetUnrealised.ToString());
                xwriter.WriteElementString("OtherAmount", _OtherAmount.ToString());
                xwriter.WriteElementString("OtherPercent", _OtherPercent.ToString());
                // Address string and parts are written in the same order and with the same
                // encoding as in WriteXML.
                xwriter.WriteElementString("PayerAddressString", _PayerAddressString);
                xwriter.WriteElementString("AddressType", DataHelper.EncodeString(_PayerAddress.AddressType));
                xwriter.WriteElementString("AddressUnitApt", DataHelper.EncodeString(_PayerAddress.AddressUnitApt));
                xwriter.WriteElementString("AddressStreet", DataHelper.EncodeString(_PayerAddress.AddressStreet));
                xwriter.WriteElementString("AddressStreet2", DataHelper.EncodeString(_PayerAddress.AddressStreet2));
                xwriter.WriteElementString("AddressSuburb", DataHelper.EncodeString(_PayerAddress.AddressSuburb));
                xwriter.WriteElementString("AddressPostcode", DataHelper.EncodeString(_PayerAddress.AddressPostcode));
                xwriter.WriteElementString("AddressState", DataHelper.EncodeString(_PayerAddress.AddressState));
                xwriter.WriteElementString("AddressCountry", DataHelper.EncodeString(_PayerAddress.AddressCountry));
                xwriter.WriteElementString("PayerID", _PayerID);
                xwriter.WriteElementString("PayerName", _PayerName);
                xwriter.WriteElementString("PercentTotal", _PercentTotal.ToString());
                xwriter.WriteElementString("RecipientID", _RecipientID.ToString());
                xwriter.WriteElementString("StateTax", _StateTax.ToString());
                xwriter.WriteElementString("TaxableAmount", _TaxableAmount.ToString());
                xwriter.WriteElementString("TotalEmployeeContributions", _TotalEmployeeContributions.ToString());
                // Returns the writer it was given; no state on the item changes while writing.
                return (xwriter);
            }
            catch (Exception e)
            {
                throw (new TXDataException(ErrorSeverity.High, e.Source, "DistributionPensionsUS XML compile error", e.Message));
            }
        }

        /// <summary>
        /// Writes a self-contained DistributionsPensionsUS element, unlike the other two writers,
        /// which leave the wrapper to their callers. It also adds an empty Item element and the
        /// Created and Updated stamps after the fields.
        /// </summary>
        public void ExportLocalXML(XmlTextWriter xwriter, bool _exportSensitive)
        {
            try
            {
                xwriter.WriteStartElement("DistributionsPensionsUS");
                xwriter.WriteElementString("Description", _Description);
                // _exportSensitive decides between the plain account number and the literal "[Not
                // exported]". That placeholder has 14 characters, so if it were read back through
                // SetNodeValues it would load as empty rather than reaching decryption.
                if (_exportSensitive)
                {
                    xwriter.WriteElementString("AccountNumber", _AccountNumber);
                }
                else
                {
                    xwriter.WriteElementString("AccountNumber", "[Not exported]");
                }
                xwriter.WriteElementString("AmountIRR", _AmountIRR.ToString());
                xwriter.WriteElementString("CapitalGain", _CapitalGain.ToString());
                xwriter.WriteElementString("DistributionCodes", _DistributionCodes);
                xwriter.WriteElementString("EmployeeContributions", _EmployeeContributions.ToString());
                xwriter.WriteElementString("FederalTax", _FederalTax.ToString());
                xwriter.WriteElementString("FirstYear", _FirstYear);
                xwriter.WriteElementString("GrossDistribution", _GrossDistribution.ToString());
                // Flags use the same Y/N letters as in the other two writers.
                if (_isIRSSepSimple)
                {
                    xwriter.WriteElementString("IsIRSSepSimple", "Y");
                }
                else
                {
                    xwriter.WriteElementString("IsIRSSepSimple", "N");
                }
                if (_isNotDetermined)
                {
                    xwriter.WriteElementString("IsNotDetermined", "Y");
                }
                else
                {
                    xwriter.WriteElementString("IsNotDetermined", "N");
                }
                if (_isTotalDistribution)
                {
                    xwriter.WriteElementString("IsTotalDistribution", "Y");
                }
                else
                {
                    xwriter.WriteElementString("IsTotalDistribution", "N");
                }
                xwriter.WriteElementString("LocalTax", _LocalTax.ToString());
                xwriter.WriteElementString("NetUnrealised", _NetUnrealised.ToString());
                xwriter.WriteElementString("OtherAmount", _OtherAmount.ToString());
                xwriter.WriteElementString("OtherPercent", _OtherPercent.ToString());
                xwriter.WriteElementString("PayerAddressString", _PayerAddressString);
                // Address parts are encoded here too, so all three writers agree on the address
                // format.
                xwriter.WriteElementString("AddressType", DataHelper.EncodeString(_PayerAddress.AddressType));
                xwriter.WriteElementString("AddressUnitApt", DataHelper.EncodeString(_PayerAddress.AddressUnitApt));
                xwriter.WriteElementString("AddressStreet", DataHelper.EncodeString(_PayerAddress.AddressStreet));
                xwriter.WriteElementString("AddressStreet2", DataHelper.EncodeString(_PayerAddress.AddressStreet2));
                xwriter.WriteElementString("AddressSuburb", DataHelper.EncodeString(_PayerAddress.AddressSuburb));
                xwriter.WriteElementString("AddressPostcode", DataHelper.EncodeString(_PayerAddress.AddressPostcode));
                xwriter.WriteElementString("AddressState", DataHelper.EncodeString(_PayerAddress.AddressState));
                xwriter.WriteElementString("AddressCountry", DataHelper.EncodeString(_PayerAddress.AddressCountry));
                xwriter.WriteElementString("PayerID", _PayerID);
                xwriter.WriteElementString("PayerName", _PayerName);
                xwriter.WriteElementString("PercentTotal", _PercentTotal.ToString());
                xwriter.WriteElementString("RecipientID", _RecipientID.ToString());
                xwriter.WriteElementString("StateTax", _StateTax.ToString());
                xwriter.WriteElementString("TaxableAmount", _TaxableAmount.ToString());
                xwriter.WriteElementString("TotalEmployeeContributions", _TotalEmployeeContributions.ToString());
                // Opens and closes an Item element with no content between the fields and the
                // timestamps.
                xwriter.WriteStartElement("Item");
                xwriter.WriteEndElement();
                // The timestamps come from the base fields set when Created and Updated nodes were
                // loaded, or from the base's own defaults otherwise.
                xwriter.WriteElementString("Created", _Created);
                xwriter.WriteElementString("Updated", _Updated);
                // Closes the DistributionsPensionsUS element opened at the start. An exception
                // before this point leaves the element open in the writer when the TXDataException
                // is thrown.
                xwriter.WriteEndElement();
            }
            catch (Exception e)
            {
                throw (new TXDataException(ErrorSeverity.High, e.Source, "DistributionPensionsUS XML compile error", e.Message));
            }
        }

        /// <summary>
        /// Falls back to the workpaper type name only when the display name is exactly empty. A
        /// null display name, or one given to the two-argument constructor, is left as it is.
        /// </summary>
        protected override void SetDisplayKey()
        {
            if (_DisplayName == "")
            {
                _DisplayName = _WorkpaperType;
            }
        }

        public void TX15Import(XmlReader xr)
        {

        }


        /// <summary>
        /// Adds one table to the given section and fills it with label/value rows, in the box order
        /// shown by the labels, from the in-memory fields. It reads only those fields and
        /// PDFSetStyles, and changes nothing on the item, so it can be called at any point after
        /// loading.
        /// </summary>
        public void PrintToPdf(MigraDoc.DocumentObjectModel.Section sectEmp)
        {
            // The table is created through the section, which places it in the section at once;
            // rows added later still belong to it.
            MigraDoc.DocumentObjectModel.Tables.Table table1 = sectEmp.AddTable();
            table1.Style = "Table";
            table1.Borders.Color = PDFSetStyles.TableBorder;
            // Inner borders are 0.25 points wide, with thicker 0.5-point outer left and right
            // edges. LeftIndent 0 starts the rows at the section margin.
            table1.Borders.Width = 0.25;
            table1.Borders.Left.Width = 0.5;
            table1.Borders.Right.Width = 0.5;
            table1.Rows.LeftIndent = 0;
            // Two columns of 15cm and 7cm. Their right alignment is only a default, because every
            // row sets its own alignment per cell.
            MigraDoc.DocumentObjectModel.Tables.Column colEmp1 = table1.AddColumn("15cm");
            colEmp1.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
            colEmp1 = table1.AddColumn("7cm");
            colEmp1.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
            // Each row repeats the same layout: both cells shaded grey, the label left-aligned and
            // centred vertically in the first cell, the value in the second cell.
            MigraDoc.DocumentObjectModel.Tables.Row PayerBlock = table1.AddRow();
            PayerBlock.TopPadding = 1.5;
            PayerBlock.Format.Font.Size = 10;
            PayerBlock.Format.Font.Bold = false;
            PayerBlock.Cells[0].Shading.Color = PDFSetStyles.TableGray;
            PayerBlock.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
            PayerBlock.Cells[0].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
            PayerBlock.Cells[0].AddParagraph("Payer's name:");
            // Name and address values are left-aligned; the identifier, amount and flag rows below
            // right-align their values.
            PayerBlock.Cells[1].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
            PayerBlock.Cells[1].Shading.Color = PDFSetStyles.TableGray;
            PayerBlock.Cells[1].AddParagraph(_PayerName);

            PayerBlock = table1.AddRow();
            PayerBlock.TopPadding = 1.5;
            PayerBlock.Format.Font.Size = 10;
            PayerBlock.Format.Font.Bold = false;
            PayerBlock.Cells[0].Shading.Color = PDFSetStyles.TableGray;
            PayerBlock.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
            PayerBlock.Cells[0].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
            PayerBlock.Cells[0].AddParagraph("Payer's address:");
            PayerBlock.Cells[1].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
            PayerBlock.Cells[1].Shading.Color = PDFSetStyles.TableGray;
            PayerBlock.Cells[1].AddParagraph(_PayerAddressString);

            PayerBlock = table1.AddRow();
            PayerBlock.TopPadding = 1.5;
            PayerBlock.Format.Font.Size = 10;
            PayerBlock.Format.Font.Bold = false;
            PayerBlock.Cells[0].Shading.Color = PDFSetStyles.TableGray;
            PayerBlock.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
            PayerBlock.Cells[0].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
            PayerBlock.Cells[0].AddParagraph("Payer's federal identification number:");
            PayerBlock.Cells[1].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
            PayerBlock.Cells[1].Shading.Color = PDFSetStyles.TableGray;
            PayerBlock.Cells[1].AddParagraph(_PayerID);

            PayerBlock = table1.AddRow();
            PayerBlock.TopPadding = 1.5;
            PayerBlock.Format.Font.Size = 10;
            PayerBlock.Format.Font.Bold = false;
            PayerBlock.Cells[0].Shading.Color = PDFSetStyles.TableGray;
            PayerBlock.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
            PayerBlock.Cells[0].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
            PayerBlock.Cells[0].AddParagraph("Recipient's identification number:");
            PayerBlock.Cells[1].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
            PayerBlock.Cells[1].Shading.Color = PDFSetStyles.TableGray;
            PayerBlock.Cells[1].AddParagraph(_RecipientID);

            PayerBlock = table1.AddRow();
            PayerBlock.TopPadding = 1.5;
            PayerBlock.Format.Font.Size = 10;
            PayerBlock.Format.Font.Bold = false;
            PayerBlock.Cells[0].Shading.Color = PDFSetStyles.TableGray;
            PayerBlock.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
            PayerBlock.Cells[0].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
            PayerBlock.Cells[0].AddParagraph("Account Number");
            PayerBlock.Cells[1].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
            PayerBlock.Cells[1].Shading.Color = PDFSetStyles.TableGray;
            // Prints the account number as held in memory, which after a load with
            // StoreAccountNumber set is the decrypted text, and empty otherwise.
            PayerBlock.Cells[1].AddParagraph(_AccountNumber);

            PayerBlock = table1.AddRow();
            PayerBlock.TopPadding = 1.5;
            PayerBlock.Format.Font.Size = 10;
            PayerBlock.Format.Font.Bold = false;
            PayerBlock.Cells[0].Shading.Color = PDFSetStyles.TableGray;
            PayerBlock.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
            PayerBlock.Cells[0].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
            PayerBlock.Cells[0].AddParagraph("1 Gross distribution:");
            PayerBlock.Cells[1].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
            PayerBlock.Cells[1].Shading.Color = PDFSetStyles.TableGray;
            // N2 gives grouped thousands and two decimals under the current culture: 1234.5 prints
            // as "1,234.50" under an English culture.
            PayerBlock.Cells[1].AddParagraph(_GrossDistribution.ToString("N2"));

            PayerBlock = table1.AddRow();
            PayerBlock.TopPadding = 1.5;
            PayerBlock.Format.Font.Size = 10;
            PayerBlock.Format.Font.Bold = false;
            PayerBlock.Cells[0].Shading.Color = PDFSetStyles.TableGray;
            PayerBlock.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
            PayerBlock.Cells[0].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
            PayerBlock.Cells[0].AddParagraph("2a Taxable amount:");
            PayerBlock.Cells[1].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
            PayerBlock.Cells[1].Shading.Color = PDFSetStyles.TableGray;
            PayerBlock.Cells[1].AddParagraph(_TaxableAmount.ToString("N2"));

            PayerBlock = table1.AddRow();
            PayerBlock.TopPadding = 1.5;
            PayerBlock.Format.Font.Size = 10;
            PayerBlock.Format.Font.Bold = false;
            PayerBlock.Cells[0].Shading.Color = PDFSetStyles.TableGray;
            PayerBlock.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
            PayerBlock.Cells[0].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
            PayerBlock.Cells[0].AddParagraph("2b Taxable amount not determined:");
            PayerBlock.Cells[1].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
            PayerBlock.Cells[1].Shading.Color = PDFSetStyles.TableGray;
            // Flags print as "Y" or "N", the same letters the XML uses.
            if (_isNotDetermined)
            {
                PayerBlock.Cells[1].AddParagraph("Y");
            }
            else
            {
                PayerBlock.Cells[1].AddParagraph("N");
            }

            PayerBlock = table1.AddRow();
            PayerBlock.TopPadding = 1.5;
            PayerBlock.Format.Font.Size = 10;
            PayerBlock.Format.Font.Bold = false;
            PayerBlock.Cells[0].Shading.Color = PDFSetStyles.TableGray;
            PayerBlock.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
            PayerBlock.Cells[0].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
            PayerBlock.Cells[0].AddParagraph("2b Total distribution:");
            PayerBlock.Cells[1].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
            PayerBlock.Cells[1].Shading.Color = PDFSetStyles.TableGray;
            if (_isTotalDistribution)
            {
                PayerBlock.Cells[1].AddParagraph("Y");
            }
            else
            {
                PayerBlock.Cells[1].AddParagraph("N");
            }

            PayerBlock = table1.AddRow();
            PayerBlock.TopPadding = 1.5;
            PayerBlock.Format.Font.Size = 10;
            PayerBlock.Format.Font.Bold = false;
            PayerBlock.Cells[0].Shading.Color = PDFSetStyles.TableGray;
            PayerBlock.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
            PayerBlock.Cells[0].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
            PayerBlock.Cells[0].AddParagraph("3 Capital gain (included in 2a):");
            PayerBlock.Cells[1].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
            PayerBlock.Cells[1].Shading.Color = PDFSetStyles.TableGray;
            PayerBlock.Cells[1].AddParagraph(_CapitalGain.ToString("N2"));

            PayerBlock = table1.AddRow();
            PayerBlock.TopPadding = 1.5;
            PayerBlock.Format.Font.Size = 10;
            PayerBlock.Format.Font.Bold = false;
            PayerBlock.Cells[0].Shading.Color = PDFSetStyles.TableGray;
            PayerBlock.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
            PayerBlock.Cells[0].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
            PayerBlock.Cells[0].AddParagraph("4 Federal income tax withheld:");
            PayerBlock.Cells[1].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
            PayerBlock.Cells[1].Shading.Color = PDFSetStyles.TableGray;
            PayerBlock.Cells[1].AddParagraph(_FederalTax.ToString("N2"));

            PayerBlock = table1.AddRow();
            PayerBlock.TopPadding = 1.5;
            PayerBlock.Format.Font.Size = 10;
            PayerBlock.Format.Font.Bold = false;
            PayerBlock.Cells[0].Shading.Color = PDFSetStyles.TableGray;
            PayerBlock.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
            PayerBlock.Cells[0].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
            PayerBlock.Cells[0].AddParagraph("5 Employee contributions/Designated ROTH contributions or insurance premiums:");
            PayerBlock.Cells[1].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
            PayerBlock.Cells[1].Shading.Color = PDFSetStyles.TableGray;
            PayerBlock.Cells[1].AddParagraph(_EmployeeContributions.ToString("N2"));

            PayerBlock = table1.AddRow();
            PayerBlock.TopPadding = 1.5;
            PayerBlock.Format.Font.Size = 10;
            PayerBlock.Format.Font.Bold = false;
            PayerBlock.Cells[0].Shading.Color = PDFSetStyles.TableGray;
            PayerBlock.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
            PayerBlock.Cells[0].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
            PayerBlock.Cells[0].AddParagraph("6 Net unrealized appreciation in employer's securities:");
            PayerBlock.Cells[1].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
            PayerBlock.Cells[1].Shading.Color = PDFSetStyles.TableGray;
            PayerBlock.Cells[1].AddParagraph(_NetUnrealised.ToString("N2"));

            PayerBlock = table1.AddRow();
            PayerBlock.TopPadding = 1.5;
            PayerBlock.Format.Font.Size = 10;
            PayerBlock.Format.Font.Bold = false;
            PayerBlock.Cells[0].Shading.Color = PDFSetStyles.TableGray;
            PayerBlock.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
            PayerBlock.Cells[0].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
            PayerBlock.Cells[0].AddParagraph("7 Distribution codes:");
            PayerBlock.Cells[1].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
            PayerBlock.Cells[1].Shading.Color = PDFSetStyles.TableGray;
            // The codes string is printed as one value, exactly as stored.
            PayerBlock.Cells[1].AddParagraph(_DistributionCodes);

            PayerBlock = table1.AddRow();
            PayerBlock.TopPadding = 1.5;
            PayerBlock.Format.Font.Size = 10;
            PayerBlock.Format.Font.Bold = false;
            PayerBlock.Cells[0].Shading.Color = PDFSetStyles.TableGray;
            PayerBlock.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
            PayerBlock.Cells[0].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
            PayerBlock.Cells[0].AddParagraph("IRA/SEP/SIMPLE:");
            PayerBlock.Cells[1].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
            PayerBlock.Cells[1].Shading.Color = PDFSetStyles.TableGray;
            if (_isIRSSepSimple)
            {
                PayerBlock.Cells[1].AddParagraph("Y");
            }
            else
            {
                PayerBlock.Cells[1].AddParagraph("N");
            }

            PayerBlock = table1.AddRow();
            PayerBlock.TopPadding = 1.5;
            PayerBlock.Format.Font.Size = 10;
            PayerBlock.Format.Font.Bold = false;
            PayerBlock.Cells[0].Shading.Color = PDFSetStyles.TableGray;
            PayerBlock.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
            PayerBlock.Cells[0].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
            PayerBlock.Cells[0].AddParagraph("8 Other (amount):");
            PayerBlock.Cells[1].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
            PayerBlock.Cells[1].Shading.Color = PDFSetStyles.TableGray;
            PayerBlock.Cells[1].AddParagraph(_OtherAmount.ToString("N2"));

            PayerBlock = table1.AddRow();
            PayerBlock.TopPadding = 1.5;
            PayerBlock.Format.Font.Size = 10;
            PayerBlock.Format.Font.Bold = false;
            PayerBlock.Cells[0].Shading.Color = PDFSetStyles.TableGray;
            PayerBlock.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
            PayerBlock.Cells[0].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
            PayerBlock.Cells[0].AddParagraph("8 Other (percent):");
            PayerBlock.Cells[1].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
            PayerBlock.Cells[1].Shading.Color = PDFSetStyles.TableGray;
            // N4 shows four decimals, so the load fallback of 100 prints as "100.0000" and 12.5 as
            // "12.5000".
            PayerBlock.Cells[1].AddParagraph(_OtherPercent.ToString("N4"));

            PayerBlock = table1.AddRow();
            PayerBlock.TopPadding = 1.5;
            PayerBlock.Format.Font.Size = 10;
            PayerBlock.Format.Font.Bold = false;
            PayerBlock.Cells[0].Shading.Color = PDFSetStyles.TableGray;
            PayerBlock.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
            PayerBlock.Cells[0].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
            PayerBlock.Cells[0].AddParagraph("9a Your percentage of total distribution:");
            PayerBlock.Cells[1].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
            PayerBlock.Cells[1].Shading.Color = PDFSetStyles.TableGray;
            // Printed with four decimals like OtherPercent. A blank node on load gives 100 here,
            // while a new record shows "0.0000".
            PayerBlock.Cells[1].AddParagraph(_PercentTotal.ToString("N4"));

            PayerBlock = table1.AddRow();
            PayerBlock.TopPadding = 1.5;
            PayerBlock.Format.Font.Size = 10;
            PayerBlock.Format.Font.Bold = false;
            PayerBlock.Cells[0].Shading.Color = PDFSetStyles.TableGray;
            PayerBlock.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
            PayerBlock.Cells[0].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
            PayerBlock.Cells[0].AddParagraph("9b Total employee contributions:");
            PayerBlock.Cells[1].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
            PayerBlock.Cells[1].Shading.Color = PDFSetStyles.TableGray;
            PayerBlock.Cells[1].AddParagraph(_TotalEmployeeContributions.ToString("N2"));

            PayerBlock = table1.AddRow();
            PayerBlock.TopPadding = 1.5;
            PayerBlock.Format.Font.Size = 10;
            PayerBlock.Format.Font.Bold = false;
            PayerBlock.Cells[0].Shading.Color = PDFSetStyles.TableGray;
            PayerBlock.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
            PayerBlock.Cells[0].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
            PayerBlock.Cells[0].AddParagraph("10 Amount allocable to IRR within 5 years:");
            PayerBlock.Cells[1].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
            PayerBlock.Cells[1].Shading.Color = PDFSetStyles.TableGray;
            // Printed with N2 like the other money amounts.
            PayerBlock.Cells[1].AddParagraph(_AmountIRR.ToString("N2"));

            PayerBlock = table1.AddRow();
            PayerBlock.TopPadding = 1.5;
            PayerBlock.Format.Font.Size = 10;
            PayerBlock.Format.Font.Bold = false;
            PayerBlock.Cells[0].Shading.Color = PDFSetStyles.TableGray;
            PayerBlock.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
            PayerBlock.Cells[0].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
            PayerBlock.Cells[0].AddParagraph("11 1st year of desig. Roth contrib.:");
            PayerBlock.Cells[1].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
            PayerBlock.Cells[1].Shading.Color = PDFSetStyles.TableGray;
            // Free text, printed exactly as stored with no formatting.
            PayerBlock.Cells[1].AddParagraph(_FirstYear);


            // This empty paragraph goes into the section, not the table. The table is already
            // placed in the section, so the paragraph lands after the whole table, while the State
            // and Local rows below still join the table.
            sectEmp.AddParagraph("");
            // State and Local are bold rows whose value cells hold an empty paragraph. They are
            // the only bold rows in the table.
            PayerBlock = table1.AddRow();
            PayerBlock.TopPadding = 1.5;
            PayerBlock.Format.Font.Size = 10;
            PayerBlock.Format.Font.Bold = true;
            PayerBlock.Cells[0].Shading.Color = PDFSetStyles.TableGray;
            PayerBlock.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
            PayerBlock.Cells[0].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
            PayerBlock.Cells[0].AddParagraph("State");
            PayerBlock.Cells[1].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
            PayerBlock.Cells[1].Shading.Color = PDFSetStyles.TableGray;
            PayerBlock.Cells[1].AddParagraph("");

            PayerBlock = table1.AddRow();
            PayerBlock.TopPadding = 1.5;
            PayerBlock.Format.Font.Size = 10;
            PayerBlock.Format.Font.Bold = true;
            PayerBlock.Cells[0].Shading.Color = PDFSetStyles.TableGray;
            PayerBlock.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
            PayerBlock.Cells[0].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
            PayerBlock.Cells[0].AddParagraph("Local");
            PayerBlock.Cells[1].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
            PayerBlock.Cells[1].Shading.Color = PDFSetStyles.TableGray;
            PayerBlock.Cells[1].AddParagraph("");
        }
    }
}
