/*
 * Shop view that sells a double-income upgrade and six gold packs. Initialize copies each pack's
 * gold count and dollar price from the stored Currency data into the public fields. OnViewEnabled
 * shows the upgrade as owned or buyable from GameContext.Instance.DoubleIncome, and the static
 * Current refers to this view only between enable and disable. Each Buy method plays the button
 * sound, updates GameContext, starts the platform purchase for its SKU and logs a dollar label, in
 * that order.
 */
using UnityEngine;
using UReact;

[RequireComponent(typeof(ViewBinding))]
public class Shop : View
{
    public static Shop Current;
    public ShowMoney SM;
    public string DoubleBoxContent = "Double Income \n In Game";

    public Image Item1Btn;
    public Image Item1Ok;
    public Image ItemBg1;

    public int Golds_1_Num = 100;
    public int Golds_2_Num = 100;
    public int Golds_3_Num = 100;
    public int Golds_4_Num = 100;
    public int Golds_5_Num = 100;
    public int Golds_6_Num = 100;

    public float Golds_Double = 2.99f;
    public float Golds_1 = 2.99f;
    public float Golds_2 = 2.99f;
    public float Golds_3 = 2.99f;
    public float Golds_4 = 2.99f;
    public float Golds_5 = 2.99f;
    public float Golds_6 = 2.99f;

    public override void Initialize()
    {
        base.Initialize();

        for (int i = 0; i < 6; i++)
        {
            // Fields are found by name, so i = 0 writes Infos[0].count into Golds_1_Num and
            // Infos[0].price_dollars into Golds_1. Renaming a field makes GetField return null and
            // SetValue throw, and Infos needs at least six entries. Golds_Double is never written
            // here and keeps its inspector value.
            GetType().GetField("Golds_" + (i + 1) + "_Num").SetValue(this, StaticStore<Currency>.Load().Infos[i].count);
            GetType().GetField("Golds_" + (i + 1)).SetValue(this, StaticStore<Currency>.Load().Infos[i].price_dollars);
        }
    }

    public override void OnViewEnabled()
    {
        if (GameContext.Instance.DoubleIncome)
        {
            Item1Btn.Deactivate(false);
            Item1Ok.Activate(false);
            SetValue(() => ItemBg1.Src, "ach_item_bg_2");
        }
        else
        {
            Item1Btn.Activate(false);
            Item1Ok.Deactivate(false);
            SetValue(() => ItemBg1.Src, "ach_item_bg");
        }

        Current = this;
        AndroidJavaManager.CloseFeatureView();
    }

    public override void OnViewDisabled()
    {
        Current = null;
    }

    public void BuyDouble()
    {
        SoundManager.Button();
        GameContext.Instance.BuyDouble();
        AndroidJavaManager.Purchase(SKU_ID.double2_99);
        FlurryLogger.Instance.Dollar_Purchased("Double_2.99");
    }

    /// <summary>
    /// Applies the same owned-state visuals as the DoubleIncome branch of OnViewEnabled, without
    /// reading GameContext.
    /// </summary>
    public void BuyDoubleCallback()
    {
        Item1Btn.Deactivate(false);
        Item1Ok.Activate(false);
        SetValue(() => ItemBg1.Src, "ach_item_bg_2");
    }

    /// <summary>
    /// Pack n passes Golds_n_Num as the amount to GameContext. The SKU and log label are fixed per
    /// method and are not taken from the Golds_n price fields.
    /// </summary>
    public void Buy1()
    {
        SoundManager.Button();
        GameContext.Instance.BuyGolds(Golds_1_Num);
        AndroidJavaManager.Purchase(SKU_ID.golds1_99);
        FlurryLogger.Instance.Dollar_Purchased("Golds_1.99");
    }

    public void Buy2()
    {
        SoundManager.Button();
        GameContext.Instance.BuyGolds(Golds_2_Num);
        AndroidJavaManager.Purchase(SKU_ID.golds4_99);
        FlurryLogger.Instance.Dollar_Purchased("Golds_4.99");
    }

    public void Buy3()
    {
        SoundManager.Button();
        GameContext.Instance.BuyGolds(Golds_3_Num);
        AndroidJavaManager.Purchase(SKU_ID.golds9_99);
        FlurryLogger.Instance.Dollar_Purchased("Golds_9.99");
    }

    public void Buy4()
    {
        SoundManager.Button();
        GameContext.Instance.BuyGolds(Golds_4_Num);
        AndroidJavaManager.Purchase(SKU_ID.golds19_99);
        FlurryLogger.Instance.Dollar_Purchased("Golds_19.99");
    }

    public void Buy5()
    {
        SoundManager.Button();
        GameContext.Instance.BuyGolds(Golds_5_Num);
        AndroidJavaManager.Purchase(SKU_ID.golds49_99);
        FlurryLogger.Instance.Dollar_Purchased("Golds_49.99");
    }

    public void Buy6()
    {
        SoundManager.Button();
        GameContext.Instance.BuyGolds(Golds_6_Num);
        AndroidJavaManager.Purchase(SKU_ID.golds99_99);
        FlurryLogger.Instance.Dollar_Purchased("Golds_99.99");
    }

    public void Back()
    {
        // When the previous view is Newcube, goes back two views so that view is skipped;
        // otherwise goes back one.
        if (ViewSwitcher.GetSwitcher("VSwitcher").PrevViewId == "Newcube")
			ViewSwitcher.GetSwitcher("VSwitcher").SwitchToPrevPrev();
		else
			ViewSwitcher.GetSwitcher("VSwitcher").SwitchToPrev();
		SoundManager.Button();
    }
}
