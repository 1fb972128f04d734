/*
 * Represents one leaderboard or achievement record, parsing id, era and points from text and
 * copying the other nine columns as given. The indexer, GetStringDataByIndex, GetStringData and
 * ToString all read the same twelve fields back as strings, in the constructor's column order.
 */
using UnityEngine;

namespace GoogleFu{
	/// <summary>
	/// Marked serializable so Unity can serialize the public fields when a row is held by a
	/// serialized object.
	/// </summary>
	[System.Serializable]
	public class DB_GameCenterRow : IGoogleFuRow{
	    //
	    //  Set up our fields...
	    //
		public int _id;
		public int _era;
		public string _typeid;
		public string _type;
		public string _name;
		public string _description;
		public string _lbsuffix;
		public string _lbformat;
		/// <summary>
		/// Stays 0 when the points text does not parse; the table passes "0" for leaderboards and
		/// 5, 10 or 20 for achievements.
		/// </summary>
		public int _points;
		public string _appleid;
		public string _googleid;
		public string _amazonid;
	    //
	    //  Initialize all the variables. 
	    //
	    public DB_GameCenterRow(string __id, string __era, string __typeid, string __type, string __name, string __description, string __lbsuffix, string __lbformat, string __points, string __appleid, string __googleid, string __amazonid) {
			int drAsInt;
			// drAsInt is reused for all three numeric columns, and each TryParse overwrites it
			// first. On failure the error is logged and the field keeps its default 0, so a bad
			// cell does not stop construction: an id of "4a" logs "Failed To Convert id string: 4a
			// to int" and leaves _id at 0.
			if (int.TryParse(__id, out drAsInt)) {
				_id = drAsInt;
			} 
			else {
				Debug.LogError ("Failed To Convert id string: " + __id + " to int");
			}
			if (int.TryParse(__era, out drAsInt)) {
				_era = drAsInt;
			} 
			else {
				Debug.LogError ("Failed To Convert era string: " + __era + " to int");
			}
			_typeid = __typeid;
			_type = __type;
			_name = __name;
			_description = __description;
			_lbsuffix = __lbsuffix;
			_lbformat = __lbformat;
			if (int.TryParse(__points, out drAsInt)) {
				_points = drAsInt;
			} 
			else {
				Debug.LogError ("Failed To Convert points string: " + __points + " to int");
			}
			_appleid = __appleid;
			_googleid = __googleid;
			_amazonid = __amazonid;
	    }
	    //
	    //  Support Indexer and Length
	    //
	    public int Length {
	        // Fixed column count, matching cases 0–11 in GetStringDataByIndex.
	        get { return 12; }
	    }
	    public string this[int i] {
	        get {
	            return GetStringDataByIndex(i);
	        }
	    }
	    public string GetStringDataByIndex(int index) {
	        var retStr = string.Empty;
	        // Index order mirrors the constructor's parameter order; an index outside 0–11 matches
	        // no case and returns the empty string instead of throwing.
	        switch(index){
			case 0:{ retStr = _id.ToString(); break;}
			case 1:{ retStr = _era.ToString(); break;}
			case 2:{ retStr = _typeid.ToString(); break;}
			case 3:{ retStr = _type.ToString(); break;}
			case 4:{ retStr = _name.ToString(); break;}
			case 5:{ retStr = _description.ToString(); break;}
			case 6:{ retStr = _lbsuffix.ToString(); break;}
			case 7:{ retStr = _lbformat.ToString(); break;}
			case 8:{ retStr = _points.ToString(); break;}
			case 9:{ retStr = _appleid.ToString(); break;}
			case 10:{ retStr = _googleid.ToString(); break;}
			case 11:{ retStr = _amazonid.ToString(); break;}
	        }
	        return retStr;
	    }
	    //
	    //Get Data By Column Header String
	    //
	    public string GetStringData(string colID) {
	        string retStr = string.Empty;
	        // Names are lowercased before matching, so "GoogleID" and "googleid" hit the same
	        // case. An unknown name returns the empty string, which looks the same as an empty
	        // cell such as a leaderboard row's _description.
	        switch(colID.ToLower()) {
			case "id":{ retStr = _id.ToString(); break;}
			case "era":{ retStr = _era.ToString(); break;}
			case "typeid":{ retStr = _typeid.ToString(); break;}
			case "type":{ retStr = _type.ToString(); break;}
			case "name":{ retStr = _name.ToString(); break;}
			case "description":{ retStr = _description.ToString(); break;}
			case "lbsuffix":{ retStr = _lbsuffix.ToString(); break;}
			case "lbformat":{ retStr = _lbformat.ToString(); break;}
			case "points":{ retStr = _points.ToString(); break;}
			case "appleid":{ retStr = _appleid.ToString(); break;}
			case "googleid":{ retStr = _googleid.ToString(); break;}
			case "amazonid":{ retStr = _amazonid.ToString(); break;}
	        }
	        return retStr;
	    }
	    //To String
	    public override string ToString () {
	        // Builds one line of "{column : value} " pairs in column order.
	        string retStr = string.Empty;
			retStr += "{id : " + _id.ToString() + "} ";
			retStr += "{era : " + _era.ToString() + "} ";
			retStr += "{typeid : " + _typeid.ToString() + "} ";
			retStr += "{type : " + _type.ToString() + "} ";
			retStr += "{name : " + _name.ToString() + "} ";
			retStr += "{description : " + _description.ToString() + "} ";
			retStr += "{lbsuffix : " + _lbsuffix.ToString() + "} ";
			retStr += "{lbformat : " + _lbformat.ToString() + "} ";
			retStr += "{points : " + _points.ToString() + "} ";
			retStr += "{appleid : " + _appleid.ToString() + "} ";
			retStr += "{googleid : " + _googleid.ToString() + "} ";
			retStr += "{amazonid : " + _amazonid.ToString() + "} ";
	        return retStr;
	    }
	}
}
