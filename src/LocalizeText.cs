using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sets the text of the assigned field from its key once at start, when the localization is loaded;
/// a missing key or field only logs a warning.
/// </summary>
public class LocalizeText : MonoBehaviour {
	public Text textfield;
	public string localizationKey = string.Empty;
	
	IEnumerator Start () {
		// UI objects can start before the localization is loaded.
		while (!LocalizationManager.instance.initialized) {
			yield return null;
		}
		if (Application.isPlaying) {
			if (localizationKey != string.Empty && textfield != null) {
				textfield.text = LocalizationManager.instance.GetText(localizationKey);
			} else {
				Debug.LogWarning("Could not localize textfield", gameObject);
			}
		}
	}
}
