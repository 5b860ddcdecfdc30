/*
 * Holds a job's scheduling settings as observable properties: start time, retry count, repeat
 * interval, repeat count and an auto-execute flag. Each setter stores a new value and raises
 * PropertyChanged with its own property name, but does nothing if the value is unchanged. Three
 * static factories preset the start time, interval and repeat count. Equality and hashing compare
 * all five settings by value.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using fennoren.connect.jobs.Properties;

namespace fennoren.connect.jobs
{
    public class JobConfiguration : INotifyPropertyChanged
    {
        private TimeSpan _startTime = TimeSpan.Zero;
        private int _numberOfRetries;
        private int _repeatInterval = 0;
        private int _repeats;
        private bool _autoExecute;

        public TimeSpan StartTime
        {
            get => _startTime;
            set
            {
                // An unchanged value returns early so listeners get no event; every setter below
                // follows this pattern, and OnPropertyChanged takes the property name from the
                // calling setter.
                if (value.Equals(_startTime)) return;
                _startTime = value;
                OnPropertyChanged();
            }
        }

        public int NumberOfRetries
        {
            get => _numberOfRetries;
            set
            {
                if (value == _numberOfRetries) return;
                _numberOfRetries = value;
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

        /// <summary>
        /// The hour is not range checked: DailyFromHour(6) starts at 06:00:00, while 25 gives a
        /// StartTime of one day and one hour; Repeats is -1 here but 0 in the other two factories.
        /// </summary>
        public static JobConfiguration DailyFromHour(int startHour)
        {
            return new JobConfiguration
            {
                RepeatInterval = 24,
                StartTime = TimeSpan.FromHours(startHour),
                Repeats = -1
            };
        }

        public static JobConfiguration RunInX(TimeSpan delay)
        {
            return new JobConfiguration
            {
                RepeatInterval = 0,
                StartTime = delay,
                Repeats = 0
            };
        }

        /// <summary>
        /// The result equals RunInX(TimeSpan.Zero), because both set the same five values.
        /// </summary>
        public static JobConfiguration RunNow()
        {
            return new JobConfiguration
            {
                RepeatInterval = 0,
                StartTime = TimeSpan.Zero,
                Repeats = 0
            };
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // When there are no subscribers, the event is null and nothing is raised.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// StartTime and the four other settings decide equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            // Because the runtime types must match, an instance of a derived type never equals a
            // base instance, even with identical settings.
            if (obj == null || this.GetType() != obj.GetType()) return false;
            var rhs = (JobConfiguration) obj;
            return rhs.StartTime == this.StartTime &&
                   rhs.AutoExecute == this.AutoExecute &&
                   rhs.NumberOfRetries == this.NumberOfRetries &&
                   rhs.RepeatInterval == this.RepeatInterval &&
                   rhs.Repeats == this.Repeats;
        }

        public override int GetHashCode()
        {
            // Equal configurations hash alike because the same five values feed both methods.
            // Every property is settable, so changing one after the object is stored in a
            // hash-based collection changes its hash.
            return StartTime.GetHashCode() ^ AutoExecute.GetHashCode() ^ NumberOfRetries.GetHashCode() ^ RepeatInterval.GetHashCode() ^
                   Repeats.GetHashCode();
        }
    }
}
