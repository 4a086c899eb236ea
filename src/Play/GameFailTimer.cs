using UnityEngine;

/// <summary>Play time since the last full-screen ad; an ad is due after AdTime seconds.</summary>
public class GameFailTimer : MonoBehaviour
{
	public static GameFailTimer Instance;
	public float AdTime = 180;
	public float PlayTime;
	bool playing;

	void Awake()
	{
		Instance = this;
	}

	public void Play()
	{
		playing = true;
	}

	public void Pause()
	{
		playing = false;
	}

	public void Clear()
	{
		PlayTime = 0;
	}

	public bool IsShowAd()
	{
		return PlayTime >= AdTime;
	}

	void Update()
	{
		if (playing)
			PlayTime += Time.deltaTime;
	}
}
