/*
 * Final wizard page: if the wizard recorded a failed installation, the status text is replaced
 * with a red failure message. Finish shuts the application down, and the contact link opens a
 * support page chosen by the selected language.
 */
using System.Windows;
using System.Windows.Controls;

namespace FenroRen.Views
{
    public partial class Step5Complete : UserControl
    {
        private readonly WizardWindow _wizardWindow;

        public Step5Complete(WizardWindow wizardWindow)
        {
            InitializeComponent();
            _wizardWindow = wizardWindow;

            // Kurulum durumunu güncelle
            if (_wizardWindow.IsInstallationFailed)
            {
                // A fixed Turkish text is used if the resource lookup returns null.
                InstallationStatus.Text = App.ResourceHelper.GetString("InstallationFailed") ?? "Başarısız";
                InstallationStatus.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Red);
            }
        }

        private void Finish_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }

        private void ContactUs_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var langKey = App.ResourceHelper.GetString("SelectedLanguageKey");
                // Only the "tr" key selects the Turkish page. Any other value, including null,
                // opens the English one.
                string url = langKey == "tr"
                    ? "https://support.example/bize-ulasin"
                    : "https://en.support.example/bize-ulasin";
                // UseShellExecute is needed so the shell opens the URL with the default browser
                // instead of treating it as an executable.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
                {
                    FileName = url,
                    UseShellExecute = true
                });
                e.Handled = true;
            }
            catch (System.Exception ex)
            {
                // If the browser cannot be launched, the error is shown in a message box and the
                // event is left unhandled.
                MessageBox.Show(
                    App.ResourceHelper.GetString("SupportRedirectError") + " " + ex.Message,
                    App.ResourceHelper.GetString("Step1Title"),
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }
    }
}
