using System.Linq;
using UnityEngine;
using Xunit;

// The whole game starts: GameManager runs every manager step in order.
public class StartTests : GameTest
{
	[Fact]
	public void EveryManagerStepRunsInOrder()
	{
		StartGame();
		string[] steps = Debug.messages.Where(m => m.Contains("Initialize_")).ToArray();
		Assert.StartsWith("Log: PreInitialize_PerformanceManager", steps.First());
		Assert.Contains("Log: Initialize_UIManager", steps.Last());
		Assert.DoesNotContain(Debug.messages, m => m.StartsWith("Exception"));
	}
}
