/*
 * Names view transition effects; Fade, not None, is the zero default.
 */
namespace MileDex.View
{
    public enum TransitionType
    {
        Fade, FadeInOut, Slide, SlideAndFade, Grow, GrowAndFade, Flip, FlipAndFade, Spin, SpinAndFade, None
    }
}
