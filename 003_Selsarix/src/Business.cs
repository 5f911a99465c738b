/*
 * Holds and persists one business asset: name, ABN, description, period, dates, type, GST status
 * and ownership share. Each public setter sets the inherited dirty flag only when the new value
 * differs from the stored one. SetNodeValues loads one saved node at a time. WriteXML,
 * CompileLocalXML and ExportLocalXML write the same element names back out, so field names must
 * stay in step across all four. TX15Import maps a different set of element names and then derives
 * Period from the dates. PrintToPdf renders the fields into a MigraDoc section. Name, Description,
 * Period and Type go through DataHelper.EncodeString on write and DecodeString on load, while ABN
 * and GST are stored as they are.
 */
using System;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;
using System.Xml;
using System.ComponentModel;


namespace Selsarix
{
    class Business : ItemBase
    {
        #region Properties

        /// <summary>
        /// Backing field for Name, starting empty. The setter compares before assigning, so
        /// assigning the value already held leaves _isDirty unchanged; the other properties follow
        /// the same pattern.
        /// </summary>
        private string _Name = "";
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

        /// <summary>
        /// ABN is kept as raw text. It is never passed through EncodeString or DecodeString in any
        /// reader or writer here.
        /// </summary>
        private string _ABN = "";
        public string ABN
        {
            get { return _ABN; }
            set
            {
                if (value != _ABN)
                {
                    _ABN = value;
                    _isDirty = true;
                }
            }
        }

        private string _Description = "";
        public string Description
        {
            get { return _Description; }
            set
            {
                if (value != _Description)
                {
                    _Description = value;
                    _isDirty = true;
                }
            }
        }

        private string _Period = "";
        public string Period
        {
            get { return _Period; }
            set
            {
                if (value != _Period)
                {
                    _Period = value;
                    _isDirty = true;
                }
            }
        }

        /// <summary>
        /// From and To both default to today's date at construction. When loading, unparsable text
        /// falls back to the profile's start or end date instead of this default.
        /// </summary>
        private DateTime _From = DateTime.Today.Date;
        public DateTime From
        {
            get { return _From; }
            set
            {
                if (value != _From)
                {
                    _From = value;
                    _isDirty = true;
                }
            }
        }

        private DateTime _To = DateTime.Today.Date;
        public DateTime To
        {
            get { return _To; }
            set
            {
                if (value != _To)
                {
                    _To = value;
                    _isDirty = true;
                }
            }
        }

        private string _Type = "";
        public string Type
        {
            get { return _Type; }
            set
            {
                if (value != _Type)
                {
                    _Type = value;
                    _isDirty = true;
                }
            }
        }

        /// <summary>
        /// GST is free text, for example whatever gst_registered held in a TX15 import. It is
        /// printed exactly as stored.
        /// </summary>
        private string _GST = "";
        public string GST
        {
            get { return _GST; }
            set
            {
                if (value != _GST)
                {
                    _GST = value;
                    _isDirty = true;
                }
            }
        }

        /// <summary>
        /// Ownership starts at 100.00. The loader also falls back to 100.00 when the saved text
        /// does not parse as a decimal.
        /// </summary>
        private decimal _Ownership = 100.00m;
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
        #endregion

        /// <summary>
        /// Every constructor sets the same workpaper type label, whichever base constructor runs.
        /// </summary>
        public Business() {
            _WorkpaperType = "Business Details";
        }

        public Business(string strProfile) : base(strProfile) {
            _WorkpaperType = "Business Details";
        }
        public Business(string strProfile, string _DisplayName) : base (strProfile, _DisplayName) {
            _WorkpaperType = "Business Details";
        }

        /// <summary>
        /// Intentionally empty override; a business needs no follow-up work after loading.
        /// </summary>
        public override void Postrequisites() {
        }

        /// <summary>
        /// Called with one node name and its text. Fields are assigned directly rather than through
        /// the properties, so loading never sets _isDirty. Names not listed, such as
        /// Business_Details, fall through to default and are ignored.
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
                case "Name":
                    _Name = DataHelper.DecodeString(strNodeValue);
                    break;
                case "ABN":
                    // An empty ABN node leaves _ABN as it was, which is "" on a new object. Both
                    // branches break, so nothing else happens here.
                    if (strNodeValue != "")
                    {
                        _ABN = strNodeValue;
                        break;
                    }
                    else
                        break;
                case "Description":
                    _Description = DataHelper.DecodeString(strNodeValue);
                    break;
                case "Period":
                    _Period = DataHelper.DecodeString(strNodeValue);
                    break;
                case "From":
                    string strFrom = strNodeValue;
                    DateTime dtFrom;
                    // DateTime.TryParse uses the current culture, matching the ToShortDateString
                    // used by the writers. Text that fails to parse, for example "", takes
                    // _Profile.StartDate, so _Profile must already be set when this node arrives.
                    if (!DateTime.TryParse(strFrom, out dtFrom))
                    {
                        _From = _Profile.StartDate;
                    }
                    else
                        _From = dtFrom;
                    break;
                case "To":
                    string strTo = strNodeValue;
                    DateTime dtTo;
                    // Same rule as From: unparsable text takes _Profile.EndDate.
                    if (!DateTime.TryParse(strTo, out dtTo))
                    {
                        _To = _Profile.EndDate;
                    }
                    else
                        _To = dtTo;
                    break;
                case "Type":
                    _Type = DataHelper.DecodeString(strNodeValue);
                    break;
                case "GST":
                    _GST = strNodeValue;
                    break;
                case "Ownership":
                    string strOwnership = strNodeValue;
                    decimal decOwnership;
                    // decimal.TryParse uses the current culture. "50.5" gives 50.5, while "" or
                    // "abc" gives the 100.00 default.
                    if (!decimal.TryParse(strOwnership, out decOwnership))
                    {
                        _Ownership = 100.00m;
                    }
                    else
                        _Ownership = decOwnership;
                    break;

                // Created and Updated are decoded on load. Among this class's writers, only
                // ExportLocalXML emits them.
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
        /// Writes the fields as sibling elements into whatever element the caller has open. Any
        /// exception is rethrown as a TXDataException with ERROR severity, carrying the original
        /// source and message.
        /// </summary>
        protected override void WriteXML(System.Xml.XmlTextWriter xwriter)
        {
            try
            {
                xwriter.WriteElementString("Name", DataHelper.EncodeString(_Name));
                xwriter.WriteElementString("ABN", _ABN);
                xwriter.WriteElementString("Description", DataHelper.EncodeString(_Description));
                xwriter.WriteElementString("Period", DataHelper.EncodeString(_Period));
                // ToShortDateString follows the current culture. Reading the saved file back
                // relies on TryParse seeing the same culture.
                xwriter.WriteElementString("From", _From.ToShortDateString());
                xwriter.WriteElementString("To", _To.ToShortDateString());
                xwriter.WriteElementString("Type", DataHelper.EncodeString(_Type));
                xwriter.WriteElementString("GST", _GST);
                // decimal.ToString also uses the current culture, which is the pairing
                // decimal.TryParse expects on load.
                xwriter.WriteElementString("Ownership", _Ownership.ToString());
            }
            catch (Exception ex)
            {
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.ERROR, ex.Source, "Business XML write argument error", ex.Message);
            }
        }

        /// <summary>
        /// Emits the same element list as WriteXML but returns the writer so the caller can
        /// continue writing. A field added to one of these writers should be added to the other.
        /// </summary>
        protected override System.Xml.XmlWriter CompileLocalXML(System.Xml.XmlWriter xwriter)
        {
            try
            {
                xwriter.WriteElementString("Name", DataHelper.EncodeString(_Name));
                xwriter.WriteElementString("ABN", _ABN);
                xwriter.WriteElementString("Description", DataHelper.EncodeString(_Description));
                xwriter.WriteElementString("Period", DataHelper.EncodeString(_Period));
                xwriter.WriteElementString("From", _From.ToShortDateString());
                xwriter.WriteElementString("To", _To.ToShortDateString());
                xwriter.WriteElementString("Type", DataHelper.EncodeString(_Type));
                xwriter.WriteElementString("GST", _GST);
                xwriter.WriteElementString("Ownership", _Ownership.ToString());

                return xwriter;
            }
            catch (Exception ex)
            {
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.ERROR, ex.Source, "Business XML compile argument error", ex.Message);
            }
        }

        /// <summary>
        /// Wraps the fields in its own Business_Details element and adds Created and Updated
        /// unencoded. An exception thrown between the start and end element leaves that element
        /// unclosed in the writer.
        /// </summary>
        public void ExportLocalXML(XmlTextWriter xwriter, Boolean _exportSensitive)
        {
            try
            {
                xwriter.WriteStartElement("Business_Details");                
                xwriter.WriteElementString("Name", DataHelper.EncodeString(_Name));
                xwriter.WriteElementString("ABN", _ABN);
                xwriter.WriteElementString("Description", DataHelper.EncodeString(_Description));
                xwriter.WriteElementString("Period", DataHelper.EncodeString(_Period));
                xwriter.WriteElementString("From", _From.ToShortDateString());
                xwriter.WriteElementString("To", _To.ToShortDateString());
                xwriter.WriteElementString("Type", DataHelper.EncodeString(_Type));
                xwriter.WriteElementString("GST", _GST);
                xwriter.WriteElementString("Ownership", _Ownership.ToString());

                xwriter.WriteElementString("Created", _Created);
                xwriter.WriteElementString("Updated", _Updated);

                xwriter.WriteEndElement();
            }
            catch (Exception ex)
            {
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.ERROR, ex.Source, "Business XML compile argument error", ex.Message);
            }
        }

        /// <summary>
        /// The display key is simply the current business name.
        /// </summary>
        protected override void SetDisplayKey()
        {
            _DisplayName = _Name;
        }

        /// <summary>
        /// Reads until the reader is exhausted, handling every element the reader yields.
        /// ReadString takes the element's text content. Each recognised field sets _isDirty. A null
        /// reader does nothing.
        /// </summary>
        public void TX15Import(System.Xml.XmlReader xr)
        {
            try
            {
                if (xr != null)
                {
                    while (xr.Read())
                    {

                        if (xr.NodeType == System.Xml.XmlNodeType.Element)
                        {
                            switch (xr.Name)
                            {
                                case "business_name":
                                    _Name = xr.ReadString();
                                    _isDirty = true;
                                    break;
                                case "business_abn":
                                    _ABN = xr.ReadString();
                                    _isDirty = true;
                                    break;
                                case "business_description":
                                    _Description = xr.ReadString();
                                    _isDirty = true;
                                    break;
                                case "business_period_start":
                                    string strFrom = xr.ReadString();
                                    // The profile's start date is passed to TX15Importer.ParseDate
                                    // together with the raw text.
                                    _From = TX15Importer.ParseDate(strFrom, _Profile.StartDate);
                                    _isDirty = true;
                                    break;
                                case "business_period_end":
                                    string strTo = xr.ReadString();
                                    _To = TX15Importer.ParseDate(strTo, _Profile.EndDate);
                                    _isDirty = true;
                                    break;
                                // Only the exact, case-sensitive text "False" maps to
                                // "Non-primary". Any other value, including "false" or an empty
                                // string, becomes "Primary".
                                case "business_type":
                                    _Type = xr.ReadString();
                                    if (_Type == "False")
                                        _Type = "Non-primary";
                                    else
                                        _Type = "Primary";
                                    _isDirty = true;
                                    break;
                                case "gst_registered":
                                    _GST = xr.ReadString();
                                    _isDirty = true;
                                    break;
                                // date_valuation and business_value are recognised but their
                                // contents are not read.
                                case "date_valuation":
                                    break;
                                case "business_value":
                                    break;
                                default:
                                    break;
                            }
                        }
                        // This runs after every node the reader visits, not only after elements,
                        // so Period ends up reflecting the final From and To. For example, with a
                        // profile running 1 July to 30 June, From = 1 July and To = 30 June gives
                        // "Whole Year", while To = 29 June gives "Part Year". _isDirty is not set
                        // here.
                        if (_From == _Profile.StartDate && _To == _Profile.EndDate) {
                            _Period = "Whole Year";
                        } else {
                            _Period = "Part Year";

                        }
                    }




                }
            }
            catch (Exception ex)
            {
                // Any failure during import, including a null _Profile, surfaces as a
                // TXDataException with the original message.
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.ERROR, ex.Source, "Business import XML error", ex.Message);
            }
        }

        /// <summary>
        /// Builds a single paragraph, using line breaks between fields and tabs to line the values
        /// up. The ABN and GST lines appear only when TaxJurisdiction is exactly "Australia".
        /// _exportSensitive is not read in this method.
        /// </summary>
        public void PrintToPdf(Section sectEmp, Boolean _exportSensitive)
        {
            
            Paragraph para1 = sectEmp.AddParagraph();
            // AddFormattedText returns the text run, so the font size is set on that run alone.
            para1.AddFormattedText("Business Asset", TextFormat.Bold).Font.Size = 12;
            para1.AddLineBreak();
            para1.AddFormattedText("Business name: ", TextFormat.NotBold).Font.Size = 10;
            para1.AddTab();
            // Name, Description, Type and Period are passed through DecodeString again at print
            // time.
            para1.AddFormattedText(DataHelper.DecodeString(_Name), TextFormat.NotBold).Font.Size = 10;
            para1.AddLineBreak();
            if (_Profile.TaxJurisdiction == "Australia") {
                para1.AddFormattedText("Account ABN: ", TextFormat.NotBold).Font.Size = 10;
                para1.AddTab();
                para1.AddTab();
                para1.AddFormattedText(_ABN, TextFormat.NotBold).Font.Size = 10;
                para1.AddLineBreak();
            }
            para1.AddFormattedText("Description: ", TextFormat.NotBold).Font.Size = 10;
            para1.AddTab();
            para1.AddTab();
            para1.AddFormattedText(DataHelper.DecodeString(_Description), TextFormat.NotBold).Font.Size = 10;
            para1.AddLineBreak();
            if (_Profile.TaxJurisdiction == "Australia") {
                para1.AddFormattedText("Registered for GST: ", TextFormat.NotBold).Font.Size = 10;
                para1.AddTab();
                para1.AddFormattedText(_GST, TextFormat.NotBold).Font.Size = 10;
                para1.AddLineBreak();
            }
            para1.AddFormattedText("Business type: ", TextFormat.NotBold).Font.Size = 10;
            para1.AddTab();
            para1.AddFormattedText(DataHelper.DecodeString(_Type), TextFormat.NotBold).Font.Size = 10;
            para1.AddLineBreak();
            para1.AddFormattedText("Business period: ", TextFormat.NotBold).Font.Size = 10;
            para1.AddTab();
            para1.AddFormattedText(DataHelper.DecodeString(_Period), TextFormat.NotBold).Font.Size = 10;
            para1.AddLineBreak();
            
            // The exact dates are shown only when Period is the exact string "Part Year". Any
            // other value, including "", prints no dates.
            if (_Period == "Part Year") {
                para1.AddFormattedText("From: ", TextFormat.NotBold).Font.Size = 10;
                para1.AddTab();
                para1.AddTab();
                para1.AddTab();
                para1.AddFormattedText(_From.ToShortDateString(), TextFormat.NotBold).Font.Size = 10;
                para1.AddLineBreak();
                para1.AddFormattedText("To: ", TextFormat.NotBold).Font.Size = 10;
                para1.AddTab();
                para1.AddTab();
                para1.AddTab();
                para1.AddFormattedText(_To.ToShortDateString(), TextFormat.NotBold).Font.Size = 10;
                para1.AddLineBreak();
            }
            para1.AddFormattedText("Asset created: ", TextFormat.NotBold).Font.Size = 10;
            para1.AddTab();
            para1.AddFormattedText(_Created, TextFormat.NotBold).Font.Size = 10;
            para1.AddLineBreak();
            para1.AddFormattedText("Asset updated: ", TextFormat.NotBold).Font.Size = 10;
            para1.AddTab();
            para1.AddFormattedText(_Updated, TextFormat.NotBold).Font.Size = 10;
            para1.AddLineBreak();
            // The empty paragraph leaves a gap before whatever is added to the section next.
            sectEmp.AddParagraph("");
        }
    }
}
