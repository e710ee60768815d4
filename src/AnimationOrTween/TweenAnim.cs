namespace AnimationOrTween
{
	/// <summary>
	/// Describes what happens when the animation is disabled.
	/// </summary>

	public enum DisableCondition
	{
		/// <summary>
		/// The signs line up with Direction: 1 is Forward and -1 is Reverse.
		/// </summary>
		DoNotDisable = 0,
		DisableAfterForward = 1,
		DisableAfterReverse = -1,
	}

	/// <summary>
	/// Describes what happens to the animation when it is enabled.
	/// </summary>

	public enum EnableCondition
	{
		DoNothing,
		EnableThenPlay,
		IgnoreDisabledState,
	}

	/// <summary>
	/// Direction that the tween will eventually play.
	/// </summary>

	public enum Direction
	{
		Reverse = -1,
		Toggle = 0,
		Forward = 1,
	}
}
