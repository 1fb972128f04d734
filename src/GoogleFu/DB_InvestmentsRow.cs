/*
 * Represents one investment record with seven columns: three integers parsed from text (id, era,
 * level) and four text columns. Values come in through the constructor and are read back as
 * strings by position, by lowercased column name, or as a single ToString line.
 */
using UnityEngine;

namespace GoogleFu{
	[System.Serializable]
	public class DB_InvestmentsRow : IGoogleFuRow{
	    //
	    //  Set up our fields...
	    //
		public int _id;
		public int _era;
		/// <summary>
		/// Level parsed from text; it stays 0 if the level cell does not parse.
		/// </summary>
		public int _level;
		public string _name;
		public string _iconname;
		public string _flavorline;
		public string _newsline;
	    //
	    //  Initialize all the variables. 
	    //
	    public DB_InvestmentsRow(string __id, string __era, string __level, string __name, string __iconname, string __flavorline, string __newsline) {
			int drAsInt;
			// The three numeric columns are parsed in the order id, era, level, each with its own
			// error log. A failure in one does not skip the others, and only the failed field
			// stays 0: an era of "x" logs one error and leaves _era at 0 while id and level still
			// parse.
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
			if (int.TryParse(__level, out drAsInt)) {
				_level = drAsInt;
			} 
			else {
				Debug.LogError ("Failed To Convert level string: " + __level + " to int");
			}
			_name = __name;
			_iconname = __iconname;
			_flavorline = __flavorline;
			_newsline = __newsline;
	    }
	    //
	    //  Support Indexer and Length
	    //
	    public int Length {
	        // Seven columns, indices 0–6 below.
	        get { return 7; }
	    }
	    public string this[int i] {
	        get {
	            return GetStringDataByIndex(i);
	        }
	    }
	    public string GetStringDataByIndex(int index) {
	        var retStr = string.Empty;
	        // An index outside 0–6 returns the empty string.
	        switch(index){
			case 0:{ retStr = _id.ToString(); break;}
			case 1:{ retStr = _era.ToString(); break;}
			case 2:{ retStr = _level.ToString(); break;}
			case 3:{ retStr = _name.ToString(); break;}
			case 4:{ retStr = _iconname.ToString(); break;}
			case 5:{ retStr = _flavorline.ToString(); break;}
			case 6:{ retStr = _newsline.ToString(); break;}
	        }
	        return retStr;
	    }
	    //
	    //Get Data By Column Header String
	    //
	    public string GetStringData(string colID) {
	        string retStr = string.Empty;
	        // Matching is case-insensitive, and an unknown name yields the empty string.
	        switch(colID.ToLower()) {
			case "id":{ retStr = _id.ToString(); break;}
			case "era":{ retStr = _era.ToString(); break;}
			case "level":{ retStr = _level.ToString(); break;}
			case "name":{ retStr = _name.ToString(); break;}
			case "iconname":{ retStr = _iconname.ToString(); break;}
			case "flavorline":{ retStr = _flavorline.ToString(); break;}
			case "newsline":{ retStr = _newsline.ToString(); break;}
	        }
	        return retStr;
	    }
	    //To String
	    public override string ToString () {
	        // Joins all seven columns as "{column : value} " pairs.
	        string retStr = string.Empty;
			retStr += "{id : " + _id.ToString() + "} ";
			retStr += "{era : " + _era.ToString() + "} ";
			retStr += "{level : " + _level.ToString() + "} ";
			retStr += "{name : " + _name.ToString() + "} ";
			retStr += "{iconname : " + _iconname.ToString() + "} ";
			retStr += "{flavorline : " + _flavorline.ToString() + "} ";
			retStr += "{newsline : " + _newsline.ToString() + "} ";
	        return retStr;
	    }
	}
}
