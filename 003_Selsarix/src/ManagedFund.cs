/*
 * Holds one managed fund asset (name, owner, number, code, trust type and ownership percentage)
 * and moves it between memory, stored XML, an imported XML feed and a PDF section. The property
 * setters mark the item dirty only when a value actually changes. SetNodeValues rebuilds the
 * fields one stored node at a time, and WriteXML and CompileLocalXML write the same six elements
 * back; Name and Owner are encoded with DataHelper on the way out and decoded on the way in.
 * TX15Import reads a differently named element set and flags the item dirty for each field it
 * takes. ExportLocalXML and PrintToPdf present the fields together with the inherited Created and
 * Updated stamps.
 */
using System;
using System.Xml;
using GalvaRo.Framework.Library;
using MigraDocCore.DocumentObjectModel;

namespace Selsarix
{
    /// <summary>
    /// Builds on ItemBase and uses its inherited state directly: _isDirty, _WorkpaperType,
    /// _ProfileID, _VersionReceived, _Created, _Updated and _DisplayName.
    /// </summary>
    class ManagedFund : ItemBase
    {
        // member variables
        private string _Name = "";
        /// <summary>
        /// Each property follows the same pattern: the setter compares against the current value,
        /// so assigning an equal string leaves _isDirty untouched and only a real change marks the
        /// item for saving.
        /// </summary>
        public string Name
        {
            get { return _Name; }
            set
            {
                if (value != _Name) { _Name = value; _isDirty = true; }
            }
        }

        private string _Owner = "";
        public string Owner
        {
            get { return _Owner; }
            set
            {
                if (value != _Owner) { _Owner = value; _isDirty = true; }
            }
        }

        private string _Number = "";
        public string Number
        {
            get { return _Number; }
            set
            {
                if (value != _Number) { _Number = value; _isDirty = true; }
            }
        }

        private string _Code = "";
        public string Code
        {
            get { return _Code; }
            set
            {
                if (value != _Code) { _Code = value; _isDirty = true; }
            }
        }

        private string _TrustType = "";
        public string TrustType
        {
            get { return _TrustType; }
            set
            {
                if (value != _TrustType) { _TrustType = value; _isDirty = true; }
            }
        }

        /// <summary>
        /// Defaults to 100, the same value both loaders fall back to when the stored text cannot be
        /// parsed; PrintToPdf shows it with a percent sign.
        /// </summary>
        private decimal _Ownership = 100.00m;
        public decimal Ownership
        {
            get { return _Ownership; }
            set
            {
                if (value != _Ownership) { _Ownership = value; _isDirty = true; };
            }
        }

        #region "constructors"//==========================================

        /// <summary>
        /// Every constructor sets the workpaper type after the base constructor has run, so an item
        /// gets the same type whichever overload creates it.
        /// </summary>
        public ManagedFund()
        {
            this._WorkpaperType = "Fund Details";
        }

        public ManagedFund(string strProfile)
            : base(strProfile)
        {
            this._WorkpaperType = "Fund Details";
        }
        public ManagedFund(string strProfile, string _DisplayName)
            : base(strProfile, _DisplayName)
        {
            this._WorkpaperType = "Fund Details";
        }
        #endregion "constructors"

        /// <summary>
        /// Receives one node name and value per call and writes the backing fields directly,
        /// bypassing the setters, so loading saved data does not mark the item dirty; node names
        /// not listed are ignored.
        /// </summary>
        protected override void SetNodeValues(string strNodeName, string strNodeValue)
        {
            decimal o;
            switch (strNodeName)
            {
                case "Version":
                    _VersionReceived = strNodeValue;
                    break;
                case "ProfileID":
                    _ProfileID = strNodeValue;
                    break;
                // Name, Owner, Created and Updated are decoded here to mirror the encoding applied
                // when they are written; Number, Code and TrustType are stored exactly as read.
                case "Name":
                    _Name = DataHelper.DecodeString(strNodeValue);
                    break;
                case "Owner":
                    _Owner = DataHelper.DecodeString(strNodeValue);
                    break;
                case "Number":
                    _Number = strNodeValue;
                    break;
                case "Code":
                    _Code = strNodeValue;
                    break;
                case "TrustType":
                    _TrustType = strNodeValue;
                    break;
                case "Ownership":
                    // TryParse uses the current culture, which matches the culture-dependent
                    // ToString used when writing; for example "37.5" gives 37.5, while empty or
                    // unparsable text such as "" gives 100.
                    if (!decimal.TryParse(strNodeValue, out o))
                    {
                        _Ownership = 100;
                    }
                    else
                    {
                        _Ownership = o;
                    }
                    break;
                case "Created":
                    _Created = DataHelper.DecodeString(strNodeValue);
                    break;
                case "Updated":
                    _Updated = DataHelper.DecodeString(strNodeValue);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Writes only the six child elements, with no enclosing element and without Created or
        /// Updated; any writer exception is rethrown as a severe TXDataException carrying the
        /// original source and message.
        /// </summary>
        protected override void WriteXML(XmlTextWriter xwriter)
        {
            try
            {
                xwriter.WriteElementString("Name", DataHelper.EncodeString(_Name));
                xwriter.WriteElementString("Owner", DataHelper.EncodeString(_Owner));
                xwriter.WriteElementString("Number", _Number);
                xwriter.WriteElementString("Code", _Code);
                xwriter.WriteElementString("TrustType", _TrustType);
                xwriter.WriteElementString("Ownership", _Ownership.ToString());
            }
            catch (Exception e)
            {
                throw new TXDataException(ErrorSeverity.Severe,
                                            e.Source,
                                            "ManagedFund XML compile error",
                                            e.Message);
            }
        }

        /// <summary>
        /// Writes the same elements as WriteXML but to any XmlWriter, and returns that same writer
        /// so the caller can continue writing after it.
        /// </summary>
        protected override XmlWriter CompileLocalXML(XmlWriter xwriter)
        {
            try
            {
                xwriter.WriteElementString("Name", DataHelper.EncodeString(_Name));
                xwriter.WriteElementString("Owner", DataHelper.EncodeString(_Owner));
                xwriter.WriteElementString("Number", _Number);
                xwriter.WriteElementString("Code", _Code);
                xwriter.WriteElementString("TrustType", _TrustType);
                xwriter.WriteElementString("Ownership", _Ownership.ToString());

                return xwriter;
            }
            catch (Exception e)
            {
                throw new TXDataException(ErrorSeverity.Severe,
                                            e.Source,
                                            "ManagedFund XML compile error",
                                            e.Message);
            }
        }

        /// <summary>
        /// Unlike the other writers, it opens and closes its own ManagedFund_Details element and
        /// adds Created and Updated, which are written as held in memory, without encoding.
        /// </summary>
        public void ExportLocalXML(XmlTextWriter xwriter)
        {
            try
            {
                xwriter.WriteStartElement("ManagedFund_Details");
                xwriter.WriteElementString("Name", DataHelper.EncodeString(_Name));
                xwriter.WriteElementString("Owner", DataHelper.EncodeString(_Owner));
                xwriter.WriteElementString("Number", _Number);
                xwriter.WriteElementString("Code", _Code);
                xwriter.WriteElementString("TrustType", _TrustType);
                xwriter.WriteElementString("Ownership", _Ownership.ToString());
                xwriter.WriteElementString("Created", _Created);
                xwriter.WriteElementString("Updated", _Updated);
                xwriter.WriteEndElement();
            }
            catch (Exception e)
            {
                throw new TXDataException(ErrorSeverity.Severe,
                                            e.Source,
                                            "ManagedFund XML compile error",
                                            e.Message);
            }
        }
        /// <summary>
        /// The display name follows the fund name, so an empty name gives an empty display name.
        /// </summary>
        protected override void SetDisplayKey()
        {
            _DisplayName = _Name;
        }

        /// <summary>
        /// Reads until the reader is exhausted, taking any recognised element wherever it occurs; a
        /// null reader leaves the item unchanged and is not an error.
        /// </summary>
        public void TX15Import(XmlReader xr)
        {
            try
            {
                if (xr != null)
                {
                    // ReadElementContentAsString already leaves the reader on the node after the
                    // end tag, so the loop must skip its next Read; for example, after reading
                    // <trust_type>x</trust_type><security_code>y</security_code> the reader sits
                    // on security_code, and another Read would step into its text and lose that
                    // field.
                    bool advanced = false;
                    while (advanced || xr.Read())
                    {
                        advanced = false;
                        if (xr.NodeType == XmlNodeType.Element)
                        {
                            decimal o;
                            switch (xr.Name)
                            {
                                case "managed_fund_name":
                                    _Name = xr.ReadElementContentAsString();
                                    advanced = true;
                                    _isDirty = true;
                                    break;
                                case "owners_names":
                                    _Owner = xr.ReadElementContentAsString();
                                    advanced = true;
                                    _isDirty = true;
                                    break;
                                case "investor_customer_number":
                                    _Number = xr.ReadElementContentAsString();
                                    advanced = true;
                                    _isDirty = true;
                                    break;
                                case "security_code":
                                    _Code = xr.ReadElementContentAsString();
                                    advanced = true;
                                    _isDirty = true;
                                    break;
                                case "trust_type":
                                    _TrustType = xr.ReadElementContentAsString();
                                    advanced = true;
                                    _isDirty = true;
                                    break;
                                case "ownership_share":
                                    // The 100 is overwritten by TryParse; advanced is set before
                                    // the read because the reader moves past the element whether
                                    // or not the text parses.
                                    o = 100;
                                    advanced = true;
                                    // Empty or non-numeric text gives 100, and a value such as
                                    // "25" gives 25; the item is marked dirty in both cases.
                                    if (!decimal.TryParse(xr.ReadElementContentAsString(), out o))
                                    {
                                        _Ownership = 100;
                                    }
                                    else
                                    {
                                        _Ownership = o;
                                    }
                                    _isDirty = true;
                                    break;
                                // These elements are matched but not stored; since the reader is
                                // not advanced here, the next Read steps into their content, and
                                // text nodes are not elements, so they are passed over.
                                case "date_valuation":
                                    break;
                                case "unit_price":
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any reader failure, such as a recognised element that contains child elements
                // instead of plain text, is rethrown as a severe TXDataException, and fields read
                // before the failure keep their new values.
                throw new TXDataException(ErrorSeverity.Severe,
                                            e.Source,
                                            "Fund import XML error",
                                            e.Message);
            }
        }

        #region "printing"

        /// <summary>
        /// Adds one paragraph to the given section, with a bold 12-point heading followed by
        /// 10-point label and value lines separated by line breaks; the longer labels get one tab
        /// and the others get two.
        /// </summary>
        public void PrintToPdf(Section sectEmp)
        {
            Paragraph par;
            par = sectEmp.AddParagraph();
            par.AddFormattedText("Managed Fund Asset",
                                TextFormat.Bold).Font.Size = 12;
            par.AddLineBreak();
            par.AddFormattedText("Fund name: ", TextFormat.NotBold).Font.Size = 10;
            par.AddTab();
            par.AddTab();
            par.AddFormattedText(_Name, TextFormat.NotBold).Font.Size = 10;
            par.AddLineBreak();
            par.AddFormattedText("Fund Code: ", TextFormat.NotBold).Font.Size = 10;
            par.AddTab();
            par.AddTab();
            par.AddFormattedText(_Code, TextFormat.NotBold).Font.Size = 10;
            par.AddLineBreak();
            par.AddFormattedText("Fund Number: ", TextFormat.NotBold).Font.Size = 10;
            par.AddTab();
            par.AddFormattedText(_Number, TextFormat.NotBold).Font.Size = 10;
            par.AddLineBreak();
            par.AddFormattedText("Owner/s: ",
                                TextFormat.NotBold).Font.Size = 10;
            par.AddTab();
            par.AddTab();
            par.AddFormattedText(_Owner,
                                TextFormat.NotBold).Font.Size = 10;
            par.AddLineBreak();
            par.AddFormattedText("Trust type: ",
                                TextFormat.NotBold).Font.Size = 10;
            par.AddTab();
            par.AddTab();
            par.AddFormattedText(_TrustType,
                                TextFormat.NotBold).Font.Size = 10;
            par.AddLineBreak();
            par.AddFormattedText("Ownership: ",
                                TextFormat.NotBold).Font.Size = 10;
            par.AddTab();
            par.AddTab();
            // N4 gives four decimal places with culture group separators, so 37.5 prints as
            // "37.5000" followed by the separate "%" text, giving "37.5000%".
            par.AddFormattedText(_Ownership.ToString("N4"),
                                TextFormat.NotBold).Font.Size = 10;
            par.AddFormattedText("%",
                                TextFormat.NotBold).Font.Size = 10;
            par.AddLineBreak();
            par.AddFormattedText("Asset created: ",
                                TextFormat.NotBold).Font.Size = 10;
            par.AddTab();
            par.AddFormattedText(_Created,
                                TextFormat.NotBold).Font.Size = 10;
            par.AddLineBreak();
            par.AddFormattedText("Asset updated: ",
                                TextFormat.NotBold).Font.Size = 10;
            par.AddTab();
            par.AddFormattedText(_Updated,
                                TextFormat.NotBold).Font.Size = 10;
            par.AddLineBreak();
            // The empty paragraph leaves a blank gap before whatever is added to the section next.
            sectEmp.AddParagraph("");
        }
        #endregion printing
    }
}
