/*
 * Runs the level-end sequence. When the player's cube is less than five units short of this object
 * on z, it stops the cube's pattern and Follow, blocks touch, and spins the cube toward the
 * "mianpian" child. After about two seconds it reports success and hands control back.
 */
using UnityEngine;

public class EndTrigger : MonoBehaviour
{
	public float r = 1.5f;

	static EndTrigger instance = null;
	public static EndTrigger Instance
	{
		get { return instance; }
	}

	float t;
	float t2;
	bool isAnim;

	void Awake()
	{
		instance = this;
	}

	void Update()
	{
		if(!CubeManager.Instance)
		{
			return;
		}

		//默认180缩放的问题得出的提前
		if(CubeManager.Instance.transform.position.z + 5 >= transform.position.z && CubeManager.Instance.transform.position.z < transform.position.z && !isAnim)
		{
			CubeManager.Instance.StopPattern();
			CubeManager.Instance.GetComponent<Follow>().Stop();
			isAnim = true;
			GameContext.Instance.IsStopTouchInGame = true;
			t = t2 = 0;

			if(SoundManager.Instance)
			{
				SoundManager.Instance.PlayOneShot(SoundManager.Instance.fx_end);
			}
		}
			
		if(isAnim)
		{
			CubeManager.Instance.transform.Rotate(Vector3.right * -2);
			// Lerping from the current position each frame with a growing t2 makes the pull close
			// in harder as the sequence goes on.
			CubeManager.Instance.transform.position = Vector3.Lerp(CubeManager.Instance.transform.position, gameObject.FindChild("mianpian").transform.position + Vector3.forward * 1, t2);

			t += Time.deltaTime / 2;
			// t reaches 1 after two seconds, and squaring it eases in: at one second t is 0.5 and
			// t2 is 0.25.
			t2 = Mathf.Pow(t, 2);

			if(t2 > 1)
			{
				CubeManager.Instance.Stop();
				CubeManager.Instance.DoSuccess();
				isAnim = false;
				GameContext.Instance.IsStopTouchInGame = false;
				CubeManager.Instance.GetComponent<Follow>().Begin();
			}
		}
	}
}
