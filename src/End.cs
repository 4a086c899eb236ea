using UnityEngine;
using UReact;

/// <summary>
/// Level-complete screen, switched to when the cube reaches the end; its button leads back to the
/// level list.
/// </summary>
public class End : View
{
	public void GoLevel()
	{
		SoundManager.Button();
		ViewSwitcher.GetSwitcher("VSwitcher").SwitchTo("Level", true, true);
	}
}
