/*
 * Shows a WPF window whose XAML bindings resolve against a view model built from the caller's
 * string list.
 */
using System.Collections.Generic;
using System.Windows;
using _albenix.ViewModels;

namespace _albenix.Views
{
    public partial class NFManagementWindow : Window
    {
        public NFManagementWindow(List<string> version)
        {
            InitializeComponent();
            // The list goes only to the view model; the window keeps no reference to it.
            DataContext = new NFManagementViewModel(version);
        }
    }
}
