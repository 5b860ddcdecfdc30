using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace fennoren.scheduler.common
{
    /// <summary>
    /// When and how often a scheduled job runs. StartTime is the time of day of the first run;
    /// RepeatInterval is in hours (0: one run); Repeats is the number of extra runs (-1: forever).
    /// </summary>
    public class JobConfiguration : INotifyPropertyChanged
    {
        private TimeSpan _startTime = TimeSpan.Zero;
        private int _repeatInterval;
        private int _repeats;
        private bool _autoExecute;

        public TimeSpan StartTime
        {
            get => _startTime;
            set
            {
                if (value.Equals(_startTime)) return;
                _startTime = value;
                OnPropertyChanged();
            }
        }

        public int RepeatInterval
        {
            get => _repeatInterval;
            set
            {
                if (value == _repeatInterval) return;
                _repeatInterval = value;
                OnPropertyChanged();
            }
        }

        public int Repeats
        {
            get => _repeats;
            set
            {
                if (value == _repeats) return;
                _repeats = value;
                OnPropertyChanged();
            }
        }

        public bool AutoExecute
        {
            get => _autoExecute;
            set
            {
                if (value == _autoExecute) return;
                _autoExecute = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
