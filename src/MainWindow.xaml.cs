/*
 * Main window that uses one ConfigViewModel as its data context and passes each button click to a
 * single view-model method. The buttons cover exit, reset, save and exit, save and start, and
 * three display presets. Rendering is switched to software for the whole process.
 */
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

using IchigoLauncher.Properties;

namespace IchigoLauncher
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Field initializers run before the constructor body, so the view model has listed display
        /// modes and loaded the saved file before InitializeComponent.
        /// </summary>
        public ConfigViewModel ViewModel = new ConfigViewModel();

        public MainWindow()
        {
            InitializeComponent();
            DataContext = ViewModel;

            // ProcessRenderMode is process-wide, so it applies to every WPF window, not just this
            // one.
            RenderOptions.ProcessRenderMode = RenderMode.SoftwareOnly;
        }


        private void Button_Click_Exit(object sender, RoutedEventArgs e)
        {
            ViewModel.Exit();
        }

        private void Button_Click_Reset(object sender, RoutedEventArgs e)
        {
            ViewModel.ResetToDefault();
        }

        private void Button_Click_SaveExit(object sender, RoutedEventArgs e)
        {
            ViewModel.SaveAndExit();
        }

        private void Button_Click_SaveStart(object sender, RoutedEventArgs e)
        {
            ViewModel.SaveAndStart();
        }

        private void Button_Click_Preset_Low(object sender, RoutedEventArgs e)
        {
            ViewModel.SetDispPreset_Low();
        }

        private void Button_Click_Preset_Middle(object sender, RoutedEventArgs e)
        {
            ViewModel.SetDispPreset_Middle();   
        }

        private void Button_Click_Preset_High(object sender, RoutedEventArgs e)
        {
            ViewModel.SetDispPreset_High();
        }
    }
}
