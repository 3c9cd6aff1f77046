/*
 * Shows the driver name and version on the wizard's first page, reading both from the localized
 * string resources. If reading them throws, an error label takes the name line and the exception
 * message goes in the version line.
 */
using System;
using System.Windows.Controls;

namespace FenroRen.Views
{
    /// <summary>
    /// Step1Info.xaml etkileşim mantığı
    /// </summary>
    public partial class Step1Info : UserControl
    {
        private readonly WizardWindow _wizardWindow;

        public Step1Info(WizardWindow wizardWindow)
        {
            InitializeComponent();
            _wizardWindow = wizardWindow;
            this.LoadDriverInfo();
        }

        private void LoadDriverInfo()
        {
            try
            {
                // A key missing from the resources comes back as the key text, so an absent entry
                // shows the literal key instead of raising an error.
                string name = App.ResourceHelper.GetString("Driver.Name");
                string version = App.ResourceHelper.GetString("Driver.Version");

                ShowDriverInfo(name, version);
            }
            catch (Exception ex)
            {
                ShowDriverInfo(App.ResourceHelper.GetString("DriverInstallException"), ex.Message);
            }
        }

        private void ShowDriverInfo(string name, string version)
        {
            // Each line combines a localized label with its value, in the form "label: value".
            DriverNameText.Text = $"{App.ResourceHelper.GetString("Driver.Label")}: {name}";
            DriverInfoText.Text = $"{App.ResourceHelper.GetString("Version.Label")}: {version}";
        }


    }
}
