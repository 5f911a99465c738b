/*
 * Holds one other-asset record (name, owner, description and ownership percentage) on top of
 * ItemBase, which supplies the dirty flag, profile, version and timestamp fields. The property
 * setters mark the item dirty only when a value really changes. SetNodeValues fills the fields
 * from node name and value pairs and decodes the strings through DataHelper. WriteXML and
 * CompileLocalXML write the same element names with encoded values so that they read back, and
 * ExportLocalXML wraps them with the timestamps. TX15Import reads a different element vocabulary
 * from an XmlReader, and PrintToPdf lays the fields out as one MigraDoc paragraph.
 */
using System;
using System.Globalization;

using System.Xml;
using GalvaRo.Framework.Library;

namespace Selsarix
{
    using MigraDoc = MigraDocCore;
    class OtherAsset : ItemBase
    {
        // Atributes

        private string _Name = "";

        /// <summary>
        /// Assigning the current value leaves the item clean; the name also becomes the display
        /// name through SetDisplayKey.
        /// </summary>
        public string Name
        {
            get { return _Name; }
            set
            {
                if (value != _Name)
                {
                    _Name = value;
                    _isDirty = true; // All changes must be marked as dirty
                }
            }
        }

        private string _Owner = "";

        public string Owner
        {
            get { return _Owner; }
            set
            {
                if (value != _Owner)
                {
                    _Owner = value;
                    _isDirty = true; // All changes must be marked as dirty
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
                    _isDirty = true; // All changes must be marked as dirty
                }
            }
        }

        /// <summary>
        /// Percentage of the asset held, printed with a "%" sign; 100 is the default and also the
        /// fallback whenever a stored or imported value fails to parse.
        /// </summary>
        private decimal _Ownership = 100;

        public decimal Ownership
        {
            get { return _Ownership; }
            set
            {
                if (value != _Ownership)
                {
                    _Ownership = value;
                    _isDirty = true; // All changes must be marked as dirty
                }
            }
        }

        // Methods

        public OtherAsset()
            : base()
        {
            // Every overload sets the same workpaper type; the others pass the profile and display
            // name on to ItemBase.
            _WorkpaperType = "OtherAssets Details";
        }

        public OtherAsset(string strProfile)
            : base(strProfile)
        {
            _WorkpaperType = "OtherAssets Details";
        }

        public OtherAsset(string strProfile, string _DisplayName)
            : base(strProfile, _DisplayName)
        {
            _WorkpaperType = "OtherAssets Details";
        }

        /// <summary>
        /// Node names that match no case are ignored. Version and ProfileID are stored as given,
        /// while the text fields and timestamps are decoded first. Fields are set directly, so
        /// loading does not mark the item dirty.
        /// </summary>
        protected override void SetNodeValues(string strNodeName, string strNodeValue)
        {
            switch (strNodeName)
            {

                case "Version":

                    {
                        this._VersionReceived = strNodeValue;

                        break;
                    }

                case "ProfileID":

                    {
                        this._ProfileID = strNodeValue;

                        break;
                    }

                case "Name":

                    {
                        this._Name = DataHelper.DecodeString(strNodeValue);

                        break;
                    }

                case "Owner":

                    {
                        this._Owner = DataHelper.DecodeString(strNodeValue);

                        break;
                    }

                case "Description":

                    {
                        this._Description = DataHelper.DecodeString(strNodeValue);

                        break;
                    }

                case "Ownership":

                    {
                        // For example, "12,5" becomes "12.5" and parses to 12.5, while "abc"
                        // yields 100.
                        string s;

                        s = strNodeValue;
                        decimal d;
                                         
                        // ToString writes no group separators, so a comma is read as the decimal
                        // point whatever culture wrote or reads it. A value that fails to parse
                        // becomes 100 rather than raising an error.
                        if (!decimal.TryParse(s.Replace(',', '.'), NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out d))
                        {
                            _Ownership = 100;
                        }
                        else
                            this._Ownership = d;

                        break;
                    }

                case "Created":

                    {
                        this._Created = DataHelper.DecodeString(strNodeValue);

                        break;
                    }

                case "Updated":

                    {
                        this._Updated = DataHelper.DecodeString(strNodeValue);

                        break;
                    }

            } // end switch
        } // end void

        /// <summary>
        /// The element names here must match the SetNodeValues cases for a saved item to load back;
        /// the strings are encoded to pair with the decoding there.
        /// </summary>
        protected override void WriteXML(XmlTextWriter xwriter)
        {
            try
            {
                xwriter.WriteElementString("Name", DataHelper.EncodeString(this._Name));
                xwriter.WriteElementString("Owner", DataHelper.EncodeString(this._Owner));
                xwriter.WriteElementString("Description", DataHelper.EncodeString(this._Description));
                // Written with the current culture's decimal separator, which SetNodeValues reads
                // under any culture.
                xwriter.WriteElementString("Ownership", this._Ownership.ToString());
            }
            catch (Exception err)
            {
                throw new TXDataException(ErrorSeverity.High, err.Source, "OtherAsset XML compile error", err.Message);
            }                
        }

        /// <summary>
        /// Writes the same four elements as WriteXML, but to any XmlWriter, and returns that same
        /// writer so the caller can keep writing to it.
        /// </summary>
        protected override XmlWriter CompileLocalXML(XmlWriter xwriter)
        {
            try
            {
                xwriter.WriteElementString("Name", DataHelper.EncodeString(this._Name));
                xwriter.WriteElementString("Owner", DataHelper.EncodeString(this._Owner));
                xwriter.WriteElementString("Description", DataHelper.EncodeString(this._Description));
                xwriter.WriteElementString("Ownership", this._Ownership.ToString());
            }
            catch (Exception err)
            {
                throw new TXDataException(ErrorSeverity.High, err.Source, "OtherAsset XML compile error", err.Message);
            }
            
            return xwriter;
        }

        /// <summary>
        /// Writes a self-contained OtherAsset_Details element that also carries Created and
        /// Updated, unencoded; the start and end calls must stay paired for the output to stay well
        /// formed.
        /// </summary>
        public void ExportLocalXML(XmlTextWriter xwriter)
        {
            try
            {
                xwriter.WriteStartElement("OtherAsset_Details");
                xwriter.WriteElementString("Name", DataHelper.EncodeString(this._Name));
                xwriter.WriteElementString("Owner", DataHelper.EncodeString(this._Owner));
                xwriter.WriteElementString("Description", DataHelper.EncodeString(this._Description));
                xwriter.WriteElementString("Ownership", this._Ownership.ToString());
                xwriter.WriteElementString("Created", this._Created);
                xwriter.WriteElementString("Updated", this._Updated);
                xwriter.WriteEndElement();
            }
            catch (Exception err)
            {
                throw new TXDataException(ErrorSeverity.High, err.Source, "OtherAsset XML compile error", err.Message);
            }
        }


        /// <summary>
        /// The asset name is used as the display name.
        /// </summary>
        protected override void SetDisplayKey()
        {
            this._DisplayName = this._Name;
        }

        /// <summary>
        /// Reads until the reader is exhausted and takes the last value seen for each recognised
        /// element; a null reader changes nothing. ReadElementContentAsString already moves past
        /// the element's end tag, so the advanced flag makes the loop examine that next node
        /// instead of calling Read again, which would skip a sibling element written directly after
        /// it. date_valuation and asset_value are recognised but not stored. Any failure is
        /// rethrown as a TXDataException.
        /// </summary>
        public void TX15Import(XmlReader xr)
        {
            try
            {
                if (xr != null)
                {
                    bool advanced = false;
                    while (advanced || xr.Read())
                    {
                        advanced = false;
                        if (xr.NodeType == XmlNodeType.Element)
                        {
                            switch (xr.Name)
                            {
                                case "date_valuation":
                                    break;
                                case "asset_value":
                                    break;
                                case "asset_name":
                                    this._Name = xr.ReadElementContentAsString();
                                    advanced = true;
                                    this._isDirty = true;
                                    break;
                                case "owners_names":
                                    this._Owner = xr.ReadElementContentAsString();
                                    advanced = true;
                                    this._isDirty = true;
                                    break;
                                case "asset_description":
                                    this._Description = xr.ReadElementContentAsString();
                                    advanced = true;
                                    this._isDirty = true;
                                    break;
                                case "ownership_share":
                                    // Parsed with the current culture, unlike SetNodeValues; a
                                    // failed parse falls back to 100, and both outcomes mark the
                                    // item dirty.
                                    decimal dec = 100;
                                    if (!decimal.TryParse(xr.ReadElementContentAsString(), out dec))
                                    {
                                        this._Ownership = 100;
                                        this._isDirty = true;
                                    }
                                    else
                                    {
                                        this._Ownership = dec;
                                        this._isDirty = true;
                                    }
                                    advanced = true;
                                    break;
                            }

                        } // if (xr.NodeType == XmlNodeType.Element)
                    } // while
                } // if (xr != null)

            }
            catch (Exception err)
            {
                throw new TXDataException(ErrorSeverity.High, err.Source, "OtherAsset import XML error", err.Message);
            }
        }


        /// <summary>
        /// Appends one paragraph: a bold 12-point title, then a 10-point label, tab and value line
        /// for each field, separated by line breaks.
        /// </summary>
        public void PrintToPdf(MigraDoc.DocumentObjectModel.Section sectEmp)
        {
            MigraDoc.DocumentObjectModel.Paragraph para;

            para = sectEmp.AddParagraph();

            para.AddFormattedText("Other Asset", MigraDoc.DocumentObjectModel.TextFormat.Bold).Font.Size = 12;

            para.AddLineBreak();

            para.AddFormattedText("Asset name: ", MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            para.AddTab();
            // Only the name line gets two tabs; every other line gets one.
            para.AddTab();
            para.AddFormattedText(this._Name, MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;

            para.AddLineBreak();

            para.AddFormattedText("Asset desription: ", MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            para.AddTab();
            para.AddFormattedText(this._Description, MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;

            para.AddLineBreak();

            para.AddFormattedText("Asset owner/s: ", MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            para.AddTab();
            para.AddFormattedText(this._Owner, MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;

            para.AddLineBreak();

            para.AddFormattedText("Asset ownership: ", MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            para.AddTab();
            // N4 prints four decimals with the current culture's separators, so 62.5 shows as
            // "62.5000%".
            para.AddFormattedText(this._Ownership.ToString("N4"), MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            para.AddFormattedText("%", MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;

            para.AddLineBreak();

            para.AddFormattedText("Asset created: ", MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            para.AddTab();
            para.AddFormattedText(this._Created, MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;

            para.AddLineBreak();

            para.AddFormattedText("Asset updated: ", MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            para.AddTab();
            para.AddFormattedText(this._Updated, MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;

            para.AddLineBreak();

            // The trailing empty paragraph separates this block from whatever is added to the
            // section next.
            sectEmp.AddParagraph("");
        }
    }
}
