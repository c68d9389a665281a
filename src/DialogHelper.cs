/*
 * Static shortcuts that stack a dialog through DialogManager, populate it when one comes back, and
 * return it so callers can keep a reference. When stacking yields nothing, that result is returned
 * unpopulated. Only DisplayError falls back to blocking the application with the message.
 */
using UnityEngine;
using System.Collections.Generic;

public class DialogHelper {

	/**
	 * Pops a custom alerts
	 **/
	public static AlertDialog DisplayAlert(string title, string message, UnityEngine.Events.UnityAction onClose = null)
	{
		AlertDialog dialog = DialogManager.instance.StackDialog<AlertDialog>();
		// The implicit bool check guards Populate, so a missing dialog is returned without being
		// filled.
		if(dialog)
		{
			dialog.Populate(title, message, onClose);
		}

		return dialog;
	}

	public static AlertDialog DisplayAlert(string key, Dictionary<string, string> replacements = null, UnityEngine.Events.UnityAction onClose = null)
	{
		// Title and message use the same key and replacements, looked up with the "AlertTitle_"
		// and "AlertMessage_" prefixes.
		string title	 = LocalizationManager.instance.GetPrefixedText(key, "AlertTitle_",   replacements);
		string message	 = LocalizationManager.instance.GetPrefixedText(key, "AlertMessage_", replacements);
		return DisplayAlert(title, message, onClose);
	}
	
	public static ConfirmDialog DisplayConfirm(ConfirmDialog.Options options)
	{
		ConfirmDialog dialog = DialogManager.instance.StackDialog<ConfirmDialog>();
		if(dialog)
		{
			dialog.Populate(options);
		}
		return dialog;
	}

	/**
	 * Shows something went wrong
	 **/
	public static void DisplayError(string message)
	{
		// Uses the literal title "Error" rather than a localization key. If no alert could be
		// stacked, the message is passed to BlockApplication instead.
		AlertDialog alert = DisplayAlert("Error", message);
		if(alert == null)
		{
			UltraLoadManager.instance.BlockApplication(message);
		}
	}

	/**
	 * Pop a different explainer dialog box
	 **/
	public static FancyAlertDialog DisplayFancyAlert(UncleSamState state, string message, UnityEngine.Events.UnityAction onClose = null)
	{
		FancyAlertDialog dialog = DialogManager.instance.StackDialog<FancyAlertDialog>();
		if(dialog)
		{
			dialog.Populate(state, message, onClose);
		}
		return dialog;
	}

	/**
	 * Pop a different confirm dialog box
	 **/
	public static FancyConfirmDialog DisplayFancyConfirm(ConfirmDialog.Options options, UncleSamState state = UncleSamState.Neutral_Idle)
	{
		// Same flow as DisplayConfirm, with the state passed to Populate alongside the options.
		FancyConfirmDialog dialog = DialogManager.instance.StackDialog<FancyConfirmDialog>();
		if(dialog)
        {
            dialog.Populate(options, state);
        }
        return dialog;
    }
}
