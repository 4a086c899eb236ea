// Stands in for the Flurry analytics SDK wrapper: each event prints one line
// "[analytics] <Event> <arg>" instead of being sent.
using System;
using System.Runtime.CompilerServices;

public class FlurryLogger
{
	public static readonly FlurryLogger Instance = new FlurryLogger();

	static void Log(string arg, [CallerMemberName] string eventName = null)
	{
		Console.WriteLine("[analytics] " + eventName + " " + arg);
	}

	public void Tutorial_start(string step) { Log(step); }
	public void Tutorial_Complete(string step) { Log(step); }
	public void Dollar_Purchased(string item) { Log(item); }
	public void Level_Play(string levelId) { Log(levelId); }
	public void Level_Play_First(string levelId) { Log(levelId); }
	public void Level_Complete(string levelId) { Log(levelId); }
	public void Level_Complete_First(string levelId) { Log(levelId); }
	public void Practice_Complete_First(string levelId) { Log(levelId); }
	public void Box_Get(string cubeId) { Log(cubeId); }
	public void Golds_Consume(string cubeId) { Log(cubeId); }
	public void First_Golds_Consume(string cubeId) { Log(cubeId); }
}
