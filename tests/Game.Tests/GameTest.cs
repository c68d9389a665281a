using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Base of the tests that run the game: each test boots scene 0 through GameManager's own start, as the
// README's start command does, in a fresh data folder of its own.
public abstract class GameTest : IDisposable
{
	protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

	protected void StartGame(string platform = "desktop")
	{
		Environment.SetEnvironmentVariable("GAME_PLATFORM", platform);
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", dataPath);
		Player.Boot();
		Assert.True(Player.RunUntil(() => GameManager.IsReady(), 3000), "the game did not finish its start");
	}

	// Quits and starts again on the same data, as a player closing and reopening the game.
	protected void Restart()
	{
		Player.Shutdown();
		Player.Boot();
		Assert.True(Player.RunUntil(() => GameManager.IsReady(), 3000), "the game did not finish its restart");
	}

	// Ends the running tutorials and keeps the others from starting, through FTUEManager's own switch.
	protected static void SkipTutorials()
	{
		FTUEManager.instance.skipAllFTUEs = true;
		Player.Step();
	}

	// Taps the Button the player sees at this path under the object ("." for the object itself), as a pointer press
	// reaches a Unity button: while it is not interactable nothing happens.
	protected static void Tap(Component owner, string path = ".")
	{
		Transform found = path == "." ? owner.transform : owner.transform.Find(path);
		Button button = found ? found.GetComponent<Button>() : null;
		Assert.True(button && button.gameObject.activeInHierarchy, "the player sees no button " + path + " on " + owner.name);
		if (button.interactable)
		{
			button.onClick.Invoke();
		}
	}

	// Taps a dialog's close button: its frame's when a frame hosts it.
	protected static void Close(BaseDialog dialog)
	{
		Tap(dialog.frame ? (Component)dialog.frame : dialog, "closeButton");
	}

	// Runs the player loop for this many simulated seconds.
	protected static void Run(float seconds)
	{
		Player.Step(Mathf.CeilToInt(seconds / Player.frameDelta));
	}

	protected static void RunUntil(Func<bool> condition, string what, int maxFrames = 3000)
	{
		Assert.True(Player.RunUntil(condition, maxFrames), what);
	}

	public void Dispose()
	{
		Player.Shutdown();
		// what a test set on the server, sign-in and store stand-ins, or the achievements it sent, does not reach the next test
		PlayFab.PlayFabServer.clockOffsetSeconds = 0;
		PlayFab.PlayFabServer.reachable = true;
		PlayFab.PlayFabServer.paidProductIds.Clear();
		Kongregate.Api.KongregateAPI.reachable = true;
		StoreStandIn.approveNextPurchase = false;
		PlatformBindings.unlockedAchievements.Clear();
		Environment.SetEnvironmentVariable("GAME_PLATFORM", null);
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", null);
		Environment.SetEnvironmentVariable("GAME_SERVER_PATH", null);
		if(Directory.Exists(dataPath))
		{
			Directory.Delete(dataPath, true);
		}
	}
}
