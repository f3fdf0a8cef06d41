/*
 * Builds the firewall management window, splitting the newline-joined path text into list entries,
 * dropping empty ones and treating null as no paths.
 */
using System;
using System.Windows;

namespace _albenix.Views
{
    public partial class FirewallManagementWindow : Window
    {
        public FirewallManagementWindow(string allowedPaths)
        {
            InitializeComponent();
            var vm = new FirewallManagementViewModel((allowedPaths ?? string.Empty).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries));
            DataContext = vm;
        }
    }
}
