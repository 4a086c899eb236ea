/*
 * Calls a high jump while CubeManager's GP is Cube, p1 has just passed this object on z, and the
 * cube is within a height band. Both windows are scaled by frame time.
 */
using UnityEngine;

public class HighJumpTrigger : MonoBehaviour
{
	public float r = 1.5f;
    public float JumpHeight = 8;

	void Update ()
	{
        if (CubeManager.Instance.GP == GamePattern.Cube)
        {
            float x = CubeManager.Instance.p1.transform.position.z - transform.position.z;
            float y = CubeManager.Instance.transform.position.y - transform.position.y;

            var dt = Time.deltaTime;
            if (dt < 0.016f)
                dt = 0.016f;
            else if (dt > 0.025f)
                dt = 0.025f;
            // This works out to 60 × dt, which lies between 0.96 and 1.5. For example, dt 0.02
            // gives 1.2, so x must lie between 0.25 and 2.4 and |y| must be at most 1.8.
            var ratio = 60f / (1 / dt);

            if (x > 0.3f / ratio && x < 2f * ratio && Mathf.Abs(y) <= r * ratio)
            {
                var js = CubeManager.Instance.transform.GetComponent<SimulateGravity>();
                js.HighJump(JumpHeight);
            }
        }
    }
}
