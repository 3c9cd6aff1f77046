/*
 * Lists the file names of the .inf files found during extraction. When the wizard holds no paths,
 * it shows a single not-found message instead. Only the file name is shown; the full paths stay on
 * the WizardWindow.
 */
using System.Windows.Controls;

namespace FenroRen.Views
{
    /// <summary>
    /// Step3Summary.xaml etkileşim mantığı
    /// </summary>
    public partial class Step3Summary : UserControl
    {
        private readonly WizardWindow _wizardWindow;

        public Step3Summary(WizardWindow wizardWindow)
        {
            InitializeComponent();
            _wizardWindow = wizardWindow;
            LoadFiles();
        }

        private void LoadFiles()
        {
            // Null covers the cases where extraction never ran, or failed before the paths were
            // assigned.
            if (_wizardWindow.InfFilePaths == null || _wizardWindow.InfFilePaths.Count == 0)
            {
                FilesList.Items.Add("Sürücü dosyası bulunamadı.");
            }
            else
            {
                foreach (var fullPath in _wizardWindow.InfFilePaths)
                {
                    // Tam yolu dosya adı olarak gösterelim:
                    var fileName = System.IO.Path.GetFileName(fullPath);
                    FilesList.Items.Add(fileName);
                }
            }
        }
    }
}
