using System;
using System.Data;
using System.Globalization;
using System.Xml;
using System.Collections.Generic;
using GalvaRo.Framework.Library;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;

namespace Selsarix
{
	using MigraDoc = MigraDocCore;
	/// <summary>
	/// Item that contains a Table collection
	/// </summary>
	class EducationCredits : TableItemBase {

		#region Private properties
		private decimal _TotalAmount;
		#endregion

		#region Public properties
		public decimal TotalAmount {
			get { return _TotalAmount; }
		}
		#endregion

		#region Constructors

		public EducationCredits() {
			_WorkpaperType = "EducationCredits";
			_DisplayName = _WorkpaperType;
		}

		/// <summary>
		/// Constructor with profile ID
		/// </summary>
		/// <param name="strProfileID"></param>
		public EducationCredits(string strProfileID) : base(strProfileID) {
			_WorkpaperType = "EducationCredits";
			_DisplayName = _WorkpaperType;
		}

		public EducationCredits(string strProfileID, string strDisplayName) : base(strProfileID, strDisplayName) {
			_WorkpaperType = "EducationCredits";
			_DisplayName = _WorkpaperType;
		}
		#endregion

		#region Methods


		/// <summary>
		/// Convert the _Transaction datatable to the local _ItemTable which contains the imported data fields.
		/// </summary>
		protected override void ConvertTransactionsToTable() {
			// Clear out _ItemTable
			_ItemTable.Clear();
			// Each stored row maps to one worksheet row. Text1, Text2 and Text3 hold the encoded
			// name, SSN and type, and Value1 holds the amount.
			if (tList.rmList.Rows.Count > 0) {
				for (int i = 0; i < tList.rmList.Rows.Count; i++) {
					DataRow dr = _ItemTable.NewRow();
					dr.SetField<string>("ID", tList.rmList.Rows[i].Field<string>("ID"));
					dr.SetField<string>("StudentName", DataHelper.DecodeString(tList.rmList.Rows[i].Field<string>("Text1")));
					dr.SetField<string>("SSN", DataHelper.DecodeString(tList.rmList.Rows[i].Field<string>("Text2")));
					dr.SetField<string>("Type", DataHelper.DecodeString(tList.rmList.Rows[i].Field<string>("Text3")));
					// Field<decimal> throws if Value1 is DBNull, so stored rows need a non-null
					// amount.
					dr.SetField<decimal>("Amount", tList.rmList.Rows[i].Field<decimal>("Value1"));
					_ItemTable.Rows.Add(dr);
				}
			}
		}

		/// <summary>
		/// Convert the ProfileData data table into the Profile(Transaction).
		/// </summary>
		protected override void ConvertTransactionsFromTable() {
			// The base class runs first. After that, each worksheet row is matched to a stored row
			// by ID.
			base.ConvertTransactionsFromTable();
			// Loop through local _ItemTable and update the Profile._Transaction table
			if (_ItemTable.Rows.Count > 0) {
				int i = 0;
				// Loop through _ItemTable and check if the ID is in the _Transaction table
				for (int x = 0; x < _ItemTable.Rows.Count; x++) {
					// After this loop, i equals Rows.Count when no match was found. The check
					// below relies on that, which is why i is declared outside the loop.
					for (i = 0; i < tList.rmList.Rows.Count; i++) {
						if (tList.rmList.Rows[i].Field<string>("ID") == _ItemTable.Rows[x].Field<string>("ID")) {
							break;
						}
					}
					// A match overwrites the stored fields, including the Del flag. Stored rows
					// with no worksheet counterpart are left untouched.
					if (i < tList.rmList.Rows.Count) {
						tList.rmList.Rows[i].SetField<string>("Text1", DataHelper.EncodeString(_ItemTable.Rows[x].Field<string>("StudentName")));
						tList.rmList.Rows[i].SetField<string>("Text2", DataHelper.EncodeString(_ItemTable.Rows[x].Field<string>("SSN")));
						tList.rmList.Rows[i].SetField<string>("Text3", DataHelper.EncodeString(_ItemTable.Rows[x].Field<string>("Type")));
						tList.rmList.Rows[i].SetField<decimal>("Value1", _ItemTable.Rows[x].Field<decimal>("Amount"));
						tList.rmList.Rows[i].SetField<bool>("Del", _ItemTable.Rows[x].Field<bool>("Del"));
					} else {
						// A new stored row is tied to this item and profile so it can be loaded
						// back later.
						DataRow drNew = TransactionDataHelper.NewTransactionRow(tList.rmList);
						drNew.SetField<string>("ID", _ItemTable.Rows[x].Field<string>("ID"));
						drNew.SetField<string>("ProfileDataID", _Item.ID);
						drNew.SetField<string>("ProfileID", _ProfileID);
						drNew.SetField<string>("Text1", DataHelper.EncodeString(_ItemTable.Rows[x].Field<string>("StudentName")));
						drNew.SetField<string>("Text2", DataHelper.EncodeString(_ItemTable.Rows[x].Field<string>("SSN")));
						drNew.SetField<string>("Text3", DataHelper.EncodeString(_ItemTable.Rows[x].Field<string>("Type")));
						drNew.SetField<decimal>("Value1", _ItemTable.Rows[x].Field<decimal>("Amount"));
						drNew.SetField<bool>("Del", _ItemTable.Rows[x].Field<bool>("Del"));
						tList.rmList.Rows.Add(drNew);
					}
				}
			}
		}


		/// <summary>
		/// Used to set the values in a DataRow depending on the node name and value passed in
		/// </summary>
		/// <param name="strNodeName"></param>
		/// <param name="strNodeValue"></param>
		/// <param name="row"></param>
		protected override DataRow SetRowValues(string strNodeName, string strNodeValue, DataRow row) {
			// Only the known element names are mapped. Any other node name leaves the row
			// unchanged.
			decimal tlAmount;
			switch (strNodeName) {
				case "ID":
					row["ID"] = strNodeValue; break;
				case "StudentName":
					row["StudentName"] = DataHelper.DecodeString(strNodeValue); break;
				case "SSN":
					row["SSN"] = DataHelper.DecodeString(strNodeValue); break;
				case "Type":
					row["Type"] = DataHelper.DecodeString(strNodeValue); break;
				case "Amount":
					tlAmount = 0;
					// An amount that cannot be parsed, such as "12,5x" or an empty string, becomes
					// 0 instead of throwing. Amounts are written without group separators, so a
					// comma is read as the decimal point.
					if (!decimal.TryParse(strNodeValue.Replace(',', '.'), NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out tlAmount)
						&& !decimal.TryParse(strNodeValue, out tlAmount))
						row["Amount"] = 0;
					else
						row["Amount"] = tlAmount;
					break;
			}

			return row;
		}

		/// <summary>
		/// Create a new table and return it to initialize the local _ItemTable.
		/// </summary>
		/// <returns></returns>
		protected override DataTable GetEmptyTable() {
			// The column names here must match those used in the conversion, XML and PDF code.
			// Amount is decimal, so Field<decimal> reads it without conversion.
			DataTable mTable = new DataTable("Data");
			DataColumn dcGuid = new DataColumn("ID", System.Type.GetType("System.String"));
			// The default ID is a fixed "1", and ID is the primary key. A second row added before
			// the new-row handler assigns a GUID would cause a duplicate-key error.
			dcGuid.DefaultValue = "1";
			mTable.Columns.Add(dcGuid);
			DataColumn dcDel = new DataColumn("Del", System.Type.GetType("System.Boolean"));
			dcDel.DefaultValue = false;
			mTable.Columns.Add(dcDel);
			DataColumn dcStudentName = new DataColumn("StudentName", System.Type.GetType("System.String"));
			mTable.Columns.Add(dcStudentName);
			DataColumn dcSSN = new DataColumn("SSN", System.Type.GetType("System.String"));
			mTable.Columns.Add(dcSSN);
			DataColumn dcType = new DataColumn("Type", System.Type.GetType("System.String"));
			mTable.Columns.Add(dcType);
			DataColumn dcAmount = new DataColumn("Amount", System.Type.GetType("System.Decimal"));
			mTable.Columns.Add(dcAmount);

			// Create primary key column
			DataColumn[] PrimaryKeyColumns = new DataColumn[1];
			PrimaryKeyColumns[0] = mTable.Columns["ID"];
			mTable.PrimaryKey = PrimaryKeyColumns;

			// Set up event handlers
			SetTableHandlers(mTable);

			return mTable;
		}

		/// <summary>
		/// Creates an XML element in the open XmlTextWriter object using the values in the row parameter.
		/// </summary>
		/// <param name="xwriter"></param>
		/// <param name="row"></param>
		protected override void WriteLocalXMLRow(XmlTextWriter xwriter, DataRow row) {
			// The XML element names written here must match the node names in SetRowValues so that
			// a saved file reads back into the same columns.
			try {
				// Set up the xml string for the education credit
				xwriter.WriteStartElement("Item");
				xwriter.WriteElementString("ID", row["ID"].ToString());
				xwriter.WriteElementString("StudentName", DataHelper.EncodeString(row["StudentName"].ToString()));
				xwriter.WriteElementString("SSN", DataHelper.EncodeString(row["SSN"].ToString()));
				xwriter.WriteElementString("Type", DataHelper.EncodeString(row["Type"].ToString()));
				// The amount is written with the current culture's ToString. A culture that uses a
				// comma as the decimal separator writes 12,50, which SetRowValues reads back as
				// 12.50 under any culture.
				xwriter.WriteElementString("Amount", row["Amount"].ToString());
				xwriter.WriteEndElement();

			} catch (Exception ex) {
				throw new TXDataException(ErrorSeverity.Development, ex.Source, "EducationCredits XML compile argument error", ex.Message);
			}
		}

		/// <summary>
		/// Creates an XML element in the open XmlWriter object using the values in the row parameter.
		/// </summary>
		/// <param name="xwriter"></param>
		/// <param name="row"></param>
		protected override XmlWriter CompileLocalXMLRow(XmlWriter xwriter, DataRow row) {
			try {
				// Set up the xml string for the education credit
				xwriter.WriteStartElement("Item");
				xwriter.WriteElementString("ID", row["ID"].ToString());
				xwriter.WriteElementString("StudentName", DataHelper.EncodeString(row["StudentName"].ToString()));
				xwriter.WriteElementString("SSN", DataHelper.EncodeString(row["SSN"].ToString()));
				xwriter.WriteElementString("Type", DataHelper.EncodeString(row["Type"].ToString()));
				xwriter.WriteElementString("Amount", row["Amount"].ToString());
				xwriter.WriteEndElement();

				return xwriter;
			} catch (Exception ex) {
				throw new TXDataException(ErrorSeverity.Development, ex.Source, "EducationCredits XML compile argument error", ex.Message);
			}
		}

		/// <summary>
		/// No structure data is compiled for this item; the writer is returned unchanged.
		/// </summary>
		/// <param name="xwriter"></param>
		protected override XmlWriter CompileLocalXMLStruct(XmlWriter xwriter, List<object> _List) {

			return xwriter;
		}

		/// <summary>
		/// This method saves the local datatable to an xml string.
		/// </summary>
		/// <param name="xwriter">XmlTextWriter to write the values into</param>
		public void ExportLocalXML(XmlTextWriter xwriter) {
			try {

				// Set the root node.
				if (_ItemTable.Rows.Count > 0) {

					// Nothing at all is written for an empty table, not even an empty
					// EducationCredits element.
					xwriter.WriteStartElement("EducationCredits");

					for (int i = 0; i < _ItemTable.Rows.Count; i++) {
						// Set up the xml string for the education credit
						xwriter.WriteStartElement("Item");
						xwriter.WriteElementString("ID", _ItemTable.Rows[i]["ID"].ToString());
						xwriter.WriteElementString("StudentName", DataHelper.EncodeString(_ItemTable.Rows[i]["StudentName"].ToString()));
						xwriter.WriteElementString("SSN", DataHelper.EncodeString(_ItemTable.Rows[i]["SSN"].ToString()));
						xwriter.WriteElementString("Type", DataHelper.EncodeString(_ItemTable.Rows[i]["Type"].ToString()));
						xwriter.WriteElementString("Amount", _ItemTable.Rows[i]["Amount"].ToString());
						xwriter.WriteEndElement();
					}

					xwriter.WriteEndElement();
				}
			} catch (Exception ex) {
				throw new TXDataException(ErrorSeverity.Development, ex.Source, "EducationCredits XML compile error", ex.Message);
			}
		}

		#region Event Handlers
		protected override void TableRowChanged(object sender, DataRowChangeEventArgs e) {
			DataRow dr = e.Row;

			// The change event get fired when the InitializeComponent is called so we check
			// the _isSet variable to make sure its only called when the user enters data.
			if (_isSet) {
				_isDirty = true;
				SetTotals();
			}
		}

		// Called when a new Row of data is added to the local datatable.
		protected override void TableNewRow(object sender, DataTableNewRowEventArgs e) {
			DataRow dr = e.Row;

			// The NewRow event get fired when the InitializeComponent is called so we check
			// the _isSet variable to make sure its only called when the user enters data.
			if (_isSet) {
				try {
					// Each new row gets a fresh GUID so it never collides with the primary key or
					// with stored transaction IDs.
					dr.SetField<string>("ID", Guid.NewGuid().ToString());
					dr.SetField<string>("StudentName", "[Student's name]");
					dr.SetField<string>("SSN", "");
					dr.SetField<string>("Type", "");
					// An int value of 0 is stored into the decimal Amount column.
					dr.SetField<int>("Amount", 0);
				} catch (Exception ex) {
					throw new TXDataException(ErrorSeverity.Development, ex.Source, "EducationCredits new row error", ex.Message);
				}
			}
			// The totals are recalculated even while loading, unlike the change handler.
			SetTotals();
		}

		#endregion


		/// <summary>
		/// Sums Amount over all rows by parsing each value's text, so null or unparsable values
		/// count as 0. For example, 1500.00 + 2500.00 gives 4000.00. Rows marked Del are still
		/// counted.
		/// </summary>
		protected override void SetTotals() {
			_TotalAmount = 0;
			int i = 0;
			decimal tlTotal = 0;
			// Loop through the roles and set the values.
			for (i = 0; i < _ItemTable.Rows.Count; i++) {
				if (!decimal.TryParse(_ItemTable.Rows[i]["Amount"].ToString(), out tlTotal)) {
					tlTotal = 0;
				}
				_TotalAmount += tlTotal;
			}
		}

		public bool TX15Import(XmlReader xr) {


			return true;
		}


		public void PrintToPdf(Section sectEmp) {

			Paragraph parTitle = sectEmp.AddParagraph();
			parTitle.AddFormattedText("Education Credits", TextFormat.Bold).Font.Size = 12;
			parTitle.AddLineBreak();

			Table tblDescriptions = sectEmp.AddTable();
			tblDescriptions.Style = "Table";
			tblDescriptions.Borders.Color = PDFSetStyles.TableBorder;
			tblDescriptions.Borders.Width = 0.25;
			tblDescriptions.Borders.Left.Width = 0.5;
			tblDescriptions.Borders.Right.Width = 0.5;
			tblDescriptions.Rows.LeftIndent = 0;


			Column descColumn = tblDescriptions.AddColumn("8cm");
			descColumn.Format.Alignment = ParagraphAlignment.Right;
			Column dateColumn = tblDescriptions.AddColumn("4cm");
			dateColumn.Format.Alignment = ParagraphAlignment.Right;
			Column amtColumn = tblDescriptions.AddColumn("4cm");
			amtColumn.Format.Alignment = ParagraphAlignment.Right;
			Column blankColumn = tblDescriptions.AddColumn("3.5cm");
			blankColumn.Format.Alignment = ParagraphAlignment.Right;

			Row theRow = tblDescriptions.AddRow();
			theRow.HeadingFormat = true;
			theRow.Format.Alignment = ParagraphAlignment.Center;
			theRow.Format.Font.Bold = true;
			theRow.Format.Font.Size = 10;
			theRow.Shading.Color = PDFSetStyles.TableBlue;
			Cell dscCell = theRow.Cells[0];
			dscCell.AddParagraph("Type");
			dscCell.Format.Alignment = ParagraphAlignment.Left;
			dscCell.VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
			dscCell.Format.Font.Bold = true;

			Cell rscCell = theRow.Cells[1];
			rscCell.AddParagraph("Student's Name");
			rscCell.Format.Alignment = ParagraphAlignment.Left;
			rscCell.VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
			rscCell.Format.Font.Bold = true;

			Cell paidCell = theRow.Cells[2];
			paidCell.AddParagraph("Student's SSN");
			paidCell.Format.Alignment = ParagraphAlignment.Left;
			paidCell.VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
			paidCell.Format.Font.Bold = true;

			// The fourth heading cell is labeled only for the USA jurisdiction, but amount cells
			// are always filled.
			if (_Profile.TaxJurisdiction == "USA") {
				Cell blkCell = theRow.Cells[3];
				blkCell.AddParagraph("Qualified Expenses");
				blkCell.Format.Alignment = ParagraphAlignment.Right;
				blkCell.VerticalAlignment = VerticalAlignment.Bottom;
				blkCell.Format.Font.Bold = true;
			}
			// Draws the heavier box border around the first three heading cells only.
			tblDescriptions.SetEdge(0, 0, 2, 0, Edge.Box, BorderStyle.Single, 0.75, Color.Empty);

			if (_ItemTable.Rows.Count > 0) {
				for (int i = 0; i < _ItemTable.Rows.Count; i++) {
					decimal dc = _ItemTable.Rows[i].Field<decimal>("Amount");
					Row row = tblDescriptions.AddRow();
					theRow.Format.Font.Size = 10;
					theRow.Format.Font.Bold = false;
					row.TopPadding = 1.5;
					row.Cells[0].Shading.Color = PDFSetStyles.TableGray;
					row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
					row.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
					row.Cells[0].AddParagraph(DataHelper.DecodeString(_ItemTable.Rows[i]["Type"].ToString()));

					row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
					row.Cells[1].AddParagraph(DataHelper.DecodeString(_ItemTable.Rows[i]["StudentName"].ToString()));

					row.Cells[2].Format.Alignment = ParagraphAlignment.Left;
					row.Cells[2].AddParagraph(DataHelper.DecodeString(_ItemTable.Rows[i]["SSN"].ToString()));

					row.Cells[3].Format.Alignment = ParagraphAlignment.Right;
					row.Cells[3].Shading.Color = PDFSetStyles.TableGray;
					// N2 formats with thousands separators and two decimals under the current
					// culture, so 4000 prints as 4,000.00 in en-US.
					row.Cells[3].AddParagraph(dc.ToString("N2"));
				}
			}

			// The total row shows _TotalAmount as it was last computed by SetTotals, not a new sum
			// of the rows printed above.
			Row rowTotal = tblDescriptions.AddRow();
			rowTotal.TopPadding = 1.5;
			theRow.Format.Font.Size = 10;
			rowTotal.Format.Font.Bold = true;

			rowTotal.Cells[0].Shading.Color = PDFSetStyles.TableGray;
			rowTotal.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
			rowTotal.Cells[0].Format.Alignment = ParagraphAlignment.Left;
			rowTotal.Cells[0].AddParagraph("Total");
			rowTotal.Cells[1].Format.Alignment = ParagraphAlignment.Left;
			rowTotal.Cells[1].Shading.Color = PDFSetStyles.TableGray;
			rowTotal.Cells[1].AddParagraph("");
			rowTotal.Cells[2].Format.Alignment = ParagraphAlignment.Left;
			rowTotal.Cells[2].Shading.Color = PDFSetStyles.TableGray;
			rowTotal.Cells[2].AddParagraph("");
			rowTotal.Cells[3].Shading.Color = PDFSetStyles.TableGray;
			rowTotal.Cells[3].AddParagraph(_TotalAmount.ToString("N2"));
			rowTotal.Cells[3].Format.Alignment = ParagraphAlignment.Right;

			sectEmp.AddParagraph("");
		}
		#endregion
	}
}
