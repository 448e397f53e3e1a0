// Stand-in for NGUI 3.7 (AnimationOrTween): the direction and enable/disable conditions of ActiveAnimation.
namespace AnimationOrTween
{
	public enum Direction { Reverse = -1, Forward = 1 }
	public enum EnableCondition { DoNothing = 0, EnableThenPlay }
	public enum DisableCondition { DisableAfterReverse = -1 }
}
