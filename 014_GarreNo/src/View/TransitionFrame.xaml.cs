/*
 * Plays an exit storyboard before each navigation, cancels that navigation, and replays it once
 * the storyboard ends, then plays an entry storyboard. Storyboards come from the frame's Resources
 * under the key TransitionType plus "Out" or "In". The cancelled request is stored in
 * _navigationArgs for the replay. _preventAnimation lets the replayed navigation pass through
 * OnNavigating without being cancelled again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Navigation;

namespace GarreNo.View
{
    public partial class TransitionFrame
    {
        public static readonly DependencyProperty TransitionTypeProperty =
            DependencyProperty.Register(nameof(TransitionType), typeof(TransitionType), typeof(TransitionFrame),
                new PropertyMetadata(TransitionType.SlideAndFade));

        /// <summary>
        /// The cancelled navigation request, kept so HideControlCompleted can repeat the same mode
        /// and target.
        /// </summary>
        private NavigatingCancelEventArgs _navigationArgs;
        /// <summary>
        /// Set just before the replayed navigation so OnNavigating lets it through; cleared there
        /// so the next navigation animates again.
        /// </summary>
        private bool _preventAnimation;

        public TransitionFrame()
        {
            Navigating += OnNavigating;
            InitializeComponent();
        }

        public TransitionType TransitionType
        {
            get => (TransitionType)GetValue(TransitionTypeProperty);
            set => SetValue(TransitionTypeProperty, value);
        }

        private void OnNavigating(object sender, NavigatingCancelEventArgs navigatingCancelEventArgs)
        {
            if (TransitionType == TransitionType.None)
            {
                return;
            }

            // The first navigation, with no content yet, is never animated.
            if (Content != null && !_preventAnimation)
            {
                _navigationArgs = navigatingCancelEventArgs;
                // With SlideAndFade this looks up "SlideAndFadeOut"; if no such storyboard exists,
                // the navigation goes ahead without animation.
                if (!(Resources[$"{TransitionType}Out"] is Storyboard story))
                {
                    return;
                }

                navigatingCancelEventArgs.Cancel = true;
                // The Completed handler is attached to a copy, so the shared resource storyboard
                // never accumulates handlers.
                var clonedStory = story.Clone();
                clonedStory.Completed += HideControlCompleted;
                BeginStoryboard(clonedStory);
            }
            _preventAnimation = false;
        }

        private void HideControlCompleted(object sender, EventArgs e)
        {
            if (TransitionType == TransitionType.None)
            {
                return;
            }
            _preventAnimation = true;
            // Repeats the stored request by its mode; New prefers the Uri and falls back to the
            // content object.
            switch (_navigationArgs.NavigationMode)
            {
                case NavigationMode.New:
                    if (_navigationArgs.Uri == null)
                    {
                        Navigate(_navigationArgs.Content);
                    }
                    else
                    {
                        Navigate(_navigationArgs.Uri);
                    }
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
            // The entry storyboard starts right after the replay is issued, whether or not it was
            // found for the exit.
            if (!(Resources[$"{TransitionType}In"] is Storyboard story))
            {
                return;
            }
            BeginStoryboard(story.Clone());
        }
    }
}
