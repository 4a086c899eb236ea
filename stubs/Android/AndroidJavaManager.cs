// Stands in for the game's Android bridge (AndroidJavaManager): the ad network, Google Play billing,
// the app store links and the toast messages of the phone build. None of them is rebuilt: no ad is
// ever ready, feature views and ads do nothing, the store and toast calls print a line.
using System;

public static class AndroidJavaManager
{
	/// <summary>
	/// The billing service is not rebuilt: the stand-in answers every purchase unpaid. Only a test
	/// sets this to true, to make its own purchase answer paid.
	/// </summary>
	public static bool AnswerPaid;

	/// <summary>The billing answer (sku, paid), sent synchronously from Purchase.</summary>
	public static event Action<string, bool> PurchaseAnswered;

	public static void Purchase(string sku)
	{
		Console.WriteLine("[billing] " + sku + (AnswerPaid ? " paid" : " unpaid"));
		if (PurchaseAnswered != null)
			PurchaseAnswered(sku, AnswerPaid);
	}

	public static void Rate()
	{
		Console.WriteLine("[store] rate");
	}

	public static void MoreGames()
	{
		Console.WriteLine("[store] more games");
	}

	public static void ShowMsg(string msg)
	{
		Console.WriteLine("[toast] " + msg);
	}

	public static bool IsFullScreenSmallIsReady()
	{
		return false;
	}

	public static void ShowFullScreenSmall() { }
	public static void ShowFullScreenSmallExit() { }
	public static void CloseFullScreenSmallExit() { }
	public static void ShowFeatureView() { }
	public static void CloseFeatureView() { }
}
