/*
 * Drives an on-screen gesture trainer as a small state machine over GestureToolStatus. Choosing a
 * gesture through RadioButtonCommand enters Stop, and Go follows once the sensor is still. While
 * in Go, each gesture report yields True or False, and a timer returns that result to Stop.
 * SelectGesture, UpdateMotionStatus, UpdateGestureActivity and two 2000 ms timers all share
 * _gestureToolStatus, _selectedActivity and _sensorInMotion. Every state change goes through
 * UpdateToolStatus and then UpdateAnimationStatus, which set the bound flags, icons, instruction
 * text and visibilities. These are System.Timers timers, so their handlers, and the property
 * changes they make, run on thread-pool threads.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Timers;
using GalaSoft.MvvmLight.CommandWpf;
using MileDex.GestureMonitor;
using MileDex.ViewModel;
using MileDex.Properties;
using Timer = System.Timers.Timer;

namespace MileDex.ViewModel
{
    public class GestureToolInformationViewModel : NavigableViewModel
    {
        /// <summary>
        /// Each value except None is set from the matching radio button parameter string in
        /// SelectGesture.
        /// </summary>
        private enum Activity
        {
            None,
            Horizontal,
            Vertical,
            Circle,
            Cancel,
            Retake
        }

        #region private members
        /// <summary>
        /// Started by every gesture report. Its first Elapsed after that moves a True or False
        /// result back to Stop, so a result stays on screen for about 2000 ms.
        /// </summary>
        private readonly Timer _detectedGestureTimer = new Timer(2000);
        /// <summary>
        /// Started by SelectGesture only when the sensor is not moving. After 2000 ms it moves a
        /// selected gesture from Stop to Go.
        /// </summary>
        private readonly Timer _pauseTimer = new Timer(2000);
        private GestureToolStatus _gestureToolStatus;
        /// <summary>
        /// Result icons for ActivityStatus: the question icon before a result, and the true or
        /// false icon after one.
        /// </summary>
        public Uri TrueIcon = new Uri("../Icon/true.ico", UriKind.Relative);
        public Uri FalseIcon = new Uri("../Icon/false.ico", UriKind.Relative);
        public Uri QuestionIcon = new Uri("../Icon/question.ico", UriKind.Relative);
        /// <summary>
        /// Still images placed in ImagePath for the selected gesture; BlankPause is used while no
        /// gesture is selected.
        /// </summary>
        public Uri HorizontalPause = new Uri("../Images/horizontal_pause.png", UriKind.Relative);
        public Uri VerticalPause = new Uri("../Images/vertical_pause.png", UriKind.Relative);
        public Uri CirclePause = new Uri("../Images/circle_pause.png", UriKind.Relative);
        public Uri CancelPause = new Uri("../Images/cancel_pause.png", UriKind.Relative);
        public Uri RetakePause = new Uri("../Images/retake_pause.png", UriKind.Relative);
        public Uri BlankPause = new Uri("../Images/blank_pause.png", UriKind.Relative);
        /// <summary>
        /// Animations placed in AnimationImagePath for the selected gesture. They are seen only
        /// while AnimatedImageVisibility is Visible, which happens in Go.
        /// </summary>
        public Uri HorizontalAnimation = new Uri("../Images/horizontal.gif", UriKind.Relative);
        public Uri VerticalAnimation = new Uri("../Images/vertical.gif", UriKind.Relative);
        public Uri CircleAnimation = new Uri("../Images/circle.gif", UriKind.Relative);
        public Uri CancelAnimation = new Uri("../Images/cancel.gif", UriKind.Relative);
        public Uri RetakeAnimation = new Uri("../Images/retake.gif", UriKind.Relative);
        #endregion private members

        public ICommand RadioButtonCommand { get; set; }

        /// <summary>
        /// Each icon getter builds a new relative Uri on every read.
        /// </summary>
        public Uri HorizontalGestureIcon
        {
            get { return new Uri("../Icon/horizontal.ico", UriKind.Relative); }
        }

        public Uri VerticalGestureIcon
        {
            get { return new Uri("../Icon/vertical.ico", UriKind.Relative); }
        }

        public Uri CircleGestureIcon
        {
            get { return new Uri("../Icon/circle.ico", UriKind.Relative); }
        }

        public Uri CancelGestureIcon
        {
            get { return new Uri("../Icon/cancel.ico", UriKind.Relative); }
        }

        public Uri RetakeGestureIcon
        {
            get { return new Uri("../Icon/retake.ico", UriKind.Relative); }
        }

        public Uri PauseIcon
        {
            get { return new Uri("../Icon/pause.ico", UriKind.Relative); }
        }

        public Uri GoIcon
        {
            get { return new Uri("../Icon/go.ico", UriKind.Relative); }
        }

        public Uri BlankAnimation
        {
            get { return new Uri("../Images/blank.gif", UriKind.Relative); }
        }
        
        private Uri _animationImagePath;
        public Uri AnimationImagePath
        {
            get
            {
                return _animationImagePath;
            }
            set
            {
                base.Set<Uri>(ref _animationImagePath,
                    value, false, "AnimationImagePath");
            }
        }

        /// <summary>
        /// Hidden until the first Go; only the Go state makes it Visible.
        /// </summary>
        private Visibility _animatedImageVisibility = Visibility.Hidden;
        public Visibility AnimatedImageVisibility
        {
            get
            {
                return _animatedImageVisibility;
            }
            set
            {
                base.Set<Visibility>(ref _animatedImageVisibility,
                    value, false, "AnimatedImageVisibility");
            }
        }

        private Uri _imagePath;
        public Uri ImagePath
        {
            get
            {
                return _imagePath;
            }
            set
            {
                base.Set<Uri>(ref _imagePath, value, 
                    false, "ImagePath");
            }
        }

        private Visibility _imageVisibility = Visibility.Hidden;
        public Visibility ImageVisibility
        {
            get
            {
                return _imageVisibility;
            }
            set
            {
                base.Set<Visibility>(ref _imageVisibility,
                    value, false, "ImageVisibility");
            }
        }

        /// <summary>
        /// Stays None until SelectGesture gets a known parameter. It decides which reported name
        /// counts as correct, and while it is None the timers and motion updates never enter Go.
        /// </summary>
        Activity _selectedActivity;
        private Uri _activityStatus;
        public Uri ActivityStatus
        {
            get
            {
                return _activityStatus;
            }
            set
            {
                base.Set<Uri>(ref _activityStatus, value, false, "ActivityStatus");
            }
        }

        private bool _horizontalChecked;
        public bool HorizontalChecked
        {
            get
            {
                return _horizontalChecked;
            }
            set
            {
                base.Set<bool>(ref _horizontalChecked, value, false, "HorizontalChecked");
            }
        }

        private bool _verticalChecked;
        public bool VerticalChecked
        {
            get
            {
                return _verticalChecked;
            }
            set
            {
                base.Set<bool>(ref _verticalChecked, value, false, "VerticalChecked");
            }
        }

        private bool _circleChecked;
        public bool CircleChecked
        {
            get
            {
                return _circleChecked;
            }
            set
            {
                base.Set<bool>(ref _circleChecked, value, false, "CircleChecked");
            }
        }

        private bool _cancelChecked;
        public bool CancelChecked
        {
            get
            {
                return _cancelChecked;
            }
            set
            {
                base.Set<bool>(ref _cancelChecked, value, false, "CancelChecked");
            }
        }

        private bool _retakeChecked;
        public bool RetakeChecked
        {
            get
            {
                return _retakeChecked;
            }
            set
            {
                base.Set<bool>(ref _retakeChecked, value, false, "RetakeChecked");
            }
        }

        private bool _pauseChecked;
        public bool PauseChecked
        {
            get
            {
                return _pauseChecked;
            }
            set
            {
                base.Set<bool>(ref _pauseChecked, value, false, "PauseChecked");
            }
        }

        private bool _goChecked;
        public bool GoChecked
        {
            get
            {
                return _goChecked;
            }
            set
            {
                base.Set<bool>(ref _goChecked, value, false, "GoChecked");
            }
        }
        /// <summary>
        /// True only in the True and False states, when a result is shown.
        /// </summary>
        private bool _activityChecked;
        public bool ActivityChecked
        {
            get
            {
                return _activityChecked;
            }
            set
            {
                base.Set<bool>(ref _activityChecked, value, false, "ActivityChecked");
            }
        }

        /// <summary>
        /// Holds the instruction text. Stop puts the hold-sensor text here, and a result puts the
        /// correct or wrong text.
        /// </summary>
        private string _workFlowInstruction = Resources.SelectGestureIconInstruction;

        public string WorkFlowInstruction
        {
            get
            {
                return _workFlowInstruction;
            }
            set
            {
                base.Set<string>(ref _workFlowInstruction, value, false, "WorkFlowInstruction");
            }
        }

        private Visibility _workFlowInstructionVisubility;

        public Visibility WorkFlowInstructionVisubility
        {
            get
            {
                return _workFlowInstructionVisubility;
            }
            set
            {
                base.Set<Visibility>(ref _workFlowInstructionVisubility,
                    value, false, "WorkFlowInstructionVisubility");
            }
        }

        /// <summary>
        /// Set true only in the True and False states, and false in Stop and Go.
        /// </summary>
        private bool _workFlowInstructionUpdate;

        public bool WorkFlowInstructionUpdate
        {
            get
            {
                return _workFlowInstructionUpdate;
            }
            set
            {
                base.Set<bool>(ref _workFlowInstructionUpdate,
                    value, false, "WorkFlowInstructionUpdate");
            }
        }

        /// <summary>
        /// Transparent until the first result. True sets it to GreenYellow and False to Orange, and
        /// Stop and Go leave the last color in place.
        /// </summary>
        private Brush _workFlowInstructionColor = Brushes.Transparent;

        public Brush WorkFlowInstructionColor
        {
            get
            {
                return _workFlowInstructionColor;
            }
            set
            {
                base.Set<Brush>(ref _workFlowInstructionColor,
                    value, false, "WorkFlowInstructionColor");
            }
        }

        public GestureToolInformationViewModel()
        {
            // Reset runs before the command exists, so the view starts with blank images, the
            // question icon, no selection and status None.
            Reset();

            // Disabled when the parameter is null, because SelectGesture calls ToString on it.
            RadioButtonCommand  = new RelayCommand<Object>(SelectGesture, CanSelectGesture);
        }

        /// <summary>
        /// Returns the view to its starting state and subscribes the timer handlers; it does not
        /// stop timers that are already running. Status None is not Stop, so motion updates and
        /// timers leave it alone until SelectGesture runs.
        /// </summary>
        public void Reset()
        {
            ImagePath = BlankPause;
            AnimationImagePath = BlankAnimation;
            ActivityStatus = QuestionIcon;
            _selectedActivity = Activity.None;

            _pauseTimer.Elapsed += new ElapsedEventHandler(OnPausedTimedEvent);

            _detectedGestureTimer.Elapsed += new ElapsedEventHandler(OnTimedEvent);

            _gestureToolStatus = GestureToolStatus.None;

            GoChecked = false;
            ActivityChecked = false;
            PauseChecked = false;

            HorizontalChecked = VerticalChecked = CircleChecked = false;
            CancelChecked = RetakeChecked = false;

            WorkFlowInstruction = Resources.SelectGestureIconInstruction;
            WorkFlowInstructionVisubility = Visibility.Visible;
        }

        private void OnTimedEvent(object source, ElapsedEventArgs e)
        {
            // Stopping inside the handler makes each Start yield one Elapsed. Only True or False
            // fall back to Stop; if the user has already picked a gesture again, the state is Stop
            // or Go and is left as it is.
            _detectedGestureTimer.Stop();
            if(_gestureToolStatus == GestureToolStatus.True ||
                _gestureToolStatus == GestureToolStatus.False)
            {
                UpdateToolStatus(GestureToolStatus.Stop);
                UpdateAnimationStatus(GestureToolStatus.Stop);
            }
        }

        private void OnPausedTimedEvent(object source, ElapsedEventArgs e)
        {
            // Acts only if a gesture is still selected and the sensor is still. If the sensor
            // moved in the meantime, Go waits for UpdateMotionStatus to report it still.
            _pauseTimer.Stop();
            if(_selectedActivity != Activity.None && !_sensorInMotion)
            {
                UpdateToolStatus(GestureToolStatus.Go);
                UpdateAnimationStatus(GestureToolStatus.Go);
            }
        }

        public void UpdateGestureActivity(string activityName)
        {
            // Started on every report, including those outside Go, which the check below then
            // ignores.
            _detectedGestureTimer.Start();
            if(_gestureToolStatus == GestureToolStatus.Go)
            {
                // Matching is a case-sensitive substring test on the reported name, so a null name
                // throws here while in Go. For example, with Vertical selected, a name containing
                // vertical gives True, and a name containing only horizontal gives False.
                if((_selectedActivity == Activity.Horizontal && activityName.Contains("horizontal")) ||
                    (_selectedActivity == Activity.Vertical && activityName.Contains("vertical")) ||
                    (_selectedActivity == Activity.Circle && activityName.Contains("full mouth")) ||
                    (_selectedActivity == Activity.Cancel && activityName.Contains("cancel")) ||
                    (_selectedActivity == Activity.Retake && activityName.Contains("previousseriesframe")))
                {
                    UpdateToolStatus(GestureToolStatus.True);
                    UpdateAnimationStatus(GestureToolStatus.True);
                }
                else
                {
                    UpdateToolStatus(GestureToolStatus.False);
                    UpdateAnimationStatus(GestureToolStatus.False);
                }
            }
        }

        bool _sensorInMotion;
        /// <summary>
        /// This stored flag is also read by the pause timer and SelectGesture. When the sensor
        /// stops during Stop with a gesture selected, Go starts at once without waiting for the
        /// pause timer.
        /// </summary>
        public void UpdateMotionStatus(bool sensorInMotion)
        {
          _sensorInMotion = sensorInMotion;
            // This is also the path back to Go after a result. The detected-gesture timer returns
            // True or False to Stop without starting the pause timer, so the next still report
            // resumes Go.
            if(!sensorInMotion &&
                _gestureToolStatus == GestureToolStatus.Stop &&
                _selectedActivity != Activity.None)
            {
                UpdateToolStatus(GestureToolStatus.Go);
                UpdateAnimationStatus(GestureToolStatus.Go);
            }
        }

        private void UpdateToolStatus(GestureToolStatus status)
        {
            // The three state flags are cleared first, so afterwards exactly one of PauseChecked,
            // GoChecked or ActivityChecked is true, or none for a status outside these cases.
            _gestureToolStatus = status;
            GoChecked = false;
            ActivityChecked = false;
            PauseChecked = false;

            switch (status)
            {
                // Stop resets the result icon to the question mark. Go keeps the existing
                // instruction text and icon, and only hides the instruction and shows the
                // animation.
                case GestureToolStatus.Stop:
                    PauseChecked = true;
                    ActivityStatus = QuestionIcon;
                    WorkFlowInstructionUpdate = false;
                    WorkFlowInstruction = Resources.HoldSensorInstruction;
                    WorkFlowInstructionVisubility = Visibility.Visible;
                    AnimatedImageVisibility = Visibility.Hidden;
                    break;
                case GestureToolStatus.Go:
                    GoChecked = true;
                    WorkFlowInstructionUpdate = false;
                    WorkFlowInstructionVisubility = Visibility.Hidden;
                    AnimatedImageVisibility = Visibility.Visible;
                    break;
                case GestureToolStatus.True:
                    ActivityChecked = true;
                    ActivityStatus = TrueIcon;
                    WorkFlowInstructionUpdate = true;
                    WorkFlowInstructionColor = Brushes.GreenYellow;
                    WorkFlowInstruction = Resources.CorrectGestureInstruction;
                    WorkFlowInstructionVisubility = Visibility.Visible;
                    AnimatedImageVisibility = Visibility.Hidden;
                    break;
                case GestureToolStatus.False:
                    ActivityChecked = true;
                    ActivityStatus = FalseIcon;
                    WorkFlowInstructionUpdate = true;
                    WorkFlowInstructionColor = Brushes.Orange;
                    WorkFlowInstruction = Resources.WrongGestureInstruction;
                    WorkFlowInstructionVisubility = Visibility.Visible;
                    AnimatedImageVisibility = Visibility.Hidden;
                    break;
            }
        }

        private void UpdateAnimationStatus(GestureToolStatus status)
        {
            // Sets only the two visibilities: the animation shows in Go, and the instruction shows
            // in every other listed state, matching what UpdateToolStatus set for the same status.
            switch (status)
            {
                case GestureToolStatus.Stop:
                    WorkFlowInstructionVisubility = Visibility.Visible;
                    AnimatedImageVisibility = Visibility.Hidden;
                    break;
                case GestureToolStatus.Go:
                    WorkFlowInstructionVisubility = Visibility.Hidden;
                    AnimatedImageVisibility = Visibility.Visible;
                    break;
                case GestureToolStatus.True:
                    WorkFlowInstructionVisubility = Visibility.Visible;
                    AnimatedImageVisibility = Visibility.Hidden;
                    break;
                case GestureToolStatus.False:
                    WorkFlowInstructionVisubility = Visibility.Visible;
                    AnimatedImageVisibility = Visibility.Hidden;
                    break;
            }
        }

        private bool CanSelectGesture(object parameter)
        {
            if (parameter != null)
                return true;
            else
                return false;
        }

        private void SelectGesture(object parameter)
        {
            // The selection is cleared and the state forced to Stop before the new gesture is
            // read, so choosing again mid-attempt discards any Go or result.
            _selectedActivity = Activity.None;
            HorizontalChecked = VerticalChecked = CircleChecked = false;
            CancelChecked = RetakeChecked = false;

            UpdateToolStatus(GestureToolStatus.Stop);
            UpdateAnimationStatus(GestureToolStatus.Stop);

            // The pause timer starts before _selectedActivity is set below, but its handler runs
            // 2000 ms later and sees the new selection. With the sensor moving, Go instead waits
            // for UpdateMotionStatus(false).
            if (!_sensorInMotion)
                _pauseTimer.Start();

            // An unrecognized string leaves no gesture selected and keeps the previous ImagePath
            // and AnimationImagePath. The pause timer then finds Activity.None and does nothing.
            switch (parameter.ToString())
            {
                case "Horizontal":
                    HorizontalChecked = true;
                    ImagePath = HorizontalPause;
                    AnimationImagePath = HorizontalAnimation;
                    _selectedActivity = Activity.Horizontal;
                    break;

                case "Vertical":
                    VerticalChecked = true;
                    ImagePath = VerticalPause;
                    AnimationImagePath = VerticalAnimation;
                    _selectedActivity = Activity.Vertical;
                    break;

                case "Circle":
                    CircleChecked = true;
                    ImagePath = CirclePause;
                    AnimationImagePath = CircleAnimation;
                    _selectedActivity = Activity.Circle;
                    break;

                case "Cancel":
                    CancelChecked = true;
                    ImagePath = CancelPause;
                    AnimationImagePath = CancelAnimation;
                    _selectedActivity = Activity.Cancel;
                    break;

                case "Retake":
                    RetakeChecked = true;
                    ImagePath = RetakePause;
                    AnimationImagePath = RetakeAnimation;
                    _selectedActivity = Activity.Retake;
                    break;
            }
        }
    }
}
