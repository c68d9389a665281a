/*
 * Button handlers that each push a dialog onto DialogManager's stack and populate it. Only the
 * inventory dialog is checked for null, and the settings dialog is stacked without being
 * populated.
 */
using UnityEngine;

public class GameNavigationHandler : MonoBehaviour
{
	public void OnTrophiesClick()
	{
		TrophiesDialog dialog = DialogManager.instance.StackDialog<TrophiesDialog>(true);
		dialog.Populate();
	}

	public void OnHelpClick()
	{
		GameHelpDialog dialog = DialogManager.instance.StackDialog<GameHelpDialog>(true);
		dialog.Populate(null, false);
	}

	public void OnInventoryClick()
	{
		InventoryDialog dialog = DialogManager.instance.StackDialog<InventoryDialog>(true);
		if (dialog)
		{
			dialog.Populate();
		}
	}

	public void OnStatsClick()
	{
		StatsDialog dialog = DialogManager.instance.StackDialog<StatsDialog>(true);
		dialog.Populate();
	}

	public void OnGameSettingsClick()
	{
		DialogManager.instance.StackDialog<GameSettingsDialog>(true);
	}
}
