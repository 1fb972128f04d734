/*
 * Holds one news row, made of an era number, a room number and a text. It serves the three values
 * as strings by column index or by case-insensitive column name.
 */
using UnityEngine;

namespace GoogleFu{
	/// <summary>
	/// One row of the News Ticker sheet: a news line for a room of an era.
	/// </summary>
	[System.Serializable]
	public class DB_NewsTickerRow : IGoogleFuRow{
		public int _era;
		public int _room;
		public string _line;
	    public DB_NewsTickerRow(string __era, string __room, string __line) {
			int drAsInt;
			// Each number is parsed on its own. A failure is logged and leaves that field at 0, a
			// value that no room or era in the table uses.
			if (int.TryParse(__era, out drAsInt)) {
				_era = drAsInt;
			}
			else {
				Debug.LogError ("Failed To Convert era string: " + __era + " to int");
			}
			if (int.TryParse(__room, out drAsInt)) {
				_room = drAsInt;
			}
			else {
				Debug.LogError ("Failed To Convert room string: " + __room + " to int");
			}
			_line = __line;
	    }
	    public int Length {
	        get { return 3; }
	    }
	    public string this[int i] {
	        get {
	            return GetStringDataByIndex(i);
	        }
	    }
	    /// <summary>
	    /// Indexes outside 0–2 fall through the switch and return empty text.
	    /// </summary>
	    public string GetStringDataByIndex(int index) {
	        var retStr = string.Empty;
	        switch(index){
			case 0:{ retStr = _era.ToString(); break;}
			case 1:{ retStr = _room.ToString(); break;}
			case 2:{ retStr = _line.ToString(); break;}
	        }
	        return retStr;
	    }
	    public string GetStringData(string colID) {
	        string retStr = string.Empty;
	        switch(colID.ToLower()) {
			case "era":{ retStr = _era.ToString(); break;}
			case "room":{ retStr = _room.ToString(); break;}
			case "line":{ retStr = _line.ToString(); break;}
	        }
	        return retStr;
	    }
	}
}
