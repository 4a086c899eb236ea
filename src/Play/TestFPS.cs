using UnityEngine;

/// <summary>Shows the frames counted in each second of real time on its label.</summary>
public class TestFPS : MonoBehaviour
{
	public GameObject Label;
	double time; // a float sum of 60 frames of 1/60 s stays under 1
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
