/*
 * Keeps one parsed Room Upgrades row as fields. The constructor parses six number columns, five
 * ints and the float version, and logs each failure on its own, leaving that field at 0. The eight
 * text columns are stored as given. The indexer and both getters read the fourteen columns back as
 * strings, either by their position in the constructor's argument order or by lower-cased column
 * name.
 */
using UnityEngine;

namespace GoogleFu{
	/// <summary>
	/// One row of the Room Upgrades sheet: a room item of an era (or of every era) with its slot, unlock version and room data; levels 1 and up are also the BitMiner versions.
	/// </summary>
	[System.Serializable]
	public class DB_RoomUpgradesRow : IGoogleFuRow{
		public int _id;
		public int _id2;
		public int _oldid;
		public int _era;
		public int _level;
		public string _slotname;
		public string _name;
		public string _iconname;
		public float _version;
		public int _hbcost;
		public string _data;
		public string _charactercomment;
		public string _newslineitem;
		public string _newslineprogress;
	    public DB_RoomUpgradesRow(string __id, string __id2, string __oldid, string __era, string __level, string __slotname, string __name, string __iconname, string __version, string __hbcost, string __data, string __charactercomment, string __newslineitem, string __newslineprogress) {
			// One drAsInt serves every int parse. Each TryParse overwrites it, but a field is
			// assigned only after a successful parse, so a bad cell leaves that field at 0.
			int drAsInt;
			float drAsFloat;
			// The default integer style accepts no thousands separator, so a cell such as "1,000"
			// fails, logs an error and leaves _id at 0.
			if (int.TryParse(__id, out drAsInt)) {
				_id = drAsInt;
			}
			else {
				Debug.LogError ("Failed To Convert id string: " + __id + " to int");
			}
			if (int.TryParse(__id2, out drAsInt)) {
				_id2 = drAsInt;
			}
			else {
				Debug.LogError ("Failed To Convert id2 string: " + __id2 + " to int");
			}
			if (int.TryParse(__oldid, out drAsInt)) {
				_oldid = drAsInt;
			}
			else {
				Debug.LogError ("Failed To Convert oldid string: " + __oldid + " to int");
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
			_slotname = __slotname;
			_name = __name;
			_iconname = __iconname;
			// Parsing with the invariant culture makes a dot the decimal separator on every
			// device. "1.5" reads as 1.5 even where the device's culture writes "1,5".
			if (float.TryParse(__version, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out drAsFloat)) {
				_version = drAsFloat;
			}
			else {
				Debug.LogError ("Failed To Convert version string: " + __version + " to float");
			}
			if (int.TryParse(__hbcost, out drAsInt)) {
				_hbcost = drAsInt;
			}
			else {
				Debug.LogError ("Failed To Convert hbcost string: " + __hbcost + " to int");
			}
			_data = __data;
			_charactercomment = __charactercomment;
			_newslineitem = __newslineitem;
			_newslineprogress = __newslineprogress;
	    }
	    /// <summary>
	    /// The 14 matches the constructor's fourteen columns and the fourteen cases of both
	    /// getters, so a new column has to be added in all four places.
	    /// </summary>
	    public int Length {
	        get { return 14; }
	    }
	    public string this[int i] {
	        get {
	            return GetStringDataByIndex(i);
	        }
	    }
	    public string GetStringDataByIndex(int index) {
	        var retStr = string.Empty;
	        // Positions follow the constructor's argument order, so 4 is level and 9 is hbcost.
	        // Any other index returns an empty string.
	        switch(index){
			case 0:{ retStr = _id.ToString(); break;}
			case 1:{ retStr = _id2.ToString(); break;}
			case 2:{ retStr = _oldid.ToString(); break;}
			case 3:{ retStr = _era.ToString(); break;}
			case 4:{ retStr = _level.ToString(); break;}
			case 5:{ retStr = _slotname.ToString(); break;}
			case 6:{ retStr = _name.ToString(); break;}
			case 7:{ retStr = _iconname.ToString(); break;}
			// This conversion uses the current culture, so 1.5 can come back as "1,5" instead of
			// the sheet's text.
			case 8:{ retStr = _version.ToString(); break;}
			case 9:{ retStr = _hbcost.ToString(); break;}
			case 10:{ retStr = _data.ToString(); break;}
			case 11:{ retStr = _charactercomment.ToString(); break;}
			case 12:{ retStr = _newslineitem.ToString(); break;}
			case 13:{ retStr = _newslineprogress.ToString(); break;}
	        }
	        return retStr;
	    }
	    public string GetStringData(string colID) {
	        string retStr = string.Empty;
	        // Case is ignored, so "HbCost" finds hbcost. An unknown name returns an empty string.
	        switch(colID.ToLower()) {
			case "id":{ retStr = _id.ToString(); break;}
			case "id2":{ retStr = _id2.ToString(); break;}
			case "oldid":{ retStr = _oldid.ToString(); break;}
			case "era":{ retStr = _era.ToString(); break;}
			case "level":{ retStr = _level.ToString(); break;}
			case "slotname":{ retStr = _slotname.ToString(); break;}
			case "name":{ retStr = _name.ToString(); break;}
			case "iconname":{ retStr = _iconname.ToString(); break;}
			case "version":{ retStr = _version.ToString(); break;}
			case "hbcost":{ retStr = _hbcost.ToString(); break;}
			case "data":{ retStr = _data.ToString(); break;}
			case "charactercomment":{ retStr = _charactercomment.ToString(); break;}
			case "newslineitem":{ retStr = _newslineitem.ToString(); break;}
			case "newslineprogress":{ retStr = _newslineprogress.ToString(); break;}
	        }
	        return retStr;
	    }
	}
}
