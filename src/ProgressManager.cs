/*
 * Runs a timed progress counter that the whole wizard shares, and reports each value through
 * ProgressUpdated. StartProgress counts from the stored value up to 100 in steps of 5, waits 150
 * ms after each step, and then tells the wizard window to move to its next step. A lock guards the
 * value and the running flag, so a second call made while a run is active returns at once.
 * ResetProgress and Dispose cancel the current token source, mark the counter stopped and set the
 * value back to zero.
 */
using System;
using System.Threading;
using System.Windows;
using System.Threading.Tasks;

namespace FenroRen
{
    public class ProgressManager
    {
        private static ProgressManager _instance;
        /// <summary>
        /// Created on first access. Dispose resets the state but keeps this same instance.
        /// </summary>
        public static ProgressManager Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new ProgressManager();
                return _instance;
            }
        }

        private double _progressValue;
        private bool _isProgressRunning;
        private CancellationTokenSource _cancellationTokenSource;

        private readonly object _lock = new object();

        private ProgressManager()
        {
            _progressValue = 0;
            _isProgressRunning = false;
            _cancellationTokenSource = new CancellationTokenSource();
        }

        // Event for notifying Step2License that progress has been updated.
        public event Action<double> ProgressUpdated;

        /// <summary>
        /// Callers cannot await this method. It returns to them at the first await, and the loop
        /// then resumes on the caller's synchronization context.
        /// </summary>
        public async void StartProgress(WizardWindow wizardWindow)
        {
            lock (_lock)
            {
                if (_isProgressRunning)
                    return;
                _isProgressRunning = true;
            }

            try
            {
                // Resumes from the last stored value. With 35 stored, it reports 35, 40, … 100,
                // which is 14 updates and 2.1 seconds of delay in total.
                for (int i = (int)_progressValue; i <= 100; i += 5)
                {
                    if (_cancellationTokenSource.IsCancellationRequested)
                        break;
                    lock (_lock)
                    {
                        _progressValue = i;
                    }
                    ProgressUpdated?.Invoke(_progressValue);
                    // If the token is cancelled during this wait, a TaskCanceledException is
                    // thrown, and the run ends without advancing the wizard.
                    await Task.Delay(150, _cancellationTokenSource.Token);
                }

                // Only a run that reaches the end without being cancelled moves the wizard on.
                if (!_cancellationTokenSource.IsCancellationRequested)
                {
                    // Ensure UI updates happen on the UI thread
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        wizardWindow.NextStep();
                    });
                }
            }
            catch (TaskCanceledException)
            {
                // Task cancelled, no action needed
            }
            catch (ObjectDisposedException)
            {
                // A disposed token source is replaced with a new one, and counting starts again
                // from the stored value.
                lock (_lock)
                {
                    _cancellationTokenSource = new CancellationTokenSource();
                    _isProgressRunning = false;
                }
                StartProgress(wizardWindow);
            }
            catch (Exception ex)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    MessageBox.Show("İlerleme sırasında hata oluştu: " + ex.Message, "Hata", MessageBoxButton.OK, MessageBoxImage.Error);
                });
            }
            finally
            {
                // Cleared on every exit path, so a later StartProgress call is not turned away.
                lock (_lock)
                {
                    _isProgressRunning = false;
                }
            }
        }

        public double GetProgressValue()
        {
            lock (_lock)
            {
                return _progressValue;
            }
        }

        public void ResetProgress()
        {
            lock (_lock)
            {
                _progressValue = 0;
                _isProgressRunning = false;
                // Cancelling first stops any pending delay in a running StartProgress. The source
                // is then replaced with a new one.
                _cancellationTokenSource?.Cancel();
                _cancellationTokenSource?.Dispose();
                _cancellationTokenSource = new CancellationTokenSource();
                ProgressUpdated?.Invoke(_progressValue);
            }
        }

        public void Dispose()
        {
            lock (_lock)
            {
                _cancellationTokenSource?.Cancel();
                _cancellationTokenSource?.Dispose();
                // Leaves no token source at all, unlike ResetProgress, which puts a new one in
                // place.
                _cancellationTokenSource = null;
                _progressValue = 0;
                _isProgressRunning = false;
            }
        }
    }
}
