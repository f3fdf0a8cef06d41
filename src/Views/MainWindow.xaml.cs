/*
 * Hosts the main window, binds it to one MainWindowViewModel kept for the window's lifetime, and
 * runs the full check sequence each time the start button is clicked.
 */
using _albenix.ViewModels;
using System.Windows;

namespace _albenix.Views
{
    public partial class MainWindow : Window
    {
        private readonly MainWindowViewModel _viewModel;

        public MainWindow()
        {
            InitializeComponent();
            _viewModel = new MainWindowViewModel();
            this.DataContext = _viewModel;
        }

        private async void StartCheckButton_Click(object sender, RoutedEventArgs e)
        {
            await _viewModel.StartCheckAsync();
        }
    }
}
