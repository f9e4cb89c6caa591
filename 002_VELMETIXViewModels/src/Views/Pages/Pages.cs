/*
 * Declares nine WPF pages that each build their XAML content and then take the given MainViewModel
 * as DataContext, so bindings on every page resolve against that view model; pages made with one
 * instance share its state and see each other's changes through its notifications.
 */
using System.Windows.Controls;
using VELMETIX.ViewModels;

namespace VELMETIX.Views.Pages
{
    // Each page is made with the main view model and bound to it.

    public partial class ActivationPg : Page
    {
        /// <summary>
        /// Order matters here: InitializeComponent creates the page's elements from XAML, and the
        /// DataContext set after it flows down to all of them, so no element needs its own.
        /// </summary>
        public ActivationPg(MainViewModel viewModel) { InitializeComponent(); DataContext = viewModel; }
    }

    public partial class ActivationCodePg : Page
    {
        public ActivationCodePg(MainViewModel viewModel) { InitializeComponent(); DataContext = viewModel; }
    }

    public partial class AboutPg : Page
    {
        public AboutPg(MainViewModel viewModel) { InitializeComponent(); DataContext = viewModel; }
    }

    public partial class SettingsPg : Page
    {
        public SettingsPg(MainViewModel viewModel) { InitializeComponent(); DataContext = viewModel; }
    }

    public partial class ProjectPg : Page
    {
        public ProjectPg(MainViewModel viewModel) { InitializeComponent(); DataContext = viewModel; }
    }

    public partial class ControlPg : Page
    {
        public ControlPg(MainViewModel viewModel) { InitializeComponent(); DataContext = viewModel; }
    }

    public partial class AxisPg : Page
    {
        public AxisPg(MainViewModel viewModel) { InitializeComponent(); DataContext = viewModel; }
    }

    public partial class PlcPg : Page
    {
        public PlcPg(MainViewModel viewModel) { InitializeComponent(); DataContext = viewModel; }
    }

    public partial class BuildPg : Page
    {
        public BuildPg(MainViewModel viewModel) { InitializeComponent(); DataContext = viewModel; }
    }
}
