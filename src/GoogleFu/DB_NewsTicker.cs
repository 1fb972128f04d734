/*
 * Holds 36 fixed news-ticker lines as one shared table, filled once in rowIds order and looked up
 * by turning a row ID into a list index. Each row carries an era and a room number. There are
 * three lines per room, four rooms per era and three eras, so the lines for one room sit in three
 * adjacent slots. String lookups log the error and return null on failure, while enum lookups let
 * invalid values throw.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GoogleFu{
    /// <summary>
    /// Singleton class  DB for 'NewsTicker'.  Singleton. News lines by era and the room number within the era (1 is the starting room).
    /// </summary>
	public sealed class DB_NewsTicker : IGoogleFuDB
    {
        /// <summary>
        /// Returns the shared table, which the nested holder builds once.
        /// </summary>
        public static DB_NewsTicker Instance
        {
            get { return NestedDB_NewsTicker.instance; }
        }
        //Row Enums:
        public enum rowIds {ID_1, ID_2, ID_3, ID_4, ID_5, ID_6, ID_7, ID_8, ID_9, ID_10, ID_11, ID_12, ID_13, ID_14, ID_15, ID_16, ID_17, ID_18, ID_19, ID_20, ID_21, ID_22, ID_23, ID_24, ID_25, ID_26, ID_27, ID_28, ID_29, ID_30, ID_31, ID_32, ID_33, ID_34, ID_35, ID_36};
		public string[] rowNames = new string[]{"ID_1", "ID_2", "ID_3", "ID_4", "ID_5", "ID_6", "ID_7", "ID_8", "ID_9", "ID_10", "ID_11", "ID_12", "ID_13", "ID_14", "ID_15", "ID_16", "ID_17", "ID_18", "ID_19", "ID_20", "ID_21", "ID_22", "ID_23", "ID_24", "ID_25", "ID_26", "ID_27", "ID_28", "ID_29", "ID_30", "ID_31", "ID_32", "ID_33", "ID_34", "ID_35", "ID_36"};

		//row list array
		public List<DB_NewsTickerRow > Rows = new List<DB_NewsTickerRow >();

		//Constructor
		private DB_NewsTicker() {
			// The first argument is the era and the second is the room, so a line's index is (era
			// − 1) × 12 + (room − 1) × 3 + k for its k-th line (0–2). For era 2, room 3, first
			// line: 12 + 6 + 0 = 18, which is ID_19, "Bitcoin hits a new high! (Prehistoric)".
			Rows.Add(new DB_NewsTickerRow("1", "1", "Bitcoin hits a new high! (Modern)"));
			Rows.Add(new DB_NewsTickerRow("1", "1", "Experts say: keep tapping. (Modern)"));
			Rows.Add(new DB_NewsTickerRow("1", "1", "Weather today: perfect for mining. (Modern)"));
			Rows.Add(new DB_NewsTickerRow("1", "2", "Bitcoin hits a new high! (Modern)"));
			Rows.Add(new DB_NewsTickerRow("1", "2", "Experts say: keep tapping. (Modern)"));
			Rows.Add(new DB_NewsTickerRow("1", "2", "Weather today: perfect for mining. (Modern)"));
			Rows.Add(new DB_NewsTickerRow("1", "3", "Bitcoin hits a new high! (Modern)"));
			Rows.Add(new DB_NewsTickerRow("1", "3", "Experts say: keep tapping. (Modern)"));
			Rows.Add(new DB_NewsTickerRow("1", "3", "Weather today: perfect for mining. (Modern)"));
			Rows.Add(new DB_NewsTickerRow("1", "4", "Bitcoin hits a new high! (Modern)"));
			Rows.Add(new DB_NewsTickerRow("1", "4", "Experts say: keep tapping. (Modern)"));
			Rows.Add(new DB_NewsTickerRow("1", "4", "Weather today: perfect for mining. (Modern)"));
			// Era 2 starts at index 12 (ID_13).
			Rows.Add(new DB_NewsTickerRow("2", "1", "Bitcoin hits a new high! (Prehistoric)"));
			Rows.Add(new DB_NewsTickerRow("2", "1", "Experts say: keep tapping. (Prehistoric)"));
			Rows.Add(new DB_NewsTickerRow("2", "1", "Weather today: perfect for mining. (Prehistoric)"));
			Rows.Add(new DB_NewsTickerRow("2", "2", "Bitcoin hits a new high! (Prehistoric)"));
			Rows.Add(new DB_NewsTickerRow("2", "2", "Experts say: keep tapping. (Prehistoric)"));
			Rows.Add(new DB_NewsTickerRow("2", "2", "Weather today: perfect for mining. (Prehistoric)"));
			Rows.Add(new DB_NewsTickerRow("2", "3", "Bitcoin hits a new high! (Prehistoric)"));
			Rows.Add(new DB_NewsTickerRow("2", "3", "Experts say: keep tapping. (Prehistoric)"));
			Rows.Add(new DB_NewsTickerRow("2", "3", "Weather today: perfect for mining. (Prehistoric)"));
			Rows.Add(new DB_NewsTickerRow("2", "4", "Bitcoin hits a new high! (Prehistoric)"));
			Rows.Add(new DB_NewsTickerRow("2", "4", "Experts say: keep tapping. (Prehistoric)"));
			Rows.Add(new DB_NewsTickerRow("2", "4", "Weather today: perfect for mining. (Prehistoric)"));
			// Era 3 starts at index 24 and ends at 35 (ID_36), the last enum member.
			Rows.Add(new DB_NewsTickerRow("3", "1", "Bitcoin hits a new high! (Futuretopia)"));
			Rows.Add(new DB_NewsTickerRow("3", "1", "Experts say: keep tapping. (Futuretopia)"));
			Rows.Add(new DB_NewsTickerRow("3", "1", "Weather today: perfect for mining. (Futuretopia)"));
			Rows.Add(new DB_NewsTickerRow("3", "2", "Bitcoin hits a new high! (Futuretopia)"));
			Rows.Add(new DB_NewsTickerRow("3", "2", "Experts say: keep tapping. (Futuretopia)"));
			Rows.Add(new DB_NewsTickerRow("3", "2", "Weather today: perfect for mining. (Futuretopia)"));
			Rows.Add(new DB_NewsTickerRow("3", "3", "Bitcoin hits a new high! (Futuretopia)"));
			Rows.Add(new DB_NewsTickerRow("3", "3", "Experts say: keep tapping. (Futuretopia)"));
			Rows.Add(new DB_NewsTickerRow("3", "3", "Weather today: perfect for mining. (Futuretopia)"));
			Rows.Add(new DB_NewsTickerRow("3", "4", "Bitcoin hits a new high! (Futuretopia)"));
			Rows.Add(new DB_NewsTickerRow("3", "4", "Experts say: keep tapping. (Futuretopia)"));
			Rows.Add(new DB_NewsTickerRow("3", "4", "Weather today: perfect for mining. (Futuretopia)"));
		}
        //Access to Rows via rowNames enum
        public IGoogleFuRow GetGenRow(string in_RowString) {
            IGoogleFuRow retObj = null;
            try {
                // The parse is case-sensitive: "ID_13" returns Rows[12]. Numeric text such as "4"
                // also parses and is used as the index directly.
                retObj = Rows[(int)(rowIds)System.Enum.Parse(typeof(rowIds), in_RowString)];
            }
            catch (System.ArgumentException) {
                // Any ArgumentException ends here and yields null, including one from a null name
                // or from an index past 35.
                Debug.LogError(in_RowString + " is not a member of the rowIds enumeration.");
            }
            return retObj;
        }
        public IGoogleFuRow GetGenRow(rowIds in_RowID) {
            // There is no catch, so an integer cast to rowIds outside 0–35 throws
            // ArgumentOutOfRangeException.
            return Rows[(int)in_RowID];
        }
		//Row Data As Properties
		public DB_NewsTickerRow  GetRow(rowIds in_RowID) {
			return Rows[(int)in_RowID];
		}
		public DB_NewsTickerRow  GetRow(string in_RowString) {
			DB_NewsTickerRow  retObj = null;
			try {
				// Follows the same path as the string GetGenRow but returns the concrete row type.
				retObj = Rows[(int)(rowIds)System.Enum.Parse(typeof(rowIds), in_RowString)];
			}
			catch (System.ArgumentException) {
				Debug.LogError(in_RowString + " is not a member of the rowIds enumeration.");
			}
			return retObj;
		}
        /// <summary>
        /// Holds the single readonly instance, which the runtime creates once, at or before its
        /// first read.
        /// </summary>
        class NestedDB_NewsTicker {
            internal static readonly DB_NewsTicker instance = new DB_NewsTicker();
        }
    }
}//EOF:GoogleFu
