/*
 * Keeps one parsed sheet row as fields. The constructor turns the era text into an int and stores
 * the three texts as given. The indexer and both getters read the same four columns back as
 * strings, either by position 0 to 3 or by lower-cased column name.
 */
using UnityEngine;

namespace GoogleFu{
	/// <summary>
	/// One row of the Random Events sheet: a card event of an era with its type and the character's response.
	/// </summary>
	[System.Serializable]
	public class DB_RandomEventsRow : IGoogleFuRow{
		public int _era;
		public string _type;
		public string _eventtext;
		public string _charresponse;
	    public DB_RandomEventsRow(string __era, string __type, string __eventtext, string __charresponse) {
			int drAsInt;
			// When the era text doesn't parse, for example an empty cell, _era keeps its default 0
			// and only an error is logged, so the row is still built.
			if (int.TryParse(__era, out drAsInt)) {
				_era = drAsInt;
			}
			else {
				Debug.LogError ("Failed To Convert era string: " + __era + " to int");
			}
			_type = __type;
			_eventtext = __eventtext;
			_charresponse = __charresponse;
	    }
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
	        // An index outside 0 to 3 matches no case and returns an empty string instead of
	        // throwing.
	        switch(index){
			case 0:{ retStr = _era.ToString(); break;}
			case 1:{ retStr = _type.ToString(); break;}
			case 2:{ retStr = _eventtext.ToString(); break;}
			case 3:{ retStr = _charresponse.ToString(); break;}
	        }
	        return retStr;
	    }
	    public string GetStringData(string colID) {
	        string retStr = string.Empty;
	        // Lower-casing lets "Era" or "ERA" match. An unknown name gives an empty string, and
	        // colID must not be null.
	        switch(colID.ToLower()) {
			case "era":{ retStr = _era.ToString(); break;}
			case "type":{ retStr = _type.ToString(); break;}
			case "eventtext":{ retStr = _eventtext.ToString(); break;}
			case "charresponse":{ retStr = _charresponse.ToString(); break;}
	        }
	        return retStr;
	    }
	}
}
