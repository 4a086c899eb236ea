/*
 * Collects a coin once the player's cube is within one unit of it on both z and y. It adds one
 * gold, or two under double income, and starts the UI coin animation at its viewport position.
 * Then it destroys itself and plays the coin sound.
 */
using UnityEngine;

public class GoldTrigger : MonoBehaviour
{
    public bool IsAnim = false;

    void Update()
    {
        if (!CubeManager.Instance)
        {
            return;
        }

        if (!IsAnim)
        {
            if (Mathf.Abs(CubeManager.Instance.transform.position.z - transform.position.z) < 1 && Mathf.Abs(CubeManager.Instance.transform.position.y - transform.position.y) < 1)
            {
                // Setting IsAnim first means one object can pay out only once.
                IsAnim = true;

                //吃双倍金币
                if (GameContext.Instance.DoubleIncome)
                {
                    GameContext.Instance.AddGolds(2);
                }
                else
                {
                    GameContext.Instance.AddGolds(1);
                }
                Game.Current.PlayAnimGold(WorldToUI(transform.position));
                // The rest of this method still runs after the object is gone, so the sound below
                // still plays.
                DestroyImmediate(gameObject);

                if (SoundManager.Instance)
                {
                    SoundManager.Instance.PlayOneShot(SoundManager.Instance.fx_coin);
                }
            }
        }
    }

    /// <summary>
    /// Divides screen pixels by the screen size: a point at x 540 on a 1080-wide screen gives 0.5.
    /// Converting to Vector2 also drops the depth, so z comes back as 0.
    /// </summary>
    public Vector3 WorldToUI(Vector3 v)
    {
        var screenPos = Camera.main.WorldToScreenPoint(transform.position);
        screenPos = new Vector2(screenPos.x / Screen.width, screenPos.y / Screen.height);
        return screenPos;
    }
}
