/*
 * Tracks the progress of a piece of work and estimates the time remaining from the stopwatch time
 * since Start and the fraction of work completed. Callers invoke Start once, then call Update
 * repeatedly with completed and total work, then call Complete; calls out of that order throw.
 * Update recomputes the estimate at most about three times a second, unless the work reaches or
 * leaves completion. Each recomputation sets the change-notifying Current and raises Updated.
 * Formatting passes Current to RemainingTimeEstimateFormatter.
 */
namespace IXDEFEN.Estimates {
    using System;
    using System.Diagnostics;
    using System.Globalization;

    using IXDEFEN.MVVM;

    public class RemainingTimeEstimate : NotifyPropertyChanged, IFormattable {
        private readonly Stopwatch _stopwatch = new Stopwatch();

        private bool _started;
        /// <summary>
        /// Stopwatch reading at the last recomputation. It is null until the first one, which lets
        /// UpdateIf recompute at once.
        /// </summary>
        private TimeSpan? _elapsedAtLastUpdate;
        private EstimateState _state;
        /// <summary>
        /// Minimum gap between throttled recomputations in UpdateIf: one third of a second.
        /// </summary>
        private static readonly TimeSpan _updateInterval = TimeSpan.FromSeconds(1.0 / 3.0);
        private TimeSpan? _current;

        public event EventHandler? Updated;
        public double CompletedWork { get; private set; }

        public double TotalWork { get; private set; }

        /// <summary>
        /// A total of zero gives 0 rather than dividing by zero.
        /// </summary>
        public double NormalizedPercent => TotalWork is 0 ? 0 : CompletedWork / TotalWork;

        public TimeSpan ElapsedTime => _stopwatch.Elapsed;

        public EstimateState State { get => _state; private set => Set(ref _state, value); }

        /// <summary>
        /// An estimate is produced only after Start, and only once at least 5% is done or some
        /// progress exists after 5 seconds. Otherwise Current is null.
        /// </summary>
        private bool HasEnoughHistoryToUpdate {
            get {
                if (!_started)
                    return false;
                else if (NormalizedPercent >= 0.05)
                    return true;
                else if (NormalizedPercent > 0 && _stopwatch.Elapsed >= TimeSpan.FromSeconds(5))
                    return true;

                return false;
            }
        }

        public TimeSpan? Current {
            get => _current;
            private set => Set(ref _current, value);
        }

        public void Start() {
            // Only an instance still in the Unknown state can start, so Start succeeds once.
            if (State != EstimateState.Unknown)
                throw new InvalidOperationException("Progress has already been started.");

            _started = true;
            _stopwatch.Start();
            State = EstimateState.Active;
            // Raises Updated right away. Current stays null unless Update already reported enough
            // progress before Start.
            UpdateNow();
        }

        public void Complete() {
            if (State != EstimateState.Active)
                throw new InvalidOperationException("Progress isn't running.");

            _stopwatch.Stop();
            // Forces the fraction to 1, so with a nonzero total the final recomputation yields
            // zero remaining.
            CompletedWork = TotalWork;
            State = EstimateState.Completed;
            UpdateNow();
        }

        public void Update(double completedWork, double totalWork) {
            if (State == EstimateState.Completed)
                throw new InvalidOperationException("Progress has already been completed.");

            // Captured before the new values are stored, so a move into or out of completion can
            // be detected.
            bool wasComplete = CompletedWork == TotalWork;
            CompletedWork = completedWork;
            TotalWork = totalWork;

            // Before Start the values are only stored; no estimate or event is produced.
            if (_started) {
                bool isComplete = CompletedWork >= TotalWork;
                // Reaching or leaving completion bypasses the throttle, so observers see it
                // immediately.
                if (wasComplete != isComplete)
                    UpdateNow();
                else
                    UpdateIf();
            }
        }

        private void UpdateIf() {
            if (_started && HasEnoughHistoryToUpdate)
                if (_elapsedAtLastUpdate is null || (_stopwatch.Elapsed - _elapsedAtLastUpdate) >= _updateInterval)
                    UpdateNow();
        }

        private void UpdateNow() {
            if (HasEnoughHistoryToUpdate) {
                // Projects the total time from the rate so far and subtracts the time already
                // spent. For example, 10 s elapsed at 25% gives 40 - 10 = 30 s remaining.
                int remainingSeconds = (int)(_stopwatch.Elapsed.TotalSeconds / NormalizedPercent - _stopwatch.Elapsed.TotalSeconds);
                // Rounds up to a multiple of 5 with integer arithmetic: 31 becomes (31 + 4) / 5 *
                // 5 = 35, while 30 stays 30.
                int ceilingTo5Seconds = (remainingSeconds + 5 - 1) / 5 * 5;
                Current = TimeSpan.FromSeconds(ceilingTo5Seconds);
            } else {
                Current = null;
            }

            Updated?.Invoke(this, EventArgs.Empty);
            // Recorded after the event is raised, so the throttle interval counts from this
            // recomputation.
            _elapsedAtLastUpdate = _stopwatch.Elapsed;
        }

        public string ToShortString() {
            return RemainingTimeEstimateFormatter.ToShortString(Current, CultureInfo.CurrentCulture);
        }

        public string ToLongString() {
            return RemainingTimeEstimateFormatter.ToLongString(Current, CultureInfo.CurrentCulture);
        }

        public override string ToString() {
            return ToLongString();
        }

        public string ToString(string format, IFormatProvider formatProvider) {
            return RemainingTimeEstimateFormatter.ToString(Current, format, formatProvider as CultureInfo);
        }

        /// <summary>
        /// Combines State and Current, the same values Equals compares.
        /// </summary>
        public override int GetHashCode() {
            int hash = State.GetHashCode();

            if (Current.HasValue)
                hash ^= Current.GetHashCode();

            return hash;
        }

        public override bool Equals(object obj) {
            if (obj is not RemainingTimeEstimate other)
                return false;

            // Two estimates are equal when they share a State and either both lack an estimate or
            // both hold the same TimeSpan.
            if (State == other.State) {
                TimeSpan? estimate = Current;
                TimeSpan? otherEstimate = other.Current;

                if (estimate.HasValue != otherEstimate.HasValue)
                    return false;

                return estimate switch {
                    null => true,
                    _ => estimate.Value == otherEstimate
                };
            }
            return false;
        }
    }
}
