/*
 * Keeps a profile's street and postal addresses and a same-as-street flag, and moves them between
 * stored XML, an imported XML feed and a PDF table. GetData builds both AddressBase objects, runs
 * the base load, then compiles each address and clears the dirty flag. SetNodeValues, which sets
 * values by node name, writes into those objects. WriteXML and CompileLocalXML emit the same
 * fifteen elements whose names match the cases SetNodeValues reads back, and ExportLocalXML wraps
 * WriteXML output in a Personal_Address element. TX15Import fills one address from a differently
 * named element set, and PrintToPdf prints both side by side.
 */
using System;
using System.Linq;
using System.Xml;
using GalvaRo.Framework.Library;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;

namespace Selsarix
{
    /// <summary>
    /// Both AddressBase fields stay null until GetData or a property setter supplies them, and the
    /// XML writers and PrintToPdf dereference them without a check.
    /// </summary>
    public class PDAddress : ItemBase
    {

        #region Member Variables

        /// <summary>
        /// Stored under the SameAsStreet element. Reading it back treats any text that does not
        /// parse as a Boolean as false.
        /// </summary>
        private bool _chkAddress;
        private AddressBase _StreetAddress;
        private AddressBase _PostalAddress;

        #endregion

        #region Public Properties

        /// <summary>
        /// Marks the item dirty only when the value actually changes, unlike the two address
        /// setters below.
        /// </summary>
        public bool ChkAddress
        {
            get { return _chkAddress; }
            set { if (value != _chkAddress) { _chkAddress = value; _isDirty = true; } }
        }



        /// <summary>
        /// Assigning marks the item dirty every time, even when the same object is set again.
        /// </summary>
        public AddressBase StreetAddress
        {
            get { return _StreetAddress; }
            set { _StreetAddress = value; _isDirty = true;}
        }
        public AddressBase PostalAddress
        {
            get { return _PostalAddress; }
            set { _PostalAddress = value; _isDirty = true; }
        }
        #endregion

        #region "Constructors"

        /// <summary>
        /// Each of the three constructors sets the workpaper type to Address. The address objects
        /// are created later, in GetData, not here.
        /// </summary>
        public PDAddress()
            : base()
        {
            _WorkpaperType = "Address";
            _DisplayName = "Address";
        }
        public PDAddress(string strProfile)
            : base(strProfile)
        {
            _WorkpaperType = "Address";
            _DisplayName = "Address";
        }
        public PDAddress(string strProfile, string _DisplayName)
            : base(strProfile, _DisplayName)
        {
            _WorkpaperType = "Address";
            _DisplayName = "Address";
        }
        
        #endregion

        #region Public Methods

        /// <summary>
        /// Any street or postal object held before the call is replaced by a new one, not updated.
        /// Loading succeeds only if the base load, both CompileAddress calls and the field writes
        /// all complete.
        /// </summary>
        public override void GetData()
        {
            try
            {
                // Both objects must exist before the base load, because SetNodeValues writes into
                // them with no null check. Each gets the current profile ID and its type, Street
                // or Postal.
                _StreetAddress = new AddressBase(base._ProfileID);
                _StreetAddress.AddressType = "Street";
                _PostalAddress = new AddressBase(base._ProfileID);
                _PostalAddress.AddressType = "Postal";

                base.GetData();

                // CompileAddress runs only after every stored value has been applied, so it sees
                // the complete set of street and postal fields.
                DataHelper.CompileAddress(_StreetAddress);
                DataHelper.CompileAddress(_PostalAddress);

                // Freshly loaded data counts as unchanged, whatever the dirty flag held before the
                // call.
                _isDirty = false;
            }
            catch (Exception ex)
            {
                // Any failure, including one from the base load, is rethrown as TXDataException.
                // Only the source and message strings of the original exception are passed on, not
                // the exception object.
                throw new TXDataException(ErrorSeverity.Error, ex.Source, "PDAddress getdata error", ex.Message);
            }
            // Reached only when the try block succeeds, since the catch always throws. For a
            // profile named Main the item type becomes "Address for Main".
            _ItemType = _WorkpaperType + " for " + _Profile.ProfileName;
        }

        /// <summary>
        /// Maps one stored element name to its field. Address text goes through DecodeString,
        /// matching the EncodeString used when writing, while Version, ProfileID and SameAsStreet
        /// are taken as they are. Names not listed are ignored without error, and none of these
        /// writes changes the dirty flag.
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
                case "AddressUnitApt":
                    _StreetAddress.AddressUnitApt = DataHelper.DecodeString(strNodeValue);
                    break;
                case "AddressCountry":
                    _StreetAddress.AddressCountry = DataHelper.DecodeString(strNodeValue);
                    break;
                case "AddressPostcode":
                    _StreetAddress.AddressPostcode = DataHelper.DecodeString(strNodeValue);
                    break;
                case "AddressState":
                    _StreetAddress.AddressState = DataHelper.DecodeString(strNodeValue);
                    break;
                case "AddressStreet":
                    _StreetAddress.AddressStreet = DataHelper.DecodeString(strNodeValue);
                    break;
                case "AddressStreet2":
                    _StreetAddress.AddressStreet2 = DataHelper.DecodeString(strNodeValue);
                    break;
                case "AddressSuburb":
                    _StreetAddress.AddressSuburb = DataHelper.DecodeString(strNodeValue);
                    break;
                case "SameAsStreet":
                    bool chk;
                    // TryParse accepts True or False in any letter case. A value such as "yes"
                    // leaves the flag false rather than raising an error.
                    if (!Boolean.TryParse(strNodeValue, out chk)) _chkAddress = false; else _chkAddress = chk;
                    break;
                case "PostalUnitApt":
                    _PostalAddress.AddressUnitApt = DataHelper.DecodeString(strNodeValue);
                    break;
                case "PostalCountry":
                    _PostalAddress.AddressCountry = DataHelper.DecodeString(strNodeValue);
                    break;
                case "PostalPostcode":
                    _PostalAddress.AddressPostcode = DataHelper.DecodeString(strNodeValue);
                    break;
                case "PostalState":
                    _PostalAddress.AddressState = DataHelper.DecodeString(strNodeValue);
                    break;
                // The postal street line is stored under PostalAddress, not PostalStreet. Both
                // writers use the same name, so renaming it on one side alone stops the value
                // loading back.
                case "PostalAddress":
                    _PostalAddress.AddressStreet = DataHelper.DecodeString(strNodeValue);
                    break;
                case "PostalStreet2":
                    _PostalAddress.AddressStreet2 = DataHelper.DecodeString(strNodeValue);
                    break;
                case "PostalSuburb":
                    _PostalAddress.AddressSuburb = DataHelper.DecodeString(strNodeValue);
                    break;
                case "Created":
                    // Created and Updated are decoded like the address text, but neither writer
                    // below emits them.
                    _Created = DataHelper.DecodeString(strNodeValue);
                    break;
                case "Updated":
                    _Updated = DataHelper.DecodeString(strNodeValue);
                    break;
            }
        }
        /// <summary>
        /// Writes fifteen elements in a fixed order: seven street fields, the SameAsStreet flag,
        /// then seven postal fields. A value loads again only if its element name matches a case in
        /// SetNodeValues.
        /// </summary>
        protected override void WriteXML(System.Xml.XmlTextWriter xwriter)
        {
            try
            {
                // If either address object is still null, the dereference fails here and the catch
                // below rewraps the error as TXDataException.
                xwriter.WriteElementString("AddressCountry", DataHelper.EncodeString(this._StreetAddress.AddressCountry));
                xwriter.WriteElementString("AddressPostcode", DataHelper.EncodeString(this._StreetAddress.AddressPostcode));
                xwriter.WriteElementString("AddressState", DataHelper.EncodeString(this._StreetAddress.AddressState));
                xwriter.WriteElementString("AddressStreet", DataHelper.EncodeString(this._StreetAddress.AddressStreet));
                xwriter.WriteElementString("AddressStreet2", DataHelper.EncodeString(this._StreetAddress.AddressStreet2));
                xwriter.WriteElementString("AddressSuburb", DataHelper.EncodeString(this._StreetAddress.AddressSuburb));
                xwriter.WriteElementString("AddressUnitApt", DataHelper.EncodeString(this._StreetAddress.AddressUnitApt));
                // bool.ToString gives True or False, which Boolean.TryParse in SetNodeValues reads
                // back.
                xwriter.WriteElementString("SameAsStreet", this._chkAddress.ToString());
                xwriter.WriteElementString("PostalCountry", DataHelper.EncodeString(this._PostalAddress.AddressCountry));
                xwriter.WriteElementString("PostalPostcode", DataHelper.EncodeString(this._PostalAddress.AddressPostcode));
                xwriter.WriteElementString("PostalState", DataHelper.EncodeString(this._PostalAddress.AddressState));
                xwriter.WriteElementString("PostalAddress", DataHelper.EncodeString(this._PostalAddress.AddressStreet));
                xwriter.WriteElementString("PostalStreet2", DataHelper.EncodeString(this._PostalAddress.AddressStreet2));
                xwriter.WriteElementString("PostalSuburb", DataHelper.EncodeString(this._PostalAddress.AddressSuburb));
                xwriter.WriteElementString("PostalUnitApt", DataHelper.EncodeString(this._PostalAddress.AddressUnitApt));
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.Error, ex.Source, "PDAddress XML compile error", ex.Message);
            }
        }
        /// <summary>
        /// Emits the same elements as WriteXML, but to any XmlWriter. It returns the writer it was
        /// given so the caller can keep writing. Keep this list in step with WriteXML so both
        /// outputs load back the same way.
        /// </summary>
        protected override XmlWriter CompileLocalXML(XmlWriter xwriter)
        {
            try
            {

                xwriter.WriteElementString("AddressCountry", DataHelper.EncodeString(this._StreetAddress.AddressCountry));
                xwriter.WriteElementString("AddressPostcode", DataHelper.EncodeString(this._StreetAddress.AddressPostcode));
                xwriter.WriteElementString("AddressState", DataHelper.EncodeString(this._StreetAddress.AddressState));
                xwriter.WriteElementString("AddressStreet", DataHelper.EncodeString(this._StreetAddress.AddressStreet));
                xwriter.WriteElementString("AddressStreet2", DataHelper.EncodeString(this._StreetAddress.AddressStreet2));
                xwriter.WriteElementString("AddressSuburb", DataHelper.EncodeString(this._StreetAddress.AddressSuburb));
                xwriter.WriteElementString("AddressUnitApt", DataHelper.EncodeString(this._StreetAddress.AddressUnitApt));
                xwriter.WriteElementString("SameAsStreet", this._chkAddress.ToString());
                xwriter.WriteElementString("PostalCountry", DataHelper.EncodeString(this._PostalAddress.AddressCountry));
                xwriter.WriteElementString("PostalPostcode", DataHelper.EncodeString(this._PostalAddress.AddressPostcode));
                xwriter.WriteElementString("PostalState", DataHelper.EncodeString(this._PostalAddress.AddressState));
                xwriter.WriteElementString("PostalAddress", DataHelper.EncodeString(this._PostalAddress.AddressStreet));
                xwriter.WriteElementString("PostalStreet2", DataHelper.EncodeString(this._PostalAddress.AddressStreet2));
                xwriter.WriteElementString("PostalSuburb", DataHelper.EncodeString(this._PostalAddress.AddressSuburb));
                xwriter.WriteElementString("PostalUnitApt", DataHelper.EncodeString(this._PostalAddress.AddressUnitApt));
                return xwriter;
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.Error, ex.Source, "PDAddress XML compile argument error", ex.Message);
            }
        }

        /// <summary>
        /// Wraps the WriteXML elements in one Personal_Address element. If writing fails partway,
        /// the end element is never written and the writer is left inside the open element as the
        /// exception propagates.
        /// </summary>
        public void ExportLocalXML(XmlTextWriter xwriter)
        {
            try
            {
                // WriteXML already wraps its own failures, so an error from it is wrapped a second
                // time by this method's catch.
                xwriter.WriteStartElement("Personal_Address");
                this.WriteXML(xwriter);
                xwriter.WriteEndElement();
            }
            catch (Exception ex)
            {
                throw new TXDataException(ErrorSeverity.Error, ex.Source, "PDAddress XML compile argument error", ex.Message);
            }
        }
        /// <summary>
        /// Only the exact empty string triggers the fallback. A null display name is left as is.
        /// Every constructor here sets the workpaper type to Address, so that is the fallback text.
        /// </summary>
        protected override void SetDisplayKey()
        {
            if (_DisplayName == "") { _DisplayName = _WorkpaperType; }
        }

        /// <summary>
        /// Fills whichever address strType selects: the exact text "Street" chooses the street
        /// address, and any other value, null included, chooses the postal one. Values are stored
        /// as read, without DecodeString. A null reader makes the call do nothing.
        /// </summary>
        public void TX15Import(XmlReader xr, string strType)
        {
            try
            {
                if (xr != null)
                {
                    // The loop reads to the end of the reader, not just to the end of the current
                    // element. A matching element found later in the input overwrites an earlier
                    // value.
                    while (xr.Read())
                    {
                        // Only element nodes are examined. Text, whitespace and end tags pass
                        // through the loop without effect.
                        switch (xr.NodeType)
                        {
                            case XmlNodeType.Element:
                                //Address Section
                                switch (xr.Name)
                                {
                                    case "address_first_section":
                                        if (strType == "Street")
                                        {
                                            // ReadString takes the element's text content, so the
                                            // stored value is the text between the tags.
                                            _StreetAddress.AddressStreet = xr.ReadString();
                                        }
                                        else
                                        {
                                            _PostalAddress.AddressStreet = xr.ReadString();
                                        }
                                        break;
                                    // The second line is kept only for Street. For any other type
                                    // the element still counts as recognised and sets the dirty
                                    // flag, but its text is not stored.
                                    case "address_second_section":
                                        if (strType == "Street")
                                        {
                                            _StreetAddress.AddressStreet2 = xr.ReadString();
                                        }
                                        break;
                                    case "suburb":
                                        if (strType == "Street")
                                        {
                                            _StreetAddress.AddressSuburb = xr.ReadString();
                                        }
                                        else
                                        {
                                            _PostalAddress.AddressSuburb = xr.ReadString();
                                        }
                                        break;
                                    case "state":
                                        if (strType == "Street")
                                        {
                                            _StreetAddress.AddressState = xr.ReadString();
                                        }
                                        else
                                        {
                                            _PostalAddress.AddressState = xr.ReadString();
                                        }
                                        break;
                                    case "post_code":
                                        if (strType == "Street")
                                        {
                                            _StreetAddress.AddressPostcode = xr.ReadString();
                                        }
                                        else
                                        {
                                            _PostalAddress.AddressPostcode = xr.ReadString();
                                        }
                                        break;
                                    case "country":
                                        if (strType == "Street")
                                        {
                                            _StreetAddress.AddressCountry = xr.ReadString();
                                        }
                                        else
                                        {
                                            _PostalAddress.AddressCountry = xr.ReadString();
                                        }
                                        break;
                                    // continue moves to the next pass of the while loop, so an
                                    // unrecognised element changes no field and does not set the
                                    // dirty flag.
                                    default:
                                        continue;
                                }
                                // Reached only after a recognised element, so importing even one
                                // value marks the item changed.
                                _isDirty = true;
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A malformed document or a null address object ends the import here. Fields
                // assigned before the failure keep their new values.
                throw new TXDataException(ErrorSeverity.Error, ex.Source, "PDAddress import XML error", ex.Message);
            }
        }
        public void CheckSameAddress()
        {
        }
        #endregion

        #region "Import and Export"

        /// <summary>
        /// Appends a bold 12-point Addresses heading, then a three-column table with labels, street
        /// values and postal values, then an empty paragraph, all to the given section. The unit
        /// row and the second street line appear only when at least one side has text. Every other
        /// row is always printed.
        /// </summary>
        public void PrintToPdf(Section sectEmp)
        {
            Paragraph paragraph;
            Table table;

            paragraph = sectEmp.AddParagraph();
            paragraph.AddFormattedText("Addresses", TextFormat.Bold).Font.Size = 12;
            paragraph.AddLineBreak();

            // Outer borders are twice as wide as the inner ones: 0.25 between cells and 0.5 on the
            // left and right.
            table = sectEmp.AddTable();
            table.Style = "Table";
            table.Borders.Color = PDFSetStyles.TableBorder;
            table.Borders.Width = 0.25;
            table.Borders.Left.Width = 0.5;
            table.Borders.Right.Width = 0.5;
            table.Rows.LeftIndent = 0;

            // Column widths total 19.5 cm: 3.5 for the labels and 8 each for the street and postal
            // values.
            Column column = table.AddColumn("3.5cm");
            column.Format.Alignment = ParagraphAlignment.Left;

            column = table.AddColumn("8cm");
            column.Format.Alignment = ParagraphAlignment.Left;

            column = table.AddColumn("8cm");
            column.Format.Alignment = ParagraphAlignment.Left;

            // HeadingFormat makes MigraDoc repeat this row at the top of each page if the table
            // breaks across pages.
            Row row = table.AddRow();
            row.HeadingFormat = true;
            row.Format.Alignment = ParagraphAlignment.Center;
            row.Format.Font.Bold = true;
            row.Format.Font.Size = 10;
            row.Shading.Color = PDFSetStyles.TableBlue;

            // Blank corner cell above the label column, so the headings sit over the two value
            // columns.
            row.Cells[0].AddParagraph("");
            row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[0].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[0].Format.Font.Bold = true;

            row.Cells[1].AddParagraph("Street");
            row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[1].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[1].Format.Font.Bold = true;

            row.Cells[2].AddParagraph("Postal");
            row.Cells[2].Format.Alignment = ParagraphAlignment.Left;
            row.Cells[2].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[2].Format.Font.Bold = true;

            // Draws a 0.75-point box border starting at the heading's first cell, with no colour
            // set.
            table.SetEdge(0, 0, 2, 0, Edge.Box, BorderStyle.Single, 0.75, Color.Empty);

            Row rowDetail;
            // With |, this row is printed when either unit value is non-empty. The blank side
            // then shows an empty cell.
            if (_StreetAddress.AddressUnitApt != "" | _PostalAddress.AddressUnitApt != "")
            {
                rowDetail = table.AddRow();
                row.Format.Font.Size = 10;
                row.Format.Font.Bold = false;
                rowDetail.TopPadding = 1.5;

                rowDetail.Cells[0].Shading.Color = PDFSetStyles.TableGray;
                rowDetail.Cells[0].Format.Alignment = ParagraphAlignment.Left;
                rowDetail.Cells[0].VerticalAlignment = VerticalAlignment.Center;
                rowDetail.Cells[0].AddParagraph("Unit / Apt");
                rowDetail.Cells[1].Format.Alignment = ParagraphAlignment.Left;
                rowDetail.Cells[1].AddParagraph(_StreetAddress.AddressUnitApt);
                rowDetail.Cells[2].Format.Alignment = ParagraphAlignment.Left;
                rowDetail.Cells[2].AddParagraph(_PostalAddress.AddressUnitApt);
            }

            rowDetail = table.AddRow();
            row.Format.Font.Size = 10;
            row.Format.Font.Bold = false;
            rowDetail.TopPadding = 1.5;

            // Label cells are shaded gray and centred vertically. Value cells only get left
            // alignment.
            rowDetail.Cells[0].Shading.Color = PDFSetStyles.TableGray;
            rowDetail.Cells[0].Format.Alignment = ParagraphAlignment.Left;
            rowDetail.Cells[0].VerticalAlignment = VerticalAlignment.Center;
            rowDetail.Cells[0].AddParagraph("Address Line 1");
            rowDetail.Cells[1].Format.Alignment = ParagraphAlignment.Left;
            rowDetail.Cells[1].AddParagraph(_StreetAddress.AddressStreet);
            rowDetail.Cells[2].Format.Alignment = ParagraphAlignment.Left;
            rowDetail.Cells[2].AddParagraph(_PostalAddress.AddressStreet);

            // Same rule as the unit row: printed when either second line has text. A null value
            // also differs from the empty string, so a null on either side prints this row too.
            if (_StreetAddress.AddressStreet2 != "" | _PostalAddress.AddressStreet2 != "")
            {
                rowDetail = table.AddRow();
                row.Format.Font.Size = 10;
                row.Format.Font.Bold = false;
                rowDetail.TopPadding = 1.5;

                rowDetail.Cells[0].Shading.Color = PDFSetStyles.TableGray;
                rowDetail.Cells[0].Format.Alignment = ParagraphAlignment.Left;
                rowDetail.Cells[0].VerticalAlignment = VerticalAlignment.Center;
                rowDetail.Cells[0].AddParagraph("Address Line 2");
                rowDetail.Cells[1].Format.Alignment = ParagraphAlignment.Left;
                rowDetail.Cells[1].AddParagraph(_StreetAddress.AddressStreet2);
                rowDetail.Cells[2].Format.Alignment = ParagraphAlignment.Left;
                rowDetail.Cells[2].AddParagraph(_PostalAddress.AddressStreet2);
            }

            // Suburb, State, the postcode row and Country follow unconditionally, in that order.
            rowDetail = table.AddRow();
            row.Format.Font.Size = 10;
            row.Format.Font.Bold = false;
            rowDetail.TopPadding = 1.5;

            rowDetail.Cells[0].Shading.Color = PDFSetStyles.TableGray;
            rowDetail.Cells[0].Format.Alignment = ParagraphAlignment.Left;
            rowDetail.Cells[0].VerticalAlignment = VerticalAlignment.Center;
            rowDetail.Cells[0].AddParagraph("Suburb");
            rowDetail.Cells[1].Format.Alignment = ParagraphAlignment.Left;
            rowDetail.Cells[1].AddParagraph(_StreetAddress.AddressSuburb);
            rowDetail.Cells[2].Format.Alignment = ParagraphAlignment.Left;
            rowDetail.Cells[2].AddParagraph(_PostalAddress.AddressSuburb);

            rowDetail = table.AddRow();
            row.Format.Font.Size = 10;
            row.Format.Font.Bold = false;
            rowDetail.TopPadding = 1.5;

            rowDetail.Cells[0].Shading.Color = PDFSetStyles.TableGray;
            rowDetail.Cells[0].Format.Alignment = ParagraphAlignment.Left;
            rowDetail.Cells[0].VerticalAlignment = VerticalAlignment.Center;
            rowDetail.Cells[0].AddParagraph("State");
            rowDetail.Cells[1].Format.Alignment = ParagraphAlignment.Left;
            rowDetail.Cells[1].AddParagraph(_StreetAddress.AddressState);
            rowDetail.Cells[2].Format.Alignment = ParagraphAlignment.Left;
            rowDetail.Cells[2].AddParagraph(_PostalAddress.AddressState);

            rowDetail = table.AddRow();
            row.Format.Font.Size = 10;
            row.Format.Font.Bold = false;
            rowDetail.TopPadding = 1.5;

            rowDetail.Cells[0].Shading.Color = PDFSetStyles.TableGray;
            rowDetail.Cells[0].Format.Alignment = ParagraphAlignment.Left;
            rowDetail.Cells[0].VerticalAlignment = VerticalAlignment.Center;
            // The label reads ZIP only when the tax jurisdiction is exactly "USA". Any other
            // value, in any case or spelling, gets Postcode.
            if (_Profile.TaxJurisdiction == "USA")
            {
                rowDetail.Cells[0].AddParagraph("ZIP");
            }
            else
            {
                rowDetail.Cells[0].AddParagraph("Postcode");
            }
            rowDetail.Cells[1].Format.Alignment = ParagraphAlignment.Left;
            rowDetail.Cells[1].AddParagraph(_StreetAddress.AddressPostcode);
            rowDetail.Cells[2].Format.Alignment = ParagraphAlignment.Left;
            rowDetail.Cells[2].AddParagraph(_PostalAddress.AddressPostcode);

            // Country is the last row. Both values are printed as stored, with no lookup or
            // formatting.
            rowDetail = table.AddRow();
            row.Format.Font.Size = 10;
            row.Format.Font.Bold = false;
            rowDetail.TopPadding = 1.5;

            rowDetail.Cells[0].Shading.Color = PDFSetStyles.TableGray;
            rowDetail.Cells[0].Format.Alignment = ParagraphAlignment.Left;
            rowDetail.Cells[0].VerticalAlignment = VerticalAlignment.Center;
            rowDetail.Cells[0].AddParagraph("Country");
            rowDetail.Cells[1].Format.Alignment = ParagraphAlignment.Left;
            rowDetail.Cells[1].AddParagraph(_StreetAddress.AddressCountry);
            rowDetail.Cells[2].Format.Alignment = ParagraphAlignment.Left;
            rowDetail.Cells[2].AddParagraph(_PostalAddress.AddressCountry);


            // The empty paragraph leaves a gap between the table and whatever the caller adds next
            // to the section.
            sectEmp.AddParagraph("");

        }

        #endregion

    }
}
