/*
 * Holds a fixed table of task rows built in code and exposed through one lazily created shared
 * instance. Each row stores eight string columns, which can be read by field, by column name, by
 * position or through the indexer. The private constructor fills Rows in a set order. The rowIds
 * enum and the rowNames array list the same thirty rows in that same order, so an enum value's
 * ordinal is its position in Rows. Lookups by enum or by enum name turn into that position; a name
 * that does not parse is logged and gives null.
 */
using System.Collections.Generic;
using GoogleFu;

namespace GoogleFu
{
	/// <summary>
	/// The Serializable attribute lets Unity store and show the public string fields of each row.
	/// </summary>
	[System.Serializable]
	public class DB_TasksRow : IGoogleFuRow
	{
		public string _id;
		public string _description;
		public string _coins;
		public string _hb;
		public string _tutorial;
		public string _instructions;
		public string _rewardtext1;
		public string _rewardtext2;
		/// <summary>
		/// Parameter order matches the positions read by GetStringDataByIndex: id is 0 and
		/// rewardtext2 is 7.
		/// </summary>
		public DB_TasksRow(
				string __id,
						string __description,
						string __coins,
						string __hb,
						string __tutorial,
						string __instructions,
						string __rewardtext1,
						string __rewardtext2				)
		{
			_id = __id;
			_description = __description;
			_coins = __coins;
			_hb = __hb;
			_tutorial = __tutorial;
			_instructions = __instructions;
			_rewardtext1 = __rewardtext1;
			_rewardtext2 = __rewardtext2;
		}

		/// <summary>
		/// Reports the eight columns, so valid positions for GetStringDataByIndex and the indexer
		/// run from 0 to 7.
		/// </summary>
		public int Length {
			get { return 8; }
		}

		/// <summary>
		/// Lowercases the requested name before matching, so "Coins" and "COINS" both return
		/// _coins. A name that matches no column leaves the result as the empty string.
		/// </summary>
		public string GetStringData(string colID)
		{
			string dStringOut = string.Empty;

			switch (colID.ToLower()) {
			case "id":
				dStringOut = _id.ToString ();
				break;
			case "description":
				dStringOut = _description.ToString ();
				break;
			case "coins":
				dStringOut = _coins.ToString ();
				break;
			case "hb":
				dStringOut = _hb.ToString ();
				break;
			case "tutorial":
				dStringOut = _tutorial.ToString ();
				break;
			case "instructions":
				dStringOut = _instructions.ToString ();
				break;
			case "rewardtext1":
				dStringOut = _rewardtext1.ToString ();
				break;
			case "rewardtext2":
				dStringOut = _rewardtext2.ToString ();
				break;
			}
			return dStringOut;
		}

		/// <summary>
		/// A position outside 0 to 7 falls through the switch and returns the empty string rather
		/// than throwing.
		/// </summary>
		public string GetStringDataByIndex(int index)
		{
			string dStringOut = string.Empty;

			switch (index) {
			case  0:
				dStringOut = _id.ToString ();
				break;
			case  1:
				dStringOut = _description.ToString ();
				break;
			case  2:
				dStringOut = _coins.ToString ();
				break;
			case  3:
				dStringOut = _hb.ToString ();
				break;
			case  4:
				dStringOut = _tutorial.ToString ();
				break;
			case  5:
				dStringOut = _instructions.ToString ();
				break;
			case  6:
				dStringOut = _rewardtext1.ToString ();
				break;
			case  7:
				dStringOut = _rewardtext2.ToString ();
				break;
			}
			return dStringOut;
		}


		/// <summary>
		/// Read-only shortcut, so row[2] gives the same value as GetStringDataByIndex(2).
		/// </summary>
		public string this[int i] {
			get {
				return GetStringDataByIndex (i);
			}
		}

		/// <summary>
		/// Builds one line of "{name : value} " pairs in column order, with a trailing space after
		/// the last pair.
		/// </summary>
		public override string ToString()
		{
			string dStringOut = string.Empty;

			dStringOut += "{id : " + _id.ToString() + "} ";
			dStringOut += "{description : " + _description.ToString() + "} ";
			dStringOut += "{coins : " + _coins.ToString() + "} ";
			dStringOut += "{hb : " + _hb.ToString() + "} ";
			dStringOut += "{tutorial : " + _tutorial.ToString() + "} ";
			dStringOut += "{instructions : " + _instructions.ToString() + "} ";
			dStringOut += "{rewardtext1 : " + _rewardtext1.ToString() + "} ";
			dStringOut += "{rewardtext2 : " + _rewardtext2.ToString() + "} ";

			return dStringOut;
		}
	}

	public sealed class DB_Tasks : IGoogleFuDB
	{
		/// <summary>
		/// Private, so rows are built once, when NestedDB_Tasks first creates the instance. Rows go
		/// in the order of rowIds; inserting, removing or moving one here without matching changes
		/// to rowIds and rowNames makes every later lookup return a different row.
		/// </summary>
		private DB_Tasks()
		{
			// Columns are id, description, coins, hb, tutorial, instructions, rewardtext1 and
			// rewardtext2; an empty string marks a column the row leaves blank.
			Rows.Add(new DB_TasksRow("0","Mine 50 Bitcoins","","1","X","Tap quickly to 'mine' bitcoins. You can use multiple fingers to go faster!","",""));
			Rows.Add(new DB_TasksRow("5","Buy 1 Investment in Lottery Tickets","","1","X","Open the Investments app on your smartphone and purchase a Lottery Ticket","Investments earn you income every second you are playing without having to tap!",""));
			Rows.Add(new DB_TasksRow("10","Upgrade Lottery Ticket Investment","","1","X","Use a Hyperbit (Hb) to upgrade your Lottery Ticket","Upgrading an Investment allows you to earn bitcoins every time the game is closed!",""));
			Rows.Add(new DB_TasksRow("15","Reach 200 Bitcoins","","1","X","Tap quickly to 'mine' bitcoins. You can use multiple fingers to go faster!","",""));
			Rows.Add(new DB_TasksRow("20","Upgrade BitMiner to v.1.3","","1","X","Open the Upgrades app on your smartphone and upgrade your BitMiner","Upgrading your BitMiner makes each tap worth more bitcoins and unlocks room upgrades!",""));
			Rows.Add(new DB_TasksRow("25","Spawn Random Good Event","","","X","Lucky! Here's 2 hyperbits, try doubling this!","You can also watch videos to double these!",""));
			Rows.Add(new DB_TasksRow("30","Own 3 Lottery Tickets","CoinTier1","","","","",""));
			Rows.Add(new DB_TasksRow("35","Spawn Random Bad Event","","","X","Oh no!  Here's 2 hyperbits so you can skip this!","You can also watch videos to skip these!",""));
			Rows.Add(new DB_TasksRow("40","Template:BitMiner","CoinTier1","","","","",""));
			Rows.Add(new DB_TasksRow("45","Use Daily Spin","CoinTier1","","X","Each day you will get one free spin in the Casino app!","",""));
			Rows.Add(new DB_TasksRow("50","Roll 5 Dice","","1","X","Hold down on dice as they appear for bonuses and hyperbits!","",""));
			Rows.Add(new DB_TasksRow("55","Template:Investments","CoinTier1","","","Comics","",""));
			Rows.Add(new DB_TasksRow("60","Template:BitMiner","CoinTier1","","","","",""));
			Rows.Add(new DB_TasksRow("65","Template:RollDice","CoinTier1","","","","",""));
			Rows.Add(new DB_TasksRow("70","Template:Investments","CoinTier1","","","Toys","",""));
			Rows.Add(new DB_TasksRow("75","Template:Move","","1","","","",""));
			Rows.Add(new DB_TasksRow("80","Template:Investments","CoinTier1","","","Herb Farm","",""));
			Rows.Add(new DB_TasksRow("85","Template:BitMiner","CoinTier1","","","","",""));
			Rows.Add(new DB_TasksRow("90","","","","","","",""));
			Rows.Add(new DB_TasksRow("95","","","","","","",""));
			Rows.Add(new DB_TasksRow("100","","","","","","",""));
			Rows.Add(new DB_TasksRow("105","","","","","","",""));
			Rows.Add(new DB_TasksRow("110","Browse Supercharges","","1","X","Open the Store app and browse Supercharges","",""));
			Rows.Add(new DB_TasksRow("115","","","","","","",""));
			Rows.Add(new DB_TasksRow("120","","","","","","",""));
			Rows.Add(new DB_TasksRow("125","","","","","","",""));
			Rows.Add(new DB_TasksRow("130","","","","","","",""));
			Rows.Add(new DB_TasksRow("135","","","","","","",""));
			Rows.Add(new DB_TasksRow("140","","","","","","",""));
			Rows.Add(new DB_TasksRow("145","","","","","","",""));
			}

		/// <summary>
		/// Names match the rowIds members in the same order, so rowNames[i] is the name of Rows[i].
		/// </summary>
		public string[] rowNames = new string[] { 
				"ID_0",
				"ID_5",
				"ID_10",
				"ID_15",
				"ID_20",
				"ID_25",
				"ID_30",
				"ID_35",
				"ID_40",
				"ID_45",
				"ID_50",
				"ID_55",
				"ID_60",
				"ID_65",
				"ID_70",
				"ID_75",
				"ID_80",
				"ID_85",
				"ID_90",
				"ID_95",
				"ID_100",
				"ID_105",
				"ID_110",
				"ID_115",
				"ID_120",
				"ID_125",
				"ID_130",
				"ID_135",
				"ID_140",
				"ID_145"
				};

		/// <summary>
		/// Members take ordinals 0 to 29 in declaration order: ID_10 is ordinal 2, which reaches
		/// Rows[2], the row whose _id is "10".
		/// </summary>
		public enum rowIds
		{
			ID_0,
			ID_5,
			ID_10,
			ID_15,
			ID_20,
			ID_25,
			ID_30,
			ID_35,
			ID_40,
			ID_45,
			ID_50,
			ID_55,
			ID_60,
			ID_65,
			ID_70,
			ID_75,
			ID_80,
			ID_85,
			ID_90,
			ID_95,
			ID_100,
			ID_105,
			ID_110,
			ID_115,
			ID_120,
			ID_125,
			ID_130,
			ID_135,
			ID_140,
			ID_145
		}

	    /// <summary>
	    /// Filled by the private constructor; being public, callers can also change it after
	    /// creation.
	    /// </summary>
	    public List<DB_TasksRow> Rows = new List<DB_TasksRow>();
				/// <summary>
				/// Returns the one shared instance; the first read triggers its creation and the
				/// filling of Rows.
				/// </summary>
				public static DB_Tasks Instance
		{
			get
			{
				return NestedDB_Tasks.instance;
			}
		}

		class NestedDB_Tasks
		{
			// Explicit static constructor to tell C# compiler
			// not to mark type as beforefieldinit
			static NestedDB_Tasks()
			{
			}

			internal static readonly DB_Tasks instance = new DB_Tasks();
		}
		/// <summary>
		/// Enum.Parse turns a member name such as "ID_15" into ordinal 3, and Rows[3] is returned.
		/// A name that is not a member throws ArgumentException, which is logged and leaves the
		/// result null. Matching is case-sensitive because no ignore-case flag is passed.
		/// </summary>
		public IGoogleFuRow GetGenRow(string in_RowString) {
			IGoogleFuRow thisRow = null;
			try
			{
				thisRow = Rows[(int)System.Enum.Parse(typeof(rowIds), in_RowString)];
			}
			catch (System.ArgumentException)
			{
				UnityEngine.Debug.LogError (in_RowString + " is not a member of the rowIds enumeration.");
			}            

			return thisRow;
		}

		/// <summary>
		/// Casts the enum to its ordinal and indexes Rows directly, with no parsing step.
		/// </summary>
		public IGoogleFuRow GetGenRow(rowIds in_RowID) {
			IGoogleFuRow thisRow = null;
			try
			{
				thisRow = Rows[(int)(in_RowID)];
			}
			catch (System.Collections.Generic.KeyNotFoundException e)
			{
				UnityEngine.Debug.LogError (in_RowID + " not found: " + e.Message);
			}            

			return thisRow;
		}

	    /// <summary>
	    /// Same lookup as the enum GetGenRow, but typed as DB_TasksRow so callers need no cast.
	    /// </summary>
	    public DB_TasksRow GetRow(rowIds in_RowID) {
					DB_TasksRow thisRow = null;
					try
					{
				thisRow = Rows[(int)(in_RowID)];
					}
					catch (System.Collections.Generic.KeyNotFoundException e)
					{
						UnityEngine.Debug.LogError (in_RowID + " not found: " + e.Message);
					}            

					return thisRow;
				}
	    /// <summary>
	    /// Same parse-then-index path as the string GetGenRow, returning the concrete row type;
	    /// unknown names are logged and give null.
	    /// </summary>
	    public DB_TasksRow GetRow(string in_RowString) {
	        DB_TasksRow thisRow = null;
			try
			{
				thisRow = Rows[(int)System.Enum.Parse(
				    typeof(rowIds), 
				    in_RowString)
				];
			}
			catch (System.ArgumentException)
			{
				UnityEngine.Debug.LogError (in_RowString + " is not a member of the rowIds enumeration.");
			}            

			return thisRow;
	    }
	}
}
