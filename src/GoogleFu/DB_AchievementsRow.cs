/*
 * Holds one row of the achievements table, built from 25 column strings. Integer columns are
 * parsed with int.TryParse, and a failure logs an error and leaves the field at 0 while the
 * constructor carries on. Values come back out as strings either by column position, 0 to 24 in
 * constructor order, or by lower-cased column name, and Length reports that same column count.
 */
using System;
using System.Collections.Generic;

namespace GoogleFu {

	/// <summary>
	/// Marking the class Serializable lets Unity and .NET serializers store its public fields.
	/// </summary>
	[Serializable]
	public class DB_AchievementsRow : IGoogleFuRow {
		public int _id;
		public int _era;
		public int _level;
		/// <summary>
		/// Text columns are kept exactly as passed, with no trimming. A null argument stays null
		/// and makes GetStringDataByIndex, GetStringData and ToString throw NullReferenceException
		/// when they reach that field.
		/// </summary>
		public string _type;
		public string _description;
		public string _bonus;
		public string _iconname;
		public string _hidden;
		public string _hint;
		/// <summary>
		/// The numbered name, points and required columns are stored independently; nothing here
		/// checks that a group is complete or consistent.
		/// </summary>
		public string _name1;
		public string _name2;
		public string _name3;
		public string _name4;
		public string _name5;
		public int _points1;
		public int _points2;
		public int _points3;
		public int _points4;
		public int _points5;
		public int _gamecenter;
		public string _required1;
		public string _required2;
		public string _required3;
		public string _required4;
		public string _required5;
		
		static private Dictionary<string, int> _memPool;
		
		/// <summary>
		/// Argument order is the column order: position i here is what GetStringDataByIndex(i)
		/// returns, so adding a column means updating the constructor, both getters, ToString and
		/// Length together.
		/// </summary>
		public DB_AchievementsRow(string __id, string __era, string __level, string __type, string __description, string __bonus, string __iconname, string __hidden, string __hint, string __name1, string __name2, string __name3, string __name4, string __name5, string __points1, string __points2, string __points3, string __points4, string __points5, string __gamecenter, string __required1, string __required2, string __required3, string __required4, string __required5) {
			int temp_id;
			// Parsing accepts surrounding whitespace and a sign, so " 7" gives 7, while "", "7.0"
			// or a value beyond the int range logs an error and keeps 0.
			if( int.TryParse(__id, out temp_id) ) {
				_id = temp_id;
			} else {
				UnityEngine.Debug.LogError("Failed To Convert id string: " + __id + " to int");
			}
			// Each integer column repeats the same pattern on its own, so one bad value does not
			// stop the others from being parsed.
			int temp_era;
			if( int.TryParse(__era, out temp_era) ) {
				_era = temp_era;
			} else {
				UnityEngine.Debug.LogError("Failed To Convert era string: " + __era + " to int");
			}
			int temp_level;
			if( int.TryParse(__level, out temp_level) ) {
				_level = temp_level;
			} else {
				UnityEngine.Debug.LogError("Failed To Convert level string: " + __level + " to int");
			}
			
			_type = __type;
			_description = __description;
			_bonus = __bonus;
			_iconname = __iconname;
			_hidden = __hidden;
			_hint = __hint;

			_name1 = __name1;
			_name2 = __name2;
			_name3 = __name3;
			_name4 = __name4;
			_name5 = __name5;
			int temp_points1;
			if( int.TryParse(__points1, out temp_points1) ) {
				_points1 = temp_points1;
			} else {
				UnityEngine.Debug.LogError("Failed To Convert points1 string: " + __points1 + " to int");
			}
			int temp_points2;
			if( int.TryParse(__points2, out temp_points2) ) {
				_points2 = temp_points2;
			} else {
				UnityEngine.Debug.LogError("Failed To Convert points2 string: " + __points2 + " to int");
			}
			int temp_points3;
			if( int.TryParse(__points3, out temp_points3) ) {
				_points3 = temp_points3;
			} else {
				UnityEngine.Debug.LogError("Failed To Convert points3 string: " + __points3 + " to int");
			}
			int temp_points4;
			if( int.TryParse(__points4, out temp_points4) ) {
				_points4 = temp_points4;
			} else {
				UnityEngine.Debug.LogError("Failed To Convert points4 string: " + __points4 + " to int");
			}
			int temp_points5;
			if( int.TryParse(__points5, out temp_points5) ) {
				_points5 = temp_points5;
			} else {
				UnityEngine.Debug.LogError("Failed To Convert points5 string: " + __points5 + " to int");
			}
			int temp_gamecenter;
			if( int.TryParse(__gamecenter, out temp_gamecenter) ) {
				_gamecenter = temp_gamecenter;
			} else {
				UnityEngine.Debug.LogError("Failed To Convert gamecenter string: " + __gamecenter + " to int");
			}
			
			_required1 = __required1;
			_required2 = __required2;
			_required3 = __required3;
			_required4 = __required4;
			_required5 = __required5;
		}

		/// <summary>
		/// Fixed at 25 to match indexes 0 to 24 in GetStringDataByIndex.
		/// </summary>
		public int Length {
			get { return 25; }
		}

		/// <summary>
		/// Read-only; there is no way to set a column through the indexer.
		/// </summary>
		public string this[int i] {
			get {
				return GetStringDataByIndex(i);
			}
		}

		public string GetStringDataByIndex(int index){
			// Starts empty, so an index outside 0 to 24, such as -1 or 25, returns an empty string
			// instead of throwing.
			string stringData = string.Empty;
			switch (index) {
				// Cases follow constructor argument order: 0 to 2 are the integer id, era and
				// level, and 3 to 13 are the text columns from type to name5.
				case 0:
					stringData = _id.ToString();
					break;
				case 1:
					stringData = _era.ToString();
					break;
				case 2:
					stringData = _level.ToString();
					break;
				case 3:
					stringData = _type.ToString();
					break;
				case 4:
					stringData = _description.ToString();
					break;
				case 5:
					stringData = _bonus.ToString();
					break;
				case 6:
					stringData = _iconname.ToString();
					break;
				case 7:
					stringData = _hidden.ToString();
					break;
				case 8:
					stringData = _hint.ToString();
					break;
				case 9:
					stringData = _name1.ToString();
					break;
				case 10:
					stringData = _name2.ToString();
					break;
				case 11:
					stringData = _name3.ToString();
					break;
				case 12:
					stringData = _name4.ToString();
					break;
				case 13:
					stringData = _name5.ToString();
					break;
				case 14:
					// Index 14 begins the five points columns; like the other integer columns they
					// are rendered with int.ToString, so a failed parse reads back as "0".
					stringData = _points1.ToString();
					break;
				case 15:
					stringData = _points2.ToString();
					break;
				case 16:
					stringData = _points3.ToString();
					break;
				case 17:
					stringData = _points4.ToString();
					break;
				case 18:
					stringData = _points5.ToString();
					break;
				case 19:
					stringData = _gamecenter.ToString();
					break;
				case 20:
					// Index 20 begins the five required columns, returned as stored.
					stringData = _required1.ToString();
					break;
				case 21:
					stringData = _required2.ToString();
					break;
				case 22:
					stringData = _required3.ToString();
					break;
				case 23:
					stringData = _required4.ToString();
					break;
				case 24:
					stringData = _required5.ToString();
					break;
			}
			return stringData;
		}
		
		public string GetStringData(string colID)
		{
			// Lower-casing the argument lets "Era", "ERA" and "era" all match. Names drop the
			// field's leading underscore, an unknown name gives an empty string, and a null colID
			// throws at ToLower.
			string stringData = string.Empty;
			switch (colID.ToLower()) {
				case "id":
					stringData = _id.ToString();
					break;
				case "era":
					stringData = _era.ToString();
					break;
				case "level":
					stringData = _level.ToString();
					break;
				case "type":
					stringData = _type.ToString();
					break;
				case "description":
					stringData = _description.ToString();
					break;
				case "bonus":
					stringData = _bonus.ToString();
					break;
				case "iconname":
					stringData = _iconname.ToString();
					break;
				case "hidden":
					stringData = _hidden.ToString();
					break;
				case "hint":
					stringData = _hint.ToString();
					break;
				case "name1":
					stringData = _name1.ToString();
					break;
				case "name2":
					stringData = _name2.ToString();
					break;
				case "name3":
					stringData = _name3.ToString();
					break;
				case "name4":
					stringData = _name4.ToString();
					break;
				case "name5":
					stringData = _name5.ToString();
					break;
				case "points1":
					stringData = _points1.ToString();
					break;
				case "points2":
					stringData = _points2.ToString();
					break;
				case "points3":
					stringData = _points3.ToString();
					break;
				case "points4":
					stringData = _points4.ToString();
					break;
				case "points5":
					stringData = _points5.ToString();
					break;
				case "gamecenter":
					stringData = _gamecenter.ToString();
					break;
				case "required1":
					stringData = _required1.ToString();
					break;
				case "required2":
					stringData = _required2.ToString();
					break;
				case "required3":
					stringData = _required3.ToString();
					break;
				case "required4":
					stringData = _required4.ToString();
					break;
				case "required5":
					stringData = _required5.ToString();
					break;
			}
			return stringData;
		}


		/// <summary>
		/// Produces one line such as "{id : 5} {era : 1} ..." in column order with a trailing
		/// space, appending each field by string concatenation.
		/// </summary>
		public override string ToString() {
			string debugString = string.Empty;

			debugString += "{id : " + _id.ToString() + "} ";
			debugString += "{era : " + _era.ToString() + "} ";
			debugString += "{level : " + _level.ToString() + "} ";
			debugString += "{type : " + _type.ToString() + "} ";
			debugString += "{description : " + _description.ToString() + "} ";
			debugString += "{bonus : " + _bonus.ToString() + "} ";
			debugString += "{iconname : " + _iconname.ToString() + "} ";
			debugString += "{hidden : " + _hidden.ToString() + "} ";
			debugString += "{hint : " + _hint.ToString() + "} ";
			debugString += "{name1 : " + _name1.ToString() + "} ";
			debugString += "{name2 : " + _name2.ToString() + "} ";
			debugString += "{name3 : " + _name3.ToString() + "} ";
			debugString += "{name4 : " + _name4.ToString() + "} ";
			debugString += "{name5 : " + _name5.ToString() + "} ";
			debugString += "{points1 : " + _points1.ToString() + "} ";
			debugString += "{points2 : " + _points2.ToString() + "} ";
			debugString += "{points3 : " + _points3.ToString() + "} ";
			debugString += "{points4 : " + _points4.ToString() + "} ";
			debugString += "{points5 : " + _points5.ToString() + "} ";
			debugString += "{gamecenter : " + _gamecenter.ToString() + "} ";
			debugString += "{required1 : " + _required1.ToString() + "} ";
			debugString += "{required2 : " + _required2.ToString() + "} ";
			debugString += "{required3 : " + _required3.ToString() + "} ";
			debugString += "{required4 : " + _required4.ToString() + "} ";
			debugString += "{required5 : " + _required5.ToString() + "} ";

			return debugString;
		}
	}
}
