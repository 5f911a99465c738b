/*
 * Builds SQL text for the NotesData table, supplies an empty in-memory table with the same columns
 * keyed on ID, and writes rows back to the database. SaveNotesData calls ExistsNote for each row
 * to choose between Update and Insert, so every row costs one lookup query plus one write. Values
 * placed inside single-quoted SQL literals pass through EscapeSql first.
 */
using System;
using System.Windows;
using System.Data;
using System.Collections.Generic;
using GalvaRo.Framework.Library;


namespace Selsarix
{
	class NotesDataHelper{

		public static string NotesDataSelectBase() { return "SELECT ID,OwnerItem,SubOwnerItem,NoteSubject,NoteBody,DelRow FROM NotesData "; }
		public static string NotesDataItemSelect(string strID) { return "SELECT ID,OwnerItem,SubOwnerItem,NoteSubject,NoteBody FROM NotesData WHERE ID='" + EscapeSql(strID) + "'"; }
		public static string NotesOwnerListSelect(string strOwnerID) { return "SELECT ID,OwnerItem,SubOwnerItem,NoteSubject,NoteBody FROM NotesData WHERE OwnerItem='" + EscapeSql(strOwnerID) + "';"; }

		/// <summary>
		/// Doubling each single quote keeps a value such as O'Brien as one literal inside the
		/// quoted WHERE clauses; null is returned as null.
		/// </summary>
		private static string EscapeSql(string strValue) { return strValue == null ? null : strValue.Replace("'", "''"); }

		public static DataTable GetEmptyNotesTable() {
			DataTable tl = new DataTable("NoteData");
			DataColumn col0 = new DataColumn("ID", System.Type.GetType("System.String"));
			tl.Columns.Add(col0);

			DataColumn col1 = new DataColumn("OwnerItem", System.Type.GetType("System.String"));
			tl.Columns.Add(col1);
			DataColumn col2 = new DataColumn("SubOwnerItem", System.Type.GetType("System.String"));
			tl.Columns.Add(col2);
			DataColumn col3 = new DataColumn("NoteSubject", System.Type.GetType("System.String"));
			tl.Columns.Add(col3);
			DataColumn col4 = new DataColumn("NoteBody", System.Type.GetType("System.String"));
			tl.Columns.Add(col4);
			DataColumn coldr = new DataColumn("DelRow", typeof(Boolean));
			tl.Columns.Add(coldr);
			// DelRow defaults to false so rows added without setting it still hold a value.
			coldr.DefaultValue = false;

			DataColumn[] PrimaryKeyColumns = new DataColumn[1];
			PrimaryKeyColumns[0] = tl.Columns["ID"];
			tl.PrimaryKey = PrimaryKeyColumns;

			return tl;
		}

		public static bool SaveNotesData(DataTable dtUpdated, string strOwnerID) {
			// Returns false without touching the database when there is nothing to save or no
			// owner ID; the owner ID is only checked, and each row supplies its own OwnerItem.
			if (dtUpdated.Rows.Count == 0 || strOwnerID == "")
				return false;

			Dictionary<string, object> tlItems = new Dictionary<string, object>();

			// If the notes in the list are in the updated select, update otherwise add.
			for (int i = 0; i < dtUpdated.Rows.Count; i++) {
				// A new dictionary per row is needed because Add throws on a key already present.
				tlItems = new Dictionary<string, object>();
				tlItems.Add("ID", dtUpdated.Rows[i]["ID"].ToString());
				tlItems.Add("OwnerItem", dtUpdated.Rows[i]["OwnerItem"].ToString());
				tlItems.Add("SubOwnerItem", dtUpdated.Rows[i]["SubOwnerItem"].ToString());
				tlItems.Add("NoteSubject", DataHelper.EncodeString(dtUpdated.Rows[i]["NoteSubject"].ToString()));
				tlItems.Add("NoteBody", DataHelper.EncodeString(dtUpdated.Rows[i]["NoteBody"].ToString()));

				SQLCEDatabase tlDB = new SQLCEDatabase();

				try {
					// An empty row ID makes ExistsNote throw, which the catch below rethrows as a
					// note save error.
					if (NotesDataHelper.ExistsNote(dtUpdated.Rows[i]["ID"].ToString())) {
						// The first failed write returns false at once; rows written before it are
						// not undone here.
						if (!tlDB.Update("NotesData", tlItems, " ID='" + EscapeSql(dtUpdated.Rows[i]["ID"].ToString()) + "'"))
							return false;
					} else {
						if (!tlDB.Insert("NotesData", tlItems))
							return false;
					}
				} catch (Exception ex) {
					throw new TXDataException(ErrorSeverity.Severe, ex.Source, "Note save error", ex.Message);
				}
			}
			// This point is reached only after every row has been written.
			return true;
		}

		/// <summary>
		/// Determines if note exists
		/// </summary>
		public static bool ExistsNote(string _OwnerID) {
			if (_OwnerID == "") {
				throw new TXDataException(ErrorSeverity.Severe, "ExistsNote", "Missing parameter", "One or more parameters are missing data.");
			}

			SQLCEDatabase tl = new SQLCEDatabase();
			DataTable tlTable;

			string tlSelect = NotesDataSelectBase() + " WHERE ID='" + EscapeSql(_OwnerID) + "'";

			tlTable = tl.GetDataTable(tlSelect);

			// A row with the ID counts as existing whatever its DelRow value.
			return (tlTable.Rows.Count > 0);
		}

	}
}
