/*
 * Sets up a second jump while CubeManager's GP is Cube and the cube is within a frame-scaled
 * radius of this object. It fires at most once per second of Cube-mode time.
 */
using UnityEngine;

public class TwoJumpTrigger : MonoBehaviour
{
	public float r = 1.5f;
    private float time = 1f;

    void Update()
    {
        if (CubeManager.Instance.GP == GamePattern.Cube)
        {
            var dt = Time.deltaTime;
            if (dt < 0.016f)
                dt = 0.016f;
            else if (dt > 0.025f)
                dt = 0.025f;
            // This works out to 30 × dt, between 0.48 and 0.75, so with r at 1.5 the reach is 0.72
            // to 1.125 units.
            var ratio = 60f / (1 / dt) / 2;

            if ((CubeManager.Instance.transform.position - transform.position).magnitude < r * ratio && time >= 1)
            {
                var js = CubeManager.Instance.transform.GetComponent<SimulateGravity>();
                js.SetTwoJump();

                time = 0;
            }
            else
            {
                // The cooldown grows on every frame that doesn't fire, so the next trigger needs
                // time back at 1.
                time += Time.deltaTime;
            }
        }
    }
}
