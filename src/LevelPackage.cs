using UnityEngine;
using UReact;

/// <summary>
/// The purchase view Level shows over itself at the level-10 gate when all levels are not
/// unlocked: Buy asks the store for the unlock, which a paid answer applies and closes this view;
/// Close closes it.
/// </summary>
public class LevelPackage : View
{
	public static LevelPackage Current;

	public override void OnViewEnabled()
	{
		Current = this;
	}

	public override void OnViewDisabled()
	{
		Current = null;
	}

	public void Buy()
	{
		SoundManager.Button();
		GameContext.Instance.BuyUnlockAllLevels();
		AndroidJavaManager.Purchase(SKU_ID.unlock_all_levels);
		FlurryLogger.Instance.Dollar_Purchased("Unlock_All_Levels");
	}

	public void Close()
	{
		SoundManager.Button();
		Deactivate();
	}
}
