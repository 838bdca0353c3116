/*
 * One entry in the language list. Setup labels it with a language key, and a press makes that key
 * the active localization language and refreshes the language panel.
 */
using UnityEngine;



public class LanguageHandler : MonoBehaviour {
	
	private string languageString;
	
	private GameController gc;
	
	public Vector3 finalSize;
	
	
	
	void Awake() {
		gc = GameObject.Find("/GameController").GetComponent<GameController>();
	}
	
	public void Setup(string language) {
		gameObject.name = language.ToUpper();
		this.languageString = language;
		
		gameObject.GetComponent<UILabel>().text = language;
	}
	
	public void ButtonPress() {
		
		if (Debug.isDebugBuild == true) {
			Debug.Log("*** Changed language to: " + languageString.ToUpper());
		}
		
		Localization.language = languageString;
		gc.languagePanel.GetComponent<UIPanel>().Refresh();
	}
}
