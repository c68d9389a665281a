// Stand-in for the Kongregate SDK's native-to-Unity bridge: the SDK's events reach the game on a later frame of the player loop (through the shared NextFramePump).
using Kongregate.Api.Analytics;
using Kongregate.Api.Statistics;

namespace Kongregate.Api
{
	public class KongregateDispatcher : NextFramePump<KongregateDispatcher>
	{
		// The player is shut down: the SDK and what it recorded go with it.
		protected override void Shutdown()
		{
			KongregateAPI.Shutdown();
			AnalyticsServices.Clear();
			StatisticServices.submitted.Clear();
		}
	}
}
