/*
 * Holds the 36 achievement rows as a table in memory, built once in a private constructor and
 * reached through one shared instance. Rows are added in the order of the rowIds enum, so a
 * member's integer value is its row's index in Rows. The string lookups parse a name into that
 * enum and then index the same way. An unknown name is logged and gives null, while a lookup by
 * enum member indexes directly and lets a bad value throw.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GoogleFu{
    /// <summary>
    /// Singleton class  DB for 'Achievements'.  Singleton. Achievements of each era and of every era (era 0).
    /// </summary>
	public sealed class DB_Achievements : IGoogleFuDB
    {
        /// <summary>
        /// Callers reach the table only through this property, since the constructor is private and
        /// no other instance can be made.
        /// </summary>
        public static DB_Achievements Instance
        {
            // The nested class's static field is set once by the runtime's type initializer, so
            // every call returns the same object with all 36 rows already added.
            get { return NestedDB_Achievements.instance; }
        }
        //Row Enums:
        public enum rowIds {ID_1, ID_2, ID_3, ID_4, ID_5, ID_6, ID_7, ID_8, ID_9, ID_10, ID_11, ID_12, ID_13, ID_14, ID_15, ID_16, ID_17, ID_18, ID_19, ID_20, ID_21, ID_22, ID_23, ID_24, ID_25, ID_26, ID_27, ID_28, ID_29, ID_30, ID_31, ID_32, ID_33, ID_34, ID_35, ID_36};
		/// <summary>
		/// rowNames repeats the rowIds member names in the same order, so rowNames[i] names
		/// Rows[i]; for example ID_1 names index 0.
		/// </summary>
		public string[] rowNames = new string[]{"ID_1", "ID_2", "ID_3", "ID_4", "ID_5", "ID_6", "ID_7", "ID_8", "ID_9", "ID_10", "ID_11", "ID_12", "ID_13", "ID_14", "ID_15", "ID_16", "ID_17", "ID_18", "ID_19", "ID_20", "ID_21", "ID_22", "ID_23", "ID_24", "ID_25", "ID_26", "ID_27", "ID_28", "ID_29", "ID_30", "ID_31", "ID_32", "ID_33", "ID_34", "ID_35", "ID_36"};

		//row list array
		public List<DB_AchievementsRow > Rows = new List<DB_AchievementsRow >();

		//Constructor
		private DB_Achievements() {
			// Each row takes 25 strings. The first is the row's id, which is one more than its
			// index: row "1" sits at index 0. The second value is 0 for rows 1 to 6, then 1, 2 and
			// 3 for the three blocks of ten rows, matching the class summary's era 0 for every
			// era.
			Rows.Add(new DB_AchievementsRow("1", "0", "0", "TAPFAST", "Tap really fast", "5", "Achiev-TapFast", "", "Tap as fast as you can", "Speedy Fingers", "", "", "", "", "5", "0", "0", "0", "0", "0", "1", "", "", "", ""));
			Rows.Add(new DB_AchievementsRow("2", "0", "0", "LUCKY", "Feel lucky", "5", "Achiev-Lucky", "X", "Just keep playing", "Lucky Duck", "", "", "", "", "5", "0", "0", "0", "0", "0", "1", "", "", "", ""));
			Rows.Add(new DB_AchievementsRow("3", "0", "0", "LOSE5", "Lose 5 investments to bad luck", "0", "Achiev-Lose", "", "Bad cards happen", "Rough Day", "", "", "", "", "5", "0", "0", "0", "0", "0", "5", "", "", "", ""));
			// A row with tiers: the sixth value "5,10,20" has three entries, and three names and
			// three entries in each later number group are filled. A one-entry row such as row 1
			// fills one of each and leaves the rest "" or "0".
			Rows.Add(new DB_AchievementsRow("4", "0", "0", "RESETX", "Reinvest {0} times", "5,10,20", "Achiev-Reset", "", "Reinvest at BitMiner v.25.0", "Reinvestor", "Serial Reinvestor", "Reinvest Master", "", "", "10", "20", "30", "0", "0", "0", "1", "5", "10", "", ""));
			Rows.Add(new DB_AchievementsRow("5", "0", "0", "BOXES", "Open {0} shipping boxes", "2,5,10", "Achiev-Boxes", "", "Tap the boxes the drone brings", "Unboxer", "Box Fan", "Box Hoarder", "", "", "5", "10", "20", "0", "0", "0", "10", "100", "1000", "", ""));
			Rows.Add(new DB_AchievementsRow("6", "0", "0", "MINETAPS", "Mine with {0} taps", "2,5,10", "Achiev-Taps", "", "Tap to mine", "Tapper", "Tap Pro", "Tap Legend", "", "", "5", "10", "20", "0", "0", "0", "100", "1000", "10000", "", ""));
			// The fourth value is the name of an AchievementType member. NUM appears twice in each
			// era, with 1000 and 1000000 in the twenty-first value.
			Rows.Add(new DB_AchievementsRow("7", "1", "0", "NUM", "Reach 1,000 bitcoins", "2", "Achiev-Num", "", "Save up", "Thousandaire", "", "", "", "", "5", "0", "0", "0", "0", "0", "1000", "", "", "", ""));
			Rows.Add(new DB_AchievementsRow("8", "1", "0", "NUM", "Reach 1 million bitcoins", "5", "Achiev-Num", "", "Save up more", "Millionaire", "", "", "", "", "10", "0", "0", "0", "0", "0", "1000000", "", "", "", ""));
			// A third value of "1" appears only on the INV rows: 9, 19 and 29.
			Rows.Add(new DB_AchievementsRow("9", "1", "1", "INV", "Buy the first investment", "2", "Achiev-Inv", "", "Open the Investments app", "First Investment", "", "", "", "", "5", "0", "0", "0", "0", "0", "1", "", "", "", ""));
			Rows.Add(new DB_AchievementsRow("10", "1", "0", "BUYX", "Own {0} of every investment", "5,10", "Achiev-BuyX", "", "Buy some of each investment", "Diversified", "Well Diversified", "", "", "", "10", "20", "0", "0", "0", "0", "1", "10", "", "", ""));
			Rows.Add(new DB_AchievementsRow("11", "1", "0", "MINEVER", "Upgrade the BitMiner to v.{0}", "2,5", "Achiev-MineVer", "", "Open the Upgrades app", "Upgraded", "Power Miner", "", "", "", "5", "10", "0", "0", "0", "0", "5", "25", "", "", ""));
			Rows.Add(new DB_AchievementsRow("12", "1", "0", "MAXUPGR", "Upgrade all investments to offline level 5", "10", "Achiev-MaxUpgr", "", "Upgrade investments with hyperbits", "Impeccable Portfolio", "", "", "", "", "10", "0", "0", "0", "0", "0", "5", "", "", "", ""));
			Rows.Add(new DB_AchievementsRow("13", "1", "0", "MAXBAL", "Reach the max balance", "10", "Achiev-MaxBal", "", "Keep going", "Broke the Game", "", "", "", "", "10", "0", "0", "0", "0", "0", "1", "", "", "", ""));
			Rows.Add(new DB_AchievementsRow("14", "1", "0", "MOVEDT", "Move to a new room with no investments", "5", "Achiev-MoveDT", "X", "Skip the investments", "Tap That", "", "", "", "", "20", "0", "0", "0", "0", "0", "1", "", "", "", ""));
			Rows.Add(new DB_AchievementsRow("15", "1", "0", "ULESS50", "Reach BitMiner v.25.0 with less than 100 taps", "5", "Achiev-Uless", "X", "Let investments do the work", "Bourgeoisie", "", "", "", "", "20", "0", "0", "0", "0", "0", "100", "", "", "", ""));
			Rows.Add(new DB_AchievementsRow("16", "1", "0", "STARTER", "Reach BitMiner v.25.0 in the starting room", "5", "Achiev-Starter", "X", "Stay home", "Keepin' It Real", "", "", "", "", "20", "0", "0", "0", "0", "0", "1", "", "", "", ""));
			// Rows 17 to 26 and 27 to 36 repeat rows 7 to 16 value for value, except for the id
			// and the second value. A change to one era's achievement must be made in all three
			// blocks to keep them the same.
			Rows.Add(new DB_AchievementsRow("17", "2", "0", "NUM", "Reach 1,000 bitcoins", "2", "Achiev-Num", "", "Save up", "Thousandaire", "", "", "", "", "5", "0", "0", "0", "0", "0", "1000", "", "", "", ""));
			Rows.Add(new DB_AchievementsRow("18", "2", "0", "NUM", "Reach 1 million bitcoins", "5", "Achiev-Num", "", "Save up more", "Millionaire", "", "", "", "", "10", "0", "0", "0", "0", "0", "1000000", "", "", "", ""));
			Rows.Add(new DB_AchievementsRow("19", "2", "1", "INV", "Buy the first investment", "2", "Achiev-Inv", "", "Open the Investments app", "First Investment", "", "", "", "", "5", "0", "0", "0", "0", "0", "1", "", "", "", ""));
			Rows.Add(new DB_AchievementsRow("20", "2", "0", "BUYX", "Own {0} of every investment", "5,10", "Achiev-BuyX", "", "Buy some of each investment", "Diversified", "Well Diversified", "", "", "", "10", "20", "0", "0", "0", "0", "1", "10", "", "", ""));
			Rows.Add(new DB_AchievementsRow("21", "2", "0", "MINEVER", "Upgrade the BitMiner to v.{0}", "2,5", "Achiev-MineVer", "", "Open the Upgrades app", "Upgraded", "Power Miner", "", "", "", "5", "10", "0", "0", "0", "0", "5", "25", "", "", ""));
			Rows.Add(new DB_AchievementsRow("22", "2", "0", "MAXUPGR", "Upgrade all investments to offline level 5", "10", "Achiev-MaxUpgr", "", "Upgrade investments with hyperbits", "Impeccable Portfolio", "", "", "", "", "10", "0", "0", "0", "0", "0", "5", "", "", "", ""));
			Rows.Add(new DB_AchievementsRow("23", "2", "0", "MAXBAL", "Reach the max balance", "10", "Achiev-MaxBal", "", "Keep going", "Broke the Game", "", "", "", "", "10", "0", "0", "0", "0", "0", "1", "", "", "", ""));
			Rows.Add(new DB_AchievementsRow("24", "2", "0", "MOVEDT", "Move to a new room with no investments", "5", "Achiev-MoveDT", "X", "Skip the investments", "Tap That", "", "", "", "", "20", "0", "0", "0", "0", "0", "1", "", "", "", ""));
			Rows.Add(new DB_AchievementsRow("25", "2", "0", "ULESS50", "Reach BitMiner v.25.0 with less than 100 taps", "5", "Achiev-Uless", "X", "Let investments do the work", "Bourgeoisie", "", "", "", "", "20", "0", "0", "0", "0", "0", "100", "", "", "", ""));
			Rows.Add(new DB_AchievementsRow("26", "2", "0", "STARTER", "Reach BitMiner v.25.0 in the starting room", "5", "Achiev-Starter", "X", "Stay home", "Keepin' It Real", "", "", "", "", "20", "0", "0", "0", "0", "0", "1", "", "", "", ""));
			Rows.Add(new DB_AchievementsRow("27", "3", "0", "NUM", "Reach 1,000 bitcoins", "2", "Achiev-Num", "", "Save up", "Thousandaire", "", "", "", "", "5", "0", "0", "0", "0", "0", "1000", "", "", "", ""));
			Rows.Add(new DB_AchievementsRow("28", "3", "0", "NUM", "Reach 1 million bitcoins", "5", "Achiev-Num", "", "Save up more", "Millionaire", "", "", "", "", "10", "0", "0", "0", "0", "0", "1000000", "", "", "", ""));
			Rows.Add(new DB_AchievementsRow("29", "3", "1", "INV", "Buy the first investment", "2", "Achiev-Inv", "", "Open the Investments app", "First Investment", "", "", "", "", "5", "0", "0", "0", "0", "0", "1", "", "", "", ""));
			Rows.Add(new DB_AchievementsRow("30", "3", "0", "BUYX", "Own {0} of every investment", "5,10", "Achiev-BuyX", "", "Buy some of each investment", "Diversified", "Well Diversified", "", "", "", "10", "20", "0", "0", "0", "0", "1", "10", "", "", ""));
			Rows.Add(new DB_AchievementsRow("31", "3", "0", "MINEVER", "Upgrade the BitMiner to v.{0}", "2,5", "Achiev-MineVer", "", "Open the Upgrades app", "Upgraded", "Power Miner", "", "", "", "5", "10", "0", "0", "0", "0", "5", "25", "", "", ""));
			Rows.Add(new DB_AchievementsRow("32", "3", "0", "MAXUPGR", "Upgrade all investments to offline level 5", "10", "Achiev-MaxUpgr", "", "Upgrade investments with hyperbits", "Impeccable Portfolio", "", "", "", "", "10", "0", "0", "0", "0", "0", "5", "", "", "", ""));
			Rows.Add(new DB_AchievementsRow("33", "3", "0", "MAXBAL", "Reach the max balance", "10", "Achiev-MaxBal", "", "Keep going", "Broke the Game", "", "", "", "", "10", "0", "0", "0", "0", "0", "1", "", "", "", ""));
			Rows.Add(new DB_AchievementsRow("34", "3", "0", "MOVEDT", "Move to a new room with no investments", "5", "Achiev-MoveDT", "X", "Skip the investments", "Tap That", "", "", "", "", "20", "0", "0", "0", "0", "0", "1", "", "", "", ""));
			Rows.Add(new DB_AchievementsRow("35", "3", "0", "ULESS50", "Reach BitMiner v.25.0 with less than 100 taps", "5", "Achiev-Uless", "X", "Let investments do the work", "Bourgeoisie", "", "", "", "", "20", "0", "0", "0", "0", "0", "100", "", "", "", ""));
			Rows.Add(new DB_AchievementsRow("36", "3", "0", "STARTER", "Reach BitMiner v.25.0 in the starting room", "5", "Achiev-Starter", "X", "Stay home", "Keepin' It Real", "", "", "", "", "20", "0", "0", "0", "0", "0", "1", "", "", "", ""));
		}
        //Access to Rows via rowNames enum
        public IGoogleFuRow GetGenRow(string in_RowString) {
            // Stays null when the parse or the index fails, and that null is what the caller gets.
            IGoogleFuRow retObj = null;
            try {
                // Enum.Parse is case-sensitive here. "ID_7" gives rowIds.ID_7, whose value is 6,
                // so the result is Rows[6], the row with id "7". A numeric string also parses: "5"
                // gives Rows[5], the row with id "6".
                retObj = Rows[(int)(rowIds)System.Enum.Parse(typeof(rowIds), in_RowString)];
            }
            catch (System.ArgumentException) {
                // A null string throws ArgumentNullException and an index past 35 (such as "40")
                // throws ArgumentOutOfRangeException. Both derive from ArgumentException, so they
                // end here too, and the logged line begins with the bad string.
                Debug.LogError(in_RowString + " is not a member of the rowIds enumeration.");
            }
            // Null after a logged error, so callers must check the result before use.
            return retObj;
        }
        public IGoogleFuRow GetGenRow(rowIds in_RowID) {
            // There is no catch here: a value cast from an int outside 0 to 35 throws
            // ArgumentOutOfRangeException to the caller.
            return Rows[(int)in_RowID];
        }
		//Row Data As Properties
		public DB_AchievementsRow  GetRow(rowIds in_RowID) {
			// Works like the enum overload of GetGenRow but returns the typed row, so fields need
			// no cast.
			return Rows[(int)in_RowID];
		}
		/// <summary>
		/// The typed twin of the string GetGenRow, with the same parse, logging and null result.
		/// </summary>
		public DB_AchievementsRow  GetRow(string in_RowString) {
			DB_AchievementsRow  retObj = null;
			try {
				retObj = Rows[(int)(rowIds)System.Enum.Parse(typeof(rowIds), in_RowString)];
			}
			catch (System.ArgumentException) {
				Debug.LogError(in_RowString + " is not a member of the rowIds enumeration.");
			}
			return retObj;
		}
        /// <summary>
        /// The instance lives in this nested class, so it is built by that class's own static
        /// initializer and is reached only through Instance.
        /// </summary>
        class NestedDB_Achievements {
            /// <summary>
            /// readonly means the one instance is never replaced. Its Rows list is public, though,
            /// so code that adds or removes rows shifts the index-to-enum mapping every lookup
            /// relies on.
            /// </summary>
            internal static readonly DB_Achievements instance = new DB_Achievements();
        }
    }
}//EOF:GoogleFu
