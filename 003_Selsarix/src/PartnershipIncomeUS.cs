/*
 * Holds one partner's US Schedule K-1 figures for a profile item. The single amounts live in
 * decimal fields, and the nine coded-item boxes each live in an IncomeLossDetail. Loading runs the
 * base GetData and then each detail's GetData. Saving goes through the base hooks: PreSave copies
 * this item's display name onto every detail, and PostSave writes the details. The string overload
 * of SetNodeValues reads the amounts, and the XmlNode overload sends each imported ItemRow to the
 * detail whose DetailType matches its ListType. ExportLocalXML writes the same shape back out, and
 * PrintToPdf renders the boxes as a two-column table.
 */
using System;
using System.Data;
using System.Xml;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;

namespace Selsarix
{
    /// <summary>
    /// US partnership income from Schedule K-1: the single-amount boxes and the box totals are
    /// held here, and the boxes made of coded items (other income, deductions, credits and so on)
    /// each keep their rows in an IncomeLossDetail of their own. A detail is stored under this
    /// item's display name with its list type as workpaper type, and its rows are saved as
    /// transactions by SaveTransactions, which Save also runs.
    /// </summary>
    class PartnershipIncomeUS : ItemBase
    {
        #region Variables

        /// <summary>
        /// One field per single-amount box. Each starts at 0, and WriteAmounts writes it under an
        /// XML element named like the field without its underscore, which the string SetNodeValues
        /// reads back.
        /// </summary>
        private decimal _OrdinaryBusinessIncome;
        private decimal _NetRentalRealEstate;
        private decimal _NetRentalOther;
        private decimal _GuaranteedPayments;
        private decimal _InterestIncome;
        private decimal _OrdinaryDividends;
        private decimal _QualifiedDividends;
        private decimal _Royalties;
        private decimal _NetShortTermCapitalGain;
        private decimal _NetLongTermCapitalGain;
        private decimal _Collectibles;
        private decimal _UnrecapturedSection1250Gain;
        private decimal _Section179Deduction;
        /// <summary>
        /// Stored box totals for the coded lists. In this class they change only through their
        /// properties or the XML. Nothing here recomputes them from the list rows, and PrintToPdf
        /// sums the rows with ListTotal instead of using them.
        /// </summary>
        private decimal _TotalOtherIncome;
        private decimal _TotalOtherDeductions;
        private decimal _TotalSelfEmployedEarnings;
        private decimal _TotalCredits;
        private decimal _TotalForeignTransactions;
        private decimal _TotalAMTItems;
        private decimal _TotalDistributions;
        private decimal _TotalOtherInformation;
        /// <summary>
        /// Ownership starts at 100, like the partnership details it is copied from.
        /// </summary>
        private decimal _Ownership = 100M;

        /// <summary>
        /// Created once in the constructor and never reassigned in this class. The list properties
        /// and Details dereference these fields directly.
        /// </summary>
        private IncomeLossDetail _OtherIncome;
        private IncomeLossDetail _OtherDeductions;
        private IncomeLossDetail _SelfEmployedEarnings;
        private IncomeLossDetail _Credits;
        private IncomeLossDetail _ForeignTransactions;
        private IncomeLossDetail _AMTItems;
        private IncomeLossDetail _TaxExempt;
        private IncomeLossDetail _Distributions;
        private IncomeLossDetail _OtherInformation;

        #endregion

        #region Properties

        /// <summary>
        /// Setters mark the item dirty only when the value actually changes.
        /// </summary>
        public decimal OrdinaryBusinessIncome
        {
            get { return _OrdinaryBusinessIncome; }
            set
            {
                // Decimal equality ignores scale, so setting 1.00 over a stored 1.0 counts as no
                // change and leaves the item clean.
                if (value != _OrdinaryBusinessIncome)
                {
                    _OrdinaryBusinessIncome = value;
                    _isDirty = true;
                }
            }
        }

        public decimal NetRentalRealEstate
        {
            get { return _NetRentalRealEstate; }
            set
            {
                if (value != _NetRentalRealEstate)
                {
                    _NetRentalRealEstate = value;
                    _isDirty = true;
                }
            }
        }

        public decimal NetRentalOther
        {
            get { return _NetRentalOther; }
            set
            {
                if (value != _NetRentalOther)
                {
                    _NetRentalOther = value;
                    _isDirty = true;
                }
            }
        }

        public decimal GuaranteedPayments
        {
            get { return _GuaranteedPayments; }
            set
            {
                if (value != _GuaranteedPayments)
                {
                    _GuaranteedPayments = value;
                    _isDirty = true;
                }
            }
        }

        public decimal InterestIncome
        {
            get { return _InterestIncome; }
            set
            {
                if (value != _InterestIncome)
                {
                    _InterestIncome = value;
                    _isDirty = true;
                }
            }
        }

        public decimal OrdinaryDividends
        {
            get { return _OrdinaryDividends; }
            set
            {
                if (value != _OrdinaryDividends)
                {
                    _OrdinaryDividends = value;
                    _isDirty = true;
                }
            }
        }

        /// <summary>
        /// Kept as a separate amount; nothing in this class checks it against OrdinaryDividends.
        /// </summary>
        public decimal QualifiedDividends
        {
            get { return _QualifiedDividends; }
            set
            {
                if (value != _QualifiedDividends)
                {
                    _QualifiedDividends = value;
                    _isDirty = true;
                }
            }
        }

        public decimal Royalties
        {
            get { return _Royalties; }
            set
            {
                if (value != _Royalties)
                {
                    _Royalties = value;
                    _isDirty = true;
                }
            }
        }

        public decimal NetShortTermCapitalGain
        {
            get { return _NetShortTermCapitalGain; }
            set
            {
                if (value != _NetShortTermCapitalGain)
                {
                    _NetShortTermCapitalGain = value;
                    _isDirty = true;
                }
            }
        }

        public decimal NetLongTermCapitalGain
        {
            get { return _NetLongTermCapitalGain; }
            set
            {
                if (value != _NetLongTermCapitalGain)
                {
                    _NetLongTermCapitalGain = value;
                    _isDirty = true;
                }
            }
        }

        public decimal Collectibles
        {
            get { return _Collectibles; }
            set
            {
                if (value != _Collectibles)
                {
                    _Collectibles = value;
                    _isDirty = true;
                }
            }
        }

        public decimal UnrecapturedSection1250Gain
        {
            get { return _UnrecapturedSection1250Gain; }
            set
            {
                if (value != _UnrecapturedSection1250Gain)
                {
                    _UnrecapturedSection1250Gain = value;
                    _isDirty = true;
                }
            }
        }

        public decimal Section179Deduction
        {
            get { return _Section179Deduction; }
            set
            {
                if (value != _Section179Deduction)
                {
                    _Section179Deduction = value;
                    _isDirty = true;
                }
            }
        }

        public decimal TotalOtherIncome
        {
            get { return _TotalOtherIncome; }
            set
            {
                if (value != _TotalOtherIncome)
                {
                    _TotalOtherIncome = value;
                    _isDirty = true;
                }
            }
        }

        public decimal TotalOtherDeductions
        {
            get { return _TotalOtherDeductions; }
            set
            {
                if (value != _TotalOtherDeductions)
                {
                    _TotalOtherDeductions = value;
                    _isDirty = true;
                }
            }
        }

        public decimal TotalSelfEmployedEarnings
        {
            get { return _TotalSelfEmployedEarnings; }
            set
            {
                if (value != _TotalSelfEmployedEarnings)
                {
                    _TotalSelfEmployedEarnings = value;
                    _isDirty = true;
                }
            }
        }

        public decimal TotalCredits
        {
            get { return _TotalCredits; }
            set
            {
                if (value != _TotalCredits)
                {
                    _TotalCredits = value;
                    _isDirty = true;
                }
            }
        }

        public decimal TotalForeignTransactions
        {
            get { return _TotalForeignTransactions; }
            set
            {
                if (value != _TotalForeignTransactions)
                {
                    _TotalForeignTransactions = value;
                    _isDirty = true;
                }
            }
        }

        public decimal TotalAMTItems
        {
            get { return _TotalAMTItems; }
            set
            {
                if (value != _TotalAMTItems)
                {
                    _TotalAMTItems = value;
                    _isDirty = true;
                }
            }
        }

        public decimal TotalDistributions
        {
            get { return _TotalDistributions; }
            set
            {
                if (value != _TotalDistributions)
                {
                    _TotalDistributions = value;
                    _isDirty = true;
                }
            }
        }

        public decimal TotalOtherInformation
        {
            get { return _TotalOtherInformation; }
            set
            {
                if (value != _TotalOtherInformation)
                {
                    _TotalOtherInformation = value;
                    _isDirty = true;
                }
            }
        }

        /// <summary>
        /// Same change test as the amounts. Note that SetNodeValues sets it to 0, not to the
        /// starting 100, when the stored text does not parse.
        /// </summary>
        public decimal Ownership
        {
            get { return _Ownership; }
            set
            {
                if (value != _Ownership)
                {
                    _Ownership = value;
                    _isDirty = true;
                }
            }
        }

        /// <summary>
        /// Each list is the item table of its detail: ID, OwnerID, SubOwnerID, IRSCode, IncomeLoss,
        /// Currency, Amount, ExchangeRate, AmountConverted and Del. Assigning a list marks both the
        /// detail and this item dirty, so the next Save writes it.
        /// </summary>
        public DataTable OtherIncomeList
        {
            // The getter hands out the detail's current table. Code that binds to it and later
            // finds the setter used will still be holding the earlier table.
            get { return _OtherIncome.ItemTable; }
            set
            {
                _OtherIncome.ItemTable = value;
                // Only the item flag is set here; the write itself happens when PostSave reaches
                // SaveTransactions.
                _isDirty = true;
            }
        }

        public DataTable OtherDeductionsList
        {
            get { return _OtherDeductions.ItemTable; }
            set
            {
                _OtherDeductions.ItemTable = value;
                _isDirty = true;
            }
        }

        public DataTable SelfEmployedEarningsList
        {
            get { return _SelfEmployedEarnings.ItemTable; }
            set
            {
                _SelfEmployedEarnings.ItemTable = value;
                _isDirty = true;
            }
        }

        public DataTable CreditsList
        {
            get { return _Credits.ItemTable; }
            set
            {
                _Credits.ItemTable = value;
                _isDirty = true;
            }
        }

        public DataTable ForeignTransactionsList
        {
            get { return _ForeignTransactions.ItemTable; }
            set
            {
                _ForeignTransactions.ItemTable = value;
                _isDirty = true;
            }
        }

        public DataTable AMTItemsList
        {
            get { return _AMTItems.ItemTable; }
            set
            {
                _AMTItems.ItemTable = value;
                _isDirty = true;
            }
        }

        public DataTable TaxExemptList
        {
            get { return _TaxExempt.ItemTable; }
            set
            {
                _TaxExempt.ItemTable = value;
                _isDirty = true;
            }
        }

        public DataTable DistributionsList
        {
            get { return _Distributions.ItemTable; }
            set
            {
                _Distributions.ItemTable = value;
                _isDirty = true;
            }
        }

        public DataTable OtherInformationList
        {
            get { return _OtherInformation.ItemTable; }
            set
            {
                _OtherInformation.ItemTable = value;
                _isDirty = true;
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// The base constructor runs first. NewDetail then reads the inherited _ProfileID and
        /// _DisplayName as the base left them, so each detail starts out under this item's profile
        /// and name.
        /// </summary>
        public PartnershipIncomeUS(string strProfile, string _DisplayName)
            : base(strProfile, _DisplayName)
        {
            // This item's own workpaper type; each detail gets its list type as its workpaper type
            // instead.
            _WorkpaperType = "Partnership Income US";

            // These nine strings are also the ListType values that ExportLocalXML writes and that
            // the XmlNode SetNodeValues matches. Changing one leaves rows exported earlier under
            // the old string with no list to go to, so they are skipped on import.
            _OtherIncome = NewDetail("PartnerOtherIncomeUS");
            _OtherDeductions = NewDetail("PartnerOtherDeductionsUS");
            _SelfEmployedEarnings = NewDetail("PartnerSelfEmploymentUS");
            _Credits = NewDetail("PartnerCreditsUS");
            _ForeignTransactions = NewDetail("PartnerForeignTransUS");
            _AMTItems = NewDetail("PartnerAMTUS");
            _TaxExempt = NewDetail("PartnerTaxExemptUS");
            _Distributions = NewDetail("PartnerDistributionsUS");
            _OtherInformation = NewDetail("PartnerOtherInformationUS");
        }

        /// <summary>
        /// The list type is both the detail's workpaper type and the Cargo of its transactions.
        /// </summary>
        private IncomeLossDetail NewDetail(string strListType)
        {
            IncomeLossDetail detail = new IncomeLossDetail(_ProfileID, _DisplayName, strListType);
            // DetailType is the value the XML import compares with an ItemRow's ListType, so it
            // must equal the string passed to the constructor.
            detail.DetailType = strListType;
            return detail;
        }

        /// <summary>
        /// A fresh array on each call, always in the same order. Loading, saving, renaming,
        /// importing and exporting all walk it, so exported ItemRows come out grouped in this
        /// order. A new list must be added here to take part in any of those. PrintToPdf names each
        /// list on its own, so it needs a separate line as well.
        /// </summary>
        private IncomeLossDetail[] Details()
        {
            return new IncomeLossDetail[] { _OtherIncome, _OtherDeductions, _SelfEmployedEarnings, _Credits, _ForeignTransactions, _AMTItems, _TaxExempt, _Distributions, _OtherInformation };
        }

        #endregion

        #region Methods

        /// <summary>
        /// Loads this item, then each detail list stored under the same display name.
        /// </summary>
        public override void GetData()
        {
            // If the base load throws, the loop is never reached and none of the details are
            // loaded.
            base.GetData();
            foreach (IncomeLossDetail detail in Details())
            {
                // Each detail loads with the display name it currently holds; PreSave is where
                // that name is brought in line with the item's.
                detail.GetData();
            }
        }

        /// <summary>
        /// A renamed item takes its details along, so they are found under the new name.
        /// </summary>
        protected override void PreSave()
        {
            base.PreSave();
            foreach (IncomeLossDetail detail in Details())
            {
                // Only a detail whose name differs is assigned, so an item that was not renamed
                // leaves its details untouched.
                if (detail.DisplayName != _DisplayName)
                {
                    detail.DisplayName = _DisplayName;
                }
            }
        }

        protected override void PostSave()
        {
            base.PostSave();
            // The details are written after base.PostSave has returned. A failure there comes back
            // wrapped by SaveTransactions.
            SaveTransactions();
        }

        /// <summary>
        /// Saves the detail lists. Only a detail with unsaved changes is written, so calling this
        /// again after Save does nothing more.
        /// </summary>
        public void SaveTransactions()
        {
            // The loop stops at the first detail that throws. Details earlier in the Details order
            // have already been saved, and later ones have not. Only the source and message of the
            // failure are passed on, as strings.
            try
            {
                foreach (IncomeLossDetail detail in Details())
                {
                    detail.Save();
                }
            }
            catch (Exception ex)
            {
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Error, ex.Source, "PartnershipIncomeUS save trans error", ex.Message);
            }
        }

        /// <summary>
        /// Unreadable or empty amounts load as 0. Unknown element names are ignored.
        /// </summary>
        protected override void SetNodeValues(string strNodeName, string strNodeValue)
        {
            // Amounts use decimal.TryParse with the current culture, matching the
            // culture-dependent ToString in WriteAmounts. For example, "1234.50" becomes 1234.50,
            // while "" or "n/a" becomes 0. Element names with no case here, such as the ItemRow
            // elements handled by the other overload, are not read.
            switch (strNodeName)
            {
                case "Version":
                    // Kept exactly as received; this class does not compare it with anything.
                    _VersionReceived = strNodeValue;
                    break;
                case "ProfileID":
                    // Overwrites the profile ID given to the constructor. The details keep the ID
                    // they were created with.
                    _ProfileID = strNodeValue;
                    break;
                case "OrdinaryBusinessIncome":
                    if (!decimal.TryParse(strNodeValue, out _OrdinaryBusinessIncome)) { _OrdinaryBusinessIncome = 0; }
                    break;
                case "NetRentalRealEstate":
                    if (!decimal.TryParse(strNodeValue, out _NetRentalRealEstate)) { _NetRentalRealEstate = 0; }
                    break;
                case "NetRentalOther":
                    if (!decimal.TryParse(strNodeValue, out _NetRentalOther)) { _NetRentalOther = 0; }
                    break;
                case "GuaranteedPayments":
                    if (!decimal.TryParse(strNodeValue, out _GuaranteedPayments)) { _GuaranteedPayments = 0; }
                    break;
                case "InterestIncome":
                    if (!decimal.TryParse(strNodeValue, out _InterestIncome)) { _InterestIncome = 0; }
                    break;
                case "OrdinaryDividends":
                    if (!decimal.TryParse(strNodeValue, out _OrdinaryDividends)) { _OrdinaryDividends = 0; }
                    break;
                case "QualifiedDividends":
                    if (!decimal.TryParse(strNodeValue, out _QualifiedDividends)) { _QualifiedDividends = 0; }
                    break;
                case "Royalties":
                    if (!decimal.TryParse(strNodeValue, out _Royalties)) { _Royalties = 0; }
                    break;
                case "NetShortTermCapitalGain":
                    if (!decimal.TryParse(strNodeValue, out _NetShortTermCapitalGain)) { _NetShortTermCapitalGain = 0; }
                    break;
                case "NetLongTermCapitalGain":
                    if (!decimal.TryParse(strNodeValue, out _NetLongTermCapitalGain)) { _NetLongTermCapitalGain = 0; }
                    break;
                case "Collectibles":
                    if (!decimal.TryParse(strNodeValue, out _Collectibles)) { _Collectibles = 0; }
                    break;
                case "UnrecapturedSection1250Gain":
                    if (!decimal.TryParse(strNodeValue, out _UnrecapturedSection1250Gain)) { _UnrecapturedSection1250Gain = 0; }
                    break;
                case "Section179Deduction":
                    if (!decimal.TryParse(strNodeValue, out _Section179Deduction)) { _Section179Deduction = 0; }
                    break;
                case "TotalOtherIncome":
                    if (!decimal.TryParse(strNodeValue, out _TotalOtherIncome)) { _TotalOtherIncome = 0; }
                    break;
                case "TotalOtherDeductions":
                    if (!decimal.TryParse(strNodeValue, out _TotalOtherDeductions)) { _TotalOtherDeductions = 0; }
                    break;
                case "TotalSelfEmployedEarnings":
                    if (!decimal.TryParse(strNodeValue, out _TotalSelfEmployedEarnings)) { _TotalSelfEmployedEarnings = 0; }
                    break;
                case "TotalCredits":
                    if (!decimal.TryParse(strNodeValue, out _TotalCredits)) { _TotalCredits = 0; }
                    break;
                case "TotalForeignTransactions":
                    if (!decimal.TryParse(strNodeValue, out _TotalForeignTransactions)) { _TotalForeignTransactions = 0; }
                    break;
                case "TotalAMTItems":
                    if (!decimal.TryParse(strNodeValue, out _TotalAMTItems)) { _TotalAMTItems = 0; }
                    break;
                case "TotalDistributions":
                    if (!decimal.TryParse(strNodeValue, out _TotalDistributions)) { _TotalDistributions = 0; }
                    break;
                case "TotalOtherInformation":
                    if (!decimal.TryParse(strNodeValue, out _TotalOtherInformation)) { _TotalOtherInformation = 0; }
                    break;
                case "Ownership":
                    // Here an unreadable value gives 0, not the starting 100 that a new item has.
                    if (!decimal.TryParse(strNodeValue, out _Ownership)) { _Ownership = 0; }
                    break;
                case "Created":
                    // Created and Updated are decoded on the way in. ExportLocalXML writes the
                    // field values back unchanged.
                    _Created = DataHelper.DecodeString(strNodeValue);
                    break;
                case "Updated":
                    _Updated = DataHelper.DecodeString(strNodeValue);
                    break;
            }
        }

        /// <summary>
        /// Adds one imported ItemRow to the list its ListType names. The row gets a new ID and is
        /// tied to the detail's item and this profile; a row naming no known list is skipped.
        /// </summary>
        protected override void SetNodeValues(XmlNode xNode)
        {
            // An ItemRow with no ListType element, or with one that no detail declares, never gets
            // past the check below.
            XmlNode typeNode = xNode.SelectSingleNode("ListType");
            IncomeLossDetail detail = null;
            if (typeNode != null)
            {
                foreach (IncomeLossDetail d in Details())
                {
                    // There is no break, so if two details ever shared a DetailType the last one
                    // in Details order would take the row. With the nine distinct list types, at
                    // most one matches.
                    if (d.DetailType == typeNode.InnerText) { detail = d; }
                }
            }
            if (detail == null)
            {
                // The row is dropped without a message and no detail is marked dirty.
                return;
            }

            // The row takes its columns from the detail's current table. Columns not named in the
            // switch keep their default values.
            DataRow row = detail.ItemTable.NewRow();
            decimal dec;
            foreach (XmlNode child in xNode.ChildNodes)
            {
                switch (child.Name)
                {
                    case "IRSCode":
                    case "IncomeLoss":
                    case "Currency":
                        // Text columns go through DecodeString, the reverse of the EncodeString
                        // that ExportLocalXML applies to these same three columns.
                        row[child.Name] = DataHelper.DecodeString(child.InnerText);
                        break;
                    case "Amount":
                    case "ExchangeRate":
                    case "AmountConverted":
                        // As with the single amounts, text that does not parse is stored as 0. For
                        // example, an empty Amount element imports as 0.
                        if (!decimal.TryParse(child.InnerText, out dec)) { dec = 0; }
                        row[child.Name] = dec;
                        break;
                }
            }
            // Any ID in the source is ignored, and each import gets a fresh GUID. Importing the
            // same file twice therefore adds every row twice, under different IDs.
            row.SetField<string>("ID", Guid.NewGuid().ToString());
            // The row is tied to this detail's ItemID and to the importing profile, not to the
            // profile that wrote the file.
            row.SetField<string>("OwnerID", detail.ItemID);
            row.SetField<string>("SubOwnerID", _ProfileID);
            detail.ItemTable.Rows.Add(row);
            // Without this flag the detail's Save in SaveTransactions would not write the new row.
            detail.MarkDirty();
        }

        /// <summary>
        /// Only the amounts go into this XML. The list rows are kept through the details, and
        /// Created and Updated are not written here.
        /// </summary>
        protected override XmlWriter CompileLocalXML(XmlWriter xwriter)
        {
            try
            {
                // WriteAmounts is shared with ExportLocalXML, so both produce the same amount
                // element names.
                WriteAmounts(xwriter);
                return xwriter;
            }
            catch (Exception ex)
            {
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Error, ex.Source, "PartnershipIncomeUS XML compile error", ex.Message);
            }
        }

        /// <summary>
        /// Writes a PartnershipIncomeUS element, the name the profile import looks for, with the
        /// amounts, one ItemRow for each row of every list, and the Created and Updated stamps.
        /// </summary>
        public void ExportLocalXML(XmlTextWriter xwriter)
        {
            try
            {
                // The amounts come first, then the ItemRows, then Created and Updated, all inside
                // this one element.
                xwriter.WriteStartElement("PartnershipIncomeUS");
                WriteAmounts(xwriter);
                foreach (IncomeLossDetail detail in Details())
                {
                    // Rows are written in the table's current order, one ItemRow each, tagged with
                    // the detail's list type so the import can route them back.
                    for (int i = 0; i < detail.ItemTable.Rows.Count; i++)
                    {
                        DataRow row = detail.ItemTable.Rows[i];
                        xwriter.WriteStartElement("ItemRow");
                        xwriter.WriteElementString("ListType", detail.DetailType);
                        // The three text columns are encoded and the numbers are written with
                        // culture-dependent ToString. A DBNull amount writes an empty element,
                        // which reimports as 0.
                        xwriter.WriteElementString("IRSCode", DataHelper.EncodeString(row["IRSCode"].ToString()));
                        xwriter.WriteElementString("IncomeLoss", DataHelper.EncodeString(row["IncomeLoss"].ToString()));
                        xwriter.WriteElementString("Currency", DataHelper.EncodeString(row["Currency"].ToString()));
                        xwriter.WriteElementString("Amount", row["Amount"].ToString());
                        xwriter.WriteElementString("ExchangeRate", row["ExchangeRate"].ToString());
                        xwriter.WriteElementString("AmountConverted", row["AmountConverted"].ToString());
                        xwriter.WriteEndElement();
                    }
                }
                // These stamps are written as held, without EncodeString, and the string
                // SetNodeValues decodes them on import.
                xwriter.WriteElementString("Created", _Created);
                xwriter.WriteElementString("Updated", _Updated);
                xwriter.WriteEndElement();
            }
            catch (Exception ex)
            {
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.Error, ex.Source, "PartnershipIncomeUS export XML error", ex.Message);
            }
        }

        /// <summary>
        /// Any new single amount needs a line here and a matching case in the string SetNodeValues.
        /// Otherwise it is saved but never read back.
        /// </summary>
        private void WriteAmounts(XmlWriter xwriter)
        {
            xwriter.WriteElementString("OrdinaryBusinessIncome", _OrdinaryBusinessIncome.ToString());
            xwriter.WriteElementString("NetRentalRealEstate", _NetRentalRealEstate.ToString());
            xwriter.WriteElementString("NetRentalOther", _NetRentalOther.ToString());
            xwriter.WriteElementString("GuaranteedPayments", _GuaranteedPayments.ToString());
            xwriter.WriteElementString("InterestIncome", _InterestIncome.ToString());
            xwriter.WriteElementString("OrdinaryDividends", _OrdinaryDividends.ToString());
            xwriter.WriteElementString("QualifiedDividends", _QualifiedDividends.ToString());
            xwriter.WriteElementString("Royalties", _Royalties.ToString());
            xwriter.WriteElementString("NetShortTermCapitalGain", _NetShortTermCapitalGain.ToString());
            xwriter.WriteElementString("NetLongTermCapitalGain", _NetLongTermCapitalGain.ToString());
            xwriter.WriteElementString("Collectibles", _Collectibles.ToString());
            xwriter.WriteElementString("UnrecapturedSection1250Gain", _UnrecapturedSection1250Gain.ToString());
            xwriter.WriteElementString("Section179Deduction", _Section179Deduction.ToString());
            xwriter.WriteElementString("TotalOtherIncome", _TotalOtherIncome.ToString());
            xwriter.WriteElementString("TotalOtherDeductions", _TotalOtherDeductions.ToString());
            xwriter.WriteElementString("TotalSelfEmployedEarnings", _TotalSelfEmployedEarnings.ToString());
            xwriter.WriteElementString("TotalCredits", _TotalCredits.ToString());
            xwriter.WriteElementString("TotalForeignTransactions", _TotalForeignTransactions.ToString());
            xwriter.WriteElementString("TotalAMTItems", _TotalAMTItems.ToString());
            xwriter.WriteElementString("TotalDistributions", _TotalDistributions.ToString());
            xwriter.WriteElementString("TotalOtherInformation", _TotalOtherInformation.ToString());
            // Ownership is written last, after all the box amounts.
            xwriter.WriteElementString("Ownership", _Ownership.ToString());
        }

        /// <summary>
        /// A list's box amount is the sum of its rows' AmountConverted, as on the partnership form.
        /// A value that does not parse counts as 0.
        /// </summary>
        private static decimal ListTotal(DataTable list)
        {
            // A table without an AmountConverted column totals 0.
            decimal total = 0;
            decimal dec;
            if (list.Columns.Contains("AmountConverted"))
            {
                for (int i = 0; i < list.Rows.Count; i++)
                {
                    // Goes through text and back, so a DBNull cell gives "" and is skipped. For
                    // example, rows holding 100.00, -25.50 and DBNull total 74.50.
                    if (decimal.TryParse(list.Rows[i]["AmountConverted"].ToString(), out dec)) { total += dec; }
                }
            }
            return total;
        }

        /// <summary>
        /// Adds a heading and a two-column table of the K-1 boxes to the section. The boxes made of
        /// coded items show the total of their list.
        /// </summary>
        public void PrintToPdf(Section sectEmp)
        {
            Paragraph par = sectEmp.AddParagraph();
            // The heading is bold at 12 point, and a line break separates it from the table.
            par.AddFormattedText("Partnership Income (Schedule K-1)", TextFormat.Bold).Font.Size = 12;
            par.AddLineBreak();

            Table table = sectEmp.AddTable();
            // Refers to a style named Table that the document must provide. Border colour comes
            // from PDFSetStyles.
            table.Style = "Table";
            table.Borders.Color = PDFSetStyles.TableBorder;
            table.Borders.Width = 0.25;
            table.Borders.Left.Width = 0.5;
            table.Borders.Right.Width = 0.5;
            table.Rows.LeftIndent = 0;

            // The two columns come to 14.5 cm: 11 cm for the label and 3.5 cm for the amount,
            // right-aligned.
            Column column = table.AddColumn("11cm");
            column.Format.Alignment = ParagraphAlignment.Left;
            column = table.AddColumn("3.5cm");
            column.Format.Alignment = ParagraphAlignment.Right;

            // Rows follow the K-1 box order. The single amounts print straight from their fields.
            AddBoxRow(table, "1 Ordinary business income (loss)", _OrdinaryBusinessIncome);
            AddBoxRow(table, "2 Net rental real estate income (loss)", _NetRentalRealEstate);
            AddBoxRow(table, "3 Other net rental income (loss)", _NetRentalOther);
            AddBoxRow(table, "4 Guaranteed payments", _GuaranteedPayments);
            AddBoxRow(table, "5 Interest income", _InterestIncome);
            AddBoxRow(table, "6a Ordinary dividends", _OrdinaryDividends);
            AddBoxRow(table, "6b Qualified dividends", _QualifiedDividends);
            AddBoxRow(table, "7 Royalties", _Royalties);
            AddBoxRow(table, "8 Net short-term capital gain (loss)", _NetShortTermCapitalGain);
            AddBoxRow(table, "9a Net long-term capital gain (loss)", _NetLongTermCapitalGain);
            AddBoxRow(table, "9b Collectibles (28%) gain (loss)", _Collectibles);
            AddBoxRow(table, "9c Unrecaptured section 1250 gain", _UnrecapturedSection1250Gain);
            // The coded boxes print the live sum of their rows, not the stored Total fields, so
            // the printout can differ from TotalOtherIncome and the like. Tax-exempt has only this
            // sum.
            AddBoxRow(table, "11 Other income (loss)", ListTotal(_OtherIncome.ItemTable));
            AddBoxRow(table, "12 Section 179 deduction", _Section179Deduction);
            AddBoxRow(table, "13 Other deductions", ListTotal(_OtherDeductions.ItemTable));
            AddBoxRow(table, "14 Self-employment earnings (loss)", ListTotal(_SelfEmployedEarnings.ItemTable));
            AddBoxRow(table, "15 Credits", ListTotal(_Credits.ItemTable));
            AddBoxRow(table, "16 Foreign transactions", ListTotal(_ForeignTransactions.ItemTable));
            AddBoxRow(table, "17 Alternative minimum tax (AMT) items", ListTotal(_AMTItems.ItemTable));
            AddBoxRow(table, "18 Tax-exempt income and nondeductible expenses", ListTotal(_TaxExempt.ItemTable));
            AddBoxRow(table, "19 Distributions", ListTotal(_Distributions.ItemTable));
            AddBoxRow(table, "20 Other information", ListTotal(_OtherInformation.ItemTable));

            // The empty paragraph leaves a gap after the table before whatever the section adds
            // next.
            sectEmp.AddParagraph("");
        }

        /// <summary>
        /// Every box row gets the same formatting: 10 point, not bold, with gray shading in both
        /// cells.
        /// </summary>
        private void AddBoxRow(Table table, string strLabel, decimal decAmount)
        {
            Row row = table.AddRow();
            row.TopPadding = 1.5;
            row.Format.Font.Size = 10;
            row.Format.Font.Bold = false;
            row.Cells[0].Shading.Color = PDFSetStyles.TableGray;
            row.Cells[0].VerticalAlignment = VerticalAlignment.Center;
            row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[0].AddParagraph(strLabel);
            row.Cells[1].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[1].Shading.Color = PDFSetStyles.TableGray;
            // N2 uses the current culture, so 1234.5 prints as 1,234.50 under a culture that
            // groups with commas, and a loss keeps its minus sign.
            row.Cells[1].AddParagraph(decAmount.ToString("N2"));
        }

        #endregion
    }
}
