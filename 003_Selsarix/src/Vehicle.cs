/*
 * Holds one vehicle's details and usage figures as a dirty-tracked item, and moves them between
 * XML, an imported stream and PDF text. SetNodeValues loads fields from named node values, and
 * WriteXML, CompileLocalXML and ExportLocalXML write the same fields back as elements. Name, Model
 * and Notes pass through DataHelper encoding in both directions, while Capacity, Registration,
 * dates and numbers go as plain text. TX15Import reads a stream with different tag names, then
 * derives Distance from the odometers and clears FullYear when any period date falls inside the
 * profile's period. Property setters flag _isDirty only on a real change, while SetNodeValues
 * writes the backing fields directly and leaves the flag alone.
 */
using System;
using System.Xml;
using GalvaRo.Framework.Library;

namespace Selsarix
{
    using MigraDoc = MigraDocCore;
    /// <summary>
    /// Overrides ItemBase's SetNodeValues, WriteXML, CompileLocalXML and SetDisplayKey with the
    /// vehicle's own fields. The _isDirty, _Profile, _Created, _Updated, _ProfileID,
    /// _VersionReceived, _DisplayName and _WorkpaperType members it uses come from the base.
    /// </summary>
    class Vehicle : ItemBase
    {
        /// <summary>
        /// String fields start empty rather than null, so the encode calls, the display key and the
        /// PDF text all receive a string even before anything is loaded.
        /// </summary>
        private string _Name = "";
        private string _Model = "";
        private string _Capacity = "";
        private string _Registration = "";
        /// <summary>
        /// Each date field starts at today at midnight, and keeps that value unless SetNodeValues,
        /// TX15Import or a setter replaces it.
        /// </summary>
        private DateTime _DatePurchased = DateTime.Today.Date;
        /// <summary>
        /// Decimals start at zero. When parsing fails, SetNodeValues falls back to 100 but
        /// TX15Import falls back to 0.
        /// </summary>
        private decimal _PurchaseAmount;
        /// <summary>
        /// Starts true. TX15Import can only turn it false, never back to true.
        /// </summary>
        private bool _FullYear = true;
        private DateTime _DateDisposal = DateTime.Today.Date;
        private DateTime _StartDate = DateTime.Today.Date;
        private DateTime _EndDate = DateTime.Today.Date;
        private decimal _OpeningOdo;
        private decimal _ClosingOdo;
        /// <summary>
        /// Stored independently of the odometer readings. Only TX15Import recomputes it, as closing
        /// minus opening.
        /// </summary>
        private decimal _Distance;
        private decimal _BusinessDistance;
        private string _Notes = "";
        private decimal _Ownership = 100;

        /// <summary>
        /// Every property below follows this pattern: the setter compares before assigning, so
        /// writing back the current value leaves _isDirty untouched, and only a differing value
        /// sets it.
        /// </summary>
        public string Name
        {
            get { return _Name; }
            set
            {
                if (value != _Name)
                {
                    _Name = value;
                    _isDirty = true;
                }
            }
        }
        public string Model
        {
            get { return _Model; }
            set
            {
                if (value != _Model)
                {
                    _Model = value;
                    _isDirty = true;
                }
            }
        }
        /// <summary>
        /// Capacity is free text, not a number, and is stored, written and printed exactly as
        /// given.
        /// </summary>
        public string Capacity
        {
            get { return _Capacity; }
            set
            {
                if (value != _Capacity)
                {
                    _Capacity = value;
                    _isDirty = true;
                }
            }
        }
        public string Registration
        {
            get { return _Registration; }
            set
            {
                if (value != _Registration)
                {
                    _Registration = value;
                    _isDirty = true;
                }
            }
        }
        /// <summary>
        /// The comparison uses the full DateTime, so a value that differs only in time of day still
        /// counts as a change and marks the item dirty.
        /// </summary>
        public DateTime DatePurchased
        {
            get { return _DatePurchased; }
            set
            {
                if (value != _DatePurchased)
                {
                    _DatePurchased = value;
                    _isDirty = true;
                }
            }
        }
        /// <summary>
        /// Decimal equality ignores scale, so setting 10.00 over a stored 10.0 counts as no change.
        /// The stored 10.0, which ToString reproduces, stays as it was.
        /// </summary>
        public decimal PurchaseAmount
        {
            get { return _PurchaseAmount; }
            set
            {
                if (value != _PurchaseAmount)
                {
                    _PurchaseAmount = value;
                    _isDirty = true;
                }
            }
        }
        /// <summary>
        /// Decides whether PrintToPdf adds the From and To lines; they appear only when this is
        /// false.
        /// </summary>
        public bool FullYear
        {
            get { return _FullYear; }
            set
            {
                if (value != _FullYear)
                {
                    _FullYear = value;
                    _isDirty = true;
                }
            }
        }
        public DateTime DateDisposal
        {
            get { return _DateDisposal; }
            set
            {
                if (value != _DateDisposal)
                {
                    _DateDisposal = value;
                    _isDirty = true;
                }
            }
        }
        public DateTime StartDate
        {
            get { return _StartDate; }
            set
            {
                if (value != _StartDate)
                {
                    _StartDate = value;
                    _isDirty = true;
                }
            }
        }
        public DateTime EndDate
        {
            get { return _EndDate; }
            set
            {
                if (value != _EndDate)
                {
                    _EndDate = value;
                    _isDirty = true;
                }
            }
        }
        public decimal OpeningOdo
        {
            get { return _OpeningOdo; }
            set
            {
                if (value != _OpeningOdo)
                {
                    _OpeningOdo = value;
                    _isDirty = true;
                }
            }
        }
        public decimal ClosingOdo
        {
            get { return _ClosingOdo; }
            set
            {
                if (value != _ClosingOdo)
                {
                    _ClosingOdo = value;
                    _isDirty = true;
                }
            }
        }
        /// <summary>
        /// Setting Distance does not touch the odometer values, and setting either odometer does
        /// not update Distance.
        /// </summary>
        public decimal Distance
        {
            get { return _Distance; }
            set
            {
                if (value != _Distance)
                {
                    _Distance = value;
                    _isDirty = true;
                }
            }
        }
        public decimal BusinessDistance
        {
            get { return _BusinessDistance; }
            set
            {
                if (value != _BusinessDistance)
                {
                    _BusinessDistance = value;
                    _isDirty = true;
                }
            }
        }
        public string Notes
        {
            get { return _Notes; }
            set
            {
                if (value != _Notes)
                {
                    _Notes = value;
                    _isDirty = true;
                }
            }
        }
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
        /// All three constructors set the same workpaper type after the base constructor runs, so
        /// the label does not depend on the overload used.
        /// </summary>
        public Vehicle()
            : base()
        {
            _WorkpaperType = "Vehicle Details";
        }
        public Vehicle(string strProfile)
            : base(strProfile)
        {
            _WorkpaperType = "Vehicle Details";
        }
        /// <summary>
        /// Inside this body, the parameter named _DisplayName hides any inherited member of the
        /// same name; the parameter is only passed on to the base constructor.
        /// </summary>
        public Vehicle(string strProfile, string _DisplayName) : base(strProfile, _DisplayName)
        {
            _WorkpaperType = "Vehicle Details";
        }

        /// <summary>
        /// Maps one node name and its text to a field, and assigns backing fields directly so that
        /// loading does not set _isDirty. Any node name without a case falls through and changes
        /// nothing. Version, ProfileID, Created and Updated go to base fields.
        /// </summary>
        protected override void SetNodeValues(string strNodeName, string strNodeValue)
        {
            switch (strNodeName)
            {
                case "Version":
                    _VersionReceived = strNodeValue;
                    break;
                case "ProfileID":
                    _ProfileID = strNodeValue;
                    break;
                // Name, Model and Notes are decoded with DataHelper.DecodeString, which pairs with
                // the EncodeString calls in the writers. Capacity and Registration are taken
                // as-is.
                case "Name":
                    _Name = DataHelper.DecodeString(strNodeValue);
                    break;
                case "Model":
                    _Model = DataHelper.DecodeString(strNodeValue);
                    break;
                case "Capacity":
                    _Capacity = strNodeValue;
                    break;
                case "Registration":
                    _Registration = strNodeValue;
                    break;
                // Dates parse under the current culture, matching ToShortDateString on write. Text
                // that does not parse falls back to the profile's start date.
                case "DatePurchased":
                    if (DateTime.TryParse(strNodeValue, out DateTime dtDatePurchased) == false)
                        _DatePurchased = _Profile.StartDate;
                    else
                        _DatePurchased = dtDatePurchased;
                    break;
                case "PurchaseAmount":
                    // An unparsable amount becomes 100, not zero; an empty element, for example,
                    // gives 100.
                    string pa = strNodeValue;
                    if (decimal.TryParse(pa, out decimal decPurchaseAmount) == false)
                        _PurchaseAmount = 100;
                    else
                        _PurchaseAmount = decPurchaseAmount;
                    break;
                // Only the exact text "Yes" gives true; "No", "yes" or anything else gives false.
                // The writers emit exactly Yes or No.
                case "FullYear":
                    _FullYear = strNodeValue == "Yes" ? true : false;
                    break;
                // An unparsable disposal date falls back to the profile's end date, as EndDate
                // does, while StartDate and DatePurchased fall back to the profile's start date.
                case "DateDisposal":
                    if (DateTime.TryParse(strNodeValue, out DateTime dtDateDisposal) == false)
                        _DateDisposal = _Profile.EndDate;
                    else
                        _DateDisposal = dtDateDisposal;
                    break;
                case "StartDate":
                    if (DateTime.TryParse(strNodeValue, out DateTime dtStartDate) == false)
                        _StartDate = _Profile.StartDate;
                    else
                        _StartDate = dtStartDate;
                    break;
                case "EndDate":
                    if (DateTime.TryParse(strNodeValue, out DateTime dtEndDate) == false)
                        _EndDate = _Profile.EndDate;
                    else
                        _EndDate = dtEndDate;
                    break;
                // The odometer and distance cases follow the same rule as PurchaseAmount: text
                // that decimal.TryParse rejects under the current culture leaves the field at 100.
                case "OpeningOdo":
                    string oo = strNodeValue;
                    if (decimal.TryParse(oo, out decimal decOpeningOdo) == false)
                        _OpeningOdo = 100;
                    else
                        _OpeningOdo = decOpeningOdo;
                    break;
                case "ClosingOdo":
                    string co = strNodeValue;
                    if (decimal.TryParse(co, out decimal decClosingOdo) == false)
                        _ClosingOdo = 100;
                    else
                        _ClosingOdo = decClosingOdo;
                    break;
                case "Distance":
                    string dl = strNodeValue;
                    if (decimal.TryParse(dl, out decimal decDistance) == false)
                        _Distance = 100;
                    else
                        _Distance = decDistance;
                    break;
                case "BusinessDistance":
                    string bd = strNodeValue;
                    if (decimal.TryParse(bd, out decimal decBusinessDistance) == false)
                        _BusinessDistance = 100;
                    else
                        _BusinessDistance = decBusinessDistance;
                    break;
                case "Notes":
                    _Notes = DataHelper.DecodeString(strNodeValue);
                    break;
                case "Created":
                    _Created = DataHelper.DecodeString(strNodeValue);
                    break;
                case "Updated":
                    _Updated = DataHelper.DecodeString(strNodeValue);
                    break;
            }
        }

        /// <summary>
        /// Writes the fields as sibling elements at the writer's current position, with no wrapping
        /// element and without Created and Updated. The element names match the SetNodeValues
        /// cases, so the output loads back through that method.
        /// </summary>
        protected override void WriteXML(XmlTextWriter xwriter)
        {
            try
            {
                xwriter.WriteElementString("Name", DataHelper.EncodeString(_Name));
                xwriter.WriteElementString("Model", DataHelper.EncodeString(_Model));
                xwriter.WriteElementString("Capacity", _Capacity);
                xwriter.WriteElementString("Registration", _Registration);
                // Short date strings follow the current culture, so a file read under another
                // culture may fail to parse and fall back to profile dates, or may read day and
                // month the other way round.
                xwriter.WriteElementString("DatePurchased", _DatePurchased.ToShortDateString());
                // Decimal ToString keeps the stored scale and uses the current culture's
                // separator, so 1500.50 is written as 1500.50 and not 1500.5.
                xwriter.WriteElementString("PurchaseAmount", _PurchaseAmount.ToString());
                if (_FullYear == true)
                    xwriter.WriteElementString("FullYear", "Yes");
                else
                    xwriter.WriteElementString("FullYear", "No");
                xwriter.WriteElementString("DateDisposal", _DateDisposal.ToShortDateString());
                xwriter.WriteElementString("StartDate", _StartDate.ToShortDateString());
                xwriter.WriteElementString("EndDate", _EndDate.ToShortDateString());
                xwriter.WriteElementString("OpeningOdo", _OpeningOdo.ToString());
                xwriter.WriteElementString("ClosingOdo", _ClosingOdo.ToString());
                xwriter.WriteElementString("Distance", _Distance.ToString());
                xwriter.WriteElementString("BusinessDistance", _BusinessDistance.ToString());
                xwriter.WriteElementString("Notes", DataHelper.EncodeString(_Notes));
            }
            catch (Exception e)
            {
                // Any failure while writing is rethrown as a critical TXDataException that carries
                // the original Source and Message; the original exception object itself is not
                // attached.
                throw new TXDataException(ErrorSeverity.Critical, e.Source, "Vehicle XML compile error", e.Message);
            }
        }
        /// <summary>
        /// Writes the same elements in the same order as WriteXML, then returns the writer it was
        /// given so the caller can keep writing. It accepts any XmlWriter, not only an
        /// XmlTextWriter.
        /// </summary>
        protected override XmlWriter CompileLocalXML(XmlWriter xwriter)
        {
            try
            {
                xwriter.WriteElementString("Name", DataHelper.EncodeString(_Name));
                xwriter.WriteElementString("Model", DataHelper.EncodeString(_Model));
                xwriter.WriteElementString("Capacity", _Capacity);
                xwriter.WriteElementString("Registration", _Registration);
                xwriter.WriteElementString("DatePurchased", _DatePurchased.ToShortDateString());
                xwriter.WriteElementString("PurchaseAmount", _PurchaseAmount.ToString());
                if (_FullYear == true)
                    xwriter.WriteElementString("FullYear", "Yes");
                else
                    xwriter.WriteElementString("FullYear", "No");
                xwriter.WriteElementString("DateDisposal", _DateDisposal.ToShortDateString());
                xwriter.WriteElementString("StartDate", _StartDate.ToShortDateString());
                xwriter.WriteElementString("EndDate", _EndDate.ToShortDateString());
                xwriter.WriteElementString("OpeningOdo", _OpeningOdo.ToString());
                xwriter.WriteElementString("ClosingOdo", _ClosingOdo.ToString());
                xwriter.WriteElementString("Distance", _Distance.ToString());
                xwriter.WriteElementString("BusinessDistance", _BusinessDistance.ToString());
                xwriter.WriteElementString("Notes", DataHelper.EncodeString(_Notes));
                return xwriter;
            }
            catch (Exception e)
            {
                // This message text differs from WriteXML's, which tells the two failures apart in
                // the TXDataException.
                throw new TXDataException(ErrorSeverity.Critical, e.Source, "Vehicle XML compile argument error", e.Message);
            }
        }
        /// <summary>
        /// Unlike the two overrides, this wraps the fields in a Vehicle_Details element and adds
        /// Created and Updated, written as stored without DataHelper encoding.
        /// </summary>
        public void ExportLocalXML(XmlTextWriter xwriter)
        {
            try
            {
                xwriter.WriteStartElement("Vehicle_Details");
                xwriter.WriteElementString("Name", DataHelper.EncodeString(_Name));
                xwriter.WriteElementString("Model", DataHelper.EncodeString(_Model));
                xwriter.WriteElementString("Capacity", _Capacity);
                xwriter.WriteElementString("Registration", _Registration);
                xwriter.WriteElementString("DatePurchased", _DatePurchased.ToShortDateString());
                xwriter.WriteElementString("PurchaseAmount", _PurchaseAmount.ToString());
                if (_FullYear == true)
                    xwriter.WriteElementString("FullYear", "Yes");
                else
                    xwriter.WriteElementString("FullYear", "No");
                xwriter.WriteElementString("DateDisposal", _DateDisposal.ToShortDateString());
                xwriter.WriteElementString("StartDate", _StartDate.ToShortDateString());
                xwriter.WriteElementString("EndDate", _EndDate.ToShortDateString());
                xwriter.WriteElementString("OpeningOdo", _OpeningOdo.ToString());
                xwriter.WriteElementString("ClosingOdo", _ClosingOdo.ToString());
                xwriter.WriteElementString("Distance", _Distance.ToString());
                xwriter.WriteElementString("BusinessDistance", _BusinessDistance.ToString());
                xwriter.WriteElementString("Notes", DataHelper.EncodeString(_Notes));
                xwriter.WriteElementString("Created", _Created);
                xwriter.WriteElementString("Updated", _Updated);
                // If an earlier write throws, this line is never reached, so Vehicle_Details stays
                // open when the wrapped exception propagates.
                xwriter.WriteEndElement();
            }
            catch (Exception e)
            {
                throw new TXDataException(ErrorSeverity.Critical, e.Source, "Vehicle XML compile argument error", e.Message);
            }
        }

        /// <summary>
        /// Builds the display name from make and registration. Name "Ute" with Registration "XYZ
        /// 789" gives "Ute - XYZ 789", and with both empty the result is " - ".
        /// </summary>
        protected override void SetDisplayKey()
        {
            _DisplayName = _Name + " - " + _Registration;
        }

        /// <summary>
        /// Reads vehicle data using its own snake_case tag names, setting each matched field and
        /// _isDirty, then derives Distance and may clear FullYear. A null reader changes nothing.
        /// Text is read as plain content with no DataHelper decoding, and a repeated tag overwrites
        /// the earlier value.
        /// </summary>
        public void TX15Import(XmlReader xr)
        {
            try
            {
                if (xr != null)
                {
                    // Read is skipped while the reader is already on an element.
                    // ReadElementContentAsString leaves the reader on the node after the end tag,
                    // which may be the next element, and reading again there would skip it. The
                    // loop ends when Read returns false at the end of the input.
                    while (xr.NodeType == XmlNodeType.Element || xr.Read())
                    {
                        if (xr.NodeType == XmlNodeType.Element)
                        {
                            // Each matched case consumes the element's text.
                            // ReadElementContentAsString throws if the element has child elements,
                            // and the catch below rewraps that exception.
                            switch (xr.Name)
                            {
                                case "motor_vehicle_make":
                                    _Name = xr.ReadElementContentAsString();
                                    _isDirty = true;
                                    break;
                                case "motor_vehicle_model":
                                    _Model = xr.ReadElementContentAsString();
                                    _isDirty = true;
                                    break;
                                case "engine_capacity":
                                    _Capacity = xr.ReadElementContentAsString();
                                    _isDirty = true;
                                    break;
                                case "registration_number":
                                    _Registration = xr.ReadElementContentAsString();
                                    _isDirty = true;
                                    break;
                                // Unparsable purchase and sale dates fall back to today, while
                                // unparsable period dates fall back to the profile's start and end
                                // dates.
                                case "date_purchased":
                                    if (DateTime.TryParse(xr.ReadElementContentAsString(), out DateTime dtDateP) == false)
                                    {
                                        _DatePurchased = DateTime.Today.Date;
                                        _isDirty = true;
                                    }
                                    else
                                    {
                                        _DatePurchased = dtDateP;
                                        _isDirty = true;
                                    }
                                    break;
                                case "date_sold":
                                    if (DateTime.TryParse(xr.ReadElementContentAsString(), out DateTime dtDS) == false)
                                    {
                                        _DateDisposal = DateTime.Today.Date;
                                        _isDirty = true;
                                    }
                                    else
                                    {
                                        _DateDisposal = dtDS;
                                        _isDirty = true;
                                    }
                                    break;
                                case "period_start":
                                    if (DateTime.TryParse(xr.ReadElementContentAsString(), out DateTime dtPS) == false)
                                    {
                                        _StartDate = _Profile.StartDate;
                                        _isDirty = true;
                                    }
                                    else
                                    {
                                        _StartDate = dtPS;
                                        _isDirty = true;
                                    }
                                    break;
                                case "period_end":
                                    if (DateTime.TryParse(xr.ReadElementContentAsString(), out DateTime dtPE) == false)
                                    {
                                        _EndDate = _Profile.EndDate;
                                        _isDirty = true;
                                    }
                                    else
                                    {
                                        _EndDate = dtPE;
                                        _isDirty = true;
                                    }
                                    break;
                                // Unparsable amounts and odometer readings become 0 here, unlike
                                // the 100 that SetNodeValues uses.
                                case "purchased_amount":
                                    if (decimal.TryParse(xr.ReadElementContentAsString(), out decimal decAmount) == false)
                                    {
                                        _PurchaseAmount = 0;
                                        _isDirty = true;
                                    }
                                    else
                                    {
                                        _PurchaseAmount = decAmount;
                                        _isDirty = true;
                                    }
                                    break;
                                case "opening_odometer":
                                    if (decimal.TryParse(xr.ReadElementContentAsString(), out decimal decOp) == false)
                                    {
                                        _OpeningOdo = 0;
                                        _isDirty = true;
                                    }
                                    else
                                    {
                                        _OpeningOdo = decOp;
                                        _isDirty = true;
                                    }
                                    break;
                                case "closing_odometer":
                                    if (decimal.TryParse(xr.ReadElementContentAsString(), out decimal decCl) == false)
                                    {
                                        _ClosingOdo = 0;
                                        _isDirty = true;
                                    }
                                    else
                                    {
                                        _ClosingOdo = decCl;
                                        _isDirty = true;
                                    }
                                    break;
                                // business_kms fills BusinessDistance. No tag fills Distance,
                                // which is computed after the loop.
                                case "business_kms":
                                    if (decimal.TryParse(xr.ReadElementContentAsString(), out decimal decB) == false)
                                    {
                                        _BusinessDistance = 0;
                                        _isDirty = true;
                                    }
                                    else
                                    {
                                        _BusinessDistance = decB;
                                        _isDirty = true;
                                    }
                                    break;
                                case "notes":
                                    _Notes = xr.ReadElementContentAsString();
                                    _isDirty = true;
                                    break;
                                // Unknown elements are stepped into with a single Read, so their
                                // children are still visited and any known tag nested inside is
                                // picked up.
                                default:
                                    xr.Read();
                                    break;
                            }
                        }
                    }
                    //work out travel distance
                    _Distance = _ClosingOdo - _OpeningOdo;
                    // Distance above is closing minus opening: 15500 - 12000 gives 3500, and the
                    // result goes negative if the closing reading is lower. Any date inside the
                    // profile period, such as a purchase one day after the profile start, marks
                    // the vehicle as part-year. When all four dates sit at or beyond the profile
                    // bounds, FullYear keeps whatever value it already had.
                    if (_StartDate > _Profile.StartDate || _DatePurchased > _Profile.StartDate || _EndDate < _Profile.EndDate || _DateDisposal < _Profile.EndDate)
                        _FullYear = false;
                }
            }
            catch (Exception e)
            {
                // Fields set before a failure keep their new values; only the exception is wrapped
                // and rethrown.
                throw new TXDataException(ErrorSeverity.Critical, e.Source, "Vehicle import XML error", e.Message);
            }
        }

        /// <summary>
        /// Appends one paragraph to the given section, holding a bold heading, label and value
        /// lines separated by line breaks, and then a bold Usage block. Values print from the
        /// current fields without any recalculation.
        /// </summary>
        public void PrintToPdf(MigraDoc.DocumentObjectModel.Section sectEmp)
        {
            MigraDoc.DocumentObjectModel.Paragraph paraEmp = sectEmp.AddParagraph();
            paraEmp.AddFormattedText("Motor Vehicles", MigraDoc.DocumentObjectModel.TextFormat.Bold).Font.Size = 12;
            paraEmp.AddLineBreak();
            // The tab count after each label varies so that values reach a common tab stop, set by
            // the section's tab settings. A longer or shorter label may need a different count.
            paraEmp.AddFormattedText("Vehicle make: ", MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            paraEmp.AddTab();
            paraEmp.AddTab();
            paraEmp.AddFormattedText(_Name, MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            paraEmp.AddLineBreak();
            paraEmp.AddFormattedText("Vehicle model: ", MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            paraEmp.AddTab();
            paraEmp.AddTab();
            paraEmp.AddFormattedText(_Model, MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            paraEmp.AddLineBreak();
            paraEmp.AddFormattedText("Registration: ", MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            paraEmp.AddTab();
            paraEmp.AddTab();
            paraEmp.AddTab();
            paraEmp.AddFormattedText(_Registration, MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            paraEmp.AddLineBreak();
            paraEmp.AddFormattedText("Engine capacity: ", MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            paraEmp.AddTab();
            paraEmp.AddTab();
            paraEmp.AddFormattedText(_Capacity, MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            paraEmp.AddLineBreak();
            paraEmp.AddFormattedText("Date purchased: ", MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            paraEmp.AddTab();
            paraEmp.AddTab();
            paraEmp.AddFormattedText(_DatePurchased.ToShortDateString(), MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            paraEmp.AddLineBreak();
            paraEmp.AddFormattedText("Purchase amount: ", MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            paraEmp.AddTab();
            paraEmp.AddTab();
            // N2 gives two decimals with group separators in the current culture; for example,
            // 12345.6 prints as 12,345.60 under an English culture.
            paraEmp.AddFormattedText(_PurchaseAmount.ToString("N2"), MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            paraEmp.AddLineBreak();
            paraEmp.AddFormattedText("Did you have the vehicle for the full year?: ", MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            paraEmp.AddTab();
            if (_FullYear == true)
                paraEmp.AddFormattedText("Yes", MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            else
                paraEmp.AddFormattedText("No", MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            paraEmp.AddLineBreak();
            // only show this if false
            if (_FullYear == false)
            {
                // These lines print the vehicle's own StartDate and EndDate, the same dates
                // TX15Import compares with the profile's dates when it decides FullYear.
                paraEmp.AddFormattedText("From: ", MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
                paraEmp.AddTab();
                paraEmp.AddTab();
                paraEmp.AddTab();
                paraEmp.AddTab();
                paraEmp.AddFormattedText(_StartDate.ToShortDateString(), MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
                paraEmp.AddLineBreak();
                paraEmp.AddFormattedText("To: ", MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
                paraEmp.AddTab();
                paraEmp.AddTab();
                paraEmp.AddTab();
                paraEmp.AddTab();
                paraEmp.AddFormattedText(_EndDate.ToShortDateString(), MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
                paraEmp.AddLineBreak();
            }
            // The disposal date prints in every case, even when FullYear is true.
            paraEmp.AddFormattedText("Date disposed: ", MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            paraEmp.AddTab();
            paraEmp.AddTab();
            paraEmp.AddFormattedText(_DateDisposal.ToShortDateString(), MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            paraEmp.AddLineBreak();
            paraEmp.AddFormattedText("Asset created: ", MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            paraEmp.AddTab();
            paraEmp.AddTab();
            paraEmp.AddFormattedText(_Created, MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            paraEmp.AddLineBreak();
            paraEmp.AddFormattedText("Asset updated: ", MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            paraEmp.AddTab();
            paraEmp.AddTab();
            paraEmp.AddFormattedText(_Updated, MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            paraEmp.AddLineBreak();
            paraEmp.AddLineBreak();
            paraEmp.AddFormattedText("Usage: ", MigraDoc.DocumentObjectModel.TextFormat.Bold).Font.Size = 12;
            paraEmp.AddLineBreak();
            // Odometer and distance figures use N1, one decimal place, so 15500 prints as 15,500.0
            // under an English culture. The KM unit appears only in the label text.
            paraEmp.AddFormattedText("Opening Odometer (KM): ", MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            paraEmp.AddTab();
            paraEmp.AddFormattedText(_OpeningOdo.ToString("N1"), MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            paraEmp.AddLineBreak();
            paraEmp.AddFormattedText("Closing Odometer (KM): ", MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            paraEmp.AddTab();
            paraEmp.AddFormattedText(_ClosingOdo.ToString("N1"), MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            paraEmp.AddLineBreak();
            paraEmp.AddFormattedText("Distance Travelled (KM): ", MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            paraEmp.AddTab();
            // Prints the stored Distance. Only after TX15Import is it guaranteed to equal closing
            // minus opening.
            paraEmp.AddFormattedText(_Distance.ToString("N1"), MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            paraEmp.AddLineBreak();
            paraEmp.AddFormattedText("Business Distance (KM): ", MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            paraEmp.AddTab();
            paraEmp.AddFormattedText(_BusinessDistance.ToString("N1"), MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            paraEmp.AddLineBreak();
            paraEmp.AddFormattedText("Notes: ", MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            paraEmp.AddTab();
            paraEmp.AddTab();
            paraEmp.AddTab();
            paraEmp.AddTab();
            paraEmp.AddFormattedText(_Notes, MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            paraEmp.AddLineBreak();
            // The empty paragraph after this block leaves a blank line between this vehicle and
            // whatever the caller adds next.
            sectEmp.AddParagraph("");
        }
    }
}
