/*
 * Fills the grid with one LanguageHandler per entry in the localization "KEY" row, then lays out
 * the grid and resets the scroll view once at start.
 */
using UnityEngine;

public class LanguagePanelHandler : MonoBehaviour {
	
	public LanguageHandler languagePrefab;
	
	public UIScrollView scrollView;
	public UIGrid grid;
	
	void Start() {
		for (int i = 0; i < Localization.dictionary["KEY"].Length; i++) {
			LanguageHandler lh = NGUITools.AddChild(grid.gameObject, languagePrefab.gameObject).GetComponent<LanguageHandler>();
			lh.Setup(Localization.dictionary["KEY"][i]);
		}
		grid.Reposition();
		
		scrollView.ResetPosition();
		scrollView.disableDragIfFits = true;
	}
}
