/*
 * Holds 21 fixed random-event rows as one shared table, filled once in rowIds order, where an ID's
 * number minus one is its list index. Lookup by string parses the name into the enum, and on
 * failure it logs the error and returns null. Lookup by enum indexes directly. The rows repeat the
 * same seven event kinds for each of three eras.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GoogleFu{
    /// <summary>
    /// Singleton class  DB for 'RandomEvents'.  Singleton. Card events by era.
    /// </summary>
	public sealed class DB_RandomEvents : IGoogleFuDB
    {
        /// <summary>
        /// Returns the shared table, which the nested holder builds once.
        /// </summary>
        public static DB_RandomEvents Instance
        {
            get { return NestedDB_RandomEvents.instance; }
        }
        //Row Enums:
        public enum rowIds {ID_1, ID_2, ID_3, ID_4, ID_5, ID_6, ID_7, ID_8, ID_9, ID_10, ID_11, ID_12, ID_13, ID_14, ID_15, ID_16, ID_17, ID_18, ID_19, ID_20, ID_21};
		public string[] rowNames = new string[]{"ID_1", "ID_2", "ID_3", "ID_4", "ID_5", "ID_6", "ID_7", "ID_8", "ID_9", "ID_10", "ID_11", "ID_12", "ID_13", "ID_14", "ID_15", "ID_16", "ID_17", "ID_18", "ID_19", "ID_20", "ID_21"};

		//row list array
		public List<DB_RandomEventsRow > Rows = new List<DB_RandomEventsRow >();

		//Constructor
		private DB_RandomEvents() {
			// The first argument groups the rows into blocks 1, 2 and 3. Each block lists the same
			// seven kinds in the same order, from GainMoney to LoseInvestment. A row's index is
			// (block − 1) × 7 + the position of its kind: block 3, LoseMoney (position 4) gives 14
			// + 4 = 18, which is ID_19.
			Rows.Add(new DB_RandomEventsRow("1", "GainMoney", "You found a wallet full of bitcoins!", "Finders keepers!"));
			Rows.Add(new DB_RandomEventsRow("1", "GainPassive", "Your investments are on fire!", "Ka-ching!"));
			Rows.Add(new DB_RandomEventsRow("1", "GainTap", "Your fingers feel super fast!", "Tap tap tap!"));
			Rows.Add(new DB_RandomEventsRow("1", "GainHyperbits", "A hyperbit falls from the sky!", "Shiny!"));
			Rows.Add(new DB_RandomEventsRow("1", "LoseMoney", "Hackers stole some bitcoins!", "Not my coins!"));
			Rows.Add(new DB_RandomEventsRow("1", "LosePassive", "The market is slow today.", "Boring..."));
			Rows.Add(new DB_RandomEventsRow("1", "LoseInvestment", "One of your investments went bust!", "Ouch!"));
			// Block 2 begins at index 7 (ID_8), and block 3 begins at 14 (ID_15).
			Rows.Add(new DB_RandomEventsRow("2", "GainMoney", "You found a wallet full of bitcoins!", "Finders keepers!"));
			Rows.Add(new DB_RandomEventsRow("2", "GainPassive", "Your investments are on fire!", "Ka-ching!"));
			Rows.Add(new DB_RandomEventsRow("2", "GainTap", "Your fingers feel super fast!", "Tap tap tap!"));
			Rows.Add(new DB_RandomEventsRow("2", "GainHyperbits", "A hyperbit falls from the sky!", "Shiny!"));
			Rows.Add(new DB_RandomEventsRow("2", "LoseMoney", "Hackers stole some bitcoins!", "Not my coins!"));
			Rows.Add(new DB_RandomEventsRow("2", "LosePassive", "The market is slow today.", "Boring..."));
			Rows.Add(new DB_RandomEventsRow("2", "LoseInvestment", "One of your investments went bust!", "Ouch!"));
			Rows.Add(new DB_RandomEventsRow("3", "GainMoney", "You found a wallet full of bitcoins!", "Finders keepers!"));
			Rows.Add(new DB_RandomEventsRow("3", "GainPassive", "Your investments are on fire!", "Ka-ching!"));
			Rows.Add(new DB_RandomEventsRow("3", "GainTap", "Your fingers feel super fast!", "Tap tap tap!"));
			Rows.Add(new DB_RandomEventsRow("3", "GainHyperbits", "A hyperbit falls from the sky!", "Shiny!"));
			Rows.Add(new DB_RandomEventsRow("3", "LoseMoney", "Hackers stole some bitcoins!", "Not my coins!"));
			Rows.Add(new DB_RandomEventsRow("3", "LosePassive", "The market is slow today.", "Boring..."));
			Rows.Add(new DB_RandomEventsRow("3", "LoseInvestment", "One of your investments went bust!", "Ouch!"));
		}
        //Access to Rows via rowNames enum
        public IGoogleFuRow GetGenRow(string in_RowString) {
            IGoogleFuRow retObj = null;
            try {
                // Numeric text parses too. A value past 20, a null name or an unknown name each
                // raise an ArgumentException subtype, which the catch below handles.
                retObj = Rows[(int)(rowIds)System.Enum.Parse(typeof(rowIds), in_RowString)];
            }
            catch (System.ArgumentException) {
                Debug.LogError(in_RowString + " is not a member of the rowIds enumeration.");
            }
            // The result is null after a logged failure.
            return retObj;
        }
        public IGoogleFuRow GetGenRow(rowIds in_RowID) {
            // There is no catch, so an out-of-range cast value throws from the indexer.
            return Rows[(int)in_RowID];
        }
		//Row Data As Properties
		public DB_RandomEventsRow  GetRow(rowIds in_RowID) {
			return Rows[(int)in_RowID];
		}
		public DB_RandomEventsRow  GetRow(string in_RowString) {
			DB_RandomEventsRow  retObj = null;
			try {
				// Uses the same parse and catch as GetGenRow(string).
				retObj = Rows[(int)(rowIds)System.Enum.Parse(typeof(rowIds), in_RowString)];
			}
			catch (System.ArgumentException) {
				Debug.LogError(in_RowString + " is not a member of the rowIds enumeration.");
			}
			return retObj;
		}
        /// <summary>
        /// Holds the single readonly instance, created once by the runtime at or before its first
        /// read.
        /// </summary>
        class NestedDB_RandomEvents {
            internal static readonly DB_RandomEvents instance = new DB_RandomEvents();
        }
    }
}//EOF:GoogleFu
