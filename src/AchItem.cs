/*
 * Renders one achievement row: its title, its description, a done or pending icon and background,
 * and the percent of the target reached.
 */
using UnityEngine;
using UReact;

public class AchItem : ListItem
{
    public Image ItemBg;
    public _string ItemTitle;
    public _string ItemContent;
    public _string ItemState;
    public int ItemValue;
    public Label ItemValueLabel;

    public void SetContent (AchInfoPart info)
    {
        ItemTitle.Value = info.name;
        ItemContent.Value = info.description;
        // The achievement counts as done once the game property named by gc_key reaches gc_value.
        // Below that, the circle icon and the first background are shown.
        ItemState.Value = info.gc_value > GameContext.Instance.GetPropertyValueByName<int> (info.gc_key) ? "ach_circle" : "ach_check";
        if (info.gc_value > GameContext.Instance.GetPropertyValueByName<int> (info.gc_key)) {
            this.SetValue (() => ItemBg.Src, "ach_item_bg");
        } else {
            this.SetValue (() => ItemBg.Src, "ach_item_bg_2");
        }
        // The percent is rounded up, so 1 of 3 gives 33.3, which becomes 34, and 3 of 10 gives 30.
        int v = Mathf.CeilToInt (GameContext.Instance.GetPropertyValueByName<int> (info.gc_key) * 100f / info.gc_value);

        this.SetValue (() => ItemValue, v);
        // The value label is shown only while the achievement is still pending.
        if (info.gc_value > GameContext.Instance.GetPropertyValueByName<int> (info.gc_key)) {
            ItemValueLabel.Activate (false);
        } else {
            ItemValueLabel.Deactivate (false);
        }
    }
}
