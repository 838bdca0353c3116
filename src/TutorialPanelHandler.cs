using UnityEngine;

/// <summary>
/// Steps through tutorial sections one per "got it" click, starting from the first when enabled.
/// The top panel objects are visible only while section 3 shows.
/// </summary>
public class TutorialPanelHandler : MonoBehaviour {
	public GameObject[] Sections, topPanelObjects;
	private int index;
	
	void OnEnable () {
		index = 0;
		
		for (int i = 0; i < topPanelObjects.Length; i++) {
			topPanelObjects[i].SetActive(false);
		}
		for (int i = 0; i < Sections.Length; i++) {
			Sections[i].SetActive(false);
		}
		Sections[index].SetActive(true);
	}
	
	public void ClickedGotIt () {
		Sections[index].SetActive(false);
		index++;
		// index returns to 0 once it passes the count of topPanelObjects, not of Sections.
		if (index > topPanelObjects.Length) {
			index = 0;
		}
		Sections[index].SetActive(true);
		
		//Hacky OnShow
		if (index == 3) {
			for (int i = 0; i < topPanelObjects.Length; i++) {
				topPanelObjects[i].SetActive(true);
			}
		} else {
			for (int i = 0; i < topPanelObjects.Length; i++) {
				topPanelObjects[i].SetActive(false);
			}
		}
	}
	
}
