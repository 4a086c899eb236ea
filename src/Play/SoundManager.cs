/*
 * Adds two audio sources at Awake, one for scene music and one for effects, and loads the effect
 * clips. SelectSceneMusic picks a level's clip and PlayCurrentSceneMusic starts it; both play
 * paths check the sound option first.
 */
using UnityEngine;

/// <summary>
/// Scene music (chosen from the level's scene) and one-shot effects. Nothing plays while the
/// sound option is off.
/// </summary>
public class SoundManager : MonoBehaviour
{
	public static SoundManager Instance;
	public AudioClip fx_broke;
	public AudioClip fx_coin;
	public AudioClip fx_end;
	public AudioClip fx_happy;
	public AudioClip fx_shake;
	public AudioClip fx_button;
	AudioSource music;
	AudioSource fx;

	void Awake()
	{
		Instance = this;
		music = gameObject.AddComponent<AudioSource>();
		fx = gameObject.AddComponent<AudioSource>();
		fx_broke = Resources.Load<AudioClip>("Sound/fx_broke");
		fx_coin = Resources.Load<AudioClip>("Sound/fx_coin");
		fx_end = Resources.Load<AudioClip>("Sound/fx_end");
		fx_happy = Resources.Load<AudioClip>("Sound/fx_happy");
		fx_shake = Resources.Load<AudioClip>("Sound/fx_shake");
		fx_button = Resources.Load<AudioClip>("Sound/fx_button");
	}

	public static void Button()
	{
		// Static so callers need no instance; it does nothing until some SoundManager has run
		// Awake.
		if (Instance)
			Instance.PlayOneShot(Instance.fx_button);
	}

	public void PlayOneShot(AudioClip clip)
	{
		if (GameContext.Instance.Sound_option)
			fx.PlayOneShot(clip);
	}

	public void SelectSceneMusic()
	{
		var info = GameContext.Instance.IsTut ? GameContext.Instance.GetTutLevelInfo() : GameContext.Instance.GetLevelInfo();
		// The clip is named after the level's scene; if no clip has that name, the clip is null
		// and PlayCurrentSceneMusic plays nothing.
		music.clip = Resources.Load<AudioClip>("Sound/" + info.scene);
	}

	public void PlayCurrentSceneMusic()
	{
		if (GameContext.Instance.Sound_option && music.clip)
			music.Play();
	}

	public void ResumeCurrentSceneMusic()
	{
		PlayCurrentSceneMusic();
	}

	public void PauseSceneMusic()
	{
		music.Pause();
	}

	public void StopAll()
	{
		music.Stop();
		fx.Stop();
	}
}
