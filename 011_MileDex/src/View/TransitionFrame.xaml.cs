using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Navigation;

namespace MileDex.View
{
    public partial class TransitionFrame : Frame
    {
        public static readonly DependencyProperty TransitionTypeProperty = DependencyProperty.Register(
            "TransitionType",
            typeof(TransitionType),
            typeof(TransitionFrame),
            new PropertyMetadata(TransitionType.SlideAndFade)
        );

        /// <summary>
        /// Holds the navigation cancelled while the out animation plays, so it can be replayed once
        /// the animation completes.
        /// </summary>
        private NavigatingCancelEventArgs _navigationArgs;

        /// <summary>
        /// Set just before the cancelled navigation is replayed, so the Navigating event it raises
        /// is not cancelled a second time.
        /// </summary>
        private bool _preventAnimation;

        public TransitionFrame()
        {
            // Remove the default Frame navigation controls
            NavigationUIVisibility = NavigationUIVisibility.Hidden;

            // Capture the Navigating event which occurs when the user navigates to new content
            Navigating += OnNavigating;

            InitializeComponent();
        }

        public TransitionType TransitionType
        {
            get { return (TransitionType)GetValue(TransitionTypeProperty); }
            set { SetValue(TransitionTypeProperty, value); }
        }

        private void OnNavigating(object sender, NavigatingCancelEventArgs navigatingCancelEventArgs)
        {
            // If there is no out animation then just return
            if (TransitionType == TransitionType.None)
                return;

            // If content is already loaded into the frame then play the out animation
            // and cancel the navigation so we can complete the animation. If we didn't
            // cancel it would be too late to show the animation.
            if (Content != null && !_preventAnimation)
            {
                // Capture the navigation args
                _navigationArgs = navigatingCancelEventArgs;

                // Get the animation
                var animation = Resources[string.Format("{0}Out", TransitionType)] as Storyboard;

                // No animation found then just return
                if (animation == null)
                    return;

                // There is an animation so cancel the navigation then attach a
                // listener to the clones animations complete event. When that
                // completes we will resume the navigation to the newly loaded content
                navigatingCancelEventArgs.Cancel = true;

                // Clone the storyboard and hook up the completed event.
                var animationClone = animation.Clone();
                animationClone.Completed += HideControlCompleted;

                // A fresh clone is used for each play, so Completed handlers never build up on the
                // shared resource storyboard.
                BeginStoryboard(animationClone);
            }

            // Cleared on every pass, including the replayed one, so only the navigation right
            // after a replay skips the out animation.
            _preventAnimation = false;
        }

        private void HideControlCompleted(object sender, System.EventArgs e)
        {
            if (TransitionType == TransitionType.None)
                return;

            // Navigate to the set page
            _preventAnimation = true;

            // Replays the cancelled request in its original mode. A New navigation has either a
            // Uri or a content object.
            switch (_navigationArgs.NavigationMode)
            {
                case NavigationMode.New:
                    if (_navigationArgs.Uri == null)
                        Navigate(_navigationArgs.Content);
                    else
                        Navigate(_navigationArgs.Uri);
                    break;

                case NavigationMode.Back:
                    GoBack();
                    break;

                case NavigationMode.Forward:
                    GoForward();
                    break;

                case NavigationMode.Refresh:
                    Refresh();
                    break;
            }

            // Get the animation
            var animation = Resources[string.Format("{0}In", TransitionType)] as Storyboard;

            // No animation found then just return
            if (animation == null)
                return;

            // Clone the storyboard and start it
            BeginStoryboard(animation.Clone());
        }
    }
}
