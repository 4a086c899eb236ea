/*
 * Shows a pop-up banner with an achievement's name that slides in, stays for a second and slides
 * back out. Current holds the latest instance so other code can call Show.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AchDialog : View
{
    public static AchDialog Current;
    public string text;

    public override void Initialize ()
    {
        base.Initialize ();
        Current = this;
    }

    public override void OnViewEnabled ()
    {
        Current = this;
    }

    /// <summary>
    /// Stopping running coroutines first restarts the slide from the start when a new achievement
    /// arrives mid-animation.
    /// </summary>
    public void Show (AchInfoPart aip)
    {
        StopAllCoroutines ();
        this.SetValue (() => text, aip.name);
        StartCoroutine (anim ());
    }

    /// <summary>
    /// Y moves linearly from 55% to 46% as i rises from 0 to 1 over about one second. For example,
    /// i = 0.5 gives "50.5%". It then holds for one second and runs back to 55%.
    /// </summary>
    IEnumerator anim ()
    {
        float i = 0;
        // Run-once is switched off so each per-frame Y change is applied, and it is switched back
        // on when the slide-out ends.
        SetRunOnlyOnce (false);
        while (true) {
            this.SetValue (() => Y, 55 - 9 * i + "%");
            i += Time.deltaTime;
            if (i > 1) {
                break;
            }
            yield return null;
        }

        yield return new WaitForSeconds (1);
        i = 1;
        while (true) {
            this.SetValue (() => Y, 55 - 9 * i + "%");
            i -= Time.deltaTime;
            if (i < 0) {
                break;
            }
            yield return null;
        }
        SetRunOnlyOnce (true);
    }
}
