/*
 * Holds a fixed table of 75 investment rows as one shared instance and hands rows out by row ID.
 * The private constructor fills Rows once, in the order of the rowIds enum. Every lookup turns an
 * ID into a list index by casting the enum value to int, so the position of each Rows.Add call is
 * the real key. String lookups parse the name into rowIds first, and when that fails they log the
 * error and return null. Enum lookups index directly and let bad values throw. Callers can reach
 * the table only through Instance, because both the constructor and the holder class are private.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GoogleFu{
    /// <summary>
    /// Singleton class  DB for 'Investments'.  Singleton. The investments of each era, in buying order (levels 1 to 25).
    /// </summary>
	public sealed class DB_Investments : IGoogleFuDB
    {
        /// <summary>
        /// Returns the one shared table. Reading it touches the nested holder, whose static field
        /// initializer builds the table. The runtime runs that initializer at most once per
        /// application domain and makes other threads wait until it finishes, so concurrent first
        /// reads all see the same fully filled instance.
        /// </summary>
        public static DB_Investments Instance
        {
            get { return NestedDB_Investments.instance; }
        }
        //Row Enums:
        public enum rowIds {ID_1, ID_2, ID_3, ID_4, ID_5, ID_6, ID_7, ID_8, ID_9, ID_10, ID_11, ID_12, ID_13, ID_14, ID_15, ID_16, ID_17, ID_18, ID_19, ID_20, ID_21, ID_22, ID_23, ID_24, ID_25, ID_26, ID_27, ID_28, ID_29, ID_30, ID_31, ID_32, ID_33, ID_34, ID_35, ID_36, ID_37, ID_38, ID_39, ID_40, ID_41, ID_42, ID_43, ID_44, ID_45, ID_46, ID_47, ID_48, ID_49, ID_50, ID_51, ID_52, ID_53, ID_54, ID_55, ID_56, ID_57, ID_58, ID_59, ID_60, ID_61, ID_62, ID_63, ID_64, ID_65, ID_66, ID_67, ID_68, ID_69, ID_70, ID_71, ID_72, ID_73, ID_74, ID_75};
		/// <summary>
		/// Carries the same 75 names as rowIds in the same order, so rowNames[i] is the key of
		/// Rows[i]. It is kept in step with the enum and the constructor by hand, and nothing
		/// checks that they agree.
		/// </summary>
		public string[] rowNames = new string[]{"ID_1", "ID_2", "ID_3", "ID_4", "ID_5", "ID_6", "ID_7", "ID_8", "ID_9", "ID_10", "ID_11", "ID_12", "ID_13", "ID_14", "ID_15", "ID_16", "ID_17", "ID_18", "ID_19", "ID_20", "ID_21", "ID_22", "ID_23", "ID_24", "ID_25", "ID_26", "ID_27", "ID_28", "ID_29", "ID_30", "ID_31", "ID_32", "ID_33", "ID_34", "ID_35", "ID_36", "ID_37", "ID_38", "ID_39", "ID_40", "ID_41", "ID_42", "ID_43", "ID_44", "ID_45", "ID_46", "ID_47", "ID_48", "ID_49", "ID_50", "ID_51", "ID_52", "ID_53", "ID_54", "ID_55", "ID_56", "ID_57", "ID_58", "ID_59", "ID_60", "ID_61", "ID_62", "ID_63", "ID_64", "ID_65", "ID_66", "ID_67", "ID_68", "ID_69", "ID_70", "ID_71", "ID_72", "ID_73", "ID_74", "ID_75"};

		//row list array
		public List<DB_InvestmentsRow > Rows = new List<DB_InvestmentsRow >();

		//Constructor
		private DB_Investments() {
			// The rows fall into three blocks of 25, told apart by the second argument ("1", "2",
			// "3"). The third argument counts 1 to 25 within a block, and the fifth is built from
			// both, as in Invest1_1. A row's position is therefore (block − 1) × 25 + (third − 1).
			// For block 2, third 3 ("Flint Tools"), that is 25 + 2 = 27, which is ID_28 and
			// matches its first argument "28".
			Rows.Add(new DB_InvestmentsRow("1", "1", "1", "Lottery Tickets", "Invest1_1", "Earns coins every second.", "Local news: Lottery Tickets business is booming!"));
			Rows.Add(new DB_InvestmentsRow("2", "1", "2", "Lemonade Stand", "Invest1_2", "Earns coins every second.", "Local news: Lemonade Stand business is booming!"));
			Rows.Add(new DB_InvestmentsRow("3", "1", "3", "Garage Sale", "Invest1_3", "Earns coins every second.", "Local news: Garage Sale business is booming!"));
			Rows.Add(new DB_InvestmentsRow("4", "1", "4", "Vending Machine", "Invest1_4", "Earns coins every second.", "Local news: Vending Machine business is booming!"));
			Rows.Add(new DB_InvestmentsRow("5", "1", "5", "Paper Route", "Invest1_5", "Earns coins every second.", "Local news: Paper Route business is booming!"));
			Rows.Add(new DB_InvestmentsRow("6", "1", "6", "Food Truck", "Invest1_6", "Earns coins every second.", "Local news: Food Truck business is booming!"));
			Rows.Add(new DB_InvestmentsRow("7", "1", "7", "Car Wash", "Invest1_7", "Earns coins every second.", "Local news: Car Wash business is booming!"));
			Rows.Add(new DB_InvestmentsRow("8", "1", "8", "Laundromat", "Invest1_8", "Earns coins every second.", "Local news: Laundromat business is booming!"));
			Rows.Add(new DB_InvestmentsRow("9", "1", "9", "Coffee Shop", "Invest1_9", "Earns coins every second.", "Local news: Coffee Shop business is booming!"));
			Rows.Add(new DB_InvestmentsRow("10", "1", "10", "Pizza Place", "Invest1_10", "Earns coins every second.", "Local news: Pizza Place business is booming!"));
			Rows.Add(new DB_InvestmentsRow("11", "1", "11", "Bowling Alley", "Invest1_11", "Earns coins every second.", "Local news: Bowling Alley business is booming!"));
			Rows.Add(new DB_InvestmentsRow("12", "1", "12", "Movie Theater", "Invest1_12", "Earns coins every second.", "Local news: Movie Theater business is booming!"));
			Rows.Add(new DB_InvestmentsRow("13", "1", "13", "Gym Chain", "Invest1_13", "Earns coins every second.", "Local news: Gym Chain business is booming!"));
			Rows.Add(new DB_InvestmentsRow("14", "1", "14", "Hotel", "Invest1_14", "Earns coins every second.", "Local news: Hotel business is booming!"));
			Rows.Add(new DB_InvestmentsRow("15", "1", "15", "Shopping Mall", "Invest1_15", "Earns coins every second.", "Local news: Shopping Mall business is booming!"));
			Rows.Add(new DB_InvestmentsRow("16", "1", "16", "Radio Station", "Invest1_16", "Earns coins every second.", "Local news: Radio Station business is booming!"));
			Rows.Add(new DB_InvestmentsRow("17", "1", "17", "Sports Team", "Invest1_17", "Earns coins every second.", "Local news: Sports Team business is booming!"));
			Rows.Add(new DB_InvestmentsRow("18", "1", "18", "Cruise Ship", "Invest1_18", "Earns coins every second.", "Local news: Cruise Ship business is booming!"));
			Rows.Add(new DB_InvestmentsRow("19", "1", "19", "Airline", "Invest1_19", "Earns coins every second.", "Local news: Airline business is booming!"));
			Rows.Add(new DB_InvestmentsRow("20", "1", "20", "Bank", "Invest1_20", "Earns coins every second.", "Local news: Bank business is booming!"));
			Rows.Add(new DB_InvestmentsRow("21", "1", "21", "Oil Rig", "Invest1_21", "Earns coins every second.", "Local news: Oil Rig business is booming!"));
			Rows.Add(new DB_InvestmentsRow("22", "1", "22", "Tech Giant", "Invest1_22", "Earns coins every second.", "Local news: Tech Giant business is booming!"));
			Rows.Add(new DB_InvestmentsRow("23", "1", "23", "Space Agency", "Invest1_23", "Earns coins every second.", "Local news: Space Agency business is booming!"));
			Rows.Add(new DB_InvestmentsRow("24", "1", "24", "Moon Mine", "Invest1_24", "Earns coins every second.", "Local news: Moon Mine business is booming!"));
			Rows.Add(new DB_InvestmentsRow("25", "1", "25", "Mars Colony", "Invest1_25", "Earns coins every second.", "Local news: Mars Colony business is booming!"));
			// The second block starts at index 25 (ID_26), and its third-argument count starts
			// again at 1. The third argument alone therefore does not identify a row; only
			// together with the second argument does it do so.
			Rows.Add(new DB_InvestmentsRow("26", "2", "1", "Shiny Rocks", "Invest2_1", "Earns coins every second.", "Local news: Shiny Rocks business is booming!"));
			Rows.Add(new DB_InvestmentsRow("27", "2", "2", "Berry Patch", "Invest2_2", "Earns coins every second.", "Local news: Berry Patch business is booming!"));
			Rows.Add(new DB_InvestmentsRow("28", "2", "3", "Flint Tools", "Invest2_3", "Earns coins every second.", "Local news: Flint Tools business is booming!"));
			Rows.Add(new DB_InvestmentsRow("29", "2", "4", "Fire Pit", "Invest2_4", "Earns coins every second.", "Local news: Fire Pit business is booming!"));
			Rows.Add(new DB_InvestmentsRow("30", "2", "5", "Fur Trade", "Invest2_5", "Earns coins every second.", "Local news: Fur Trade business is booming!"));
			Rows.Add(new DB_InvestmentsRow("31", "2", "6", "Fishing Spot", "Invest2_6", "Earns coins every second.", "Local news: Fishing Spot business is booming!"));
			Rows.Add(new DB_InvestmentsRow("32", "2", "7", "Stone Wheels", "Invest2_7", "Earns coins every second.", "Local news: Stone Wheels business is booming!"));
			Rows.Add(new DB_InvestmentsRow("33", "2", "8", "Cave Paintings", "Invest2_8", "Earns coins every second.", "Local news: Cave Paintings business is booming!"));
			Rows.Add(new DB_InvestmentsRow("34", "2", "9", "Clay Pots", "Invest2_9", "Earns coins every second.", "Local news: Clay Pots business is booming!"));
			Rows.Add(new DB_InvestmentsRow("35", "2", "10", "Mammoth Herd", "Invest2_10", "Earns coins every second.", "Local news: Mammoth Herd business is booming!"));
			Rows.Add(new DB_InvestmentsRow("36", "2", "11", "Bone Flutes", "Invest2_11", "Earns coins every second.", "Local news: Bone Flutes business is booming!"));
			Rows.Add(new DB_InvestmentsRow("37", "2", "12", "Salt Mine", "Invest2_12", "Earns coins every second.", "Local news: Salt Mine business is booming!"));
			Rows.Add(new DB_InvestmentsRow("38", "2", "13", "Amber Stash", "Invest2_13", "Earns coins every second.", "Local news: Amber Stash business is booming!"));
			Rows.Add(new DB_InvestmentsRow("39", "2", "14", "Herb Garden", "Invest2_14", "Earns coins every second.", "Local news: Herb Garden business is booming!"));
			Rows.Add(new DB_InvestmentsRow("40", "2", "15", "Log Rafts", "Invest2_15", "Earns coins every second.", "Local news: Log Rafts business is booming!"));
			Rows.Add(new DB_InvestmentsRow("41", "2", "16", "Copper Mine", "Invest2_16", "Earns coins every second.", "Local news: Copper Mine business is booming!"));
			Rows.Add(new DB_InvestmentsRow("42", "2", "17", "Bronze Forge", "Invest2_17", "Earns coins every second.", "Local news: Bronze Forge business is booming!"));
			Rows.Add(new DB_InvestmentsRow("43", "2", "18", "Horse Ranch", "Invest2_18", "Earns coins every second.", "Local news: Horse Ranch business is booming!"));
			Rows.Add(new DB_InvestmentsRow("44", "2", "19", "Grain Fields", "Invest2_19", "Earns coins every second.", "Local news: Grain Fields business is booming!"));
			Rows.Add(new DB_InvestmentsRow("45", "2", "20", "Trade Route", "Invest2_20", "Earns coins every second.", "Local news: Trade Route business is booming!"));
			Rows.Add(new DB_InvestmentsRow("46", "2", "21", "Stone Temple", "Invest2_21", "Earns coins every second.", "Local news: Stone Temple business is booming!"));
			Rows.Add(new DB_InvestmentsRow("47", "2", "22", "Pyramid", "Invest2_22", "Earns coins every second.", "Local news: Pyramid business is booming!"));
			Rows.Add(new DB_InvestmentsRow("48", "2", "23", "Chariot Fleet", "Invest2_23", "Earns coins every second.", "Local news: Chariot Fleet business is booming!"));
			Rows.Add(new DB_InvestmentsRow("49", "2", "24", "Iron Works", "Invest2_24", "Earns coins every second.", "Local news: Iron Works business is booming!"));
			Rows.Add(new DB_InvestmentsRow("50", "2", "25", "Ancient Empire", "Invest2_25", "Earns coins every second.", "Local news: Ancient Empire business is booming!"));
			// The third block starts at index 50 (ID_51) and runs to index 74 (ID_75), the last
			// member of rowIds. A row added after it can be reached through the ID lookups only
			// once a matching enum member is added as well.
			Rows.Add(new DB_InvestmentsRow("51", "3", "1", "Nano Bots", "Invest3_1", "Earns coins every second.", "Local news: Nano Bots business is booming!"));
			Rows.Add(new DB_InvestmentsRow("52", "3", "2", "Hover Boards", "Invest3_2", "Earns coins every second.", "Local news: Hover Boards business is booming!"));
			Rows.Add(new DB_InvestmentsRow("53", "3", "3", "Robot Butlers", "Invest3_3", "Earns coins every second.", "Local news: Robot Butlers business is booming!"));
			Rows.Add(new DB_InvestmentsRow("54", "3", "4", "Drone Couriers", "Invest3_4", "Earns coins every second.", "Local news: Drone Couriers business is booming!"));
			Rows.Add(new DB_InvestmentsRow("55", "3", "5", "Holo Ads", "Invest3_5", "Earns coins every second.", "Local news: Holo Ads business is booming!"));
			Rows.Add(new DB_InvestmentsRow("56", "3", "6", "Smart Dust", "Invest3_6", "Earns coins every second.", "Local news: Smart Dust business is booming!"));
			Rows.Add(new DB_InvestmentsRow("57", "3", "7", "Cloning Lab", "Invest3_7", "Earns coins every second.", "Local news: Cloning Lab business is booming!"));
			Rows.Add(new DB_InvestmentsRow("58", "3", "8", "Sky Farms", "Invest3_8", "Earns coins every second.", "Local news: Sky Farms business is booming!"));
			Rows.Add(new DB_InvestmentsRow("59", "3", "9", "Hover Taxis", "Invest3_9", "Earns coins every second.", "Local news: Hover Taxis business is booming!"));
			Rows.Add(new DB_InvestmentsRow("60", "3", "10", "Teleport Booths", "Invest3_10", "Earns coins every second.", "Local news: Teleport Booths business is booming!"));
			Rows.Add(new DB_InvestmentsRow("61", "3", "11", "Mind Cloud", "Invest3_11", "Earns coins every second.", "Local news: Mind Cloud business is booming!"));
			Rows.Add(new DB_InvestmentsRow("62", "3", "12", "Fusion Cells", "Invest3_12", "Earns coins every second.", "Local news: Fusion Cells business is booming!"));
			Rows.Add(new DB_InvestmentsRow("63", "3", "13", "Gravity Lifts", "Invest3_13", "Earns coins every second.", "Local news: Gravity Lifts business is booming!"));
			Rows.Add(new DB_InvestmentsRow("64", "3", "14", "Dream Streams", "Invest3_14", "Earns coins every second.", "Local news: Dream Streams business is booming!"));
			Rows.Add(new DB_InvestmentsRow("65", "3", "15", "Weather Control", "Invest3_15", "Earns coins every second.", "Local news: Weather Control business is booming!"));
			Rows.Add(new DB_InvestmentsRow("66", "3", "16", "Asteroid Mine", "Invest3_16", "Earns coins every second.", "Local news: Asteroid Mine business is booming!"));
			Rows.Add(new DB_InvestmentsRow("67", "3", "17", "Orbital Hotel", "Invest3_17", "Earns coins every second.", "Local news: Orbital Hotel business is booming!"));
			Rows.Add(new DB_InvestmentsRow("68", "3", "18", "Moon Base", "Invest3_18", "Earns coins every second.", "Local news: Moon Base business is booming!"));
			Rows.Add(new DB_InvestmentsRow("69", "3", "19", "Warp Gates", "Invest3_19", "Earns coins every second.", "Local news: Warp Gates business is booming!"));
			Rows.Add(new DB_InvestmentsRow("70", "3", "20", "Time Bank", "Invest3_20", "Earns coins every second.", "Local news: Time Bank business is booming!"));
			Rows.Add(new DB_InvestmentsRow("71", "3", "21", "Star Forge", "Invest3_21", "Earns coins every second.", "Local news: Star Forge business is booming!"));
			Rows.Add(new DB_InvestmentsRow("72", "3", "22", "Dyson Ring", "Invest3_22", "Earns coins every second.", "Local news: Dyson Ring business is booming!"));
			Rows.Add(new DB_InvestmentsRow("73", "3", "23", "Nebula Farm", "Invest3_23", "Earns coins every second.", "Local news: Nebula Farm business is booming!"));
			Rows.Add(new DB_InvestmentsRow("74", "3", "24", "Galaxy Bank", "Invest3_24", "Earns coins every second.", "Local news: Galaxy Bank business is booming!"));
			// This is the last row, so Rows.Count ends at 75, matching the 75 members of rowIds
			// and rowNames. The last two text arguments follow the same pattern in every row here,
			// with the fourth argument's name inserted into the news line.
			Rows.Add(new DB_InvestmentsRow("75", "3", "25", "Universe Inc.", "Invest3_25", "Earns coins every second.", "Local news: Universe Inc. business is booming!"));
		}
        //Access to Rows via rowNames enum
        public IGoogleFuRow GetGenRow(string in_RowString) {
            // Looks a row up by its ID name. Enum.Parse is case-sensitive here, so "ID_3" gives
            // rowIds.ID_3, which casts to 2 and returns Rows[2] (Garage Sale), while "id_3"
            // throws.
            IGoogleFuRow retObj = null;
            // The catch covers more than bad names. ArgumentNullException from a null string and
            // ArgumentOutOfRangeException from the list indexer both derive from
            // ArgumentException. Enum.Parse also accepts numeric text, so "5" returns Rows[5], and
            // "200" parses to an undefined value whose index fails and lands in the catch too.
            try {
                retObj = Rows[(int)(rowIds)System.Enum.Parse(typeof(rowIds), in_RowString)];
            }
            catch (System.ArgumentException) {
                // The error is logged through Unity rather than thrown, so the caller gets null
                // and must check for it. For a null input the message is only the text after the
                // name.
                Debug.LogError(in_RowString + " is not a member of the rowIds enumeration.");
            }
            // The result is null after any of the failures above. Otherwise it is the row, typed
            // as IGoogleFuRow for callers that handle every table the same way.
            return retObj;
        }
        /// <summary>
        /// This overload does no parsing and has no catch. A declared rowIds member always indexes
        /// inside Rows while the list keeps its 75 rows. An integer cast outside 0–74, such as
        /// (rowIds)80, makes the indexer throw ArgumentOutOfRangeException to the caller.
        /// </summary>
        public IGoogleFuRow GetGenRow(rowIds in_RowID) {
            return Rows[(int)in_RowID];
        }
		//Row Data As Properties
		public DB_InvestmentsRow  GetRow(rowIds in_RowID) {
			// Uses the same indexing as the enum overload of GetGenRow but returns the concrete
			// row type, so its members can be used without a cast. Bad cast values throw the same
			// way.
			return Rows[(int)in_RowID];
		}
		/// <summary>
		/// The typed twin of the string GetGenRow: same parse, same catch of every
		/// ArgumentException and the same null result on failure.
		/// </summary>
		public DB_InvestmentsRow  GetRow(string in_RowString) {
			DB_InvestmentsRow  retObj = null;
			try {
				retObj = Rows[(int)(rowIds)System.Enum.Parse(typeof(rowIds), in_RowString)];
			}
			catch (System.ArgumentException) {
				Debug.LogError(in_RowString + " is not a member of the rowIds enumeration.");
			}
			return retObj;
		}
        /// <summary>
        /// Keeping the field in a nested type ties its initialization to that type rather than to
        /// DB_Investments. The holder has no static constructor, so the runtime may run the
        /// initializer at or before the first read, but never after it.
        /// </summary>
        class NestedDB_Investments {
            /// <summary>
            /// The single instance is readonly and is never replaced. Its public Rows list can
            /// still be changed in place, though, and any insert or removal shifts the positions
            /// that the ID lookups rely on.
            /// </summary>
            internal static readonly DB_Investments instance = new DB_Investments();
        }
    }
}//EOF:GoogleFu
