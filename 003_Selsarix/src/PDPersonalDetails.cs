/*
 * Holds one person's name, birth date, gender and contact details as a workpaper item built on
 * ItemBase, and moves them between fields, XML and a PDF section. GetData runs the base load and
 * then clears the dirty flag; SetNodeValues, an override of a base hook, maps each named node to a
 * field and decodes the name and email values. WriteXML, CompileLocalXML and ExportLocalXML write
 * the same ten elements and encode the same four fields. TX15Import reads a different, lower-case
 * set of element names and stores their text undecoded. Each property setter marks the item dirty
 * on a real change, as does each recognised import element.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using System.Linq;
using System.Xml;
using System.Data;
using System.Data.Sql;
using System.Data.SqlTypes;
using System.Data.SqlClient;
using GalvaRo.Framework.Library;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;
using MigraDocCore.DocumentObjectModel.Shapes;
using MigraDocCore.Rendering;

namespace Selsarix
{
    using MigraDoc = MigraDocCore;
    class PDPersonalDetails : ItemBase
    {

        #region Private properties

        /// <summary>
        /// Text fields start as empty strings rather than null, so the equality checks in the
        /// setters and the empty-last-name test in PrintToPdf work without null checks.
        /// </summary>
        private string _Title = string.Empty;
        private string _FirstName = string.Empty;
        private string _OtherNames = string.Empty;
        private string _LastName = string.Empty;
        /// <summary>
        /// Starts at today's date with no time part, the same value used later when a stored or
        /// imported date cannot be parsed.
        /// </summary>
        private DateTime _DOB = DateTime.Today.Date;
        private string _Gender = string.Empty;
        private string _Phone = string.Empty;
        private string _Mobile = string.Empty;
        private string _Fax = string.Empty;
        private string _Email = string.Empty;

        #endregion

        #region Exposed Properties

        public string Title
        {
            get { return _Title; }
            // The field is set and the item marked dirty only when the value actually differs, so
            // assigning the current value leaves the dirty flag as it was; the other setters
            // follow the same pattern.
            set { if (value != _Title) { _Title = value; _isDirty = true; } }
        }

        public string FirstName
        {
            get { return _FirstName; }
            set { if (value != _FirstName) { _FirstName = value; _isDirty = true; } }
        }

        public string OtherNames
        {
            get { return _OtherNames; }
            set { if (value != _OtherNames) { _OtherNames = value; _isDirty = true; } }
        }

        public string LastName
        {
            get { return _LastName; }
            set { if (value != _LastName) { _LastName = value; _isDirty = true; } }
        }

        public DateTime DOB
        {
            get { return _DOB; }
            // DateTime inequality compares the full value including time, so a value with a time
            // part differs from the stored date-only value and marks the item dirty.
            set { if (value != _DOB) { _DOB = value; _isDirty = true; } }
        }

        public string Gender
        {
            get { return _Gender; }
            set { if (value != _Gender) { _Gender = value; _isDirty = true; } }
        }

        public string Phone
        {
            get { return _Phone; }
            set { if (value != _Phone) { _Phone = value; _isDirty = true; } }
        }

        public string Mobile
        {
            get { return _Mobile; }
            set { if (value != _Mobile) { _Mobile = value; _isDirty = true; } }
        }

        public string Fax
        {
            get { return _Fax; }
            set { if (value != _Fax) { _Fax = value; _isDirty = true; } }
        }

        public string Email
        {
            get { return _Email; }
            set { if (value != _Email) { _Email = value; _isDirty = true; } }
        }
        #endregion

        #region Constructors

        #region Default constructor
        public PDPersonalDetails()
        {
            // Both the workpaper type and the display name take the same fixed label; GetData
            // later builds the item type from the workpaper type.
            _WorkpaperType = "Personal Details";
            _DisplayName = "Personal Details";
        }
        #endregion

        #region Constructor with profile identifier

        public PDPersonalDetails(string strProfile) : base(strProfile)
        {
            _WorkpaperType = "Personal Details";
            _DisplayName = "Personal Details";
        }

        #endregion

        #region Constructor with profile and displayname

        /// <summary>
        /// The profile and the given display name are both passed to the base constructor before
        /// this body runs.
        /// </summary>
        public PDPersonalDetails(string strProfile, string _DisplayName) : base(strProfile, _DisplayName)
        {
            _WorkpaperType = "Personal Details";
            _DisplayName = "Personal Details";
        }
        #endregion

        #endregion

        #region Methods

        #region GetData

        /// <summary>
        /// Loads through the base class, then clears the dirty flag so a freshly loaded item counts
        /// as unchanged.
        /// </summary>
        public override void GetData()
        {
            try
            {
                base.GetData();
                _isDirty = false;
            }
            catch (Exception ex)
            {
                // Any failure during the load is rethrown as a high-severity TXDataException that
                // keeps the original source and message; the item type is then left unset.
                throw new TXDataException(ErrorSeverity.High, ex.Source, "PDPersonalDetails getdata error", ex.Message);
            }
            // Runs only after a successful load and needs a loaded profile; for a profile named
            // Smith the item type becomes "Personal Details for Smith".
            _ItemType = _WorkpaperType + @" for " + _Profile.ProfileName;
        }

        /// <summary>
        /// Stores each incoming node value by its element name. Unknown names are ignored. Fields
        /// are written directly rather than through the properties, so loading never sets the dirty
        /// flag.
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
                case "Title":
                    _Title = strNodeValue;
                    break;
                case "FirstName":
                    // FirstName, OtherNames, LastName and Email are decoded here because the
                    // writers encode those same four fields; Title, Gender and the phone numbers
                    // are stored as they arrive, matching how they are written.
                    _FirstName = DataHelper.DecodeString(strNodeValue);
                    break;
                case "OtherNames":
                    _OtherNames = DataHelper.DecodeString(strNodeValue);
                    break;
                case "LastName":
                    _LastName = DataHelper.DecodeString(strNodeValue);
                    break;
                case "DOB":
                    DateTime tmpDate;
                    // TryParse follows the current culture, which reads the year-first text
                    // written by the XML writers; any value it cannot parse falls back to today's
                    // date instead of failing the load.
                    if (DateTime.TryParse(strNodeValue, out tmpDate)){
                        _DOB = tmpDate;
                    } else {
                        _DOB = DateTime.Today.Date;
                    }
                    break;
                case "Gender":
                    _Gender = strNodeValue;
                    break;
                case "Phone":
                    _Phone = strNodeValue;
                    break;
                case "Mobile":
                    _Mobile = strNodeValue;
                    break;
                case "Fax":
                    _Fax = strNodeValue;
                    break;
                case "Email":
                    _Email = DataHelper.DecodeString(strNodeValue);
                    break;
                case "Created":
                    // Created and Updated are read back here but none of the writers in this class
                    // emits them.
                    _Created = DataHelper.DecodeString(strNodeValue);
                    break;
                case "Updated":
                    _Updated = DataHelper.DecodeString(strNodeValue);
                    break;
            }
        }
        #endregion

        #region WriteXML

        /// <summary>
        /// Writes only the ten detail elements, with no enclosing element; any wrapper and the
        /// version, profile and timestamp values are not written here.
        /// </summary>
        protected override void WriteXML(XmlTextWriter xwriter)
        {
            try
            {
                xwriter.WriteElementString("Title", _Title);
                xwriter.WriteElementString("FirstName", DataHelper.EncodeString(_FirstName));
                xwriter.WriteElementString("OtherNames", DataHelper.EncodeString(_OtherNames));
                xwriter.WriteElementString("LastName", DataHelper.EncodeString(_LastName));
                // The date is written year first, which DateTime.TryParse reads back the same
                // under any culture.
                xwriter.WriteElementString("DOB", _DOB.ToString("yyyy-MM-dd"));
                xwriter.WriteElementString("Gender", _Gender);
                xwriter.WriteElementString("Phone", _Phone);
                xwriter.WriteElementString("Mobile", _Mobile);
                xwriter.WriteElementString("Fax", _Fax);
                xwriter.WriteElementString("Email", DataHelper.EncodeString(_Email));
            }
            catch (Exception ex)
            {
                // A writer failure partway through leaves the elements already written in place
                // and surfaces as a high-severity TXDataException.
                throw new TXDataException(ErrorSeverity.High, ex.Source, "PDPersonalDetails XML compile error", ex.Message);
            }
        }

        #endregion

        /// <summary>
        /// implementation of XML compiler
        /// </summary>
        protected override XmlWriter CompileLocalXML(XmlWriter xwriter)
        {
            // Emits exactly the elements WriteXML emits, with the same encoding and date format,
            // so either output reads back through SetNodeValues.
            try
            {
                xwriter.WriteElementString("Title", _Title);
                xwriter.WriteElementString("FirstName", DataHelper.EncodeString(_FirstName));
                xwriter.WriteElementString("OtherNames", DataHelper.EncodeString(_OtherNames));
                xwriter.WriteElementString("LastName", DataHelper.EncodeString(_LastName));
                xwriter.WriteElementString("DOB", _DOB.ToString("yyyy-MM-dd"));
                xwriter.WriteElementString("Gender", _Gender);
                xwriter.WriteElementString("Phone", _Phone);
                xwriter.WriteElementString("Mobile", _Mobile);
                xwriter.WriteElementString("Fax", _Fax);
                xwriter.WriteElementString("Email", DataHelper.EncodeString(_Email));
                // Returns the writer it was given, so the caller can go on writing to it.
                return xwriter;
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.High, ex.Source, "PDPersonalDetails XML compile argument error", ex.Message);
            }
        }

        /// <summary>
        /// Same content as CompileLocalXML, but enclosed in a Personal_Information element so the
        /// block stands as one node in a larger export.
        /// </summary>
        public void ExportLocalXML(XmlTextWriter xwriter)
        {
            try
            {
                // The start element must be matched by the WriteEndElement below; if a write in
                // between throws, the element stays open when the exception leaves.
                xwriter.WriteStartElement("Personal_Information");
                xwriter.WriteElementString("Title", _Title);
                xwriter.WriteElementString("FirstName", DataHelper.EncodeString(_FirstName));
                xwriter.WriteElementString("OtherNames", DataHelper.EncodeString(_OtherNames));
                xwriter.WriteElementString("LastName", DataHelper.EncodeString(_LastName));
                xwriter.WriteElementString("DOB", _DOB.ToString("yyyy-MM-dd"));
                xwriter.WriteElementString("Gender", _Gender);
                xwriter.WriteElementString("Phone", _Phone);
                xwriter.WriteElementString("Mobile", _Mobile);
                xwriter.WriteElementString("Fax", _Fax);
                xwriter.WriteElementString("Email", DataHelper.EncodeString(_Email));
                xwriter.WriteEndElement();
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.High, ex.Source, "PDPersonalDetails XML compile argument error", ex.Message);
            }
        }

        protected override void SetDisplayKey()
        {
            // Fills in the display name only when it is empty; a name that is already set is kept.
            if (_DisplayName == "")
            {
                _DisplayName = _WorkpaperType;
            }
        }

        /// <summary>
        /// import personal details from tax return
        /// </summary>
        public void TX15Import(System.Xml.XmlReader xr){
            try
            {
                // A null reader does nothing at all, leaving every field and the dirty flag
                // unchanged.
                if (xr != null)
                {
                    DateTime dummyDate;
                    // Set when a case has already moved the reader past the current element, so
                    // the next pass handles the node the reader now sits on instead of calling
                    // Read and skipping it.
                    bool advanced = false;
                    // Read runs only when the previous pass did not advance, because the OR stops
                    // before calling it when the flag is set; the loop ends when Read reports
                    // there are no more nodes.
                    while (advanced || xr.Read())
                    {
                        advanced = false;
                        // Only element nodes are matched; text, whitespace and end tags are passed
                        // over by the next Read.
                        if (xr.NodeType == System.Xml.XmlNodeType.Element)
                        {
                            advanced = true;
                            switch (xr.Name)
                            {
                                case "title":
                                    // Imported values are stored exactly as read, with no
                                    // DecodeString call, unlike the load path; each case marks the
                                    // item dirty because the data came from outside the saved
                                    // workpaper.
                                    _Title = xr.ReadElementContentAsString();
                                    _isDirty = true;
                                    break;
                                case "surname":
                                    _LastName = xr.ReadElementContentAsString();
                                    _isDirty = true;
                                    break;
                                case "first_name":
                                    _FirstName = xr.ReadElementContentAsString();
                                    _isDirty = true;
                                    break;
                                // The single "initial" element fills the other-names field.
                                case "initial":
                                    _OtherNames = xr.ReadElementContentAsString();
                                    _isDirty = true;
                                    break;
                                case "date_of_birth":
                                    dummyDate = DateTime.Today.Date;
                                    // ReadElementContentAsString already advances the reader past
                                    // the element, so the loop skips its own Read for the next node; an
                                    // unparsable date falls back to today, as on load.
                                    if (!DateTime.TryParse(xr.ReadElementContentAsString(), out dummyDate))
                                    {
                                        _DOB = DateTime.Today.Date;
                                    }
                                    else
                                    {
                                        _DOB = dummyDate;
                                    }
                                    _isDirty = true;
                                    break;
                                case "gender":
                                    _Gender = xr.ReadElementContentAsString();
                                    _isDirty = true;
                                    break;
                                // The "telephone" element fills the phone field; there is no case
                                // for a mobile number, so the mobile field keeps whatever it held
                                // before the import.
                                case "telephone":
                                    _Phone = xr.ReadElementContentAsString();
                                    _isDirty = true;
                                    break;
                                case "fax":
                                    _Fax = xr.ReadElementContentAsString();
                                    _isDirty = true;
                                    break;
                                case "email":
                                    _Email = xr.ReadElementContentAsString();
                                    _isDirty = true;
                                    break;
                                default:
                                    // An unrecognised element was not consumed, so the flag is
                                    // reset and Read moves into its children; matching elements
                                    // are therefore found at any depth, not only as direct
                                    // children.
                                    advanced = false;
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Parse errors from the reader and failures to read element content all surface as
                // a single high-severity TXDataException.
                throw new TXDataException(ErrorSeverity.High, ex.Source, "PDPersonalDetails import XML error", ex.Message);
            }
        }

        /// <summary>
        /// print personal details to pdf file section
        /// </summary>
        public void PrintToPdf(Section sect)
        {
            Paragraph para;
            MigraDoc.DocumentObjectModel.FormattedText ftext;

            // All output goes into one paragraph, with line breaks separating the rows instead of
            // separate paragraphs.
            para = sect.AddParagraph();

            ftext = para.AddFormattedText("Personal Details", TextFormat.Bold);
            ftext.Font.Size = 12;
            // A 12-point bold heading sits above the 10-point rows that follow.
            para.AddLineBreak();

            // The whole block depends only on the last name; with an empty last name, a single "No
            // details available" line is printed even if other fields hold values.
            if (_LastName != "")
            {
                ftext = para.AddFormattedText("Title: ", TextFormat.NotBold);
                ftext.Font.Size = 10;
                // Labels differ in length, so the shorter labels get three tabs, the medium ones
                // two and "Other name/s: " one.
                para.AddTab();
                para.AddTab();
                para.AddTab();
                ftext = para.AddFormattedText(_Title, TextFormat.NotBold);
                ftext.Font.Size = 10;
                para.AddLineBreak();

                ftext = para.AddFormattedText("First name: ", TextFormat.NotBold);
                ftext.Font.Size = 10;
                para.AddTab();
                para.AddTab();
                ftext = para.AddFormattedText(_FirstName, TextFormat.NotBold);
                ftext.Font.Size = 10;
                para.AddLineBreak();

                ftext = para.AddFormattedText("Other name/s: ", TextFormat.NotBold);
                ftext.Font.Size = 10;
                para.AddTab();
                ftext = para.AddFormattedText(_OtherNames, TextFormat.NotBold);
                ftext.Font.Size = 10;
                para.AddLineBreak();

                ftext = para.AddFormattedText("Last name: ", TextFormat.NotBold);
                ftext.Font.Size = 10;
                para.AddTab();
                para.AddTab();
                ftext = para.AddFormattedText(_LastName, TextFormat.NotBold);
                ftext.Font.Size = 10;
                para.AddLineBreak();

                ftext = para.AddFormattedText("Date of birth: ", TextFormat.NotBold);
                ftext.Font.Size = 10;
                para.AddTab();
                para.AddTab();
                // The printed date uses the current culture's short date format, unlike the fixed
                // year-first format used in XML.
                ftext = para.AddFormattedText(_DOB.ToShortDateString(), TextFormat.NotBold);
                ftext.Font.Size = 10;
                para.AddLineBreak();

                ftext = para.AddFormattedText("Gender: ", TextFormat.NotBold);
                ftext.Font.Size = 10;
                para.AddTab();
                para.AddTab();
                ftext = para.AddFormattedText(_Gender, TextFormat.NotBold);
                ftext.Font.Size = 10;
                para.AddLineBreak();
                // A second line break leaves a blank line before the contact heading.
                para.AddLineBreak();

                // The contact rows are printed under their own bold heading within the same
                // paragraph.
                ftext = para.AddFormattedText("Contact Details", TextFormat.Bold);
                ftext.Font.Size = 12;
                para.AddLineBreak();

                ftext = para.AddFormattedText("Phone: ", TextFormat.NotBold);
                ftext.Font.Size = 10;
                para.AddTab();
                para.AddTab();
                para.AddTab();
                ftext = para.AddFormattedText(_Phone, TextFormat.NotBold);
                ftext.Font.Size = 10;
                para.AddLineBreak();

                ftext = para.AddFormattedText("Mobile: ", TextFormat.NotBold);
                ftext.Font.Size = 10;
                para.AddTab();
                para.AddTab();
                ftext = para.AddFormattedText(_Mobile, TextFormat.NotBold);
                ftext.Font.Size = 10;
                para.AddLineBreak();

                ftext = para.AddFormattedText("Fax: ", TextFormat.NotBold);
                ftext.Font.Size = 10;
                para.AddTab();
                para.AddTab();
                para.AddTab();
                ftext = para.AddFormattedText(_Fax, TextFormat.NotBold);
                ftext.Font.Size = 10;
                para.AddLineBreak();

                ftext = para.AddFormattedText("Email: ", TextFormat.NotBold);
                ftext.Font.Size = 10;
                para.AddTab();
                para.AddTab();
                para.AddTab();
                ftext = para.AddFormattedText(_Email, TextFormat.NotBold);
                ftext.Font.Size = 10;
                para.AddLineBreak();

                // The extra break leaves a blank line after the last contact row, separating this
                // block from whatever is added to the section next.
                para.AddLineBreak();
            } else {
                // Printed in bold at 10 points under the heading, in place of all detail and
                // contact rows.
                ftext = para.AddFormattedText("No details available", TextFormat.Bold);
                ftext.Font.Size = 10;
                para.AddLineBreak();
            }
        }
        #endregion
    }
}
