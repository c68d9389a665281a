// Stand-in for the LeanTween tweening library's LeanTweenType (easing curves and loop kinds).
public enum LeanTweenType
{
	linear,
	easeOutExpo,
	easeOutBounce,
	once,
	clamp,
	pingPong
}
