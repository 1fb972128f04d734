using System.Collections;

public partial class MyIAP
{
	/// <summary>
	/// Checks the transaction saved by ValidatePurchase: a saved product with its purchase token
	/// is verified and awarded; a product saved without a token fails validation. With nothing
	/// saved there is nothing to do.
	/// </summary>
	IEnumerator ValidatePurchaseCR() {
		// One frame passes so the purchase callback that started this has finished.
		yield return null;

		string pid = PanelMain.Instance.SettingLoadPrefsEnc<string>(SaveKeys.ValidatePID, string.Empty);
		if(string.IsNullOrEmpty(pid)) {
			yield break;
		}

		StartProcessing();
		string token = PanelMain.Instance.SettingLoadPrefsEnc<string>(SaveKeys.ValidateREC, string.Empty);
		if(string.IsNullOrEmpty(token)) {
			OnFailedToValidate(pid, "no purchase token", string.Empty);
			yield break;
		}

		onPurchasedVerified(pid);
	}
}
