/*
 * Tutorial end dialog. Enabling it marks the tutorial finished and saves, stops and resets play,
 * and recycles the map; disabling it sets the game state to Success. Close moves to the Level
 * view.
 */
using UnityEngine;
using UReact;

public class TutDialog : View
{
	#region Public Field

	public Image GoLevelBtn;

	#endregion

	public void Close()
	{
		SoundManager.Button();
		ViewSwitcher.GetSwitcher("VSwitcher").SwitchTo("Level", true, true);
	}

	public override void OnViewEnabled()
	{
		GameContext.Instance.st_finish_tutorial = 1;
		GameContext.Instance.Save();
		PlayerPrefs.Save();

		if (CubeManager.Instance)
		{
			CubeManager.Instance.Stop();
		}

		if (CubeManager.Instance)
		{
			CubeManager.Instance.Reset();
		}

		if (MapManager.Instance)
		{
			MapManager.Instance.Recycling();
		}

		// Failures here are only logged, so CloseFeatureView below still runs.
		try
		{
			GoLevelBtn.SetRunOnlyOnce(false);
			SetValue(() => GoLevelBtn.Y, "-60%");
		}
		catch (System.Exception exception)
		{
			Debug.Log(exception);
		}
		AndroidJavaManager.CloseFeatureView();
	}

	public override void OnViewDisabled()
	{
		GoLevelBtn.SetRunOnlyOnce(true);

		if (CubeManager.Instance)
		{
			CubeManager.Instance.State = GameState.Success;
		}
	}
}
