/*
 * Gold counter view that copies MoneyModel.Instance.Golds into Count and both labels on initialize
 * and on every enable. It opens the Shop view when tapped, except while touch is stopped or the
 * tutorial runs, and Icon switches between the doubled and the plain gold sprite.
 */
using UnityEngine;
using UReact;

public class ShowMoney : View
{
    public static ShowMoney Current;
    public int Count = 80;
    public Label CountLabel;
    public UReact.ViewAction Click;
    public string Icon;

    public override void Initialize()
    {
        base.Initialize();
        UpdateCount();
    }

    public override void OnViewEnabled()
    {
        Current = this;
        UpdateCount();
    }

    public void GoStore()
    {
        if (GameContext.Instance.IsStopTouchInGame)
            return;

		if (GameContext.Instance.IsTut)
			return;

        SoundManager.Button();
        ViewSwitcher.GetSwitcher("VSwitcher").SwitchTo("Shop", true, true);
    }

    public void UpdateCount()
    {
        // A negative balance is clamped to zero and persisted before display, so the labels show
        // zero rather than a negative count.
        if (MoneyModel.Instance.Golds<0)
		{
			MoneyModel.Instance.Golds = 0;
			MoneyModel.Instance.Save();
			PlayerPrefs.Save();
		}
        SetValue(() => Count, MoneyModel.Instance.Golds);
        CountLabel.Text = MoneyModel.Instance.Golds.ToString();
		CountLabel.GetComponent<UILabel>().text = CountLabel.Text;
    }

    public void Double()
    {
        // The doubled icon needs an existing CubeManager that is playing, touch not stopped and
        // DoubleIncome owned; if any check fails, the plain icon is shown.
        if (CubeManager.Instance && CubeManager.Instance.IsPlaying && !GameContext.Instance.IsStopTouchInGame && GameContext.Instance.DoubleIncome)
            SetValue(() => Icon, "shop_gold_2");
        else
            SetValue(() => Icon, "_public_gold");
    }

    public void Single()
    {
        SetValue(() => Icon, "_public_gold");
    }
}
