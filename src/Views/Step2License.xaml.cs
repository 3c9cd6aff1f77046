/*
 * Shows the shared progress counter in a progress bar while the driver package embedded in the
 * assembly is unpacked into a new temporary folder. The constructor subscribes to ProgressUpdated
 * before starting the counter, so the first value reaches the bar. When the count finishes,
 * ProgressManager itself advances the wizard. The extracted folder and .inf paths are stored on
 * the WizardWindow for later steps such as the summary.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Controls;
using System.Windows;
using System.IO.Compression;
using System.Linq;
using System.Windows.Threading;

namespace FenroRen.Views
{
    public partial class Step2License : UserControl
    {
        private readonly WizardWindow _wizardWindow;

        public Step2License(WizardWindow wizardWindow)
        {
            InitializeComponent();
            _wizardWindow = wizardWindow;

            // Seeds the bar with the stored value, so a resumed count does not appear to restart
            // from zero.
            LicenseProgressBar.Value = ProgressManager.Instance.GetProgressValue();
            ProgressManager.Instance.ProgressUpdated += OnProgressUpdated;

            // StartProgress returns at its first await, so the extraction below runs right away.
            // It holds this thread until it finishes, which delays the counter's later ticks.
            ProgressManager.Instance.StartProgress(wizardWindow);

            ExtractDriverZip();
        }

        private void ExtractDriverZip()
        {
            try
            {
                // A new GUID in the folder name gives each extraction its own directory, so
                // repeated visits to this page do not collide.
                string tempDirectory = Path.Combine(Path.GetTempPath(), "MySetupDrivers_" + Guid.NewGuid().ToString());
                Directory.CreateDirectory(tempDirectory);

                Assembly currentAssembly = Assembly.GetExecutingAssembly();
                string resourceName = "FenroRen.drivers.zip";

                using (Stream stream = currentAssembly.GetManifestResourceStream(resourceName))
                {
                    if (stream == null)
                    {
                        MessageBox.Show("Sürücü ZIP dosyası bulunamadı.", "Hata", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }

                    string zipFilePath = Path.Combine(tempDirectory, "drivers.zip");
                    using (FileStream fileStream = new FileStream(zipFilePath, FileMode.Create))
                    {
                        stream.CopyTo(fileStream);
                    }

                    // The zip is written to disk first because ExtractToDirectory takes a file
                    // path. It is deleted afterwards, so only its contents remain in the folder.
                    ZipFile.ExtractToDirectory(zipFilePath, tempDirectory);
                    File.Delete(zipFilePath);

                    // Takip için .inf dosyalarının tam yollarını alıyoruz
                    var infFiles = Directory.GetFiles(tempDirectory, "*.inf", SearchOption.AllDirectories).ToList();

                    // Set only after a successful extraction. If the resource is missing or an
                    // error occurs, the window keeps its earlier values.
                    _wizardWindow.TempDriverPath = tempDirectory;
                    _wizardWindow.InfFilePaths = infFiles;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Sürücü dosyaları çıkarılırken hata oluştu: " + ex.Message, "Hata", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void OnProgressUpdated(double value)
        {
            // Marshals the update to the UI thread, whichever thread raises the event.
            Application.Current.Dispatcher.Invoke(() =>
            {
                LicenseProgressBar.Value = value;
            });
        }

        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            base.OnVisualParentChanged(oldParent);
            // Unsubscribes once the control has been taken out of its parent, so a replaced view
            // stops receiving counter updates.
            if (oldParent != null && System.Windows.Media.VisualTreeHelper.GetParent(this) == null)
            {
                ProgressManager.Instance.ProgressUpdated -= OnProgressUpdated;
            }
        }

        public double GetProgressValue()
        {
            return ProgressManager.Instance.GetProgressValue();
        }

        public void SetProgressValue(double value)
        {
            LicenseProgressBar.Value = value;
        }
    }
}
