/*
 * Reads the options, starts the scene, then steps the engine with the real seconds since the
 * previous step until the engine reports a quit or the --frames count is reached.
 */
using System;
using System.Diagnostics;
using UnityEngine;

namespace VH.Host
{
	// The engine's main loop: scene, then frames from the real clock until Application.Quit.
	static class Program
	{
		[STAThread]
		static void Main(string[] args)
		{
			// At -1 no frame index can match, so the loop runs until a quit is requested.
			int frames = -1;
			bool vr = true;
			string controllers = "knuckles";
			for (int i = 0; i < args.Length; i++)
				switch (args[i])
				{
					case "--frames": frames = int.Parse(args[++i]); break;
					case "--no-vr": vr = false; break;
					case "--controllers": controllers = args[++i]; break;
					default: Console.Error.WriteLine("options: [--frames N] [--no-vr] [--controllers knuckles|oculus_touch|vive_controller|holographic_controller|hpmotioncontroller]"); return;
				}

			Scene.Start(vr, controllers);
			var clock = Stopwatch.StartNew();
			double last = 0;
			for (int n = 0; !Engine.QuitRequested; n++)
			{
				if (n == frames) { Application.Quit(); break; }
				System.Windows.Forms.Application.DoEvents();
				double now = clock.Elapsed.TotalSeconds;
				// The first step counts from the stopwatch's start.
				Engine.Step((float)(now - last));
				last = now;
			}
		}
	}
}
