using UnityEngine;

/// <summary>Shows the frames counted in each second of real time on its label.</summary>
public class TestFPS : MonoBehaviour
{
	public GameObject Label;
	float time;
	int frames;

	void Update()
	{
		frames++;
		time += Time.unscaledDeltaTime;
		if (time >= 1)
		{
			Label.GetComponent<UILabel>().text = "FPS:" + frames;
			time = 0;
			frames = 0;
		}
	}
}
