/*
 * Represents one purchasable product with nine columns, converting num and amount to int and
 * keeping every other column, price included, as text. The indexer, GetStringDataByIndex,
 * GetStringData and ToString return the fields as strings in the constructor's column order.
 */
using UnityEngine;

namespace GoogleFu{
	[System.Serializable]
	public class DB_IAPRow : IGoogleFuRow{
	    //
	    //  Set up our fields...
	    //
		public int _num;
		/// <summary>
		/// Holds "X" or an empty string in the product table; it is text, not a bool.
		/// </summary>
		public string _consumable;
		public string _name;
		public string _description;
		/// <summary>
		/// Price is kept as display text such as "$1.99" and is not parsed here, so it has no
		/// numeric value to compute with.
		/// </summary>
		public string _price;
		/// <summary>
		/// Numeric amount column, for example 50 for the 50-hyperbit pack and 0 for products that
		/// are not packs; it also stays 0 when parsing fails.
		/// </summary>
		public int _amount;
		public string _applegoogleproductid;
		public string _googleproductid;
		public string _amazonproductid;
	    //
	    //  Initialize all the variables. 
	    //
	    public DB_IAPRow(string __num, string __consumable, string __name, string __description, string __price, string __amount, string __applegoogleproductid, string __googleproductid, string __amazonproductid) {
			int drAsInt;
			// On a parse failure the error is logged and the field keeps its default 0, so a bad
			// cell does not stop construction.
			if (int.TryParse(__num, out drAsInt)) {
				_num = drAsInt;
			} 
			else {
				Debug.LogError ("Failed To Convert num string: " + __num + " to int");
			}
			_consumable = __consumable;
			_name = __name;
			_description = __description;
			_price = __price;
			if (int.TryParse(__amount, out drAsInt)) {
				_amount = drAsInt;
			} 
			else {
				Debug.LogError ("Failed To Convert amount string: " + __amount + " to int");
			}
			_applegoogleproductid = __applegoogleproductid;
			_googleproductid = __googleproductid;
			_amazonproductid = __amazonproductid;
	    }
	    //
	    //  Support Indexer and Length
	    //
	    public int Length {
	        // Nine columns, matching cases 0–8 below.
	        get { return 9; }
	    }
	    public string this[int i] {
	        get {
	            return GetStringDataByIndex(i);
	        }
	    }
	    public string GetStringDataByIndex(int index) {
	        var retStr = string.Empty;
	        // An index outside 0–8 matches no case and returns the empty string.
	        switch(index){
			case 0:{ retStr = _num.ToString(); break;}
			case 1:{ retStr = _consumable.ToString(); break;}
			case 2:{ retStr = _name.ToString(); break;}
			case 3:{ retStr = _description.ToString(); break;}
			case 4:{ retStr = _price.ToString(); break;}
			case 5:{ retStr = _amount.ToString(); break;}
			case 6:{ retStr = _applegoogleproductid.ToString(); break;}
			case 7:{ retStr = _googleproductid.ToString(); break;}
			case 8:{ retStr = _amazonproductid.ToString(); break;}
	        }
	        return retStr;
	    }
	    //
	    //Get Data By Column Header String
	    //
	    public string GetStringData(string colID) {
	        string retStr = string.Empty;
	        // Lowercasing makes column names case-insensitive; an unknown name returns the empty
	        // string.
	        switch(colID.ToLower()) {
			case "num":{ retStr = _num.ToString(); break;}
			case "consumable":{ retStr = _consumable.ToString(); break;}
			case "name":{ retStr = _name.ToString(); break;}
			case "description":{ retStr = _description.ToString(); break;}
			case "price":{ retStr = _price.ToString(); break;}
			case "amount":{ retStr = _amount.ToString(); break;}
			case "applegoogleproductid":{ retStr = _applegoogleproductid.ToString(); break;}
			case "googleproductid":{ retStr = _googleproductid.ToString(); break;}
			case "amazonproductid":{ retStr = _amazonproductid.ToString(); break;}
	        }
	        return retStr;
	    }
	    //To String
	    public override string ToString () {
	        // Joins "{column : value} " for all nine columns in order.
	        string retStr = string.Empty;
			retStr += "{num : " + _num.ToString() + "} ";
			retStr += "{consumable : " + _consumable.ToString() + "} ";
			retStr += "{name : " + _name.ToString() + "} ";
			retStr += "{description : " + _description.ToString() + "} ";
			retStr += "{price : " + _price.ToString() + "} ";
			retStr += "{amount : " + _amount.ToString() + "} ";
			retStr += "{applegoogleproductid : " + _applegoogleproductid.ToString() + "} ";
			retStr += "{googleproductid : " + _googleproductid.ToString() + "} ";
			retStr += "{amazonproductid : " + _amazonproductid.ToString() + "} ";
	        return retStr;
	    }
	}
}
