// Stand-in for the Unity player's start (headless): boots scene 0 and runs the player loop until Ctrl+C, Application.Quit, or --frames N / --seconds S (simulated).
using System;
using System.Globalization;
using System.Threading;
using UnityEngine;

namespace Host
{
	public static class Host
	{
		public static void Main(string[] args)
		{
			int maxFrames = -1;
			double maxSeconds = -1;
			for(int i = 0; i < args.Length; i++)
			{
				if(args[i] == "--frames" && i + 1 < args.Length)
				{
					maxFrames = int.Parse(args[++i], CultureInfo.InvariantCulture);
				}
				else if(args[i] == "--seconds" && i + 1 < args.Length)
				{
					maxSeconds = double.Parse(args[++i], CultureInfo.InvariantCulture);
				}
				else
				{
					Console.Error.WriteLine("usage: Game [--frames N] [--seconds S]   (S = simulated seconds)");
					Environment.Exit(2);
				}
			}

			bool stop = false;
			Console.CancelKeyPress += delegate(object sender, ConsoleCancelEventArgs e)
			{
				e.Cancel = true;
				stop = true;
			};

			Player.Boot();
			int frames = 0;
			while(!stop && !Application.quitRequested
				&& (maxFrames < 0 || frames < maxFrames)
				&& (maxSeconds < 0 || Time.realtimeSinceStartup < maxSeconds))
			{
				Player.Step();
				frames++;
				// without a frame or time limit, run near real time rather than spin
				if(maxFrames < 0 && maxSeconds < 0)
				{
					Thread.Sleep(TimeSpan.FromSeconds(Player.frameDelta));
				}
			}
			Player.Shutdown();
		}
	}
}
