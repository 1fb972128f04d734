/*
 * Holds 35 fixed character lines and reward emails as one shared table. Lookup by row ID works
 * through list position: the constructor fills Rows once in rowIds order, string IDs are parsed
 * into the enum and cast to an index, and failures are logged and return null. The rows carry a
 * type tag and an era number rather than a key of their own. Finding every line of one kind
 * therefore means scanning Rows instead of using an ID.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GoogleFu{
    /// <summary>
    /// Singleton class  DB for 'MiscLines'.  Singleton. Lines of the character and the reward emails; ID_1 is the first-start greeting.
    /// </summary>
	public sealed class DB_MiscLines : IGoogleFuDB
    {
        /// <summary>
        /// Returns the shared table, which the nested holder's field initializer builds once.
        /// </summary>
        public static DB_MiscLines Instance
        {
            get { return NestedDB_MiscLines.instance; }
        }
        //Row Enums:
        public enum rowIds {ID_1, ID_2, ID_3, ID_4, ID_5, ID_6, ID_7, ID_8, ID_9, ID_10, ID_11, ID_12, ID_13, ID_14, ID_15, ID_16, ID_17, ID_18, ID_19, ID_20, ID_21, ID_22, ID_23, ID_24, ID_25, ID_26, ID_27, ID_28, ID_29, ID_30, ID_31, ID_32, ID_33, ID_34, ID_35};
		public string[] rowNames = new string[]{"ID_1", "ID_2", "ID_3", "ID_4", "ID_5", "ID_6", "ID_7", "ID_8", "ID_9", "ID_10", "ID_11", "ID_12", "ID_13", "ID_14", "ID_15", "ID_16", "ID_17", "ID_18", "ID_19", "ID_20", "ID_21", "ID_22", "ID_23", "ID_24", "ID_25", "ID_26", "ID_27", "ID_28", "ID_29", "ID_30", "ID_31", "ID_32", "ID_33", "ID_34", "ID_35"};

		//row list array
		public List<DB_MiscLinesRow > Rows = new List<DB_MiscLinesRow >();

		//Constructor
		private DB_MiscLines() {
			// Index 0 is the only "Intro" row. Its era argument is "0", as it is for the first
			// eleven rows up to the last "ClickChar" line. The remaining rows repeat one set of
			// eight for each of eras 1, 2 and 3.
			Rows.Add(new DB_MiscLinesRow("Intro", "0", "Hi! I'm going to be a billionaire. Tap me to mine some bitcoins!", ""));
			Rows.Add(new DB_MiscLinesRow("Idle", "0", "Mining is hard work.", ""));
			Rows.Add(new DB_MiscLinesRow("Idle", "0", "I wonder what bitcoins taste like.", ""));
			Rows.Add(new DB_MiscLinesRow("Idle", "0", "One more upgrade and I'm rich!", ""));
			Rows.Add(new DB_MiscLinesRow("Idle", "0", "Is it lunch time yet?", ""));
			Rows.Add(new DB_MiscLinesRow("Idle", "0", "Tap tap tap, that's my life.", ""));
			Rows.Add(new DB_MiscLinesRow("Idle", "0", "My investments are working while I rest.", ""));
			// The four "ClickChar" rows sit at indexes 7–10, after the six "Idle" rows at 1–6.
			Rows.Add(new DB_MiscLinesRow("ClickChar", "0", "Hey, that tickles!", ""));
			Rows.Add(new DB_MiscLinesRow("ClickChar", "0", "Stop poking me, I'm mining!", ""));
			Rows.Add(new DB_MiscLinesRow("ClickChar", "0", "Yes? Can I help you?", ""));
			Rows.Add(new DB_MiscLinesRow("ClickChar", "0", "Back to work!", ""));
			// The era 1 block covers indexes 11–18: two good-event lines, two bad-event lines, one
			// time-travel line and three emails. Eras 2 and 3 use the same order and texts, so era
			// e's block starts at 11 + (e − 1) × 8. For example, era 3 starts at index 27 (ID_28).
			Rows.Add(new DB_MiscLinesRow("CharGoodEvent", "1", "Woohoo! Lucky me!", ""));
			Rows.Add(new DB_MiscLinesRow("CharGoodEvent", "1", "Now that's what I call a deal!", ""));
			Rows.Add(new DB_MiscLinesRow("CharBadEvent", "1", "Oh no, not again!", ""));
			Rows.Add(new DB_MiscLinesRow("CharBadEvent", "1", "That's going to cost me.", ""));
			Rows.Add(new DB_MiscLinesRow("CharTimeTravel", "1", "Whoa, where am I?", ""));
			// EmailReward rows fill both text columns: the third argument is a short name and the
			// fourth is the message. Every other row leaves the fourth argument empty.
			Rows.Add(new DB_MiscLinesRow("EmailReward", "1", "The Bank", "Thanks for being a loyal customer! Here's a little something."));
			Rows.Add(new DB_MiscLinesRow("EmailReward", "1", "Your Neighbor", "Saw your new upgrades. Impressive! Have a gift."));
			Rows.Add(new DB_MiscLinesRow("EmailReward", "1", "Miner Weekly", "You won our monthly giveaway!"));
			Rows.Add(new DB_MiscLinesRow("CharGoodEvent", "2", "Woohoo! Lucky me!", ""));
			Rows.Add(new DB_MiscLinesRow("CharGoodEvent", "2", "Now that's what I call a deal!", ""));
			Rows.Add(new DB_MiscLinesRow("CharBadEvent", "2", "Oh no, not again!", ""));
			Rows.Add(new DB_MiscLinesRow("CharBadEvent", "2", "That's going to cost me.", ""));
			Rows.Add(new DB_MiscLinesRow("CharTimeTravel", "2", "Whoa, where am I?", ""));
			Rows.Add(new DB_MiscLinesRow("EmailReward", "2", "The Bank", "Thanks for being a loyal customer! Here's a little something."));
			Rows.Add(new DB_MiscLinesRow("EmailReward", "2", "Your Neighbor", "Saw your new upgrades. Impressive! Have a gift."));
			Rows.Add(new DB_MiscLinesRow("EmailReward", "2", "Miner Weekly", "You won our monthly giveaway!"));
			Rows.Add(new DB_MiscLinesRow("CharGoodEvent", "3", "Woohoo! Lucky me!", ""));
			Rows.Add(new DB_MiscLinesRow("CharGoodEvent", "3", "Now that's what I call a deal!", ""));
			Rows.Add(new DB_MiscLinesRow("CharBadEvent", "3", "Oh no, not again!", ""));
			Rows.Add(new DB_MiscLinesRow("CharBadEvent", "3", "That's going to cost me.", ""));
			Rows.Add(new DB_MiscLinesRow("CharTimeTravel", "3", "Whoa, where am I?", ""));
			Rows.Add(new DB_MiscLinesRow("EmailReward", "3", "The Bank", "Thanks for being a loyal customer! Here's a little something."));
			Rows.Add(new DB_MiscLinesRow("EmailReward", "3", "Your Neighbor", "Saw your new upgrades. Impressive! Have a gift."));
			Rows.Add(new DB_MiscLinesRow("EmailReward", "3", "Miner Weekly", "You won our monthly giveaway!"));
		}
        //Access to Rows via rowNames enum
        public IGoogleFuRow GetGenRow(string in_RowString) {
            IGoogleFuRow retObj = null;
            try {
                // Parses the name, then casts it: "ID_1" returns Rows[0], the Intro line. Numeric
                // text is accepted as well, and out-of-range or null input ends in the catch
                // below.
                retObj = Rows[(int)(rowIds)System.Enum.Parse(typeof(rowIds), in_RowString)];
            }
            catch (System.ArgumentException) {
                // The error is logged rather than thrown, and the method returns null.
                Debug.LogError(in_RowString + " is not a member of the rowIds enumeration.");
            }
            return retObj;
        }
        public IGoogleFuRow GetGenRow(rowIds in_RowID) {
            // There is no catch here, so an enum value cast from an integer outside 0–34 throws
            // from the list indexer.
            return Rows[(int)in_RowID];
        }
		//Row Data As Properties
		public DB_MiscLinesRow  GetRow(rowIds in_RowID) {
			return Rows[(int)in_RowID];
		}
		public DB_MiscLinesRow  GetRow(string in_RowString) {
			DB_MiscLinesRow  retObj = null;
			try {
				// Uses the same parse and catch as GetGenRow(string) but returns the typed row.
				retObj = Rows[(int)(rowIds)System.Enum.Parse(typeof(rowIds), in_RowString)];
			}
			catch (System.ArgumentException) {
				Debug.LogError(in_RowString + " is not a member of the rowIds enumeration.");
			}
			return retObj;
		}
        /// <summary>
        /// The holder's readonly static field is the single instance, which the runtime initializes
        /// once, at or before its first read.
        /// </summary>
        class NestedDB_MiscLines {
            internal static readonly DB_MiscLines instance = new DB_MiscLines();
        }
    }
}//EOF:GoogleFu
