/*
 * Frame that animates page changes by intercepting each navigation, playing an outgoing
 * storyboard, then replaying the same navigation and playing an incoming storyboard. OnNavigating
 * cancels the request, keeps it in _navigationArgs and starts the "Out" animation; when that
 * completes, HideControlCompleted sets _preventAnimation and repeats the request by its mode. The
 * repeated navigation passes through OnNavigating untouched because of that flag, which is then
 * cleared so the next user navigation animates again. Storyboards are looked up in the frame's
 * resources by the transition type's name plus "Out" or "In".
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Navigation;

namespace fennoren.sydavia.common.ui.View
{
    /// <summary>
    ///     Interaction logic for TransitionFrame.xaml
    /// </summary>
    public partial class TransitionFrame : Frame
    {
        public TransitionFrame()
        {
            this.NavigationUIVisibility = NavigationUIVisibility.Hidden;
            this.Navigating += this.OnNavigating;
            this.InitializeComponent();
        }

        /// <summary>
        /// Resource keys are built from this value's name, so the default SlideAndFade looks up
        /// "SlideAndFadeOut" and "SlideAndFadeIn".
        /// </summary>
        public static readonly DependencyProperty TransitionTypeProperty =
            DependencyProperty.Register(
                "TransitionType",
                typeof(TransitionType),
                typeof(TransitionFrame),
                new PropertyMetadata(TransitionType.SlideAndFade));

        public TransitionType TransitionType
        {
            get { return (TransitionType)this.GetValue(TransitionTypeProperty); }
            set { this.SetValue(TransitionTypeProperty, value); }
        }


        private NavigatingCancelEventArgs _navigationArgs;
        private bool _preventAnimation;

        private void OnNavigating(object sender, NavigatingCancelEventArgs navigatingCancelEventArgs)
        {
            // no transition at all
            if(this.TransitionType == TransitionType.None)
            {
                return;
            }


            // With no content yet, as on the first navigation, there is nothing to hide, so the
            // page loads without an outgoing animation.
            if(this.Content != null && !_preventAnimation)
            {
                this._navigationArgs = navigatingCancelEventArgs;

                // Without an "Out" storyboard the navigation is not cancelled and proceeds with no
                // animation.
                if(!(this.Resources[$"{this.TransitionType}Out"] is Storyboard hideStoryboard))
                {
                    return;
                }

                // Cancelling keeps the old page visible while it animates out; the navigation is
                // repeated later in HideControlCompleted.
                navigatingCancelEventArgs.Cancel = true;
                // The handler goes on a fresh clone, so each navigation gets exactly one Completed
                // callback and handlers never pile up on the shared resource.
                var currentHideStoryboard = hideStoryboard.Clone();
                currentHideStoryboard.Completed += this.HideControlCompleted;

                this.BeginStoryboard(currentHideStoryboard);
            }

            this._preventAnimation = false;
        }

        private void HideControlCompleted(object sender, System.EventArgs e)
        {
            // no transition at all
            if(this.TransitionType == TransitionType.None)
            {
                return;
            }


            // Set before repeating the navigation so the OnNavigating it raises lets it through
            // instead of cancelling it again.
            this._preventAnimation = true;

            switch(this._navigationArgs.NavigationMode)
            {
                case NavigationMode.New:
                    // A navigation to an object has no URI, so its content is passed instead.
                    if(this._navigationArgs.Uri == null)
                    {
                        this.Navigate(this._navigationArgs.Content);
                    }
                    else
                    {
                        this.Navigate(this._navigationArgs.Uri);
                    }

                    break;

                case NavigationMode.Back:
                    this.GoBack();

                    break;

                case NavigationMode.Forward:
                    this.GoForward();

                    break;

                case NavigationMode.Refresh:
                    this.Refresh();

                    break;

                default: break;
            }


            // Without an "In" storyboard the new page simply appears.
            if(!(this.Resources[$"{this.TransitionType}In"] is Storyboard showStoryboard))
            {
                return;
            }

            this.BeginStoryboard(showStoryboard.Clone());
        }
    }
}
