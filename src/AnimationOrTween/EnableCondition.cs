/*
 * Two-valued setting, with zero as DoNothing and one as EnableThenPlay.
 */
namespace AnimationOrTween
{
	public enum EnableCondition
	{
		DoNothing = 0,
		EnableThenPlay = 1,
	}
}
