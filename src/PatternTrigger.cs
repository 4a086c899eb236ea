/*
 * Sets CubeManager's GP to this trigger's value on every frame the cube is ahead of this object on
 * z by less than one unit.
 */
using UnityEngine;

public class PatternTrigger : MonoBehaviour
{
    public GamePattern GP = GamePattern.UFO;

    void Update ()
    {
        if (!CubeManager.Instance)
        {
            return;
        }

        if (Mathf.Abs(CubeManager.Instance.transform.position.z - transform.position.z) < 1)
        {
            if (CubeManager.Instance.transform.position.z - transform.position.z > 0)
            {
                CubeManager.Instance.ChangeGP(GP);
            }
        }
    }
}
