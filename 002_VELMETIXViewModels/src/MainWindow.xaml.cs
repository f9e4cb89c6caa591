using System.Windows;
using VELMETIX.ViewModels;

namespace VELMETIX
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            var viewModel = new MainViewModel();
            DataContext = viewModel;
            // The first page comes from the registration check, as on leaving the About page.
            viewModel.CloseAboutPageCommand.Execute(null);
        }
    }
}
