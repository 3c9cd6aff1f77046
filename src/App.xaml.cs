/*
 * Starts the wizard by showing a WizardWindow on startup, and releases the shared ProgressManager
 * on exit. ResourceHelper looks up strings in its own override table first, then in the
 * application's resources, and falls back to the key itself.
 */
using System.Collections.Generic;
using System.Windows;

namespace FenroRen
{
    /// <summary>
    /// Uygulamalar için etkileşim mantığı.
    /// </summary>
    public partial class App : System.Windows.Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            WizardWindow wizardWindow = new WizardWindow();
            wizardWindow.Show();
        }

        // Uygulama sonlandığında ProgressManager'ı serbest bırak
        protected override void OnExit(ExitEventArgs e)
        {
            base.OnExit(e);
            ProgressManager.Instance.Dispose();
        }

        public static class ResourceHelper
        {
            /// <summary>
            /// Values set through SetString go here and take precedence over application resources
            /// with the same key.
            /// </summary>
            private static readonly Dictionary<string, string> _strings = new Dictionary<string, string>();

            public static string GetString(string key)
            {
                if (_strings.TryGetValue(key, out string value))
                {
                    return value;
                }
                var resource = System.Windows.Application.Current.Resources[key];
                // A key found nowhere comes back as its own text, so an unset "Driver.Name" is
                // shown as "Driver.Name".
                return resource?.ToString() ?? key;
            }

            public static void SetString(string key, string value)
            {
                _strings[key] = value;
            }
        }
    }
}
