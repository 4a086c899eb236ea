namespace AnimationOrTween
{
	/// <summary>
	/// Animation or tween event notification options.
	/// </summary>

	public enum DisableCondition
	{
		/// <summary>
		/// Values are signed: negative means after the reverse pass, positive after the forward
		/// pass, zero never.
		/// </summary>
		DisableAfterReverse = -1,
		DoNotDisable = 0,
		DisableAfterForward = 1,
	}
}
