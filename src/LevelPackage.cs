using UnityEngine;
using UReact;

/// <summary>
/// The popup Level shows over itself at the level-10 gate when all levels are not unlocked; its
/// button closes it.
/// </summary>
public class LevelPackage : View
{
	public void Close()
	{
		SoundManager.Button();
		Deactivate();
	}
}
