/*
 * Installs every driver INF path listed on the wizard window, one after another, once this view
 * has loaded. Each install runs pnputil on a worker thread, and the progress bar and message text
 * are updated on the UI thread between files. When one file fails, a message box shows the error
 * and the loop goes on to the next file. Afterwards the view sets the wizard's
 * IsInstallationFailed flag, marks the step complete if at least one file succeeded, and moves to
 * the next step. The temporary driver folder is deleted whatever the outcome.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace FenroRen.Views
{
    public partial class Step4Installing : UserControl
    {
        private readonly WizardWindow _wizardWindow;
        private string _currentLang;

        public Step4Installing(WizardWindow wizardWindow)
        {
            InitializeComponent();
            _currentLang = App.ResourceHelper.GetString("SelectedLanguageKey");
            _wizardWindow = wizardWindow;

            // Starting the install from Loaded rather than from the constructor means the named
            // controls and the wizard's paths are ready first. The method catches its own
            // exceptions because async void gives the caller nothing to await.
            this.Loaded += (s, e) => InstallDriverAsync();
        }
        private string GetLocalizedString(string key, params object[] args)
        {
            string format = App.ResourceHelper.GetString(key) ?? key;
            // A missing resource falls back to the key itself. Formatting is applied only when
            // arguments are passed, so a placeholder format called with no arguments is shown raw.
            return args?.Length > 0 ? string.Format(format, args) : format;
        }

        private async void InstallDriverAsync()
        {
            // The path is captured before the try so the finally block can still clean up the
            // folder if anything below throws.
            string tempPath = _wizardWindow.TempDriverPath;
            try
            {
                List<string> infFilePaths = _wizardWindow.InfFilePaths;
                // A null or empty list counts as a failure and advances without marking this step
                // complete.
                if (infFilePaths == null || infFilePaths.Count == 0)
                {
                    MessageText.Text = GetLocalizedString("DriverNotFound");
                    _wizardWindow.IsInstallationFailed = true;
                    _wizardWindow.NextStep();
                    return;
                }
                int total = infFilePaths.Count;
                int current = 0;
                int successCount = 0;
                foreach (string infPath in infFilePaths)
                {
                    current++;
                    // The percentage is computed before the file is installed. With 3 files it
                    // shows 33, then 66, then 100.
                    int progress = (int)((double)current / total * 100);
                    InstallingProgressBar.Value = progress;

                    MessageText.Text = GetLocalizedString("InstallingDriver",
                        Path.GetFileName(infPath), progress);
                    // The await resumes on the UI thread, so the control updates in the loop stay
                    // on the dispatcher.
                    var (success, errorMsg) = await InstallInfDriverAsync(infPath);

                    if (success)
                        successCount++;
                    else
                        MessageBox.Show(GetLocalizedString("DriverInstallError", errorMsg), App.ResourceHelper.GetString("Step1Title"), MessageBoxButton.OK, MessageBoxImage.Error);
                }
                // The step fails only when no file installed, so a partial success still counts as
                // success.
                _wizardWindow.IsInstallationFailed = successCount == 0;
                // With 2 of 3 successes this gives (int)(2/3*100) = 66.
                InstallingProgressBar.Value = (successCount == total) ? 100 : (int)((double)successCount / total * 100);
                // The installing message is reused with an empty file name to show the final
                // percentage.
                MessageText.Text = GetLocalizedString("InstallingDriver", "", (int)InstallingProgressBar.Value);

                if (successCount > 0)
                {
                    _wizardWindow.MarkCurrentStepComplete();
                }

                _wizardWindow.NextStep();
            }
            catch (Exception ex)
            {
                MessageText.Text = GetLocalizedString("DriverInstallError", ex.Message);
                _wizardWindow.IsInstallationFailed = true;
                _wizardWindow.NextStep();
            }
            finally
            {
                // Any error while deleting the folder is swallowed, so cleanup cannot replace the
                // result already reported.
                if (!string.IsNullOrEmpty(tempPath) && Directory.Exists(tempPath))
                {
                    try
                    {
                        Directory.Delete(tempPath, true);
                    }
                    catch (Exception) { }
                }
            }
        }

        /// <summary>
        /// Runs pnputil /add-driver with /install for one INF file. The result is returned as a
        /// success flag plus an error message, which is null on success. Exceptions are turned into
        /// a failed result instead of being thrown.
        /// </summary>
        private Task<(bool success, string errorMessage)> InstallInfDriverAsync(string infFilePath)
        {
            return Task.Run(() =>
            {
                try
                {
                    var psi = new ProcessStartInfo
                    {
                        FileName = "pnputil.exe",
                        Arguments = $"/add-driver \"{infFilePath}\" /install",
                        Verb = "runas",
                        UseShellExecute = false,
                        CreateNoWindow = true,
                        RedirectStandardOutput = true,
                        RedirectStandardError = true
                    };
                    using (var proc = Process.Start(psi))
                    {
                        // Both streams are read to the end before WaitForExit, so ExitCode is
                        // valid by the time it is checked.
                        string stdOut = proc.StandardOutput.ReadToEnd();
                        string stdErr = proc.StandardError.ReadToEnd();
                        proc.WaitForExit();
                        if (proc.ExitCode != 0)
                        {
                            // Stderr is preferred, with stdout appended. When stderr is empty,
                            // stdout alone becomes the detail.
                            string errorDetail = string.IsNullOrEmpty(stdErr)
                                ? stdOut
                                : $"{stdErr} (Çıktı: {stdOut})";
                            return (false, $"pnputil hata kodu: {proc.ExitCode} \n Detay: {errorDetail}");
                        }
                        return (true, null);
                    }
                }
                catch (Exception ex)
                {
                    return (false, "pnputil istisnası: " + ex.Message);
                }
            });
        }
    }
}
