// Stand-in for the Kongregate SDK's Stats services: submitted stats are recorded (since the last Player.Shutdown) for a run or test to read.
using System.Collections.Generic;

namespace Kongregate.Api.Statistics
{
	public class StatisticServices
	{
		public static readonly List<(string name, long value)> submitted = new List<(string, long)>();

		public void Submit(string name, long value)
		{
			submitted.Add((name, value));
		}
	}
}
