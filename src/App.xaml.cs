/*
 * Catches any exception left unhandled on the UI dispatcher, shows its message in a box and shuts
 * the application down.
 */
using System.Windows;

namespace IchigoLauncher
{
    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App : Application
    {
        private void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            MessageBox.Show(e.Exception.Message);
            e.Handled = true;
            Current.Shutdown();
        }
    }
}
