/*
 * Opens the main window in code once the base startup has run.
 */
using System.Windows;

namespace VELMETIX
{
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            new MainWindow().Show();
        }
    }
}
