/*
 * Keeps a list of child care providers (name, address, identifying number and amount paid) as a
 * worksheet item. ConvertTransactionsToTable copies rows from tList.rmList into the typed
 * _ItemTable, mapping Text1 to Text3 and Value1 to named columns and decoding the strings.
 * ConvertTransactionsFromTable writes the rows back the same way, encoding them and matching rows
 * by ID. Row events mark the item dirty and recompute TotalPayment through SetTotals. The same
 * rows are written as Item XML elements and printed as a four-column MigraDoc table with a closing
 * total row.
 */
using System;
using System.Data;
using System.Xml;
using System.Xml.XPath;
using System.Collections.Generic;
using GalvaRo.Framework.Library;

using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;

namespace Selsarix{

	class ChildCareProviders : TableItemBase{

		/// <summary>
		/// Sum of the Amount column, rebuilt from zero by SetTotals on every row change or new row,
		/// so a value put through the setter lasts only until the next such event.
		/// </summary>
		private decimal _TotalPayment = 0;
		public decimal TotalPayment{
			get { return _TotalPayment; }
			set { _TotalPayment = value; }
		}

		public ChildCareProviders(){

			_WorkpaperType = "ChildCareProviders";
			_DisplayName = "ChildCareProviders";

		}
		public ChildCareProviders( string strProfileID ) : base(strProfileID){

			_WorkpaperType = "ChildCareProviders";
			_DisplayName = "ChildCareProviders";

		}
		/// <summary>
		/// Both fields are assigned after base(strProfileID, strDisplayName) has run, so these
		/// fixed strings are what the object holds afterwards.
		/// </summary>
		public ChildCareProviders( string strProfileID, string strDisplayName) : base(strProfileID, strDisplayName){

			_WorkpaperType = "ChildCareProviders";
			_DisplayName = "ChildCareProviders";

		}

		//These functions generally convert to and from the DataTable.
		#region convert to/from Table

		protected override void ConvertTransactionsToTable(){

			// Clearing first keeps repeated calls from adding the same rows twice; because ID is
			// the primary key, re-adding an existing ID would throw instead.
			_ItemTable.Clear();

			if(tList.rmList.Rows.Count > 0){

				for(int x = 0; x < tList.rmList.Rows.Count; x++){
					
					DataRow row = _ItemTable.NewRow();
					row.SetField<string>("ID", tList.rmList.Rows[x].Field<string>("ID"));
					row.SetField<string>("ProviderName", DataHelper.DecodeString(tList.rmList.Rows[x].Field<string>("Text1")));
					row.SetField<string>("ProviderAddress", DataHelper.DecodeString(tList.rmList.Rows[x].Field<string>("Text2")));
					row.SetField<string>("ProviderIdentifier", DataHelper.DecodeString(tList.rmList.Rows[x].Field<string>("Text3")));
					// Value1 must hold a value, since Field<decimal> throws on DBNull for a
					// non-nullable type.
					row.SetField<decimal>("Amount", tList.rmList.Rows[x].Field<decimal>("Value1"));

					_ItemTable.Rows.Add( row );


				}//Next
			}//End If

		}//end sub ConvertTranactionsToTable


		protected override void ConvertTransactionsFromTable(){
			
			//call base to remove deleted rows at the transaction level
			base.ConvertTransactionsFromTable();

			// Each item row is matched by a linear scan of the transaction rows, so 3 item rows
			// against 5 transactions take up to 15 ID comparisons.
			if(_ItemTable.Rows.Count > 0){
				int y = 0;
				for(int x = 0; x < _ItemTable.Rows.Count; x++){

					//try to find match in transaction table
					for(y = 0; y < tList.rmList.Rows.Count; y++){
						if(tList.rmList.Rows[y].Field<string>("ID") == _ItemTable.Rows[x].Field<string>("ID") ){
							break;
						}
					}

					// After the inner loop y equals the row count only when no ID matched, which
					// is what sends the row to the add branch.
					if(y < tList.rmList.Rows.Count){ //update transaction table
						tList.rmList.Rows[y].SetField<string>("Text1", DataHelper.EncodeString(_ItemTable.Rows[x].Field<string>("ProviderName")));
						tList.rmList.Rows[y].SetField<string>("Text2", DataHelper.EncodeString(_ItemTable.Rows[x].Field<string>("ProviderAddress")));
						tList.rmList.Rows[y].SetField<string>("Text3", DataHelper.EncodeString(_ItemTable.Rows[x].Field<string>("ProviderIdentifier")));
						tList.rmList.Rows[y].SetField<decimal>("Value1", _ItemTable.Rows[x].Field<decimal>("Amount"));
						// The Del flag is copied too, so a row marked deleted in the item table
						// carries that mark into the transaction list.
						tList.rmList.Rows[y].SetField<bool>("Del", _ItemTable.Rows[x].Field<bool>("Del"));

					}else{ //no existing match, add a new row

						// New transaction rows are tied to the owning item through _Item.ID and to
						// the profile through _ProfileID, which existing rows already carry.
						DataRow row = TransactionDataHelper.NewTransactionRow( tList.rmList );

						row.SetField<string>("ID", _ItemTable.Rows[x].Field<string>("ID"));
						row.SetField<string>("ProfileDataID", _Item.ID);
						row.SetField<string>("ProfileID", _ProfileID);
						row.SetField<string>("Text1", DataHelper.EncodeString(_ItemTable.Rows[x].Field<string>("ProviderName")));
						row.SetField<string>("Text2", DataHelper.EncodeString(_ItemTable.Rows[x].Field<string>("ProviderAddress")));
						row.SetField<string>("Text3", DataHelper.EncodeString(_ItemTable.Rows[x].Field<string>("ProviderIdentifier")));
						row.SetField<decimal>("Value1", _ItemTable.Rows[x].Field<decimal>("Amount"));
						row.SetField<bool>("Del", _ItemTable.Rows[x].Field<bool>("Del"));

						tList.rmList.Rows.Add( row );

					}//end else		
				}//Next
			}//End If				
		}//end sub ConvertTransactionsFromTable


		//sets values in the DataRow passed in from the name value pair passed in. 
		//returns typed DataRow.
		protected override DataRow SetRowValues(string strNodeName, string strNodeValue, DataRow row){
			// Node names that match no case leave the row unchanged, and the same row object is
			// returned either way.
			switch(strNodeName){
				case "ID":{
					row["ID"] = strNodeValue;
					break;
				}
				case "ProviderName":{
					row["ProviderName"] = DataHelper.DecodeString(strNodeValue);
					break;
				}
				case "ProviderAddress":{
					row["ProviderAddress"] = DataHelper.DecodeString(strNodeValue);
					break;
				}
				case "ProviderIdentifier":{
					row["ProviderIdentifier"] = DataHelper.DecodeString(strNodeValue);
					break;
				}
				case "Amount":{
					decimal NodeValue = new decimal(0);
					// Text that does not parse as a decimal under the current culture is stored as
					// 0; for example, "12.50" becomes 12.50 and "abc" becomes 0.
					if( !decimal.TryParse(strNodeValue, out NodeValue) ){
						row["Amount"] = 0;
					}else{
						row["Amount"] = NodeValue;
					}
					break;
				}
			}//End Switch

			return row;

		}//End Function


		#endregion


		protected override DataTable GetEmptyTable(){

			DataTable theTable = new DataTable("Data");

			DataColumn theColumn = new DataColumn("ID", System.Type.GetType("System.String"));
			// Every row starts with ID "1"; TableNewRow replaces it with a new Guid only when
			// _isSet is true, otherwise a second default row would clash on the primary key.
			theColumn.DefaultValue="1";
			theTable.Columns.Add(theColumn);

			theColumn = new DataColumn("Del", System.Type.GetType("System.Boolean"));
			theColumn.DefaultValue=false;
			theTable.Columns.Add(theColumn);

			theColumn = new DataColumn("ProviderName", System.Type.GetType("System.String"));
			theTable.Columns.Add(theColumn);

			theColumn = new DataColumn("ProviderAddress", System.Type.GetType("System.String"));
			theTable.Columns.Add(theColumn);

			theColumn = new DataColumn("ProviderIdentifier", System.Type.GetType("System.String"));
			theTable.Columns.Add(theColumn);

			theColumn = new DataColumn("Amount", System.Type.GetType("System.Decimal"));
			theTable.Columns.Add(theColumn);

			//Setup Primary Key for this table
			DataColumn[] theKeys = new DataColumn[1];
			theKeys[0] = theTable.Columns["ID"];
			theTable.PrimaryKey = theKeys;

			// Called only after the columns and primary key exist, so the handlers see the
			// finished schema.
			this.SetTableHandlers(theTable);

			return theTable;

		}


		//These functions generally compile the XML to be used in most cases of saving the worksheet to the database.
		//But they can be used for any other purpose as well.
		#region XML functions

		protected override void WriteLocalXMLRow(XmlTextWriter xwriter, DataRow row){

			// Names and identifiers are encoded before writing, but ID and Amount go out as plain
			// ToString text, so a DBNull Amount is written as an empty element.
			try{
				xwriter.WriteStartElement("Item");
				xwriter.WriteElementString("ID", row["ID"].ToString());
				xwriter.WriteElementString("ProviderName", DataHelper.EncodeString(row["ProviderName"].ToString()) );
				xwriter.WriteElementString("ProviderAddress", DataHelper.EncodeString(row["ProviderAddress"].ToString()) );
				xwriter.WriteElementString("ProviderIdentifier", DataHelper.EncodeString(row["ProviderIdentifier"].ToString()) );
				xwriter.WriteElementString("Amount", row["Amount"].ToString());
				xwriter.WriteEndElement();
			}catch(Exception ex){
				// Any writer or column error is rethrown as a severe TXDataException carrying the
				// source and the original message.
				throw new TXDataException(ErrorSeverity.Severe, ex.Source, "ChildCareproviders XML compile error", ex.Message);
			}
		}

		/// <summary>
		/// Writes the same Item element as WriteLocalXMLRow but on a general XmlWriter, and returns
		/// that writer so calls can be chained.
		/// </summary>
		protected override XmlWriter CompileLocalXMLRow(XmlWriter xwriter, DataRow row){

			try{
				xwriter.WriteStartElement("Item");
				xwriter.WriteElementString("ID", row["ID"].ToString());
				xwriter.WriteElementString("ProviderName", DataHelper.EncodeString(row["ProviderName"].ToString()) );
				xwriter.WriteElementString("ProviderAddress", DataHelper.EncodeString(row["ProviderAddress"].ToString()) );
				xwriter.WriteElementString("ProviderIdentifier", DataHelper.EncodeString(row["ProviderIdentifier"].ToString()) );
				xwriter.WriteElementString("Amount", row["Amount"].ToString());
				xwriter.WriteEndElement();
				return xwriter;
			}catch(Exception ex){
				throw new TXDataException(ErrorSeverity.Severe, ex.Source, "ChildCareProviders XML compile error", ex.Message);
			}

		}

		protected override XmlWriter CompileLocalXMLStruct(XmlWriter xwriter, List<object> _List){
			// This class adds no structure-level XML, so the writer is handed back unchanged.
			return xwriter;
		}


		public void ExportLocalXML(XmlTextWriter xwriter){

			try{
				// When the table has no rows, nothing is written, not even an empty
				// ChildCareProviders element.
				if(_ItemTable.Rows.Count > 0){

					xwriter.WriteStartElement("ChildCareProviders");

					for(int x = 0; x < _ItemTable.Rows.Count; x++){
						
						xwriter.WriteStartElement( "Item" );
						xwriter.WriteElementString( "ID", _ItemTable.Rows[x]["ID"].ToString());
						xwriter.WriteElementString( "ProviderName", DataHelper.EncodeString(_ItemTable.Rows[x]["ProviderName"].ToString()) );
						xwriter.WriteElementString( "ProviderAddress", DataHelper.EncodeString(_ItemTable.Rows[x]["ProviderAddress"].ToString()) );
						xwriter.WriteElementString( "ProviderIdentifier", DataHelper.EncodeString(_ItemTable.Rows[x]["ProviderIdentifier"].ToString()) );
						xwriter.WriteElementString( "Amount", _ItemTable.Rows[x]["Amount"].ToString() );
						xwriter.WriteEndElement();
					}

					xwriter.WriteEndElement();

				}//End if
			}catch(Exception ex){
				throw new TXDataException(ErrorSeverity.Severe, ex.Source, "ChildCareProviders export XML compile error", ex.Message);
			}
		}

		#endregion


		//This function is to override the default event handler
		//for table rowchanged event
		protected override void TableRowChanged(object sender, DataRowChangeEventArgs e){

			// Dirty is marked only once _isSet is true, so changes made while the values are still
			// being set up do not count as edits; totals are recomputed either way.
			if(_isSet){
				_isDirty = true;
			}

			this.SetTotals();

		}


		//this isn't a table event, but it is a list event that can be manipulated here
		protected override void TableNewRow(object sender, DataTableNewRowEventArgs e){

			var theRow = e.Row;

			//need to check this bool because the values aren't
			// set until after this event happens
			if(_isSet){

				try{
					//reset default field values, since the table object
					//             doesn't set the other defaults
					theRow.SetField<string>("ID", Guid.NewGuid().ToString());
					theRow.SetField<string>("ProviderName", "");
					theRow.SetField<string>("ProviderAddress", "");
					theRow.SetField<string>("ProviderIdentifier", "");
					// The int 0 is stored in the decimal Amount column, so the row totals as 0
					// until edited.
					theRow.SetField<int>("Amount", 0);
				}catch(Exception ex){
					throw new TXDataException(ErrorSeverity.Severe, ex.Source, "ChildCareProviders new row error", ex.Message);
				}
			}//end if isSet

			// Runs after the defaults are set so the new row's Amount of 0 is part of the sum.
			this.SetTotals();//has to be called after the rows are set		


		}//end function TableNewRow


		protected override void SetTotals(){ //calculates and sets all total values on this worksheet

			_TotalPayment = 0; //init here
			int x;
			decimal tmp = 0;

			// Amounts are read through ToString and TryParse, so DBNull or unparsable values count
			// as 0; for example, 100.00, an empty cell and 25.50 total 125.50.
			for(x = 0; x < _ItemTable.Rows.Count; x++){
				//Use tmp variable because you can't typecast the actual
				//  textbox value that is coming in and out.
				if( !decimal.TryParse(_ItemTable.Rows[x]["Amount"].ToString(), out tmp) ){
					tmp = 0;
				}

				_TotalPayment += tmp;
			}

		}//end function SetTotals

		/// <summary>
		/// Reads nothing from the reader and always reports success.
		/// </summary>
		public bool TX15Import(XmlReader xr){

			return true;
		}
		//------------------PDF GENERATOR CODE starts here---------------

		/// <summary>
		/// creates Child and Depdendent Care section on PDF document.
		/// </summary>
		public void PrintToPdf(Section sectEmp){

			//Section Header
			Paragraph par = sectEmp.AddParagraph();
			// The section heading is bold 12 point, followed by a line break before the table.
			var txt = par.AddFormattedText("Child and Dependent Care Providers", TextFormat.Bold);
			txt.Font.Size = 12;
			par.AddLineBreak();

			Table table = sectEmp.AddTable();
			table.Style = "Table";
			table.Borders.Color = PDFSetStyles.TableBorder;
			table.Borders.Width = 0.25;
			table.Borders.Left.Width = 0.5;
			table.Borders.Right.Width = 0.5;
			table.Rows.LeftIndent = 0;

			// The four column widths total 17.5cm, in the same order as the heading cells below:
			// name, address, identifier and amount.
			Column column = table.AddColumn("4cm");
			column.Format.Alignment = ParagraphAlignment.Right;
			column = table.AddColumn("6cm");
			column.Format.Alignment = ParagraphAlignment.Right;			
			column = table.AddColumn("4cm");
			column.Format.Alignment = ParagraphAlignment.Right;
			column = table.AddColumn("3.5cm");
			column.Format.Alignment = ParagraphAlignment.Right;

			Row row = table.AddRow();
			// HeadingFormat makes MigraDoc repeat this row at the top of each page the table
			// spans.
			row.HeadingFormat = true;
			row.Format.Alignment = ParagraphAlignment.Center;
			row.Format.Font.Bold = true;
			row.Format.Font.Size = 10;
			row.Shading.Color = PDFSetStyles.TableBlue;
			row.Cells[0].AddParagraph("Care provider's name");
			row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
			row.Cells[0].VerticalAlignment = VerticalAlignment.Bottom;
			row.Cells[0].Format.Font.Bold = true;
			row.Cells[1].AddParagraph("Care provider's address");
			row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
			row.Cells[1].VerticalAlignment = VerticalAlignment.Bottom;
			row.Cells[1].Format.Font.Bold = true;
			row.Cells[2].AddParagraph("Identifying number (SSN/EIN)");
			row.Cells[2].Format.Alignment = ParagraphAlignment.Left;
			row.Cells[2].VerticalAlignment = VerticalAlignment.Bottom;
			row.Cells[2].Format.Font.Bold = true;
			row.Cells[3].AddParagraph("Amount paid");
			row.Cells[3].Format.Alignment = ParagraphAlignment.Left;
			row.Cells[3].VerticalAlignment = VerticalAlignment.Bottom;
			row.Cells[3].Format.Font.Bold = true;
			table.SetEdge(0, 0, 2, 0, Edge.Box, BorderStyle.Single, 0.75, Color.Empty);

			//Loop Entries
			if(_ItemTable.Rows.Count > 0){
				for(int x = 0; x < _ItemTable.Rows.Count; x++){
					// Unlike SetTotals, Field<decimal> throws on a DBNull Amount rather than
					// treating it as 0.
					decimal amount = _ItemTable.Rows[x].Field<decimal>("Amount");
					row = table.AddRow();
					row.Format.Font.Size = 10;
					row.Format.Font.Bold = false;                
					row.TopPadding = 1.5;                 
					row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
					row.Cells[0].AddParagraph(DataHelper.DecodeString(_ItemTable.Rows[x]["ProviderName"].ToString()));
					row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
					row.Cells[1].Shading.Color = PDFSetStyles.TableGray;
					row.Cells[1].AddParagraph(DataHelper.DecodeString(_ItemTable.Rows[x]["ProviderAddress"].ToString()));
					row.Cells[2].Format.Alignment = ParagraphAlignment.Left;
					row.Cells[2].Shading.Color = PDFSetStyles.TableGray;
					row.Cells[2].AddParagraph(DataHelper.DecodeString(_ItemTable.Rows[x]["ProviderIdentifier"].ToString()));
					row.Cells[3].Format.Alignment = ParagraphAlignment.Right;
					// N2 gives two decimals with group separators under the current culture, so
					// 1234.5 prints as "1,234.50" in en-US.
					row.Cells[3].AddParagraph(amount.ToString("N2"));
					row.Cells[3].Shading.Color = PDFSetStyles.TableGray;
				} 

			}

			//add a total row
			row = table.AddRow();
			row.TopPadding = 1.5;   
			row.Format.Font.Size = 10;
			row.Format.Font.Bold = true;
			row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
			row.Cells[0].Shading.Color = PDFSetStyles.TableGray;
			row.Cells[0].AddParagraph("");
			row.Cells[1].Shading.Color = PDFSetStyles.TableGray;
			row.Cells[1].AddParagraph("");
			row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
			row.Cells[2].Shading.Color = PDFSetStyles.TableGray;
			row.Cells[2].AddParagraph("");
			row.Cells[2].Format.Alignment = ParagraphAlignment.Left;
			row.Cells[3].Shading.Color = PDFSetStyles.TableGray;
			// The total is read from _TotalPayment rather than summed here, so it matches the rows
			// only if SetTotals ran after the last change.
			row.Cells[3].AddParagraph(this._TotalPayment.ToString("N2"));
			row.Cells[3].Format.Alignment = ParagraphAlignment.Right;
			// The empty paragraph leaves space after the table before whatever the section adds
			// next.
			sectEmp.AddParagraph("");
		} //end PrintToPdf

	}//Class

}//Namespace
