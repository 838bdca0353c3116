/*
 * Cycles this label through the "Language" row of the localization table, showing one entry every
 * 2 seconds of real time.
 */
using UnityEngine;


public class LanguageChanger : MonoBehaviour {
	
	UILabel label;
	
	private int index;
	
	private float updateTime;
	
	float changeTime = 2f;
	
	
	
	void Awake() {
		label = gameObject.GetComponent<UILabel>();
		index = 0;
		label.text = Localization.dictionary["Language"][index];
		// An updateTime of 0 makes the first Update switch right away, which shows entry 0 again
		// before advancing.
		updateTime = 0;
	}
	
	void Update() {
		if (Time.realtimeSinceStartup > updateTime) {
			ChangeLanguage();
		}
	}
	
	private void ChangeLanguage() {
		label.text = Localization.dictionary["Language"][index];
		
		index++;
		if (index >= Localization.dictionary["Language"].Length) {
			index = 0;
		}
		
		updateTime = Time.realtimeSinceStartup + changeTime;
	}
}
