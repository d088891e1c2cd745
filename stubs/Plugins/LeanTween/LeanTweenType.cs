// Stand-in for the LeanTween tweening library: the eases the game uses.
public enum LeanTweenType
{
    linear,
    easeInQuad,
    easeOutQuad,
    easeOutSine,
    easeInBack,
    easeOutBack,
    easeOutExpo,
    easeOutCirc,
    easeInOutBounce
}
