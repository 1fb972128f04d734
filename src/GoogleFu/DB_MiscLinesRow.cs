/*
 * Holds one line row, made of a type tag, an era number and two texts. It serves them as strings
 * by column position or by column name, and both return empty text for an unknown column.
 */
using UnityEngine;

namespace GoogleFu{
	/// <summary>
	/// One row of the Misc Lines sheet: a line the character says or an email, by type and era (0 for every era).
	/// </summary>
	[System.Serializable]
	public class DB_MiscLinesRow : IGoogleFuRow{
		public string _type;
		public int _era;
		public string _line;
		public string _line2;
	    public DB_MiscLinesRow(string __type, string __era, string __line, string __line2) {
			int drAsInt;
			_type = __type;
			// A non-numeric era is logged and leaves _era at 0, the same value the all-era rows
			// use.
			if (int.TryParse(__era, out drAsInt)) {
				_era = drAsInt;
			}
			else {
				Debug.LogError ("Failed To Convert era string: " + __era + " to int");
			}
			_line = __line;
			_line2 = __line2;
	    }
	    /// <summary>
	    /// Four columns, matching indexes 0–3.
	    /// </summary>
	    public int Length {
	        get { return 4; }
	    }
	    public string this[int i] {
	        get {
	            return GetStringDataByIndex(i);
	        }
	    }
	    public string GetStringDataByIndex(int index) {
	        var retStr = string.Empty;
	        switch(index){
			case 0:{ retStr = _type.ToString(); break;}
			case 1:{ retStr = _era.ToString(); break;}
			case 2:{ retStr = _line.ToString(); break;}
			case 3:{ retStr = _line2.ToString(); break;}
	        }
	        return retStr;
	    }
	    public string GetStringData(string colID) {
	        string retStr = string.Empty;
	        // The name is lowercased first, so "Era" matches; a null colID throws.
	        switch(colID.ToLower()) {
			case "type":{ retStr = _type.ToString(); break;}
			case "era":{ retStr = _era.ToString(); break;}
			case "line":{ retStr = _line.ToString(); break;}
			case "line2":{ retStr = _line2.ToString(); break;}
	        }
	        return retStr;
	    }
	}
}
