/*
 * Sets a Text to the localized string for a configured key once at start, and logs a warning if
 * the key or the field is missing.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizeText : MonoBehaviour {
	public Text textfield;
	public string localizationKey = string.Empty;
	
	void Start () {
		if (Application.isPlaying) {
			if (localizationKey != string.Empty && textfield != null) {
				textfield.text = LocalizationManager.instance.GetText(localizationKey);
			} else {
				Debug.LogWarning("Could not localize textfield", gameObject);
			}
		}
	}
}
