/*
 * Lists the animated transition kinds, plus None for no transition.
 */
namespace fennoren.sydavia.common.ui.View
{
    public enum TransitionType
    {
        Fade,
        FadeInOut,
        Slide,
        SlideAndFade,
        Grow,
        GrowAndFade,
        Flip,
        FlipAndFade,
        Spin,
        SpinAndFade,
        None
    }
}
