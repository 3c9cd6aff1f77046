/*
 * Hosts the five-page driver setup wizard. It builds the step list, places a new view in
 * ContentArea for the current step index, and chooses which of Next, Cancel and Finish are
 * visible. Views share data through public properties here, such as the extracted driver folder
 * and the .inf paths. Switching language replaces the merged resource dictionary, renames the
 * steps, refreshes the help and tooltip text and reloads the current view. The help text opens a
 * support page through the shell and keeps a tooltip open while the pointer stays over it.
 */
using System.Windows;
using System.Windows.Media.Imaging;
using System.Collections.ObjectModel;
using System.Windows.Media;
using System;
using FenroRen.Views;
using System.Diagnostics;
using System.Windows.Input;
using System.Reflection;
using System.Windows.Controls;
using System.Collections.Generic;

namespace FenroRen
{
    public partial class WizardWindow : Window
    {
        /// <summary>
        /// Zero-based index used by Steps and by the switch in LoadCurrentStep. It only ever
        /// increases, through NextStep.
        /// </summary>
        private int _currentStep;
        public ObservableCollection<Step> Steps { get; set; }
        public string TempDriverPath { get; set; }
        public List<string> InfFilePaths { get; set; }
        public bool IsInstallationFailed { get; set; } = false;

        /// <summary>
        /// Always either "tr" or "en". The language button flips it, and each applied dictionary
        /// records it under SelectedLanguageKey.
        /// </summary>
        private string _currentLang = "tr";

        public WizardWindow()
        {
            try
            {
                // Merged before the window's markup is built, so its strings are present from the
                // start. If loading fails, the catch below shows a message and shuts the
                // application down.
                ApplyLanguageDictionary("strings.tr.xaml"); // Varsayılan dil
                InitializeComponent();
                this.Loaded += WizardWindow_Loaded;
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Uygulama başlatılırken hata oluştu: {ex.Message}", "Hata", MessageBoxButton.OK, MessageBoxImage.Error);
                Application.Current.Shutdown();
            }
        }

        private void WizardWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The five entries are in the same order as cases 0 to 4 in LoadCurrentStep and the
            // indexes used by UpdateStepNames. Adding or reordering steps means changing all
            // three.
            Steps = new ObservableCollection<Step>
            {
                new Step { Name = App.ResourceHelper.GetString("Step.Install") },
                new Step { Name = App.ResourceHelper.GetString("Step.License") },
                new Step { Name = App.ResourceHelper.GetString("Step.Summary") },
                new Step { Name = App.ResourceHelper.GetString("Step.Installing") },
                new Step { Name = App.ResourceHelper.GetString("Step.Complete") }
            };
            // Set after Steps is filled, so bindings read the complete list. Steps itself raises
            // no change notification when it is assigned.
            this.DataContext = this;
            LoadCurrentStep();
        }

        public void MarkCurrentStepComplete()
        {
            // An index past the end of the list is ignored rather than throwing.
            if (_currentStep < Steps.Count)
            {
                Steps[_currentStep].IsCompleted = true;
            }
        }

        private void Next_Click(object sender, RoutedEventArgs e)
        {
            NextStep();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }

        private void Finish_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }

        public void NextStep()
        {
            // A failed install leaves its step unmarked, as Step4Installing marks it only on success.
            if (!IsInstallationFailed)
                MarkCurrentStepComplete();
            // Example: from step 4, the last index, the index becomes 5, which equals Steps.Count.
            // The counter is then disposed and the window closes instead of loading a view.
            _currentStep++;
            if (_currentStep < Steps.Count)
            {
                LoadCurrentStep();
            }
            else
            {
                ProgressManager.Instance.Dispose();
                this.Close();
            }
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            ProgressManager.Instance.Dispose();
            Application.Current.Shutdown();
        }

        private void LoadCurrentStep()
        {
            // Every call first shows Next and Cancel and hides Finish. Each case then adjusts the
            // buttons for its own page.
            BtnNext.Visibility = Visibility.Visible;
            BtnCancel.Visibility = Visibility.Visible;
            BtnFinish.Visibility = Visibility.Hidden;

            switch (_currentStep)
            {
                case 0:
                    ContentArea.Content = new Step1Info(this);
                    break;
                case 1:
                    // With no buttons shown, the wizard leaves this page only when ProgressManager
                    // finishes its count and calls NextStep.
                    BtnNext.Visibility = Visibility.Hidden;
                    BtnCancel.Visibility = Visibility.Hidden;
                    ContentArea.Content = new Step2License(this);
                    break;
                case 2:
                    BtnNext.Visibility = Visibility.Visible;
                    BtnCancel.Visibility = Visibility.Hidden;
                    ContentArea.Content = new Step3Summary(this);
                    break;
                case 3:
                    // Both buttons are hidden, so this page is left only by code that calls
                    // NextStep.
                    BtnNext.Visibility = Visibility.Hidden;
                    BtnCancel.Visibility = Visibility.Hidden;
                    ContentArea.Content = new Step4Installing(this);
                    break;
                case 4:
                    BtnNext.Visibility = Visibility.Hidden;
                    BtnCancel.Visibility = Visibility.Hidden;
                    // The last page offers only Finish, which shuts the application down.
                    BtnFinish.Visibility = Visibility.Visible;
                    ContentArea.Content = new Step5Complete(this);
                    break;
            }
        }

        private void LanguageToggleButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Flips between the only two supported codes. The dictionary file and the flag
                // image name follow from the new value.
                _currentLang = _currentLang == "tr" ? "en" : "tr";
                ApplyLanguageDictionary(_currentLang == "tr" ? "strings.tr.xaml" : "strings.en.xaml");
                string flagName = _currentLang == "tr" ? "tr_flag" : "en_flag";
                try
                {
                    string assemblyName = Assembly.GetExecutingAssembly().GetName().Name;
                    // Pack URI into this assembly's resources folder, for example
                    // resources/tr_flag.png for Turkish.
                    LanguageFlagImage.Source = new BitmapImage(new Uri($"pack://application:,,,/{assemblyName};component/resources/{flagName}.png"));
                }
                catch (Exception ex)
                {
                    // A flag that cannot be loaded clears the image and shows a warning, but the
                    // language switch continues.
                    LanguageFlagImage.Source = null;
                    MessageBox.Show($"Bayrak görüntüsü yüklenemedi ({flagName}.png): {ex.Message}", App.ResourceHelper.GetString("Step1Title"), MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                // Relies on Steps having been built by the Loaded handler, and indexes all five
                // entries directly.
                UpdateStepNames();
                HelpTextBlock.Text = App.ResourceHelper.GetString("Help");
                if (SupportToolTip != null)
                {
                    // The tooltip content is rebuilt as a new panel, so it picks up the newly
                    // merged language text.
                    SupportToolTip.Content = new StackPanel
                    {
                        Children =
                        {
                            new TextBlock
                            {
                                Text = App.ResourceHelper.GetString("TechnicalSupportMessage"),
                                Foreground = new SolidColorBrush(Color.FromRgb(51, 51, 51)),
                                Margin = new Thickness(0, 0, 0, 5)
                            }
                        }
                    };
                }
                // This reloads the current view, so on step 1 it re-enters Step2License and
                // extracts the driver package again. The installing step is not reloaded, since a
                // new view would start a second install beside the running one.
                if (_currentStep != 3)
                    LoadCurrentStep();
            }
            catch (Exception ex)
            {
                MessageBox.Show($"{App.ResourceHelper.GetString("DriverInstallException")} {ex.Message}", App.ResourceHelper.GetString("Step1Title"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void ApplyLanguageDictionary(string dictionaryFile)
        {
            try
            {
                string assemblyName = Assembly.GetExecutingAssembly().GetName().Name;
                // Clearing removes every merged dictionary before the chosen one is added, so only
                // one is merged at a time.
                Application.Current.Resources.MergedDictionaries.Clear();
                var dict = new ResourceDictionary
                {
                    Source = new Uri($"pack://application:,,,/{assemblyName};component/resources/{dictionaryFile}", UriKind.Absolute)
                };
                Application.Current.Resources.MergedDictionaries.Add(dict);
                // The toggle handler updates _currentLang before calling this, so the recorded key
                // matches the dictionary just applied. At construction the value recorded is "tr".
                App.ResourceHelper.SetString("SelectedLanguageKey", _currentLang);
            }
            catch (Exception ex)
            {
                // The file name is added to the message. In the constructor this exception is
                // caught, and the application shuts down.
                throw new Exception($"Dil dosyası yüklenemedi ({dictionaryFile}): {ex.Message}", ex);
            }
        }

        private void UpdateStepNames()
        {
            Steps[0].Name = App.ResourceHelper.GetString("Step.Install");
            Steps[1].Name = App.ResourceHelper.GetString("Step.License");
            Steps[2].Name = App.ResourceHelper.GetString("Step.Summary");
            Steps[3].Name = App.ResourceHelper.GetString("Step.Installing");
            Steps[4].Name = App.ResourceHelper.GetString("Step.Complete");
        }

        private void HelpTextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Chooses the support page for the current language. UseShellExecute lets the
                // shell open the address with its associated program.
                string url = _currentLang == "tr" ? "https://destek.example/talep-formu" : "https://en.destek.example/talep-formu";
                ProcessStartInfo psi = new ProcessStartInfo
                {
                    FileName = url,
                    UseShellExecute = true
                };
                Process.Start(psi);
                // Marking the event handled stops the click from bubbling further up the element
                // tree.
                e.Handled = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show($"{App.ResourceHelper.GetString("SupportRedirectError")} {ex.Message}", App.ResourceHelper.GetString("Step1Title"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void HelpTextBlock_MouseEnter(object sender, MouseEventArgs e)
        {
            if (SupportToolTip != null)
            {
                // Deferred at Render priority, with IsMouseOver checked again, so a pointer that
                // only passes over briefly opens nothing. SubTree capture routes later mouse
                // events to the tooltip, so its MouseMove and MouseLeave handlers can close it.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (HelpTextBlock.IsMouseOver)
                    {
                        SupportToolTip.IsOpen = true;
                        Mouse.Capture(SupportToolTip, CaptureMode.SubTree);
                    }
                }), System.Windows.Threading.DispatcherPriority.Render);
            }
        }

        private void SupportToolTip_MouseLeave(object sender, MouseEventArgs e)
        {
            if (SupportToolTip != null)
            {
                // The position is measured relative to the tooltip, so its bounds start at (0,0).
                // Example: a 200-wide tooltip and a point at (210, 10) is outside, so the tooltip
                // closes and capture is released.
                var mousePosition = Mouse.GetPosition(SupportToolTip);
                var tooltipBounds = new Rect(0, 0, SupportToolTip.ActualWidth, SupportToolTip.ActualHeight);
                if (!tooltipBounds.Contains(mousePosition))
                {
                    SupportToolTip.IsOpen = false;
                    Mouse.Capture(null);
                }
            }
        }

        private void SupportToolTip_MouseMove(object sender, MouseEventArgs e)
        {
            if (SupportToolTip != null)
            {
                // Same bounds test as on leave. While the mouse is captured, moves outside the
                // tooltip still arrive here and close it.
                var mousePosition = Mouse.GetPosition(SupportToolTip);
                var tooltipBounds = new Rect(0, 0, SupportToolTip.ActualWidth, SupportToolTip.ActualHeight);
                if (!tooltipBounds.Contains(mousePosition))
                {
                    SupportToolTip.IsOpen = false;
                    Mouse.Capture(null);
                }
            }
        }

        private void SupportToolTip_LostFocus(object sender, RoutedEventArgs e)
        {
            if (SupportToolTip != null)
            {
                // Closes the tooltip and releases capture, so no element keeps holding the mouse.
                SupportToolTip.IsOpen = false;
                Mouse.Capture(null);
            }
        }

        private void DockPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Lets the user drag the window by this panel. DragMove needs the left button to be
            // down, and this handler runs only on a left-button press.
            this.DragMove();
        }
    }
}
