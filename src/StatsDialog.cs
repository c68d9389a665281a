/*
 * Builds one text block: a localized build-info heading, the cloud build manifest info, a
 * localized user-model heading, then the current user as readable JSON, each followed by a
 * newline.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class StatsDialog : BaseDialog
{
	public Text textLabel;

	public void Populate()
	{
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.Append(LocalizationManager.instance.GetText("StatsDialog_BuildInfoHeading"));
		stringBuilder.Append("\n");
		stringBuilder.Append(UnityCloudBuildManifest.GetInfoText());
		stringBuilder.Append("\n");
		stringBuilder.Append(LocalizationManager.instance.GetText("StatsDialog_UserModel"));
		stringBuilder.Append("\n");
		stringBuilder.Append(JsonUtil.ConvertToJSONStringReadable(UserManager.instance.GetUser()));
		stringBuilder.Append("\n");

		// The label is set only if assigned; the text is built either way.
		if (textLabel != null)
		{
			textLabel.text = stringBuilder.ToString();
		}
	}
}
