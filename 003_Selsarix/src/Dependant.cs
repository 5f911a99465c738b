/*
 * Holds one spouse or dependant record of a tax profile and moves it between three forms:
 * repository XML, an imported XML document and a printed PDF section. Values read from the
 * repository go through SetNodeValues, and WriteXML, CompileLocalXML and ExportLocalXML write the
 * same elements back in the same order and with the same encoding, so element names must stay
 * matched across all four. TX15Import fills the same fields from lower-case element names and
 * attributes. Property setters mark the record dirty in the shared _isDirty flag, and the date
 * setters and fallbacks read the start and end dates of _Profile, so a profile must be attached
 * before those run.
 */
using System;
using System.Linq;
using GalvaRo.Framework.Library;
using System.Xml;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;
using MigraDocCore.DocumentObjectModel.Shapes;
using System.Data.SqlServerCe;  //for SQL Server CE db

namespace Selsarix
{
    /// <summary>
    /// Public properties carry "Spouse" names but read and write the dependant fields below.
    /// _isDirty, _Profile, _WorkpaperType and _DisplayName are used here but declared in ItemBase.
    /// </summary>
    class Dependant : ItemBase 
    {
        #region PRIVATE MEMBERS

        private string _DependantTitle = "";
        private string _DependantFirstName = "";
        private string _DependantOtherNames = "";
        private string _DependantLastName = "";
        /// <summary>
        /// Defaults to today's date. A DOB that cannot be parsed on load or import also falls back
        /// to today.
        /// </summary>
        private DateTime _DependantDOB = DateTime.Today.Date;
        private string _DependantIncome = "";
        private string _Relationship = "";
        /// <summary>
        /// Defaults to true for a new record, but a repository value that fails to parse in
        /// SetNodeValues becomes false.
        /// </summary>
        private bool _FullYear = true;
        /// <summary>
        /// Both period dates start as today. Failed parses instead fall back to the profile's start
        /// and end dates.
        /// </summary>
        private DateTime _DependantDateFrom = DateTime.Today.Date;
        private DateTime _DependantDateTo = DateTime.Today.Date;
        private string _DependantSSN = "";
        private string _DependantLivingArrangements = "";
        private bool _DependantBlind = false;
        private bool _isUnder17 = false;

        #endregion

        #region PUBLIC PROPERTIES

        /// <summary>
        /// The dependant's title
        /// </summary>
        public string SpouseTitle
        {
            get { return _DependantTitle; }
            set { _DependantTitle = value; _isDirty = true; }
        }

        /// <summary>
        /// The dependant's first name
        /// </summary>
        public string SpouseFirstName
        {
            get { return _DependantFirstName; }
            set { _DependantFirstName = value; _isDirty = true; }
        }

        /// <summary>
        /// The dependant's other names
        /// </summary>
        public string SpouseOtherNames
        {
            get { return _DependantOtherNames; }
            set { _DependantOtherNames = value; _isDirty = true; }
        }

        /// <summary>
        /// The dependant's last name
        /// </summary>
        public string SpouseLastName
        {
            get { return _DependantLastName; }
            set { _DependantLastName = value; _isDirty = true; }
        }

        /// <summary>
        /// The dependant's DOB
        /// </summary>
        public DateTime SpouseDOB
        {
            get { return _DependantDOB; }
            // Marks the record dirty only when the date actually changes, so assigning the same
            // DOB leaves it clean. The string setters above mark it dirty on every assignment.
            set { if(value != _DependantDOB){_DependantDOB = value;_isDirty = true;}}
        }

        /// <summary>
        /// The dependant's income
        /// </summary>
        public string SpouseIncome
        {
            get { return _DependantIncome; }
            set { _DependantIncome = value; _isDirty = true; }
        }

        /// <summary>
        /// The relationship of the dependant to the taxpayer
        /// </summary>
        public string Relationship
        {
            get { return _Relationship; }
            set { _Relationship = value; _isDirty = true; }
        }

        /// <summary>
        /// Whether the dependant stayed with the taxpayer for the full year
        /// </summary>
        public bool FullYear
        {
            get { return _FullYear; }
            set { if (value != _FullYear) { _FullYear = value; _isDirty = true; } }
        }

        /// <summary>
        /// The date from which the dependant stayed with the taxpayer
        /// </summary>
        public DateTime SpouseDateFrom
        {
            get { return _DependantDateFrom; }
            // The new date is silently ignored unless it differs from the current one and lies
            // within the profile's StartDate to EndDate, both inclusive. The non-short-circuit &
            // evaluates all three tests, so _Profile is read even when the value is unchanged.
            set { if (value != _DependantDateFrom & value >= _Profile.StartDate & value <= _Profile.EndDate) { _DependantDateFrom = value; _isDirty = true; } }
        }

        /// <summary>
        /// The date on which the dependant finished staying with the taxpayer
        /// </summary>
        public DateTime SpouseDateTo
        {
            get { return _DependantDateTo; }
            // Same rule as SpouseDateFrom: an out-of-range or unchanged end date leaves the field
            // and the dirty flag untouched. Nothing here checks that DateTo falls on or after
            // DateFrom.
            set { if (value != _DependantDateTo & value >= _Profile.StartDate & value <= _Profile.EndDate) { _DependantDateTo = value; _isDirty = true; } }
        }

        /// <summary>
        /// The dependant's SSN (USA only)
        /// </summary>
        public string DependantSSN
        {
            get { return _DependantSSN; }
            set { _DependantSSN = value; _isDirty = true; }
        }

        /// <summary>
        /// Whether the dependant is blind (USA only)
        /// </summary>
        public bool DependantBlind
        {
            get { return _DependantBlind; }
            set { _DependantBlind = value; _isDirty = true; }
        }

        /// <summary>
        /// The dependant's living arrangements (USA only)
        /// </summary>
        public string DependantLivingArrangements
        {
            get { return _DependantLivingArrangements; }
            set { _DependantLivingArrangements = value; _isDirty = true; }
        }

        /// <summary>
        /// Whether the dependant is under 17 for child tax credit purposes (USA only)
        /// </summary>
        public bool IsUnder17
        {
            get { return _isUnder17; }
            set { if (value != _isUnder17) { _isUnder17 = value; _isDirty = true; } }
        }

        #endregion

        #region CONSTRUCTORS

        public Dependant()
        {
            // Every constructor sets the same workpaper type, "Spouse", whatever relationship the
            // record later holds.
            _WorkpaperType = "Spouse";
        }

        public Dependant(string strProfile) : base(strProfile)
        {
            _WorkpaperType = "Spouse";
        }

        public Dependant(string strProfile, string _DisplayName)
            : base(strProfile, _DisplayName)
        {
            _WorkpaperType = "Spouse";
        }

        public Dependant(string strProfile, string strDisplayName, string strSpouseID)
            : base(strProfile, strDisplayName, strSpouseID)
        {
            _WorkpaperType = "Spouse";
        }

        #endregion

        #region METHODS

        /// <summary>
        /// Sets the value of child node fields that have been read from the XML repository into this object's members
        /// </summary>
        /// <param name="strNodeName">The name of the child node</param>
        /// <param name="strNodeValue">The (string) value of the child node</param>
        protected override void SetNodeValues(string strNodeName, string strNodeValue)
        {
            // Unknown node names are ignored. Fields are set directly, bypassing the property
            // setters, so loading neither marks the record dirty nor applies the profile range
            // check on dates.
            switch (strNodeName)
            {
                case "Version": _VersionReceived = strNodeValue; break;
                case "ProfileID": _ProfileID = strNodeValue; break;
                case "Title": _DependantTitle = strNodeValue; break;
                // The name, SSN, living-arrangement, Created and Updated values are stored encoded
                // and are decoded here. Title, Income and Relationship are stored as plain text.
                case "FirstName": _DependantFirstName = DataHelper.DecodeString(strNodeValue); break;
                case "OtherNames": _DependantOtherNames = DataHelper.DecodeString(strNodeValue); break;
                case "LastName": _DependantLastName = DataHelper.DecodeString(strNodeValue); break;
                case "DOB":
                        // TryParse overwrites the field with DateTime.MinValue on failure, so the
                        // explicit reset to today is what keeps a bad DOB from becoming year 1.
                        if (DateTime.TryParse(strNodeValue, out _DependantDOB))
                            break;
                        else
                        {
                            _DependantDOB = DateTime.Today.Date;
                        }
                        break;
                case "Income": _DependantIncome = strNodeValue; break;
                case "Relationship": _Relationship = strNodeValue; break;
                // bool.TryParse accepts the "True"/"False" text that the writers produce with
                // bool.ToString. Anything else, such as "Y", yields false.
                case "FullYear": if (!bool.TryParse(strNodeValue, out _FullYear)) _FullYear = false; break;
                case "DateFrom":
                    // A missing or unparsable period date falls back to the profile's start date,
                    // or its end date for DateTo, which is the widest range the setters allow.
                    if (!DateTime.TryParse(strNodeValue, out _DependantDateFrom)) _DependantDateFrom = _Profile.StartDate;
                    break;
                case "DateTo":
                    if (!DateTime.TryParse(strNodeValue, out _DependantDateTo)) _DependantDateTo = _Profile.EndDate;
                    break;
                case "Created": _Created = DataHelper.DecodeString(strNodeValue); break;
                case "Updated": _Updated = DataHelper.DecodeString(strNodeValue); break;
                case "SSN": _DependantSSN = DataHelper.DecodeString(strNodeValue); break;
                case "LivingArrangements": _DependantLivingArrangements = DataHelper.DecodeString(strNodeValue); break;
                // Only the exact decoded text "Y" means true. "N", an empty value or any other
                // text reads as false.
                case "Blind": _DependantBlind = DataHelper.DecodeString(strNodeValue) == "Y"; break;
                case "Under17": _isUnder17 = DataHelper.DecodeString(strNodeValue) == "Y"; break;
            }

        }

        /// <summary>
        /// Writes the record's child elements into the repository stream. The enclosing element is
        /// not written here. Any writer failure is rethrown as a critical TXDataException carrying
        /// the original source and message.
        /// </summary>
        protected override void WriteXML(XmlTextWriter xwriter)
        {
            try
            {
                xwriter.WriteElementString("Title", _DependantTitle);
                xwriter.WriteElementString("FirstName", DataHelper.EncodeString(_DependantFirstName));
                xwriter.WriteElementString("OtherNames", DataHelper.EncodeString(_DependantOtherNames));
                xwriter.WriteElementString("LastName", DataHelper.EncodeString(_DependantLastName));
                // ToShortDateString and DateTime.TryParse in SetNodeValues both use the current
                // culture, so a saved date reads back under the same culture it was written in.
                xwriter.WriteElementString("DOB", _DependantDOB.ToShortDateString());
                xwriter.WriteElementString("Income", _DependantIncome);
                xwriter.WriteElementString("Relationship", _Relationship);
                // bool.ToString writes "True" or "False", which is the form SetNodeValues parses
                // back.
                xwriter.WriteElementString("FullYear", _FullYear.ToString());
                xwriter.WriteElementString("DateFrom", _DependantDateFrom.ToShortDateString());
                xwriter.WriteElementString("DateTo", _DependantDateTo.ToShortDateString());
                xwriter.WriteElementString("SSN", DataHelper.EncodeString(_DependantSSN));
                xwriter.WriteElementString("LivingArrangements", DataHelper.EncodeString(_DependantLivingArrangements));
                // The flags are written as "Y"/"N" because SetNodeValues tests for "Y". For
                // example, a blind dependant writes Blind = "Y" and reloads as true.
                if (_DependantBlind) xwriter.WriteElementString("Blind", "Y"); else xwriter.WriteElementString("Blind", "N");
                if (_isUnder17) xwriter.WriteElementString("Under17", "Y"); else xwriter.WriteElementString("Under17", "N");
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.Critical, ex.Source, "Dependent XML compile error", ex.Message);
            }
        }

        /// <summary>
        /// Writes the same elements, in the same order and encoding, as WriteXML. It accepts any
        /// XmlWriter and returns it, so the caller can keep writing to the same stream.
        /// </summary>
        protected override XmlWriter CompileLocalXML(XmlWriter xwriter)
        {
            try
            {
                xwriter.WriteElementString("Title", _DependantTitle);
                xwriter.WriteElementString("FirstName", DataHelper.EncodeString(_DependantFirstName));
                xwriter.WriteElementString("OtherNames", DataHelper.EncodeString(_DependantOtherNames));
                xwriter.WriteElementString("LastName", DataHelper.EncodeString(_DependantLastName));
                xwriter.WriteElementString("DOB", _DependantDOB.ToShortDateString());
                xwriter.WriteElementString("Income", _DependantIncome);
                xwriter.WriteElementString("Relationship", _Relationship);
                xwriter.WriteElementString("FullYear", _FullYear.ToString());
                xwriter.WriteElementString("DateFrom", _DependantDateFrom.ToShortDateString());
                xwriter.WriteElementString("DateTo", _DependantDateTo.ToShortDateString());
                xwriter.WriteElementString("SSN", DataHelper.EncodeString(_DependantSSN));
                xwriter.WriteElementString("LivingArrangements", DataHelper.EncodeString(_DependantLivingArrangements));
                if (_DependantBlind) xwriter.WriteElementString("Blind", "Y"); else xwriter.WriteElementString("Blind", "N");
                if (_isUnder17) xwriter.WriteElementString("Under17", "Y"); else xwriter.WriteElementString("Under17", "N");

                // The same writer instance is returned. No new writer is created.
                return xwriter;
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.Critical, ex.Source, "Dependent XML compile argument error", ex.Message);
            }
        }

        /// <summary>
        /// Writes dependent member values to an XML stream
        /// </summary>
        /// <param name="xwriter">The XML stream into which to write member values</param>
        /// <exception cref="TXDataException">
        /// Thrown when value cannot be written to XML stream
        /// </exception>
        public void ExportLocalXML(XmlTextWriter xwriter)
        {
            try
            {
                // Unlike the other two writers, this one wraps the fields in its own
                // Personal_DependantDetails element. A failure between start and end leaves that
                // element open before the exception is rethrown.
                xwriter.WriteStartElement("Personal_DependantDetails");
                xwriter.WriteElementString("Title", _DependantTitle);
                xwriter.WriteElementString("FirstName", DataHelper.EncodeString(_DependantFirstName));
                xwriter.WriteElementString("OtherNames", DataHelper.EncodeString(_DependantOtherNames));
                xwriter.WriteElementString("LastName", DataHelper.EncodeString(_DependantLastName));
                xwriter.WriteElementString("DOB", _DependantDOB.ToShortDateString());
                xwriter.WriteElementString("Income", _DependantIncome);
                xwriter.WriteElementString("Relationship", _Relationship);
                xwriter.WriteElementString("FullYear", _FullYear.ToString());
                xwriter.WriteElementString("DateFrom", _DependantDateFrom.ToShortDateString());
                xwriter.WriteElementString("DateTo", _DependantDateTo.ToShortDateString());
                xwriter.WriteElementString("SSN", DataHelper.EncodeString(_DependantSSN));
                xwriter.WriteElementString("LivingArrangements", DataHelper.EncodeString(_DependantLivingArrangements));
                if (_DependantBlind) xwriter.WriteElementString("Blind", "Y"); else xwriter.WriteElementString("Blind", "N");
                if (_isUnder17) xwriter.WriteElementString("Under17", "Y"); else xwriter.WriteElementString("Under17", "N");
                xwriter.WriteEndElement();
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.Critical, ex.Source, "Dependent XML compile argument error", ex.Message);
            }
        }

        /// <summary>
        /// Sets the (string) key based on certain member fields. This key is used for sorting, validating and accessing this object
        /// </summary>
        protected override void SetDisplayKey()
        {
            // The key is first name, a space, then last name. For example, "Ann" and "Lee" give
            // "Ann Lee", and two empty names give a single space.
            _DisplayName = _DependantFirstName + " " + _DependantLastName;
        }

        /// <summary>
        /// Reads every element remaining in the reader and copies the recognised ones into the
        /// fields, marking the record dirty. Other elements are passed over. A null reader does
        /// nothing. Any parse or read failure is rethrown as a critical TXDataException.
        /// </summary>
        public void TX15Import(XmlReader xr)
        {
            try
            {
                if (xr != null)
                {
                    // ReadElementContentAsString leaves the reader on the node after the element's
                    // end tag. skipRead makes the next pass examine that node instead of calling
                    // Read, which would step past it and lose an adjacent element.
                    bool skipRead = false;
                    while (skipRead || xr.Read())
                    {
                        skipRead = false;
                        if (xr.NodeType == XmlNodeType.Element)
                        {
                            switch (xr.Name)
                            {
                                case "title":
                                    _DependantTitle = xr.ReadElementContentAsString();
                                    // "Ms." is normalised to "Ms". Other titles are kept exactly
                                    // as read.
                                    if (_DependantTitle == "Ms.") _DependantTitle = "Ms";
                                    _isDirty = true;
                                    skipRead = true;
                                    break;
                                case "first_name":
                                    _DependantFirstName = xr.ReadElementContentAsString();
                                    _isDirty = true;
                                    skipRead = true;
                                    break;
                                case "other_names":
                                    _DependantOtherNames = xr.ReadElementContentAsString();
                                    _isDirty = true;
                                    skipRead = true;
                                    break;
                                case "last_name":
                                    _DependantLastName = xr.ReadElementContentAsString();
                                    _isDirty = true;
                                    skipRead = true;
                                    break;
                                case "date_of_birth":
                                    DateTime tempDOB = DateTime.Today.Date;
                                    // An unparsable birth date becomes today's date, matching the
                                    // fallback in SetNodeValues.
                                    if (DateTime.TryParse(xr.ReadElementContentAsString(),out tempDOB))
                                        _DependantDOB = tempDOB;
                                    else _DependantDOB = DateTime.Today.Date;
                                    _isDirty = true;
                                    skipRead = true;
                                    break;
                                case "relationship_to_taxpayer":
                                    _Relationship = xr.ReadElementContentAsString();
                                    _isDirty = true;
                                    skipRead = true;
                                    break;
                                case "separate_net_income":
                                    _DependantIncome = xr.ReadElementContentAsString();
                                    _isDirty = true;
                                    skipRead = true;
                                    break;
                                case "period":
                                    // The period is carried in attributes, so the reader does not
                                    // move past the element and skipRead stays false. Only the
                                    // exact text "True" sets full year: "true" or a missing
                                    // attribute gives false. This case does not mark the record
                                    // dirty.
                                    _FullYear = xr.GetAttribute("full_year") == "True";

                                    DateTime tempDT = DateTime.Today.Date;
                                    // GetAttribute returns null for a missing attribute, and
                                    // TryParse then fails, so the profile's start date is used.
                                    // The end date falls back to the profile's end date the same
                                    // way. Dates assigned here bypass the setters' range check.
                                    if (DateTime.TryParse(xr.GetAttribute("from_date"), out tempDT))
                                        _DependantDateFrom = tempDT;
                                    else _DependantDateFrom = _Profile.StartDate;

                                    if (DateTime.TryParse(xr.GetAttribute("to_date"), out tempDT))
                                        _DependantDateTo = tempDT;
                                    else _DependantDateTo = _Profile.EndDate;
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The source message and text are kept in the rethrown exception, so the
                // underlying reader error stays visible to the caller.
                throw new TXDataException(ErrorSeverity.Critical, ex.Source, "PDSpouse import XML error", ex.Message);
            }
        }

        /// <summary>
        /// Appends one paragraph to the section, with one underlined 10-point "label, tabs, value"
        /// line per field. Empty text values print a bracketed placeholder. The tab counts vary
        /// with label length so that the values line up.
        /// </summary>
        public void PrintToPdf(Section sect)
        {
            Paragraph pgh = sect.AddParagraph();

            pgh.AddFormattedText("Spouse/dependent type: ", TextFormat.Underline).Font.Size = 10;
            pgh.AddTab();
            // An empty relationship prints "[No type entered]" instead of leaving the value blank.
            if (_Relationship != "") pgh.AddFormattedText(_Relationship, TextFormat.Underline).Font.Size = 10;
            else pgh.AddFormattedText("[No type entered]", TextFormat.Underline).Font.Size = 10;

            pgh.AddLineBreak();

            pgh.AddFormattedText("Name: ", TextFormat.Underline).Font.Size = 10;
            pgh.AddTab();
            pgh.AddTab();
            pgh.AddTab();
            pgh.AddTab();
            // Any one non-empty name part prints the full name. The parts are joined with single
            // spaces, so empty parts leave extra spaces: a title and last name alone print "Mr  "
            // plus three spaces, then the last name.
            if (_DependantTitle != "" | _DependantFirstName != "" | _DependantOtherNames != "" | _DependantLastName != "")
                pgh.AddFormattedText(_DependantTitle + " " + _DependantFirstName + " " + _DependantOtherNames + " " + _DependantLastName, TextFormat.Underline).Font.Size = 10;
            else pgh.AddFormattedText("[No name entered]", TextFormat.Underline).Font.Size = 10;

            pgh.AddLineBreak();

            // SSN, living arrangements, blindness and the under-17 flag are printed only when the
            // profile's tax jurisdiction is exactly "USA".
            if (_Profile.TaxJurisdiction == "USA")
            {
                pgh.AddFormattedText("Social Security Number: ", TextFormat.Underline).Font.Size = 10;
                pgh.AddTab();
                if (_DependantSSN != "") pgh.AddFormattedText(_DependantSSN, TextFormat.Underline).Font.Size = 10;
                else pgh.AddFormattedText("[No SSN entered]", TextFormat.Underline).Font.Size = 10;
                pgh.AddLineBreak();

                pgh.AddFormattedText("Living arrangements: ", TextFormat.Underline).Font.Size = 10;
                pgh.AddTab();
                if (_DependantLivingArrangements != "") pgh.AddFormattedText(_DependantLivingArrangements, TextFormat.Underline).Font.Size = 10;
                else pgh.AddFormattedText("", TextFormat.Underline).Font.Size = 10;
                pgh.AddLineBreak();

                pgh.AddFormattedText("Is dependent blind?: ", TextFormat.Underline).Font.Size = 10;
                pgh.AddTab();
                pgh.AddTab();
                if (_DependantBlind) pgh.AddFormattedText("Y", TextFormat.Underline).Font.Size = 10;
                else pgh.AddFormattedText("N", TextFormat.Underline).Font.Size = 10;
                pgh.AddLineBreak();

                pgh.AddFormattedText("Is dependent under age 17 qualifying for child tax credit?: ", TextFormat.Underline).Font.Size = 10;
                pgh.AddTab();
                pgh.AddTab();
                if (_isUnder17) pgh.AddFormattedText("Y", TextFormat.Underline).Font.Size = 10;
                else pgh.AddFormattedText("N", TextFormat.Underline).Font.Size = 10;
                pgh.AddLineBreak();
            }

            pgh.AddFormattedText("Separate income: ", TextFormat.Underline).Font.Size = 10;
            pgh.AddTab();
            pgh.AddTab();
            if (_DependantIncome != "") pgh.AddFormattedText(_DependantIncome, TextFormat.Underline).Font.Size = 10;
            else pgh.AddFormattedText("[No income entered]", TextFormat.Underline).Font.Size = 10;
            pgh.AddLineBreak();

            pgh.AddFormattedText("Date of birth: ", TextFormat.Underline).Font.Size = 10;
            pgh.AddTab();
            pgh.AddTab();
            pgh.AddTab();
            // The date is printed in the current culture's short date format, the same format used
            // when saving.
            if (_DependantDOB.ToShortDateString() != "") pgh.AddFormattedText(_DependantDOB.ToShortDateString(), TextFormat.Underline).Font.Size = 10;
            else pgh.AddFormattedText("[No DOB entered]", TextFormat.Underline).Font.Size = 10;
            pgh.AddLineBreak();

            // The full-year line and the period dates are printed only when the relationship is
            // exactly "Spouse". Other relationships print no period.
            if (_Relationship == "Spouse")
            {
                pgh.AddFormattedText("Full year: ", TextFormat.Underline).Font.Size = 10;
                pgh.AddTab();
                pgh.AddTab();
                pgh.AddTab();
                if (_FullYear)
                {
                    pgh.AddFormattedText("Yes", TextFormat.Underline).Font.Size = 10;
                    pgh.AddLineBreak();
                }
                else
                {
                    pgh.AddFormattedText("No", TextFormat.Underline).Font.Size = 10;
                    pgh.AddLineBreak();
                    // When the person was not present the full year, the From and To dates print
                    // on one line, for example "From 01/03/2024 to 31/12/2024" in a day-first
                    // culture.
                    pgh.AddFormattedText("From ", TextFormat.Underline).Font.Size = 10;
                    if (_DependantDateFrom.ToShortDateString() != "") pgh.AddFormattedText(_DependantDateFrom.ToShortDateString(), TextFormat.Underline).Font.Size = 10;
                    else pgh.AddFormattedText("[No date]", TextFormat.Underline).Font.Size = 10;
                    pgh.AddFormattedText(" to ", TextFormat.Underline).Font.Size = 10;
                    if (_DependantDateTo.ToShortDateString() != "") pgh.AddFormattedText(_DependantDateTo.ToShortDateString(), TextFormat.Underline).Font.Size = 10;
                    else pgh.AddFormattedText("[No date]", TextFormat.Underline).Font.Size = 10;
                    pgh.AddLineBreak();
                }
            }

            // The final line break leaves a blank line before whatever the caller adds to the
            // section next.
            pgh.AddLineBreak();
        }

        #endregion
    }
}
