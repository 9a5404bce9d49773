/*
 * Fills a list of accounts: each create or login handler clones the row template, sets the typed
 * account name and a provider sprite on it, and attaches it under AccountList.
 */
using UnityEngine;
using UnityEngine.UI;

public class AccountManager : MonoBehaviour {

	public RectTransform AccountRow;
	public RectTransform AccountList;
	public InputField inputAccountName;
	public InputField inputPassword;
	public Toggle offlineOnly;
	public Toggle randomPassword;

	public Sprite imageFacebook;
	public Sprite imageTwitter;
	public Sprite imageGoogle;
	public Sprite imageKoukoi;

	public void toggleOnlyThis(){
		inputPassword.interactable = !randomPassword.isOn;
	}

	public void addToList(string name,Sprite image){
		RectTransform tf = Instantiate(AccountRow);
		// The template's first child must hold an Image and its second a LocalizationUIElement.
		tf.GetChild (0).GetComponent<Image> ().sprite = image;
		tf.GetChild (1).GetComponent<LocalizationUIElement> ().text = name;
		// Passing false keeps the row's local layout values rather than its world position.
		tf.SetParent (AccountList, false);
		tf.gameObject.SetActive (true);
	}


	public void createAccount(){
		addToList (inputAccountName.text, imageKoukoi);
	}

	public void loginFacebook(){
		addToList (inputAccountName.text, imageFacebook);
	}
	public void loginTwitter(){
		addToList (inputAccountName.text, imageTwitter);
	}
	public void loginGoogle(){
		addToList (inputAccountName.text, imageGoogle);
	}

}
