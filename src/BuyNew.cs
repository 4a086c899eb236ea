/*
 * A button view that takes its scale curve from the shared curve manager when one exists. It opens
 * the new-cube screen if the player has at least 100 gold, and the shop otherwise.
 */
using UnityEngine;
using UReact;
using UReact.Views;

public class BuyNew : View
{
    public ViewAction Click;

    public override void Initialize ()
    {
        // The curve is set before base.Initialize, presumably so the base setup picks it up.
        if (UIAnimCurveManager.Instance) {
            ScaleAnimCurve = UIAnimCurveManager.Instance.BuyNewAnimCurve;
        }
        base.Initialize ();
    }

    public override void OnViewEnabled ()
    {
    }

    public void GoNewcube ()
    {
        SoundManager.Button ();
        if (MoneyModel.Instance.Golds < 100) {
            ViewSwitcher.GetSwitcher ("VSwitcher").SwitchTo ("Shop", true, true);
            return;
        }
        ViewSwitcher.GetSwitcher ("VSwitcher").SwitchTo ("Newcube", true, true);
    }
}
