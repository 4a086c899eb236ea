using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The example that does Unity's part: builds the scene, runs frames and plays the commands read
/// from standard input, one a line (README.md lists them), until quit, the end of input, or the
/// game quitting.
/// </summary>
public static class Program
{
	public static void Main()
	{
		SceneBuilder.Build();
		HostInput.Wait(10 / 60f);
		string line;
		while (!Application.QuitRequested && (line = Console.ReadLine()) != null)
		{
			string[] a = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			if (a.Length == 0)
				continue;
			string id = a.Length > 1 ? a[1] : "";
			bool found = true;
			switch (a[0])
			{
				case "tap": found = HostInput.Tap(id); break;
				case "hold": found = HostInput.Hold(id); break;
				case "release": found = HostInput.Release(id); break;
				case "drag": found = HostInput.Drag(id, a.Length > 2 ? float.Parse(a[2], CultureInfo.InvariantCulture) : 0f); break;
				case "key":
					KeyCode key;
					if (Enum.TryParse(id, true, out key))
						HostInput.Key(key);
					else
						Console.WriteLine("unknown key " + id);
					break;
				case "network":
					Application.internetReachability = id == "on" ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
					break;
				case "wait": HostInput.Wait(float.Parse(id, CultureInfo.InvariantCulture)); break;
				case "screen": Console.Write(HostInput.Screen()); break;
				case "quit": return;
				default: Console.WriteLine("unknown command " + a[0]); break;
			}
			if (!found)
				Console.WriteLine("unknown view " + id);
		}
		if (Application.QuitRequested)
			Console.WriteLine("application quit");
	}
}
