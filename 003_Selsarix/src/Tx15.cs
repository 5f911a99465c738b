/*
 * Provides a fixed list of workpaper file names, a loader for one profile's item table of a given
 * workpaper type, and a PAYG item built on ItemBase. The PAYG item holds a payment choice, an
 * annual amount and four quarterly amounts. Values enter from stored XML through SetNodeValues or
 * from TX15 XML through TX15Import, and leave through three XML writers that emit the same seven
 * elements, and through PrintToPdf. The quarterly total is recomputed as the sum of the quarters
 * by the quarter setters, after GetData, in Postrequisites and after an import.
 */
using System;
using System.Linq;
using GalvaRo.Framework.Library;
using System.Xml;
using System.Security;

namespace Selsarix
{
    using MigraDoc = MigraDocCore;
    class Tx15
    {
        /// <summary>
        /// Returns 27 file names, PersonalDetails first and the rest in alphabetical order. The
        /// array initializer builds a new array on each call, so a caller may change the result
        /// without affecting later calls.
        /// </summary>
        public static string[] Workpapers()
        {
            string[] strPapers = { 
                                "PersonalDetails.dex" , 
                                "AustralianGovernmentPensions.dex" , 
                                "Business.dex" , 
                                "CapitalDepreciableItems.dex" , 
                                "CapitalGains.dex" ,
                                "ChildCareExpenses.dex" ,
                                "EducationExpenses.dex" ,
                                "EligibleTerminationPayments.dex" , 
                                "EmploymentIncome.dex" ,
                                "EmploymentRelatedExpenses.dex" ,
                                "ForeignIncome.dex" ,
                                "GiftsAndDonations.dex" ,
                                "HelpAndSfss.dex" , 
                                "Interest.dex" , 
                                "InvestmentProperties.dex" , 
                                "ManagedFunds.dex" ,
                                "MotorVehicleExpenses.dex" ,
                                "NetMedicalExpenses.dex" ,
                                "OtherAustralianPensions.dex" , 
                                "OtherExpenses.dex" ,
                                "OtherIncome.dex" ,
                                "Partnerships.dex" , 
                                "PersonalServicesIncome.dex" , 
                                "Shares.dex" , 
                                "SpouseInformation.dex" , 
                                "TaxInformation.dex" , 
                                "TaxRelatedExpenses.dex" , 
                                };

            return strPapers;
        }


    }    
    //DATA

    class ProfileDataItemList
    {
        /// <summary>
        /// GetList queries only when both keys are non-empty; the default constructor leaves them
        /// empty.
        /// </summary>
        private string _ProfileID = "";
        private string _WorkpaperType = "";
        /// <summary>
        /// Starts as an empty table and is replaced, not refilled, by each load, so a reference
        /// taken from dtItems before a load keeps pointing at the old table.
        /// </summary>
        private System.Data.DataTable _dtItem = new System.Data.DataTable();
        public string WorkpaperType
        {
            get { return _WorkpaperType; }
        }
        public System.Data.DataTable dtItems
        {
            get { return _dtItem; }
        }

        public ProfileDataItemList()
        {

        }
        public ProfileDataItemList(string strProfileID, string strWorkpaperType)
        {
            _ProfileID = strProfileID;
            _WorkpaperType = strWorkpaperType;

        }

        /// <summary>
        /// Does nothing when either key is empty, leaving dtItems as it was. Helper failures are
        /// rethrown as low-severity TXDataExceptions.
        /// </summary>
        public void GetList()
        {
            if (_ProfileID != "" & _WorkpaperType != "")
            {
                try
                {
                    _dtItem = ProfileDataItemListHelper.GetProfileDataList(_ProfileID, _WorkpaperType);
                }
                catch (Exception es)
                {
                    throw new TXDataException(ErrorSeverity.Low, es.Source, "ProfileDataListItem error", es.Message);
                }
            }

        }

        /// <summary>
        /// Queries without the empty-key check that GetList applies, so it runs even for a list
        /// built with the default constructor.
        /// </summary>
        public void Refresh()
        {
             try
             {
                _dtItem = ProfileDataItemListHelper.GetProfileDataList(_ProfileID, _WorkpaperType);
             }
         
            catch (Exception es)
            {
                throw new TXDataException(ErrorSeverity.Low, es.Source, "ProfileDataListItem error", es.Message);
            }
        
        }



    }

    class PDPAYG : ItemBase
    {
        /// <summary>
        /// The payment choice. PrintToPdf treats Annual and Quarterly specially, and any other
        /// value, including the default No, prints without amounts. TX15Import maps None to No.
        /// </summary>
        private string _PAYGQuery = "No";
        private double _PAYGAnnual;
        private double _PAYGQuarter1;
        private double _PAYGQuarter2;
        private double _PAYGQuarter3;
        private double _PAYGQuarter4;
        /// <summary>
        /// Normally the sum of the four quarters, kept by SetTotal. After SetNodeValues or a direct
        /// set it holds the given value until SetTotal runs again.
        /// </summary>
        private double _PAYGQuarterTotal;

        public string PAYGQuery
        {
            get { return _PAYGQuery; }
            // Each setter compares with the stored value first, so assigning an equal value leaves
            // the dirty flag untouched. The quarter setters also refresh the total before
            // flagging.
            set { if (value != _PAYGQuery) { _PAYGQuery = value; _isDirty = true; } }
        }
        public double PAYGAnnual
        {
            get { return _PAYGAnnual; }
            set { if (value != _PAYGAnnual) { _PAYGAnnual = value; _isDirty = true; } }
        }
        public double PAYGQuarter1
        {
            get { return _PAYGQuarter1; }
            set { if (value != _PAYGQuarter1) { _PAYGQuarter1 = value; SetTotal(); _isDirty = true; } }
        }
        public double PAYGQuarter2
        {
            get { return _PAYGQuarter2; }
            set { if (value != _PAYGQuarter2) { _PAYGQuarter2 = value; SetTotal(); _isDirty = true; } }
        }
        public double PAYGQuarter3
        {
            get { return _PAYGQuarter3; }
            set { if (value != _PAYGQuarter3) { _PAYGQuarter3 = value; SetTotal(); _isDirty = true; } }
        }
        public double PAYGQuarter4
        {
            get { return _PAYGQuarter4; }
            set { if (value != _PAYGQuarter4) { _PAYGQuarter4 = value; SetTotal(); _isDirty = true; } }
        }
        public double PAYGQuarterTotal
        {
            get { return _PAYGQuarterTotal; }
            set { if (value != _PAYGQuarterTotal) { _PAYGQuarterTotal = value; _isDirty = true; } }
        }

        /// <summary>
        /// Every constructor fixes the workpaper type as PAYG, which SetDisplayKey and the item
        /// label built in GetData rely on.
        /// </summary>
        public PDPAYG()
        {
            _WorkpaperType = "PAYG";
            _DisplayName = "PAYG";
        }

        public PDPAYG(string strProfile)
            : base(strProfile)
        {
            _WorkpaperType = "PAYG";
            _DisplayName = "PAYG";
        }
        public PDPAYG(string strProfile, string _DisplayName)
            : base(strProfile, _DisplayName)
        {
            _WorkpaperType = "PAYG";
            _DisplayName = "PAYG"; 
        }


        /// <summary>
        /// Clears the dirty flag only after the base load succeeds, so loaded values do not count
        /// as edits. On failure the error is rethrown as a low-severity TXDataException and the
        /// steps after the catch are skipped.
        /// </summary>
        public override void GetData()
        {
            try
            {
                base.GetData();
                _isDirty = false;
            }
            catch (Exception es)
            {
                throw new TXDataException(ErrorSeverity.Low, es.Source, "PDPAYG getdata error", es.Message);
            }

            this.SetTotal();
            // Builds the item label from the workpaper type and the profile name; for a profile
            // named Demo the label is "PAYG for Demo".
            _ItemType = _WorkpaperType + " for " + _Profile.ProfileName;

        }

        /// <summary>
        /// Brings the total back in line with the quarters once the values are in place.
        /// </summary>
        public override void Postrequisites()
        {
            this.SetTotal();

        }


        /// <summary>
        /// Maps one element name to its field and writes the field directly, so neither the dirty
        /// flag nor the total changes here; names not listed are ignored. Numbers are parsed with
        /// double.TryParse under the current culture, and text that does not parse becomes 0. For
        /// example, 1250.50 gives 1250.5 and an empty value gives 0.
        /// </summary>
        protected override void SetNodeValues(string strNodeName, string strNodeValue)
        {
            double _testD;

            switch (strNodeName)
            {
                case "Version":
                    _VersionReceived = strNodeValue;
                    break;
                case "ProfileID":
                    _ProfileID = strNodeValue;
                    break;


                case "PAYGQuery":
                    _PAYGQuery = strNodeValue;
                    break;

                case "PAYGAnnual":
                    _testD = 0; if (double.TryParse(strNodeValue, out _testD)) { _PAYGAnnual = _testD; } else { _PAYGAnnual = 0; }
                    break;

                case "PAYGQuarter1":
                    _testD = 0; if (double.TryParse(strNodeValue, out _testD)) { _PAYGQuarter1 = _testD; } else { _PAYGQuarter1 = 0; }
                    break;

                case "PAYGQuarter2":
                    _testD = 0; if (double.TryParse(strNodeValue, out _testD)) { _PAYGQuarter2 = _testD; } else { _PAYGQuarter2 = 0; }
                    break;

                case "PAYGQuarter3":
                    _testD = 0; if (double.TryParse(strNodeValue, out _testD)) { _PAYGQuarter3 = _testD; } else { _PAYGQuarter3 = 0; }
                    break;

                case "PAYGQuarter4":
                    _testD = 0; if (double.TryParse(strNodeValue, out _testD)) { _PAYGQuarter4 = _testD; } else { _PAYGQuarter4 = 0; }
                    break;

                case "PAYGQuarterTotal":
                    _testD = 0; if (double.TryParse(strNodeValue, out _testD)) { _PAYGQuarterTotal = _testD; } else { _PAYGQuarterTotal = 0; }
                    break;


                case "Created":
                    // Created and Updated pass through DataHelper.DecodeString before being
                    // stored.
                    _Created = DataHelper.DecodeString(strNodeValue);
                    break;
                case "Updated":
                    _Updated = DataHelper.DecodeString(strNodeValue);
                    break;


            }
        }
        /// <summary>
        /// Writes the seven PAYG elements with no wrapping element, using the names SetNodeValues
        /// reads, so written values load back into the same fields. Numbers use double.ToString
        /// under the current culture, matching the culture-dependent parse on the way back in.
        /// </summary>
        protected override void WriteXML(XmlTextWriter xwriter)
        {
            try
            {
                xwriter.WriteElementString("PAYGQuery", _PAYGQuery);

                xwriter.WriteElementString("PAYGAnnual", _PAYGAnnual.ToString());
                xwriter.WriteElementString("PAYGQuarter1", _PAYGQuarter1.ToString());
                xwriter.WriteElementString("PAYGQuarter2", _PAYGQuarter2.ToString());
                xwriter.WriteElementString("PAYGQuarter3", _PAYGQuarter3.ToString());
                xwriter.WriteElementString("PAYGQuarter4", _PAYGQuarter4.ToString());
                xwriter.WriteElementString("PAYGQuarterTotal", _PAYGQuarterTotal.ToString());
            }
            catch (Exception es)
            {
                throw new TXDataException(ErrorSeverity.Low, es.Source, "PDPAYG XML compile error", es.Message);
            }


        }

        /// <summary>
        /// Emits the same elements as WriteXML and returns the writer it was given, so the caller
        /// can keep writing to it.
        /// </summary>
        protected override XmlWriter CompileLocalXML(XmlWriter xwriter)
        {
            try
            {
                xwriter.WriteElementString("PAYGQuery", _PAYGQuery);

                xwriter.WriteElementString("PAYGAnnual", _PAYGAnnual.ToString());
                xwriter.WriteElementString("PAYGQuarter1", _PAYGQuarter1.ToString());
                xwriter.WriteElementString("PAYGQuarter2", _PAYGQuarter2.ToString());
                xwriter.WriteElementString("PAYGQuarter3", _PAYGQuarter3.ToString());
                xwriter.WriteElementString("PAYGQuarter4", _PAYGQuarter4.ToString());
                xwriter.WriteElementString("PAYGQuarterTotal", _PAYGQuarterTotal.ToString());

                return xwriter;
            }
            catch (Exception es)
            {
                throw new TXDataException(ErrorSeverity.Low, es.Source, "PDPAYG XML compile argument error", es.Message);
            }
        }
        /// <summary>
        /// Unlike the other two writers, wraps the seven elements in a Personal_PAYG element, which
        /// this method both opens and closes.
        /// </summary>
        public void ExportLocalXML(XmlTextWriter xwriter)
        {
            try
            {
                xwriter.WriteStartElement("Personal_PAYG");
                
                
                        xwriter.WriteElementString("PAYGQuery", _PAYGQuery);
                        xwriter.WriteElementString("PAYGAnnual", _PAYGAnnual.ToString());
                        xwriter.WriteElementString("PAYGQuarter1", _PAYGQuarter1.ToString());
                        xwriter.WriteElementString("PAYGQuarter2", _PAYGQuarter2.ToString());
                        xwriter.WriteElementString("PAYGQuarter3", _PAYGQuarter3.ToString());
                        xwriter.WriteElementString("PAYGQuarter4", _PAYGQuarter4.ToString());
                        xwriter.WriteElementString("PAYGQuarterTotal", _PAYGQuarterTotal.ToString());

                xwriter.WriteEndElement();
            }
            catch (Exception es)
            {
                throw new TXDataException(ErrorSeverity.Low, es.Source, "PDPAYG XML compile argument error", es.Message);
            }
        }


        /// <summary>
        /// Falls back to the workpaper type only when no display name is set; a non-empty name is
        /// kept.
        /// </summary>
        protected override void SetDisplayKey()
        {
            if (_DisplayName == "")
            {
                _DisplayName = _WorkpaperType;
            }
        }
        /// <summary>
        /// Example: quarters of 100, 200, 150 and 50 give a total of 500, and the annual amount is
        /// not included. Because it writes the field directly, it does not flag the item dirty.
        /// </summary>
        public void SetTotal()
        {
            this._PAYGQuarterTotal = _PAYGQuarter1 + _PAYGQuarter2 + _PAYGQuarter3 + _PAYGQuarter4;
        }

        /// <summary>
        /// Reads to the end of the reader and matches type, annual and quarter_1 to quarter_4 at
        /// any depth; a later element of the same name overwrites an earlier one. Each value first
        /// passes through TX15Importer.StripString. Numbers that do not parse become 0, and every
        /// matched element flags the item dirty. A null reader changes nothing, and any read error
        /// becomes a low-severity TXDataException.
        /// </summary>
        public void TX15Import(XmlReader xr)
        {
            string _tempstring = "";
            double _testD = 0;
            bool _onNextNode = false;

            try
            {
                if (xr != null)
                {

                    while (_onNextNode || xr.Read())
                    {
                        _onNextNode = false;
                        switch (xr.NodeType)
                        {
                            case XmlNodeType.Element:
                                switch (xr.Name)
                                {
                                    case "type":
                                        // ReadElementContentAsString moves past the element, so
                                        // the loop handles the node it stopped on without
                                        // calling Read again.
                                        _PAYGQuery = xr.ReadElementContentAsString();
                                        _PAYGQuery = TX15Importer.StripString(_PAYGQuery);
                                        if (_PAYGQuery == "None") { _PAYGQuery = "No"; }
                                        _isDirty = true; _onNextNode = true;
                                        break;

                                    case "annual":
                                        _tempstring = "";
                                        _tempstring = xr.ReadElementContentAsString();
                                        _tempstring = TX15Importer.StripString(_tempstring);
                                        _testD = 0; if (double.TryParse(_tempstring, out _testD)) { _PAYGAnnual = _testD; } else { _PAYGAnnual = 0; }
                                        _isDirty = true; _onNextNode = true;
                                        break;
                                    case "quarter_1":
                                        _tempstring = "";
                                        _tempstring = xr.ReadElementContentAsString();
                                        _tempstring = TX15Importer.StripString(_tempstring);
                                        _testD = 0; if (double.TryParse(_tempstring, out _testD)) { _PAYGQuarter1 = _testD; } else { _PAYGQuarter1 = 0; }
                                        _isDirty = true; _onNextNode = true;
                                        break;
                                    case "quarter_2":
                                        _tempstring = "";
                                        _tempstring = xr.ReadElementContentAsString();
                                        _tempstring = TX15Importer.StripString(_tempstring);
                                        _testD = 0; if (double.TryParse(_tempstring, out _testD)) { _PAYGQuarter2 = _testD; } else { _PAYGQuarter2 = 0; }
                                        _isDirty = true; _onNextNode = true;
                                        break;
                                    case "quarter_3":
                                        _tempstring = "";
                                        _tempstring = xr.ReadElementContentAsString();
                                        _tempstring = TX15Importer.StripString(_tempstring);
                                        _testD = 0; if (double.TryParse(_tempstring, out _testD)) { _PAYGQuarter3 = _testD; } else { _PAYGQuarter3 = 0; }
                                        _isDirty = true; _onNextNode = true;
                                        break;
                                    case "quarter_4":
                                        _tempstring = "";
                                        _tempstring = xr.ReadElementContentAsString();
                                        _tempstring = TX15Importer.StripString(_tempstring);
                                        _testD = 0; if (double.TryParse(_tempstring, out _testD)) { _PAYGQuarter4 = _testD; } else { _PAYGQuarter4 = 0; }
                                        _isDirty = true; _onNextNode = true;
                                        break;

                                    default:
                                        break;
                                }
                                break;


                        }
                    }
                    // The import has no total element, so the total is derived from the imported
                    // quarters once the reader is exhausted.
                    SetTotal();
                }

            }
            catch (Exception es)
            {
                throw new TXDataException(ErrorSeverity.Low, es.Source, "PDPAYG import XML error", es.Message);
            }
        }

        /// <summary>
        /// Appends a bold heading and the payment choice to the section. Annual adds the annual
        /// amount, Quarterly adds a table after the paragraph, and any other choice ends after the
        /// choice line.
        /// </summary>
        public void PrintToPdf(MigraDoc.DocumentObjectModel.Section sect)
        {
            MigraDoc.DocumentObjectModel.Paragraph p1 = sect.AddParagraph();

            p1.AddFormattedText("Pay As You Go Payments", MigraDoc.DocumentObjectModel.TextFormat.Bold).Font.Size = 12;
            p1.AddLineBreak();
            p1.AddFormattedText("PAYG Payments: ", MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            p1.AddTab();
            p1.AddTab();
            p1.AddFormattedText(this.PAYGQuery, MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
            p1.AddLineBreak();

            if (this.PAYGQuery == "Annual")
            {
                p1.AddFormattedText("Annual Payment: ", MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
                p1.AddTab();
                p1.AddTab();
                // N2 formats with two decimals and the current culture's group separator; 1234.5
                // prints as 1,234.50 where commas group thousands.
                p1.AddFormattedText(this.PAYGAnnual.ToString("N2"), MigraDoc.DocumentObjectModel.TextFormat.NotBold).Font.Size = 10;
                p1.AddLineBreak();
            }
            else if (this.PAYGQuery == "Quarterly")
            {

                // The table is added to the section after p1, so it follows the paragraph. The
                // line break appended at the end of this method goes into p1, above the table.
                MigraDoc.DocumentObjectModel.Tables.Table PAYGtable = sect.AddTable();
                PAYGtable.Style = "Table";
                PAYGtable.Borders.Color = PDFSetStyles.TableBorder;
                PAYGtable.Borders.Width = 0.25;
                PAYGtable.Borders.Left.Width = 0.5;
                PAYGtable.Borders.Right.Width = 0.5;
                PAYGtable.Rows.LeftIndent = 0.0;

                // Two columns, 5 cm for labels and 4 cm for amounts; header and amount cells set
                // their own alignment over the column's.
                MigraDoc.DocumentObjectModel.Tables.Column column2 = PAYGtable.AddColumn("5cm");
                column2.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;

                column2 = PAYGtable.AddColumn("4cm");
                column2.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;

                MigraDoc.DocumentObjectModel.Tables.Row row3 = PAYGtable.AddRow();
                // HeadingFormat repeats this header row at the top of each page when the table
                // breaks across pages.
                row3.HeadingFormat = true;
                row3.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;
                row3.Format.Font.Bold = true;
                row3.Format.Font.Size = 10;
                row3.Shading.Color = PDFSetStyles.TableBlue;
                row3.Cells[0].AddParagraph("Quarter");
                row3.Cells[0].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
                row3.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
                row3.Cells[0].Format.Font.Bold = true;
                row3.Cells[1].AddParagraph("Amount");
                row3.Cells[1].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
                row3.Cells[1].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
                row3.Cells[1].Format.Font.Bold = true;
                PAYGtable.SetEdge(0, 0, 2, 0, MigraDoc.DocumentObjectModel.Tables.Edge.Box, MigraDoc.DocumentObjectModel.BorderStyle.Single, 0.75, MigraDoc.DocumentObjectModel.Color.Empty);

                // Quarter rows run September, December, March and June, mapping to PAYGQuarter1
                // through PAYGQuarter4. Each row has a gray label cell and a right-aligned amount.
                MigraDoc.DocumentObjectModel.Tables.Row row4 = PAYGtable.AddRow();
                row3.Format.Font.Size = 10;
                row3.Format.Font.Bold = false;
                row4.TopPadding = 1.5;
                row4.Cells[0].Shading.Color = PDFSetStyles.TableGray;
                row4.Cells[0].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
                row4.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
                row4.Cells[0].AddParagraph("September quarter");
                row4.Cells[1].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
                row4.Cells[1].AddParagraph(this.PAYGQuarter1.ToString("N2"));
                row4 = PAYGtable.AddRow();
                row3.Format.Font.Size = 10;
                row3.Format.Font.Bold = false;
                row4.TopPadding = 1.5;
                row4.Cells[0].Shading.Color = PDFSetStyles.TableGray;
                row4.Cells[0].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
                row4.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
                row4.Cells[0].AddParagraph("December quarter");
                row4.Cells[1].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
                row4.Cells[1].AddParagraph(this.PAYGQuarter2.ToString("N2"));
                row4 = PAYGtable.AddRow();
                row3.Format.Font.Size = 10;
                row3.Format.Font.Bold = false;
                row4.TopPadding = 1.5;
                row4.Cells[0].Shading.Color = PDFSetStyles.TableGray;
                row4.Cells[0].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
                row4.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
                row4.Cells[0].AddParagraph("March quarter");
                row4.Cells[1].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
                row4.Cells[1].AddParagraph(this.PAYGQuarter3.ToString("N2"));
                row4 = PAYGtable.AddRow();
                row3.Format.Font.Size = 10;
                row3.Format.Font.Bold = false;
                row4.TopPadding = 1.5;
                row4.Cells[0].Shading.Color = PDFSetStyles.TableGray;
                row4.Cells[0].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
                row4.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
                row4.Cells[0].AddParagraph("June quarter");
                row4.Cells[1].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
                row4.Cells[1].AddParagraph(this.PAYGQuarter4.ToString("N2"));
                // The total row prints the stored PAYGQuarterTotal rather than a sum made here, so
                // it shows whatever SetTotal or the last direct set left.
                row4 = PAYGtable.AddRow();
                row3.Format.Font.Size = 10;
                row3.Format.Font.Bold = false;
                row4.TopPadding = 1.5;
                row4.Cells[0].Shading.Color = PDFSetStyles.TableGray;
                row4.Cells[0].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
                row4.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
                row4.Cells[0].Format.Font.Bold = true;
                row4.Cells[0].AddParagraph("Total");
                row4.Cells[1].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Right;
                row4.Cells[1].AddParagraph(this.PAYGQuarterTotal.ToString("N2"));
            }
            p1.AddLineBreak();

        }


    }

}
