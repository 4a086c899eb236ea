using UnityEngine;

/// <summary>The in-game arrow shown while a level is played, hidden on the level screen.</summary>
public class ArrowManager : MonoBehaviour
{
	public static ArrowManager Instance;

	void Awake()
	{
		Instance = this;
	}

	public void Show()
	{
		transform.GetChild(0).gameObject.Show();
	}

	public void Hide()
	{
		transform.GetChild(0).gameObject.Hide();
	}
}
