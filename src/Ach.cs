/*
 * Fills the achievements screen with eighteen achievement rows taken from the stored achievement
 * list, and offers a button back to the level screen.
 */
using UnityEngine;
using UReact;

[RequireComponent(typeof(ViewBinding))]
public class Ach : View
{
    public AchItem Item1;
    public AchItem Item2;
    public AchItem Item3;
    public AchItem Item4;
    public AchItem Item5;
    public AchItem Item6;
    public AchItem Item7;
    public AchItem Item8;
    public AchItem Item9;
    public AchItem Item10;
    public AchItem Item11;
    public AchItem Item12;
    public AchItem Item13;
    public AchItem Item14;
    public AchItem Item15;
    public AchItem Item16;
    public AchItem Item17;
    public AchItem Item18;

    public override void Initialize ()
    {
        base.Initialize ();
    }

    public override void OnViewEnabled ()
    {
        AndroidJavaManager.CloseFeatureView ();
        // Row i takes entry i of the stored achievement list, so that list needs at least 18
        // entries.
        for (int i = 0; i < 18; ++i) {
            SetContent (i, StaticStore<AchInfo>.Load ().Infos [i]);
        }
    }

    /// <summary>
    /// Finds the row by reflection on the public field named "Item" plus i + 1, so i = 0 maps to
    /// Item1 and i = 17 maps to Item18. Renaming those fields breaks this lookup.
    /// </summary>
    private void SetContent (int i, AchInfoPart ai)
    {
        (GetType ().GetField ("Item" + (i + 1)).GetValue (this) as AchItem).SetContent (ai);
    }

    public void GoLevel ()
    {
        SoundManager.Button ();
        ViewSwitcher.GetSwitcher ("VSwitcher").SwitchTo ("Level", true, true);
    }
}
