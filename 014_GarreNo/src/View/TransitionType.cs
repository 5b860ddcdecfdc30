/*
 * Lists the animation styles for switching views, with None meaning no transition.
 */
namespace GarreNo.View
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
