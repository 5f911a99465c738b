/*
 * Holds one share holding as an ItemBase item: entity name, holder, registry number, security code
 * and ownership percentage. It moves these fields between stored nodes, XML, a TX15 import and a
 * PDF section. Property setters and the TX15 import mark the item dirty, while SetNodeValues fills
 * fields from node name/value pairs without touching that flag. WriteXML and CompileLocalXML write
 * the same five elements, and ExportLocalXML wraps them with the timestamps in a Share_Details
 * element. Text goes through DataHelper.EncodeString on the way out and DecodeString on the way
 * back in. After an import, SetDisplayKey rebuilds the display name from the name and SRN.
 */
using System;

namespace Selsarix
{
    using MigraDoc = MigraDocCore;
    /// <summary>
    /// Fields such as _isDirty, _ProfileID, _Created, _Updated and _DisplayName are not declared in
    /// this class but are read and set by its members.
    /// </summary>
    class Share : ItemBase
    {
        #region Member Fields
        private string _Name = ""; // Company or entity name registering share
        private string _Owner = ""; // Name of shareholder
        private string _SRN = ""; // Share Registry Number or HIN (OK manual entry of shares)
        private string _Code = ""; // eg WBC for Westpac Banking Corporation
        /// <summary>
        /// Starts at 100 so a new share is fully held until changed; 100 is also the fallback
        /// whenever a stored or imported percentage fails to parse.
        /// </summary>
        private decimal _Ownership = 100; // percentage value of the securities ownership of holder
        #endregion

        #region Properties
        /// <summary>
        /// Each setter sets _isDirty only when the value actually changes, so assigning the current
        /// value leaves the flag as it was; string comparison is ordinal, so a change of case alone
        /// counts as a change.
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
        public string Owner
        {
            get { return _Owner; }
            set
            {
                if (value != _Owner)
                {
                    _Owner = value;
                    _isDirty = true;
                }
            }

        }
        public string SRN
        {
            get { return _SRN; }
            set
            {
                if (value != _SRN)
                {
                    _SRN = value;
                    _isDirty = true;
                }
            }

        }
        public string Code
        {
            get { return _Code; }
            set
            {
                if (value != _Code)
                {
                    _Code = value;
                    _isDirty = true;
                }
            }

        }
        /// <summary>
        /// Decimal comparison is by value, so setting 50.00 when 50 is held counts as equal and
        /// does not mark the item dirty.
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
        #endregion

        #region Constructors
        /// <summary>
        /// Every constructor passes its arguments to the matching ItemBase constructor and then
        /// sets the workpaper type, so that value is the same whichever overload is used.
        /// </summary>
        public Share()
            : base()
        {
            _WorkpaperType = "Share Details";
        }

        public Share(string strProfile)
            : base(strProfile)
        {
            _WorkpaperType = "Share Details";
        }
        
        public Share(string strProfile, string _DisplayName)
            : base(strProfile, _DisplayName)
        {
            _WorkpaperType = "Share Details";
        }

        #endregion

        /// <summary>
        /// Maps one node name to one field; names not listed fall through and are ignored. Text
        /// fields are decoded, but Version and ProfileID are stored as given. The dirty flag is not
        /// touched, so loading does not count as an edit.
        /// </summary>
        protected override void SetNodeValues(string strNodeName, string strNodeValue)
        {
            string strValue;
            decimal _decVal;

            switch (strNodeName)
            {
                case "Version":
                    _VersionReceived = strNodeValue;
                    break;
                case "ProfileID":
                    _ProfileID = strNodeValue;
                    break;
                // The node is called Share, not Name, matching the element WriteXML writes for
                // _Name.
                case "Share":
                    _Name = DataHelper.DecodeString(strNodeValue);
                    break;
                case "Owner":
                    _Owner = DataHelper.DecodeString(strNodeValue);
                    break;
                case "SRN":
                    _SRN = DataHelper.DecodeString(strNodeValue);
                    break;
                case "Code":
                    _Code = DataHelper.DecodeString(strNodeValue);
                    break;
                // Parsing uses the current culture; text that fails to parse, such as "" or "abc",
                // sets 100 rather than 0, while "37.5" sets 37.5.
                case "Ownership":
                    strValue = strNodeValue;
                    if (!decimal.TryParse(strValue, out _decVal))
                        _Ownership = 100;
                    else
                        _Ownership = _decVal;
                    break;
                case "Created":
                    _Created = DataHelper.DecodeString(strNodeValue);
                    break;
                case "Updated":
                    _Updated = DataHelper.DecodeString(strNodeValue);
                    break;
            }
            
        }

       

        #region XML Methods
        /// <summary>
        /// These element names are the ones SetNodeValues reads back; Ownership is written in the
        /// current culture's number format and is not encoded.
        /// </summary>
        protected override void WriteXML(System.Xml.XmlTextWriter xwriter)
        {
            try
            {
                xwriter.WriteElementString("Share", DataHelper.EncodeString(_Name));
                xwriter.WriteElementString("Owner", DataHelper.EncodeString(_Owner));
                xwriter.WriteElementString("SRN", DataHelper.EncodeString(_SRN));
                xwriter.WriteElementString("Code", DataHelper.EncodeString(_Code));
                xwriter.WriteElementString("Ownership", _Ownership.ToString());

            }
            catch (Exception ex)
            {
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.MajorError, ex.Source, "Share XML compile error", ex.Message);
            }
        }

        /// <summary>
        /// Writes the same elements as WriteXML but returns the writer it was given, so a caller
        /// can keep writing on it.
        /// </summary>
        protected override System.Xml.XmlWriter CompileLocalXML(System.Xml.XmlWriter xwriter)
        {
            try
            {
                xwriter.WriteElementString("Share", DataHelper.EncodeString(_Name));
                xwriter.WriteElementString("Owner", DataHelper.EncodeString(_Owner));
                xwriter.WriteElementString("SRN", DataHelper.EncodeString(_SRN));
                xwriter.WriteElementString("Code", DataHelper.EncodeString(_Code));
                xwriter.WriteElementString("Ownership", _Ownership.ToString());

                return xwriter;
            }
            catch (Exception ex)
            {
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.MajorError, ex.Source, "Share XML compile error", ex.Message);
            }
        }

        /// <summary>
        /// Unlike the two methods above, this one opens and closes its own Share_Details element
        /// and adds the Created and Updated stamps, which are written as they are, without
        /// EncodeString.
        /// </summary>
        public void ExportLocalXML(System.Xml.XmlTextWriter xwriter)
        {
            try
            {
                xwriter.WriteStartElement("Share_Details");
                xwriter.WriteElementString("Share", DataHelper.EncodeString(_Name));
                xwriter.WriteElementString("Owner", DataHelper.EncodeString(_Owner));
                xwriter.WriteElementString("SRN", DataHelper.EncodeString(_SRN));
                xwriter.WriteElementString("Code", DataHelper.EncodeString(_Code));
                xwriter.WriteElementString("Ownership", _Ownership.ToString());
                
                xwriter.WriteElementString("Created", _Created);
                xwriter.WriteElementString("Updated", _Updated);

                xwriter.WriteEndElement();

            }
            catch (Exception ex)
            {
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.MajorError, ex.Source, "Share XML compile error", ex.Message);
            }

        }
        #endregion

        /// <summary>
        /// For example, Name "Alpha" and SRN "X123" give "Alpha - X123"; an empty SRN still leaves
        /// the trailing " - ".
        /// </summary>
        protected override void SetDisplayKey()
        {
            _DisplayName = _Name + " - " + _SRN;
        }

        #region TX15 Import
        /// <summary>
        /// Reads to the end of the reader, taking values from elements matched by name at any depth
        /// and skipping all other nodes; a null reader does nothing. Each matched element sets
        /// _isDirty even when the value is unchanged, and values are taken as raw text without
        /// DecodeString.
        /// </summary>
        public void TX15Import(System.Xml.XmlReader xr)
        {
            try
            {
                if (xr != null)
                {
                    bool _skipRead = false;
                    while (_skipRead || xr.Read())
                    {
                        _skipRead = false;
                        decimal _decVal;
                        switch (xr.NodeType)
                        {
                            case System.Xml.XmlNodeType.Element:
                                switch (xr.Name)
                                {
                                    case "company_entity":
                                        // ReadElementContentAsString moves the reader past the
                                        // element, so the loop handles the node it stops on
                                        // before reading again.
                                        _Name = xr.ReadElementContentAsString();
                                        _skipRead = true;
                                        _isDirty = true;
                                        break;
                                    case "account_name":
                                        _Owner = xr.ReadElementContentAsString();
                                        _skipRead = true;
                                        _isDirty = true;
                                        break;
                                    case "srn_hin":
                                        _SRN = xr.ReadElementContentAsString();
                                        _skipRead = true;
                                        _isDirty = true;
                                        break;
                                    case "security_code":
                                        _Code = xr.ReadElementContentAsString();
                                        _skipRead = true;
                                        _isDirty = true;
                                        break;
                                    case "share_percentage":
                                        // This 100 is overwritten by TryParse, which yields 0 on
                                        // failure, so the failure branch sets 100 itself; "25"
                                        // gives 25 and "n/a" gives 100.
                                        _decVal = 100;
                                        _skipRead = true;
                                        if (!decimal.TryParse(xr.ReadElementContentAsString(), out _decVal))
                                        {
                                            _Ownership = 100;
                                            _isDirty = true;
                                        }
                                        else
                                        {
                                            _Ownership = _decVal;
                                            _isDirty = true;
                                        }
                                        break;
                                    
                                        
                                }
                                break;


                        }
                    }
                    // The name gets a fallback before the display key is built, so an import with
                    // no company_entity and SRN "X1" shows "[No Name] - X1".
                    if (_Name == "")
                        _Name = "[No Name]";
                    SetDisplayKey();
                }
            }
            catch (Exception ex)
            {
                // Reader errors, such as malformed XML or a matched element that holds child
                // elements, surface as TXDataException with MajorError severity.
                throw new TXDataException(GalvaRo.Framework.Library.ErrorSeverity.MajorError, ex.Source, "Share import XML error", ex.Message);
            }

        }

        #endregion

        /// <summary>
        /// Appends one paragraph to the given section: a bold 12-point heading, then one 10-point
        /// label and value per line. An empty paragraph follows and leaves a gap before whatever is
        /// added next.
        /// </summary>
        public void PrintToPdf(MigraDoc.DocumentObjectModel.Section sectEmp)
        {
            MigraDoc.DocumentObjectModel.Paragraph paraHeader = sectEmp.AddParagraph();
            paraHeader.AddFormattedText("Shares Asset", MigraDoc.DocumentObjectModel.TextFormat.Bold).Font.Size = 12;
            paraHeader.AddLineBreak();
            paraHeader.AddFormattedText("Company/Entity: ", MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            // Labels take one or two tabs so the values line up on the section's tab stops; the
            // shorter labels (Owner/s, SRN/HIN, Ownership) take two.
            paraHeader.AddTab();
            paraHeader.AddFormattedText(_Name, MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            paraHeader.AddLineBreak();
            paraHeader.AddFormattedText("Owner/s: ", MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            paraHeader.AddTab();
            paraHeader.AddTab();
            paraHeader.AddFormattedText(_Owner, MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            paraHeader.AddLineBreak();
            paraHeader.AddFormattedText("SRN/HIN: ", MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            paraHeader.AddTab();
            paraHeader.AddTab();
            paraHeader.AddFormattedText(_SRN, MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            paraHeader.AddLineBreak();
            paraHeader.AddFormattedText("Security Code: ", MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            paraHeader.AddTab();
            paraHeader.AddFormattedText(_Code, MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            paraHeader.AddLineBreak();
            paraHeader.AddFormattedText("Ownership: ", MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            paraHeader.AddTab();
            paraHeader.AddTab();
            // N4 gives four decimals with group separators in the current culture, e.g. 1234.5
            // prints as 1,234.5000 in an English culture, and then % is appended.
            paraHeader.AddFormattedText(_Ownership.ToString("N4"), MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10; 
            paraHeader.AddFormattedText("%", MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            paraHeader.AddLineBreak();
            paraHeader.AddFormattedText("Asset created: ", MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            paraHeader.AddTab();
            // Timestamps print exactly as stored, with no date formatting.
            paraHeader.AddFormattedText(_Created, MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            paraHeader.AddLineBreak();
            paraHeader.AddFormattedText("Asset updated: ", MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            paraHeader.AddTab();
            paraHeader.AddFormattedText(_Updated, MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            paraHeader.AddLineBreak();
            sectEmp.AddParagraph("");
        }
    }
}
