/*
 * Converts vehicle trip records between the generic transaction list tList.rmList, which stores
 * them in Date, Text1..Text3 and Value1..Value3 columns, and the typed _ItemTable, which has trip
 * date, purpose, from and to dates and three odometer figures; it also writes the trips to XML and
 * to a PDF table. ConvertTransactionsToTable fills _ItemTable from rmList, and
 * ConvertTransactionsFromTable writes edits back, matching rows on ID. While _isSet is true, the
 * row event overrides give new rows defaults and keep To no earlier than From, EndOdo no lower
 * than StartOdo, and Distance equal to EndOdo minus StartOdo. SetTotals sums Distance into
 * TotalDistance, which PrintToPdf prints in its total row.
 */
using System;
using System.Data;
using System.Xml;
using System.Collections.Generic;

using GalvaRo.Framework.Library;
using MigraDocCore.DocumentObjectModel;

using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Windows.Media;


namespace Selsarix
{
	using MigraDoc = MigraDocCore;
	class VehicleLog: TableItemBase
	{
		#region Public Properties

		/// <summary>
		/// Sum of the Distance column over every row of _ItemTable. SetTotals recomputes it from
		/// scratch, and both row event handlers call SetTotals at their end.
		/// </summary>
		private decimal _TotalDistance;
		public decimal TotalDistance { get { return _TotalDistance; } }
		
		#endregion


		public VehicleLog(string strProfileID)
			: base(strProfileID)
		{
			this._WorkpaperType = "Vehicle Log";
		}

		public VehicleLog(string strProfileID, string strDisplayName)
			: base(strProfileID, strDisplayName)
		{
            this._WorkpaperType = "Vehicle Log";
		}

		/// <summary>
		/// Clears _ItemTable, then builds one item row per rmList row in rmList order. Text1 is
		/// decoded into Purpose, Value1, Value2 and Value3 become StartOdo, EndOdo and Distance,
		/// and Date, Text2 and Text3 are parsed into DateCreated, From and To.
		/// </summary>
		protected override void ConvertTransactionsToTable()
		{
			// This function overrides the base class and receives the transactions from tList.rmList and adds rows to the table _ItemTable with these transaction values.

			_ItemTable.Clear();

			if (this.tList.rmList.Rows.Count > 0)
			{
				// These three values are shared by all three date columns and all rows; every
				// 8-character date sets all three before the DateTime is built.
				int tagDay = 1;
				int tagMonth = 1;
				int tagYear = 1;

				// Create and populate the table with the new values.
				for (int i = 0; i < this.tList.rmList.Rows.Count; i++)
				{
					DataRow newRow = _ItemTable.NewRow();

					// The stored ID overwrites whatever ID the new row was given when it was
					// created, so ConvertTransactionsFromTable can find the transaction again by
					// ID.
					newRow.SetField<string>("ID", this.tList.rmList.Rows[i].Field<string>("ID"));
					newRow.SetField<string>("Purpose", DataHelper.DecodeString(this.tList.rmList.Rows[i].Field<string>("Text1")));

					newRow.SetField<decimal>("StartOdo", this.tList.rmList.Rows[i].Field<decimal>("Value1"));
					newRow.SetField<decimal>("EndOdo", this.tList.rmList.Rows[i].Field<decimal>("Value2"));
					newRow.SetField<decimal>("Distance", this.tList.rmList.Rows[i].Field<decimal>("Value3"));

					string strDate;
					if (this.tList.rmList.Rows[i].Field<string>("Date") != null)
					{
						strDate = this.tList.rmList.Rows[i].Field<string>("Date");
						// Dates are stored as 8 characters in yyyyMMdd order: characters 0 to 3
						// are the year, 4 and 5 the month, and 6 and 7 the day.
						if (strDate.Length == 8)
						{
							Int32.TryParse(strDate.Substring(0, 4), out tagYear);
							Int32.TryParse(strDate.Substring(4, 2), out tagMonth);
							Int32.TryParse(strDate.Substring(6, 2), out tagDay);

							newRow.SetField<DateTime>("DateCreated", new DateTime(tagYear, tagMonth, tagDay));
						}
						else
						{
							// Text of any other length gives today's date. This differs from
							// SetRowValues, which falls back to the profile start date.
							newRow.SetField<DateTime>("DateCreated", DateTime.Today.Date);
						}
					}
					else
					{
						newRow.SetField<DateTime>("DateCreated", DateTime.Today.Date);
					}

					// Text2 holds the trip's From date in the same 8-character form, with the same
					// fallback to today for null or wrong-length text.
					if (this.tList.rmList.Rows[i].Field<string>("Text2") != null)
					{
						strDate = this.tList.rmList.Rows[i].Field<string>("Text2");
						if (strDate.Length == 8)
						{
							Int32.TryParse(strDate.Substring(0, 4), out tagYear);
							Int32.TryParse(strDate.Substring(4, 2), out tagMonth);
							Int32.TryParse(strDate.Substring(6, 2), out tagDay);

							newRow.SetField<DateTime>("From", new DateTime(tagYear, tagMonth, tagDay));
						}
						else
						{
							newRow.SetField<DateTime>("From", DateTime.Today.Date);
						}
					}
					else
					{
						newRow.SetField<DateTime>("From", DateTime.Today.Date);
					}

					// Text3 holds the To date, handled exactly like Text2.
					if (this.tList.rmList.Rows[i].Field<string>("Text3") != null)
					{
						strDate = this.tList.rmList.Rows[i].Field<string>("Text3");
						if (strDate.Length == 8)
						{
							Int32.TryParse(strDate.Substring(0, 4), out tagYear);
							Int32.TryParse(strDate.Substring(4, 2), out tagMonth);
							Int32.TryParse(strDate.Substring(6, 2), out tagDay);

							newRow.SetField<DateTime>("To", new DateTime(tagYear, tagMonth, tagDay));
						}
						else
						{
							newRow.SetField<DateTime>("To", DateTime.Today.Date);
						}
					}
					else
					{
						newRow.SetField<DateTime>("To", DateTime.Today.Date);
					}

					this._ItemTable.Rows.Add(newRow);
				}
			}
		}

		/// <summary>
		/// Runs the base conversion first. Then, for each item row, it scans rmList for a row with
		/// the same ID, and either updates or deletes-flags that match or appends a new
		/// transaction. The scan is linear, so the work grows with item rows times transactions.
		/// </summary>
		protected override void ConvertTransactionsFromTable()
		{
			base.ConvertTransactionsFromTable();

			// This function overrides the base class and submits the values from the table into the transaction list.
			if (_ItemTable.Rows.Count > 0)
			{
				// A is declared outside the inner loop so its value survives it. After a break it
				// is the matching index; if no row matched, it equals rmList.Rows.Count.
				int A = 0;
				for (int i = 0; i < this._ItemTable.Rows.Count; i++)
				{
					for (A = 0; A < this.tList.rmList.Rows.Count; A++)
					{
						// String == compares values. If rmList held the same ID twice, the first
						// occurrence would win.
						if (this.tList.rmList.Rows[A].Field<string>("ID") == this._ItemTable.Rows[i].Field<string>("ID"))
						{
							break;
						}
					}

					DataRow dr;

					// A matched row is either marked Del, for TransactionList.Save to delete, or
					// overwritten. A row that is flagged Del and has no stored match falls to the
					// else branch and is still added, with its Del flag carried over.
					if (A < this.tList.rmList.Rows.Count)
					{
						// When the item is flagged Del, only the Del column is written, and the
						// stored dates, text and values stay as they were.
						if (this._ItemTable.Rows[i].Field<bool>("Del"))
						{
							this.tList.rmList.Rows[A].SetField<bool>("Del", true);
						}
						else
						{
							// Dates are written back in yyyyMMdd, the form
							// ConvertTransactionsToTable parses, so only the day survives the
							// round trip and any time of day is dropped.
							this.tList.rmList.Rows[A].SetField<string>("Date", this._ItemTable.Rows[i].Field<DateTime>("DateCreated").ToString("yyyyMMdd"));
							// EncodeString is the counterpart of the DecodeString applied to Text1
							// on read.
							this.tList.rmList.Rows[A].SetField<string>("Text1", DataHelper.EncodeString(this._ItemTable.Rows[i].Field<string>("Purpose")));
							this.tList.rmList.Rows[A].SetField<string>("Text2", this._ItemTable.Rows[i].Field<DateTime>("From").ToString("yyyyMMdd"));
							this.tList.rmList.Rows[A].SetField<string>("Text3", this._ItemTable.Rows[i].Field<DateTime>("To").ToString("yyyyMMdd"));

							this.tList.rmList.Rows[A].SetField<decimal>("Value1", this._ItemTable.Rows[i].Field<decimal>("StartOdo"));
							this.tList.rmList.Rows[A].SetField<decimal>("Value2", this._ItemTable.Rows[i].Field<decimal>("EndOdo"));
							this.tList.rmList.Rows[A].SetField<decimal>("Value3", this._ItemTable.Rows[i].Field<decimal>("Distance"));
							
							// In this branch the item's Del is false, so this write clears any Del
							// flag left on the stored row.
							this.tList.rmList.Rows[A].SetField<bool>("Del", this._ItemTable.Rows[i].Field<bool>("Del"));
						}
					}
					else
					{
						// Add a new transaction row.
						dr = TransactionDataHelper.NewTransactionRow(this.tList.rmList);

						dr.SetField<string>("ID", this._ItemTable.Rows[i].Field<string>("ID"));
						// Only new transactions are tied to the current _Item ID and _ProfileID.
						// Matched rows keep the ProfileDataID and ProfileID they already had.
						dr.SetField<string>("ProfileDataID", _Item.ID);
						dr.SetField<string>("ProfileID", _ProfileID);

						dr.SetField<string>("Text1", DataHelper.EncodeString(this._ItemTable.Rows[i].Field<string>("Purpose")));
						dr.SetField<string>("Text2", this._ItemTable.Rows[i].Field<DateTime>("From").ToString("yyyyMMdd"));
						dr.SetField<string>("Text3", this._ItemTable.Rows[i].Field<DateTime>("To").ToString("yyyyMMdd"));

						dr.SetField<string>("Date", this._ItemTable.Rows[i].Field<DateTime>("DateCreated").ToString("yyyyMMdd"));
						dr.SetField<decimal>("Value1", this._ItemTable.Rows[i].Field<decimal>("StartOdo"));
						dr.SetField<decimal>("Value2", this._ItemTable.Rows[i].Field<decimal>("EndOdo"));
						dr.SetField<decimal>("Value3", this._ItemTable.Rows[i].Field<decimal>("Distance"));

						dr.SetField<bool>("Del", this._ItemTable.Rows[i].Field<bool>("Del"));

						// The appended row becomes visible to later inner-loop scans. _ItemTable's
						// primary key stops a second item row with the same ID from matching it.
						this.tList.rmList.Rows.Add(dr);
					}
				}
			}
		}

		/// <summary>
		/// Applies one XML node's name and text to the matching column and returns the same row.
		/// Unknown node names are ignored, and there is no case for Del, so rows loaded this way
		/// keep its default of false.
		/// </summary>
		protected override DataRow SetRowValues(string strNodeName, string strNodeValue, DataRow row)
		{
			// This function overrides the base class and converts the passed values to the row values.

			switch (strNodeName)
			{
				case "ID":
					row["ID"] = strNodeValue;
					break;
				case "DateCreated":
					// TryParse overwrites its out value even when parsing fails, so the StartDate
					// fallback is written explicitly in the failure branch.
					DateTime tDateCreated = _Profile.StartDate;
					// DateTime.TryParse reads the current culture's format, the same one
					// DateTime.ToString uses when the XML writers below emit DateCreated, From and
					// To.
					if (!DateTime.TryParse(strNodeValue, out tDateCreated))
					{
						row["DateCreated"] = this._Profile.StartDate;
					}
					else
					{
						row["DateCreated"] = tDateCreated;
					}
					break;
				case "Purpose":
					// Purpose is decoded here because the XML writers store it with EncodeString.
					row["Purpose"] = DataHelper.DecodeString(strNodeValue);
					break;
				case "From":
					DateTime tFrom = _Profile.StartDate;
					if (!DateTime.TryParse(strNodeValue, out tFrom))
					{
						row["From"] = this._Profile.StartDate;
					}
					else
					{
						row["From"] = tFrom;
					}
					break;
				case "To":
					DateTime tTo = _Profile.StartDate;
					if (!DateTime.TryParse(strNodeValue, out tTo))
					{
						row["To"] = this._Profile.StartDate;
					}
					else
					{
						row["To"] = tTo;
					}
					break;
				case "StartOdo":
					// Unparsable text such as "abc" stores 0, while "1234.5" stores 1234.5. The
					// int 0 is converted to the decimal column type on assignment.
					decimal tStartOdo = 0;
					if (!Decimal.TryParse(strNodeValue, out tStartOdo))
					{
						row["StartOdo"] = 0;
					}
					else
					{
						row["StartOdo"] = tStartOdo;
					}
					break;
				case "EndOdo":
					decimal tEndOdo = 0;
					if (!Decimal.TryParse(strNodeValue, out tEndOdo))
					{
						row["EndOdo"] = 0;
					}
					else
					{
						row["EndOdo"] = tEndOdo;
					}
					break;
                case "Distance":
                    decimal tDistance = 0;
                    if (!Decimal.TryParse(strNodeValue, out tDistance))
                    {
                        row["Distance"] = 0;
                    }
                    else
                    {
                        row["Distance"] = tDistance;
                    }
                    break;
			}

			return row;
		}

		/// <summary>
		/// Builds the item table's schema: a string ID as primary key, a Del flag defaulting to
		/// false, three DateTime columns, Purpose, and three decimal odometer columns. These are
		/// the names every other method in the class reads and writes.
		/// </summary>
		protected override DataTable GetEmptyTable()
		{
			// This function overrides the base class and returns an empty table ready for the new data.

			DataTable table = new DataTable("Data");

			DataColumn dc = new DataColumn("ID", Type.GetType("System.String"));
			// TableNewRow replaces this default with a new GUID when _isSet is true. ID is the
			// primary key, so each row in the table needs a distinct value.
			dc.DefaultValue = "1";
			table.Columns.Add(dc);

			dc = new DataColumn("Del", Type.GetType("System.Boolean"));
			dc.DefaultValue = false;
			table.Columns.Add(dc);

			dc = new DataColumn("DateCreated", typeof(DateTime));
			table.Columns.Add(dc);

			dc = new DataColumn("Purpose", Type.GetType("System.String"));
			table.Columns.Add(dc);

			dc = new DataColumn("From", typeof(DateTime));
			table.Columns.Add(dc);

			dc = new DataColumn("To", typeof(DateTime));
			table.Columns.Add(dc);

			dc = new DataColumn("StartOdo", Type.GetType("System.Decimal"));
			table.Columns.Add(dc);

			dc = new DataColumn("EndOdo", Type.GetType("System.Decimal"));
			table.Columns.Add(dc);

			dc = new DataColumn("Distance", Type.GetType("System.Decimal"));
			table.Columns.Add(dc);

			// The primary key makes ID unique: adding a second row with an ID already in the table
			// throws a ConstraintException.
			DataColumn[] key = new DataColumn[1];
			key[0] = table.Columns["ID"];
			table.PrimaryKey = key;

			this.SetTableHandlers(table);

			return table;
		}

		/// <summary>
		/// Writes one row as an Item element whose children follow a fixed order. Values come from
		/// ToString, so dates and decimals follow the current culture, and Purpose is encoded. Del
		/// is not written. Any exception is rethrown as TXDataException carrying the original
		/// message.
		/// </summary>
		protected override void WriteLocalXMLRow(XmlTextWriter xwriter, DataRow row)
		{
			try
			{
				xwriter.WriteStartElement("Item");
				xwriter.WriteElementString("ID", row["ID"].ToString());
				xwriter.WriteElementString("DateCreated", row["DateCreated"].ToString());
				xwriter.WriteElementString("Purpose", DataHelper.EncodeString(row["Purpose"].ToString()));
				xwriter.WriteElementString("From", row["From"].ToString());
				xwriter.WriteElementString("To", row["To"].ToString());
				xwriter.WriteElementString("StartOdo", row["StartOdo"].ToString());
				xwriter.WriteElementString("EndOdo", row["EndOdo"].ToString());
				xwriter.WriteElementString("Distance", row["Distance"].ToString());
				xwriter.WriteEndElement();
			}
			catch (Exception ex)
			{
				throw new TXDataException(ErrorSeverity.Error, ex.Source, "VehicleLog XML compile argument error", ex.Message);
			}
		}

		/// <summary>
		/// Writes the same Item element as WriteLocalXMLRow, but to any XmlWriter, and returns that
		/// writer so calls can be chained.
		/// </summary>
		protected override System.Xml.XmlWriter CompileLocalXMLRow(System.Xml.XmlWriter xwriter, System.Data.DataRow row)
		{
			try
			{
				xwriter.WriteStartElement("Item");
				xwriter.WriteElementString("ID", row["ID"].ToString());
				xwriter.WriteElementString("DateCreated", row["DateCreated"].ToString());
				xwriter.WriteElementString("Purpose", DataHelper.EncodeString(row["Purpose"].ToString()));
				xwriter.WriteElementString("From", row["From"].ToString());
				xwriter.WriteElementString("To", row["To"].ToString());
				xwriter.WriteElementString("StartOdo", row["StartOdo"].ToString());
				xwriter.WriteElementString("EndOdo", row["EndOdo"].ToString());
				xwriter.WriteElementString("Distance", row["Distance"].ToString());
				xwriter.WriteEndElement();

				return xwriter;
			}
			catch (Exception ex)
			{
				throw new TXDataException(ErrorSeverity.Error, ex.Source, "VehicleLog XML compile argument error", ex.Message);
			}
		}

		/// <summary>
		/// Casts every element of _List to VehicleExpenseStruct; an element of another type throws,
		/// and the exception is wrapped like the others. Each Item gets a freshly generated GUID,
		/// so calling this twice gives different IDs for the same input.
		/// </summary>
		protected override XmlWriter CompileLocalXMLStruct(XmlWriter xwriter, List<object> _List)
		{
			try
			{
				foreach (VehicleExpenseStruct drow in _List)
				{
					xwriter.WriteStartElement("Item");
					xwriter.WriteElementString("ID", Guid.NewGuid().ToString());

					xwriter.WriteElementString("DateCreated", drow.DateCreated);

					xwriter.WriteEndElement();
				}

				return xwriter;
			}
			catch (Exception ex)
			{
				throw new TXDataException(ErrorSeverity.Error, ex.Source, "VehicleLog XML compile argument error", ex.Message);
			}
		}

		/// <summary>
		/// Wraps every item row in a Vehicle_Log element. With no rows, nothing is written at all,
		/// not even an empty Vehicle_Log element.
		/// </summary>
		public void ExportLocalXML(XmlTextWriter xwriter)
		{
			try
			{
				if (_ItemTable.Rows.Count > 0)
				{
					xwriter.WriteStartElement("Vehicle_Log");

					for (int i = 0; i < _ItemTable.Rows.Count; i++)
					{
						xwriter.WriteStartElement("Item");
						xwriter.WriteElementString("ID", _ItemTable.Rows[i]["ID"].ToString());
						xwriter.WriteElementString("DateCreated", _ItemTable.Rows[i]["DateCreated"].ToString());
						xwriter.WriteElementString("Purpose", DataHelper.EncodeString(_ItemTable.Rows[i]["Purpose"].ToString()));
						xwriter.WriteElementString("From", _ItemTable.Rows[i]["From"].ToString());
						xwriter.WriteElementString("To", _ItemTable.Rows[i]["To"].ToString());
						xwriter.WriteElementString("StartOdo", _ItemTable.Rows[i]["StartOdo"].ToString());
						xwriter.WriteElementString("EndOdo", _ItemTable.Rows[i]["EndOdo"].ToString());
						xwriter.WriteElementString("Distance", _ItemTable.Rows[i]["Distance"].ToString());
						xwriter.WriteEndElement();
					}

					xwriter.WriteEndElement();
				}
			}
			catch (Exception ex)
			{
				throw new TXDataException(ErrorSeverity.Error, ex.Source, "VehicleLog XML compile argument error", ex.Message);
			}
		}

		/// <summary>
		/// When _isSet is true, this corrects the changed row and marks the data dirty. SetTotals
		/// runs in both cases. Example: StartOdo 1000 and EndOdo 1085.5 give Distance 85.5, while
		/// StartOdo 1200 and EndOdo 1150 raise EndOdo to 1200 and give Distance 0.
		/// </summary>
		protected override void TableRowChanged(object sender, DataRowChangeEventArgs e)
		{
			DataRow dr = e.Row;

			if (_isSet)
			{
				decimal odoStart;
				// Reading through ToString and TryParse turns DBNull or unparsable values into 0
				// instead of throwing.
				if (!Decimal.TryParse(dr["StartOdo"].ToString(),out odoStart))
				{
					odoStart = 0;
				}

				decimal odoEnd;
				if (!Decimal.TryParse(dr["EndOdo"].ToString(),out odoEnd))
				{
					odoEnd = 0;
				}

				// _isSet is cleared before the SetField calls below because each of them fires
				// this handler again; leaving it set would recurse. It is restored in a finally
				// block, so an exception does not leave later edits without validation.
				_isSet = false;
				try
				{
					// The direct casts throw on a DBNull date. That exception is caught below and
					// rethrown as TXDataException.
					if ((DateTime)dr["To"] < (DateTime)dr["From"])
					{
						// A To date earlier than From is pulled up to From, so a trip never ends
						// before it starts.
						dr.SetField<DateTime>("To", dr.Field<DateTime>("From"));
					}

					if (odoEnd < odoStart)
					{
						odoEnd = odoStart;
						dr.SetField<decimal>("EndOdo",odoEnd);
					}

					// Distance is overwritten on every handled change, so a Distance typed in
					// directly is replaced by the odometer difference.
					dr.SetField<decimal>("Distance",odoEnd - odoStart);
				}
				catch (Exception ex)
				{
					throw new TXDataException(ErrorSeverity.Error, ex.Source, "VehicleLog changed row error", ex.Message);
				}
				finally
				{
					_isSet = true;
				}
				// This line is reached only when no exception was thrown, so a failed correction
				// does not mark the data dirty.
				_isDirty = true;
			}
			this.SetTotals();
		}

		/// <summary>
		/// Runs when a row is created, before it is added to the table. When _isSet is true, it
		/// fills a new GUID, the profile start date for all three dates, placeholder purpose text,
		/// and zeros for the odometer columns; the int zeros are converted to the decimal column
		/// type.
		/// </summary>
		protected override void TableNewRow(object sender, DataTableNewRowEventArgs e)
		{
			DataRow row = e.Row;
			if (_isSet)
			{
				try
				{
					row.SetField<String>("ID",Guid.NewGuid().ToString());
					row.SetField<DateTime>("DateCreated",this._Profile.StartDate);
					row.SetField<String>("Purpose","[Enter Trip Purpose]");
					row.SetField<DateTime>("From",this._Profile.StartDate);
					row.SetField<DateTime>("To",this._Profile.StartDate);
					row.SetField<int>("StartOdo",0);
					row.SetField<int>("EndOdo",0);
					row.SetField<int>("Distance",0);
				}
				catch (Exception ex)
				{
					throw new TXDataException(ErrorSeverity.Error, ex.Source, "VehicleLog new row error", ex.Message);
				}
			}
			// The new row is not yet in the table at this point, so the total reflects only the
			// rows already there.
			this.SetTotals();
		}

		/// <summary>
		/// Recomputes the total over all rows rather than adjusting it, so it is correct after any
		/// mix of adds and edits. Rows flagged Del are still counted. Example: Distances 85.5,
		/// DBNull and 14.5 give 0 for the DBNull and a total of 100.
		/// </summary>
		protected override void SetTotals()
		{
			_TotalDistance = 0;
			int i;
			decimal mileage = 0;
			// Set the total amounts.
			for (i = 0; i < _ItemTable.Rows.Count; i++)
			{
				if (!Decimal.TryParse(_ItemTable.Rows[i]["Distance"].ToString(), out mileage))
				{
					mileage = 0;
				}
				
				_TotalDistance += mileage;
			}
		}

		/// <summary>
		/// Appends a bold heading and a seven-column table to the section: a bold, blue-shaded
		/// header row, one row per item, and a total row. The column widths add up to 24 cm. The
		/// total printed is whatever SetTotals last computed, not a sum taken here.
		/// </summary>
		public void PrintToPdf(MigraDoc.DocumentObjectModel.Section sectEmp)
		{
			Paragraph para;
			MigraDoc.DocumentObjectModel.Tables.Table tab;

			para = sectEmp.AddParagraph();
			para.AddFormattedText("Vehicle Log", TextFormat.Bold).Font.Size = 12;
			para.AddLineBreak();
			tab = sectEmp.AddTable();
			tab.Style = "Table";
			tab.Borders.Color = PDFSetStyles.TableBorder;
			tab.Borders.Width = 0.25;
			tab.Borders.Left.Width = 0.5;
			tab.Borders.Right.Width = 0.5;
			tab.Rows.LeftIndent = 0;

			MigraDoc.DocumentObjectModel.Tables.Column column = tab.AddColumn("2.5cm");
			column.Format.Alignment = ParagraphAlignment.Right;

			column = tab.AddColumn("6cm");
			column.Format.Alignment = ParagraphAlignment.Right;

			column = tab.AddColumn("2.5cm");
			column.Format.Alignment = ParagraphAlignment.Right;

			column = tab.AddColumn("2.5cm");
			column.Format.Alignment = ParagraphAlignment.Right;

			column = tab.AddColumn("3.5cm");
			column.Format.Alignment = ParagraphAlignment.Right;

			column = tab.AddColumn("3.5cm");
			column.Format.Alignment = ParagraphAlignment.Right;

			column = tab.AddColumn("3.5cm");
			column.Format.Alignment = ParagraphAlignment.Right;

			MigraDoc.DocumentObjectModel.Tables.Row row = tab.AddRow();
			// HeadingFormat makes MigraDoc repeat this row at the top of every page the table runs
			// onto.
			row.HeadingFormat = true;
			row.Format.Alignment = ParagraphAlignment.Center;
			row.Format.Font.Bold = true;
			row.Format.Font.Size = 10;
			row.Shading.Color = PDFSetStyles.TableBlue;

			row.Cells[0].AddParagraph("Date of Trip");
			row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
			row.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
			row.Cells[0].Format.Font.Bold = true;

			row.Cells[1].AddParagraph("Purpose");
			row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
			row.Cells[1].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
			row.Cells[1].Format.Font.Bold = true;

			row.Cells[2].AddParagraph("From (Date)");
			row.Cells[2].Format.Alignment = ParagraphAlignment.Left;
			row.Cells[2].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
			row.Cells[2].Format.Font.Bold = true;

			row.Cells[3].AddParagraph("To (Date)");
			row.Cells[3].Format.Alignment = ParagraphAlignment.Left;
			row.Cells[3].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
			row.Cells[3].Format.Font.Bold = true;

			row.Cells[4].AddParagraph("Start Odo");
			row.Cells[4].Format.Alignment = ParagraphAlignment.Right;
			row.Cells[4].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
			row.Cells[4].Format.Font.Bold = true;

			row.Cells[5].AddParagraph("End Odo");
			row.Cells[5].Format.Alignment = ParagraphAlignment.Right;
			row.Cells[5].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
			row.Cells[5].Format.Font.Bold = true;

			row.Cells[6].AddParagraph("Distance");
			row.Cells[6].Format.Alignment = ParagraphAlignment.Right;
			row.Cells[6].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
			row.Cells[6].Format.Font.Bold = true;

			tab.SetEdge(0, 0, 2, 0, MigraDoc.DocumentObjectModel.Tables.Edge.Box, BorderStyle.Single, (MigraDoc.DocumentObjectModel.Unit)0.75);

			MigraDoc.DocumentObjectModel.Tables.Row itemRow;

			if (_ItemTable.Rows.Count > 0)
			{
				for (int i = 0; i < _ItemTable.Rows.Count; i++)
				{
					// Field<T> throws on DBNull, unlike the TryParse reads in TableRowChanged and
					// SetTotals, so every printed row needs all six values set.
					DateTime tCreated = _ItemTable.Rows[i].Field<DateTime>("DateCreated");
					decimal tDistance = _ItemTable.Rows[i].Field<decimal>("Distance");
					DateTime tFrom = _ItemTable.Rows[i].Field<DateTime>("From");
					DateTime tTo = _ItemTable.Rows[i].Field<DateTime>("To");
					decimal tStartOdo = _ItemTable.Rows[i].Field<decimal>("StartOdo");
					decimal tEndOdo = _ItemTable.Rows[i].Field<decimal>("EndOdo");

					itemRow = tab.AddRow();
					row.Format.Font.Size = 10;
					row.Format.Font.Bold = false;
					itemRow.TopPadding = 1.5;

					itemRow.Cells[0].Shading.Color = PDFSetStyles.TableGray;
					itemRow.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
					itemRow.Cells[0].AddParagraph(tCreated.ToShortDateString());
					
					itemRow.Cells[1].Format.Alignment = ParagraphAlignment.Left;
					// The cell shows the DecodeString form of Purpose.
					itemRow.Cells[1].AddParagraph(DataHelper.DecodeString(_ItemTable.Rows[i]["Purpose"].ToString()));

					itemRow.Cells[2].Shading.Color = PDFSetStyles.TableGray;
					itemRow.Cells[2].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
					itemRow.Cells[2].Format.Alignment = ParagraphAlignment.Right;
					itemRow.Cells[2].AddParagraph(tFrom.ToShortDateString());

					itemRow.Cells[3].Shading.Color = PDFSetStyles.TableGray;
					itemRow.Cells[3].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
					itemRow.Cells[3].Format.Alignment = ParagraphAlignment.Right;
					itemRow.Cells[3].AddParagraph(tTo.ToShortDateString());

					itemRow.Cells[4].Shading.Color = PDFSetStyles.TableGray;
					itemRow.Cells[4].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
					itemRow.Cells[4].Format.Alignment = ParagraphAlignment.Right;
					// Odometer readings use N1, one decimal place with group separators in the
					// current culture, so 12345.67 prints as 12,345.7 under an English culture.
					// Distance uses N2.
					itemRow.Cells[4].AddParagraph(tStartOdo.ToString("N1"));

					itemRow.Cells[5].Shading.Color = PDFSetStyles.TableGray;
					itemRow.Cells[5].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
					itemRow.Cells[5].Format.Alignment = ParagraphAlignment.Right;
					itemRow.Cells[5].AddParagraph(tEndOdo.ToString("N1"));

					itemRow.Cells[6].Format.Alignment = ParagraphAlignment.Right;
					itemRow.Cells[6].Shading.Color = PDFSetStyles.TableGray;
					itemRow.Cells[6].AddParagraph(tDistance.ToString("N2"));
				}
			}

			// The total row has the label in the first column, empty shaded cells in between, and
			// TotalDistance in N2 in the last column, lining up with the per-trip Distance values.
			itemRow = tab.AddRow();
			itemRow.TopPadding = 1.5;
			row.Format.Font.Size = 10;
			itemRow.Format.Font.Bold = true;
			itemRow.Cells[0].Shading.Color = PDFSetStyles.TableGray;
			itemRow.Cells[0].VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment.Center;
			itemRow.Cells[0].Format.Alignment = ParagraphAlignment.Left;
			itemRow.Cells[0].AddParagraph("Total");
			itemRow.Cells[1].Format.Alignment = ParagraphAlignment.Left;
			itemRow.Cells[1].Shading.Color = PDFSetStyles.TableGray;
			itemRow.Cells[1].AddParagraph("");
			itemRow.Cells[2].Format.Alignment = ParagraphAlignment.Left;
			itemRow.Cells[2].Shading.Color = PDFSetStyles.TableGray;
			itemRow.Cells[2].AddParagraph("");
			itemRow.Cells[3].Format.Alignment = ParagraphAlignment.Left;
			itemRow.Cells[3].Shading.Color = PDFSetStyles.TableGray;
			itemRow.Cells[3].AddParagraph("");
			itemRow.Cells[4].Format.Alignment = ParagraphAlignment.Left;
			itemRow.Cells[4].Shading.Color = PDFSetStyles.TableGray;
			itemRow.Cells[4].AddParagraph("");
			itemRow.Cells[5].Format.Alignment = ParagraphAlignment.Left;
			itemRow.Cells[5].Shading.Color = PDFSetStyles.TableGray;
			itemRow.Cells[5].AddParagraph("");
			itemRow.Cells[6].Shading.Color = PDFSetStyles.TableGray;
			itemRow.Cells[6].AddParagraph(_TotalDistance.ToString("N2"));
			itemRow.Cells[6].Format.Alignment = ParagraphAlignment.Right;

			// The empty paragraph separates the table from whatever is added to the section next.
			sectEmp.AddParagraph("");
		}

	}

}
