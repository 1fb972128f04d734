/*
 * Holds a fixed table of 20 in-app purchase products in one shared instance and looks them up by
 * row key. The private constructor appends the rows in order, and each rowIds member's ordinal is
 * the list index that GetRow and GetGenRow read; string keys are parsed into rowIds first. A
 * string lookup that fails logs an error and returns null.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GoogleFu{
    /// <summary>
    /// Singleton class  DB for 'IAP'.  Singleton.
    /// </summary>
	public sealed class DB_IAP : IGoogleFuDB
    {
        /// <summary>
        /// Singleton Instance of DB_IAP
        /// </summary>
        public static DB_IAP Instance
        {
            // The nested holder's static field initializer runs once, so every read returns the
            // same instance.
            get { return NestedDB_IAP.instance; }
        }
        //Row Enums:
        public enum rowIds {ID_1, ID_2, ID_3, ID_4, ID_5, ID_6, ID_7, ID_8, ID_9, ID_10, ID_11, ID_12, ID_13, ID_14, ID_15, ID_16, ID_17, ID_18, ID_19, ID_20};
		/// <summary>
		/// Parallel to rowIds: rowNames[i] names the key with ordinal i, for i from 0 to 19.
		/// </summary>
		public string[] rowNames = new string[]{"ID_1", "ID_2", "ID_3", "ID_4", "ID_5", "ID_6", "ID_7", "ID_8", "ID_9", "ID_10", "ID_11", "ID_12", "ID_13", "ID_14", "ID_15", "ID_16", "ID_17", "ID_18", "ID_19", "ID_20"};

		//row list array
		public List<DB_IAPRow > Rows = new List<DB_IAPRow >();

		//Constructor
		private DB_IAP() {
			
			// Arguments follow the constructor order: num, consumable flag, name, description,
			// price text, amount, then three product ids. The nth Add sits at index n-1, the
			// ordinal of rowIds.ID_n, so new rows go at the end with a matching enum member. "X"
			// marks the hyperbit packs and the premium spin; the other rows pass an empty string.
			Rows.Add(new DB_IAPRow("1", "X", "50 Hyperbits", "50 Hyperbits", "$1.99", "50", "com.zalmevel.bitcoin.hyperbits1", "", ""));
			Rows.Add(new DB_IAPRow("2", "X", "250 Hyperbits", "250 Hyperbits", "$7.99", "250", "com.zalmevel.bitcoin.hyperbits2", "", ""));
			Rows.Add(new DB_IAPRow("3", "X", "1000 Hyperbits", "1000 Hyperbits", "$24.99", "1000", "com.zalmevel.bitcoin.hyperbits3", "", ""));
			Rows.Add(new DB_IAPRow("4", "X", "Premium Spin", "Premium Spin at Casino", "$0.99", "0", "com.zalmevel.bitcoin.spin", "", ""));
			Rows.Add(new DB_IAPRow("5", "", "Auto-Miner 1.0", "Hold Finger to Auto-Tap (15/sec)", "$1.99", "0", "com.zalmevel.bitcoin.miner1", "", ""));
			Rows.Add(new DB_IAPRow("6", "", "Auto-Miner 2.0", "Hold Finger to Auto-Tap (30/sec)", "$3.99", "0", "com.zalmevel.bitcoin.miner2", "", ""));
			Rows.Add(new DB_IAPRow("7", "", "Auto-Miner 3.0", "Hold Finger to Auto-Tap (50/sec)", "$3.99", "0", "com.zalmevel.bitcoin.miner3", "", ""));
			Rows.Add(new DB_IAPRow("8", "", "Coin Doubler", "Double Coin Earning Forever", "$4.99", "0", "com.zalmevel.bitcoin.doubler1", "", ""));
			Rows.Add(new DB_IAPRow("9", "", "Hyperbit Doubler", "Double Box Hyperbits to 50/day Forever", "$9.99", "0", "com.zalmevel.bitcoin.doubler2", "", ""));
			Rows.Add(new DB_IAPRow("10", "", "Cat", "Adopt a Cat", "$0.99", "0", "com.zalmevel.bitcoin.cat", "", ""));
			// List order is not size order: the 150 and 500 packs sit at rows 11–12 and the 2200,
			// 5000 and 350 packs at rows 14–16, so listing packs by size needs a sort on _amount.
			Rows.Add(new DB_IAPRow("11", "X", "150 Hyperbits", "150 Hyperbits", "$4.99", "150", "com.zalmevel.bitcoin.hyperbits4", "", ""));
			Rows.Add(new DB_IAPRow("12", "X", "500 Hyperbits", "500 Hyperbits", "$13.99", "500", "com.zalmevel.bitcoin.hyperbits5", "", ""));
			Rows.Add(new DB_IAPRow("13", "", "Auto-Miner 4.0", "Hold Finger to Auto-Tap (75/sec)", "$4.99", "0", "com.zalmevel.bitcoin.miner4", "", ""));
			Rows.Add(new DB_IAPRow("14", "X", "2200 Hyperbits", "2200 Hyperbits", "$49.99", "2250", "com.zalmevel.bitcoin.hyperbits6", "", ""));
			Rows.Add(new DB_IAPRow("15", "X", "5000 Hyperbits", "5000 Hyperbits", "$99.99", "5000", "com.zalmevel.bitcoin.hyperbits7", "", ""));
			Rows.Add(new DB_IAPRow("16", "X", "350 Hyperbits", "350 Hyperbits", "$9.99", "350", "com.zalmevel.bitcoin.hyperbits8", "", ""));
			Rows.Add(new DB_IAPRow("17", "", "Auto-Miner 5.0", "Hold Finger to Auto-Tap (100/sec)", "$4.99", "0", "com.zalmevel.bitcoin.miner5a", "", ""));
			// Rows 18–20 are one product per era: Modern, Prehistoric and Futuretopia.
			Rows.Add(new DB_IAPRow("18", "", "Offline Permanent (Modern)", "Offline Level Permanent (Modern Era)", "$2.99", "0", "com.zalmevel.bitcoin.offlineperm1", "", ""));
			Rows.Add(new DB_IAPRow("19", "", "Offline Permanent (Prehistoric)", "Offline Level Permanent (Prehistoric Era)", "$2.99", "0", "com.zalmevel.bitcoin.offlineperm2", "", ""));
			Rows.Add(new DB_IAPRow("20", "", "Offline Permanent (Futuretopia)", "Offline Level Permanent (Futuretopia Era)", "$2.99", "0", "com.zalmevel.bitcoin.offlineperm3", "", ""));
		}
        //Access to Rows via rowNames enum
        public IGoogleFuRow GetGenRow(string in_RowString) {
            IGoogleFuRow retObj = null;
            try {
                // Case-sensitive Enum.Parse turns "ID_5" into ordinal 4, which returns the
                // Auto-Miner 1.0 row. A non-member name throws ArgumentException, which is logged
                // below before null is returned.
                retObj = Rows[(int)(rowIds)System.Enum.Parse(typeof(rowIds), in_RowString)];
            }
            catch (System.ArgumentException) {
                Debug.LogError(in_RowString + " is not a member of the rowIds enumeration.");
            }
            return retObj;
        }
        /// <summary>
        /// Typed key: the ordinal indexes Rows directly, so ID_1 to ID_20 each reach a row the
        /// constructor added.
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
		public DB_IAPRow  GetRow(rowIds in_RowID) {
			// Same lookups as GetGenRow, but typed as DB_IAPRow so callers can read _price or
			// _amount without a cast.
			DB_IAPRow  retObj = null;
			try {
				retObj = Rows[(int)in_RowID];
			}
			catch (KeyNotFoundException e) {
				Debug.LogError(in_RowID + " not found: " +e.Message); 
			}			
			return retObj;			
		}
		public DB_IAPRow  GetRow(string in_RowString) {
			DB_IAPRow  retObj = null;
			try {
				retObj = Rows[(int)(rowIds)System.Enum.Parse(typeof(rowIds), in_RowString)];
			}
			catch (System.ArgumentException) {
				Debug.LogError(in_RowString + " is not a member of the rowIds enumeration.");
			}
			return retObj;
		}
        class NestedDB_IAP {
            /// <summary>
            /// This is the only call to the private constructor, so at most one DB_IAP is built.
            /// </summary>
            internal static readonly DB_IAP instance = new DB_IAP();
        }
    }
}//EOF:GoogleFu
