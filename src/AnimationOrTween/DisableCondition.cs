namespace AnimationOrTween
{
	/// <summary>
	/// This setting determines what happens when a tween finishes playing in the forward or reverse direction:
	/// - DoNotDisable: Leave the object as is.
	/// - DisableAfterForward: Disable the object if it's playing in the forward direction.
	/// - DisableAfterReverse: Disable the object if it's playing in reverse.
	/// </summary>
	
	public enum DisableCondition
	{
		/// <summary>
		/// The values match Direction, so the finished direction can be compared with the condition
		/// as a number.
		/// </summary>
		DisableAfterReverse = -1,
		DoNotDisable = 0,
		DisableAfterForward = 1,
	}
}
