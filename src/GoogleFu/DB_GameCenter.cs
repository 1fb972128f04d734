/*
 * Holds a fixed in-memory table of 28 leaderboard and achievement records in one shared instance
 * and looks them up by row key. The private constructor appends the rows in order, and each rowIds
 * member's ordinal is the list position that GetRow and GetGenRow read. A string key is parsed
 * into rowIds and cast to int, so both overloads end at the same list index. A string key that
 * names no enum member logs an error and returns null.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GoogleFu{
    /// <summary>
    /// Singleton class  DB for 'GameCenter'.  Singleton.
    /// </summary>
	public sealed class DB_GameCenter : IGoogleFuDB
    {
        /// <summary>
        /// Singleton Instance of DB_GameCenter
        /// </summary>
        public static DB_GameCenter Instance
        {
            // Reading Instance touches the nested class's static field, whose initializer calls
            // the private constructor; a type's static initializer runs at most once, so every
            // caller gets the same object.
            get { return NestedDB_GameCenter.instance; }
        }
        //Row Enums:
        public enum rowIds {ID_1, ID_2, ID_3, ID_4, ID_5, ID_6, ID_7, ID_8, ID_9, ID_10, ID_11, ID_12, ID_13, ID_14, ID_15, ID_16, ID_17, ID_18, ID_19, ID_20, ID_21, ID_22, ID_23, ID_24, ID_25, ID_26, ID_27, ID_28};
		/// <summary>
		/// Lists the same names as rowIds in the same order, so rowNames[i] names the key whose
		/// ordinal is i.
		/// </summary>
		public string[] rowNames = new string[]{"ID_1", "ID_2", "ID_3", "ID_4", "ID_5", "ID_6", "ID_7", "ID_8", "ID_9", "ID_10", "ID_11", "ID_12", "ID_13", "ID_14", "ID_15", "ID_16", "ID_17", "ID_18", "ID_19", "ID_20", "ID_21", "ID_22", "ID_23", "ID_24", "ID_25", "ID_26", "ID_27", "ID_28"};

		//row list array
		public List<DB_GameCenterRow > Rows = new List<DB_GameCenterRow >();

		//Constructor
		private DB_GameCenter() {
			
			// Add order defines the key mapping: the nth Add lands at index n-1, which is the
			// ordinal of rowIds.ID_n, so inserting or reordering a line shifts every later key. A
			// new row belongs at the end, with a matching enum member and rowNames entry.
			// Arguments follow the row constructor: id, era, typeid, type, name, description,
			// lbsuffix, lbformat, points, then three platform ids.
			Rows.Add(new DB_GameCenterRow("1", "1", "BoxesAllTime", "Leaderboard", "Boxes Opened All-time", "", "Boxes", "Integer", "0", "com.zalmevel.bitcoin.l.boxes", "GOOGLE_PLAY_ID_BOXES", ""));
			Rows.Add(new DB_GameCenterRow("2", "1", "Resets25", "Leaderboard", "Reinvests (Modern)", "", "Reinvests", "Integer", "0", "com.zalmevel.bitcoin.l.resets", "GOOGLE_PLAY_ID_RESETS", ""));
			Rows.Add(new DB_GameCenterRow("3", "1", "MiningAllTime", "Leaderboard", "Mining Taps All-time", "", "Taps", "Integer", "0", "com.zalmevel.bitcoin.l.mining", "GOOGLE_PLAY_ID_MINING", ""));
			// This is the only era-0 row; rows 1–3 and 5–10 use era 1, rows 11–19 era 2 and rows
			// 20–28 era 3. Achievements leave lbsuffix and lbformat empty and give 5, 10 or 20
			// points, while leaderboards pass "0".
			Rows.Add(new DB_GameCenterRow("4", "0", "TAPFAST", "Achievement", "Twitchy McSpeedtapper", "Tap Really Fast!", "", "", "5", "com.zalmevel.bitcoin.a.tapfast", "GOOGLE_PLAY_ID_TAPFAST", ""));
			Rows.Add(new DB_GameCenterRow("5", "1", "MAXUPGR", "Achievement", "Impeccable Portfolio", "Upgrade All Investments to Offline Level 5", "", "", "10", "com.zalmevel.bitcoin.a.maxupgr", "GOOGLE_PLAY_ID_MAXUPGR", ""));
			Rows.Add(new DB_GameCenterRow("6", "1", "MAXBAL", "Achievement", "Broke the Game", "Reach a Bitcoin Balance of 1 Bb", "", "", "10", "com.zalmevel.bitcoin.a.maxbal", "GOOGLE_PLAY_ID_MAXBAL", ""));
			Rows.Add(new DB_GameCenterRow("7", "1", "MOVEDT", "Achievement", "You'd Tap That", "Move Downtown with No Investments", "", "", "20", "com.zalmevel.bitcoin.a.movedt", "GOOGLE_PLAY_ID_MOVEDT", ""));
			Rows.Add(new DB_GameCenterRow("8", "1", "ULESS50", "Achievement", "Bitcoin Bourgeoisie", "Upgrade to BitMiner v.25.0 with Less than 100 Mining Taps", "", "", "20", "com.zalmevel.bitcoin.a.uless50", "GOOGLE_PLAY_ID_ULESS50", ""));
			Rows.Add(new DB_GameCenterRow("9", "1", "STARTER", "Achievement", "Keepin' It Real", "Reach BitMiner v.25.0 While Never Leaving Your Starter House", "", "", "20", "com.zalmevel.bitcoin.a.starter", "GOOGLE_PLAY_ID_STARTER", ""));
			Rows.Add(new DB_GameCenterRow("10", "1", "TasksCompleted", "Leaderboard", "Tasks Completed (Modern)", "", "Tasks", "Integer", "0", "com.zalmevel.bitcoin.l.tasks", "GOOGLE_PLAY_ID_TASKS", ""));
			// Rows 1, 11 and 20 share typeid BoxesAllTime and identical platform ids, differing
			// only in id and era; rows 3, 13 and 22 do the same for MiningAllTime. The other
			// typeids also repeat per era with era-specific names and ids, so typeid alone does
			// not pick one row.
			Rows.Add(new DB_GameCenterRow("11", "2", "BoxesAllTime", "Leaderboard", "Boxes Opened All-time", "", "Boxes", "Integer", "0", "com.zalmevel.bitcoin.l.boxes", "GOOGLE_PLAY_ID_BOXES", ""));
			Rows.Add(new DB_GameCenterRow("12", "2", "Resets25", "Leaderboard", "Reinvests (Prehistoric)", "", "Reinvests", "Integer", "0", "com.zalmevel.bitcoin.l.resets2", "GOOGLE_PLAY_ID_RESETS2", ""));
			Rows.Add(new DB_GameCenterRow("13", "2", "MiningAllTime", "Leaderboard", "Mining Taps All-time", "", "Taps", "Integer", "0", "com.zalmevel.bitcoin.l.mining", "GOOGLE_PLAY_ID_MINING", ""));
			Rows.Add(new DB_GameCenterRow("14", "2", "TasksCompleted", "Leaderboard", "Tasks Completed (Prehistoric)", "", "Tasks", "Integer", "0", "com.zalmevel.bitcoin.l.tasks2", "GOOGLE_PLAY_ID_TASKS2", ""));
			Rows.Add(new DB_GameCenterRow("15", "2", "MAXUPGR", "Achievement", "Miocene Moneybags", "Upgrade All Investments to Offline Level 5 (Prehistoric)", "", "", "10", "com.zalmevel.bitcoin.a.maxupgr2", "GOOGLE_PLAY_ID_MAXUPGR2", ""));
			Rows.Add(new DB_GameCenterRow("16", "2", "MAXBAL", "Achievement", "It's the Vault's Fault", "Reach the Max Bitcoin Balance of 10 Bb (Prehistoric)", "", "", "10", "com.zalmevel.bitcoin.a.maxbal2", "GOOGLE_PLAY_ID_MAXBAL2", ""));
			Rows.Add(new DB_GameCenterRow("17", "2", "MOVEDT", "Achievement", "Branch Hopper", "Move to Treetop Estates with No Investments", "", "", "20", "com.zalmevel.bitcoin.a.movedt2", "GOOGLE_PLAY_ID_MOVEDT2", ""));
			Rows.Add(new DB_GameCenterRow("18", "2", "ULESS50", "Achievement", "Clever Capitalist", "Upgrade to BitMiner v.25.0 with Less than 100 Mining Taps (Prehistoric)", "", "", "20", "com.zalmevel.bitcoin.a.uless2", "GOOGLE_PLAY_ID_ULESS2", ""));
			Rows.Add(new DB_GameCenterRow("19", "2", "STARTER", "Achievement", "Humble Conquerings", "Reach BitMiner v.25.0 While Never Leaving Your Starting Cave", "", "", "20", "com.zalmevel.bitcoin.a.starter2", "GOOGLE_PLAY_ID_STARTER2", ""));
			Rows.Add(new DB_GameCenterRow("20", "3", "BoxesAllTime", "Leaderboard", "Boxes Opened All-time", "", "Boxes", "Integer", "0", "com.zalmevel.bitcoin.l.boxes", "GOOGLE_PLAY_ID_BOXES", ""));
			Rows.Add(new DB_GameCenterRow("21", "3", "Resets25", "Leaderboard", "Reinvests (Futuretopia)", "", "Reinvests", "Integer", "0", "com.zalmevel.bitcoin.l.resets3", "GOOGLE_PLAY_ID_RESETS3", ""));
			Rows.Add(new DB_GameCenterRow("22", "3", "MiningAllTime", "Leaderboard", "Mining Taps All-time", "", "Taps", "Integer", "0", "com.zalmevel.bitcoin.l.mining", "GOOGLE_PLAY_ID_MINING", ""));
			Rows.Add(new DB_GameCenterRow("23", "3", "TasksCompleted", "Leaderboard", "Tasks Completed (Futuretopia)", "", "Tasks", "Integer", "0", "com.zalmevel.bitcoin.l.tasks3", "GOOGLE_PLAY_ID_TASKS3", ""));
			Rows.Add(new DB_GameCenterRow("24", "3", "MAXUPGR", "Achievement", "Futuristic Financier", "Upgrade All Investments to Offline Level 5 (Futuretopia)", "", "", "10", "com.zalmevel.bitcoin.a.maxupgr3", "GOOGLE_PLAY_ID_MAXUPGR3", ""));
			Rows.Add(new DB_GameCenterRow("25", "3", "MAXBAL", "Achievement", "Y3K Attacks", "Reach the Max Bitcoin Balance of 10 Bb (Futuretopia)", "", "", "10", "com.zalmevel.bitcoin.a.maxbal3", "GOOGLE_PLAY_ID_MAXBAL3", ""));
			Rows.Add(new DB_GameCenterRow("26", "3", "MOVEDT", "Achievement", "The Hard Way", "Move to Asteroid Estate with No Investments (Futuretopia)", "", "", "20", "com.zalmevel.bitcoin.a.movedt3", "GOOGLE_PLAY_ID_MOVEDT3", ""));
			Rows.Add(new DB_GameCenterRow("27", "3", "ULESS50", "Achievement", "Automated Riches", "Upgrade to BitMiner v.25.0 with Less than 100 Mining Taps (Futuretopia)", "", "", "20", "com.zalmevel.bitcoin.a.uless3", "GOOGLE_PLAY_ID_ULESS3", ""));
			Rows.Add(new DB_GameCenterRow("28", "3", "STARTER", "Achievement", "Home $weet Home", "Reach BitMiner v.25.0 While Never Leaving Your Starting Shelter (Futuretopia)", "", "", "20", "com.zalmevel.bitcoin.a.starter3", "GOOGLE_PLAY_ID_STARTER3", ""));
		}
        //Access to Rows via rowNames enum
        public IGoogleFuRow GetGenRow(string in_RowString) {
            IGoogleFuRow retObj = null;
            try {
                // This Enum.Parse overload is case-sensitive and throws ArgumentException for a
                // name that is not a member, such as "ID_29" or "id_1". On success the ordinal is
                // the list index: "ID_12" parses to 11 and returns the row built with id 12, era 2
                // and typeid Resets25.
                retObj = Rows[(int)(rowIds)System.Enum.Parse(typeof(rowIds), in_RowString)];
            }
            catch (System.ArgumentException) {
                // Failure shows up only in the Unity log; the caller receives the null set above
                // and must check for it.
                Debug.LogError(in_RowString + " is not a member of the rowIds enumeration.");
            }
            return retObj;
        }
        /// <summary>
        /// Typed-key overload: there is no parsing, and the enum's ordinal indexes Rows directly,
        /// so with the rows the constructor added, ID_1 through ID_28 each reach an existing row.
        /// </summary>
        public IGoogleFuRow GetGenRow(rowIds in_RowID) {
            IGoogleFuRow retObj = null;
            try {
                retObj = Rows[(int)in_RowID];
            }
            catch (KeyNotFoundException e) {
                Debug.LogError(in_RowID + " not found: " +e.Message); 
            }

            return retObj;
        }
		//Row Data As Properties
		public DB_GameCenterRow  GetRow(rowIds in_RowID) {
			// Same lookup as GetGenRow(rowIds), but typed as the concrete row so callers can read
			// fields such as _points or _googleid without a cast.
			DB_GameCenterRow  retObj = null;
			try {
				retObj = Rows[(int)in_RowID];
			}
			catch (KeyNotFoundException e) {
				Debug.LogError(in_RowID + " not found: " +e.Message); 
			}			
			return retObj;			
		}
		/// <summary>
		/// String overload of GetRow: parses the name exactly like GetGenRow(string) and returns
		/// null after logging when the name is not a rowIds member.
		/// </summary>
		public DB_GameCenterRow  GetRow(string in_RowString) {
			DB_GameCenterRow  retObj = null;
			try {
				retObj = Rows[(int)(rowIds)System.Enum.Parse(typeof(rowIds), in_RowString)];
			}
			catch (System.ArgumentException) {
				Debug.LogError(in_RowString + " is not a member of the rowIds enumeration.");
			}
			return retObj;
		}
        class NestedDB_GameCenter {
            /// <summary>
            /// This is the only call to the private constructor, so at most one DB_GameCenter is
            /// built.
            /// </summary>
            internal static readonly DB_GameCenter instance = new DB_GameCenter();
        }
    }
}//EOF:GoogleFu
