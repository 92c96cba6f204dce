using UnityEngine;

/// <summary>
/// Shows or hides the combo GUI of the run.
/// </summary>
public class GuiComboHandler : Singleton<GuiComboHandler, DestroyOnLoad> {
	public GameObject comboGui;

	public bool active {
		get { return comboGui != null && comboGui.activeSelf; }
		set {
			if (comboGui != null) {
				comboGui.SetActive(value);
			}
		}
	}
}
