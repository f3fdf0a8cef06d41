/*
 * Backs the runtime window: it shows the detected .NET Framework versions and offers commands to
 * close the window or to open the download pages for versions 4.0 and 4.5.2 in the default
 * browser.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using _albenix.Models;

namespace _albenix.ViewModels
{
    public class NFManagementViewModel
    {
        public ObservableCollection<string> DataList { get; set; }
        public ICommand CloseCommand { get; }
        public ICommand Download40Command { get; }
        public ICommand Download452Command { get; }

        public NFManagementViewModel(List<string> version)
        {
            // A null list gives an empty display list instead of an error.
            DataList = new ObservableCollection<string>(version ?? new List<string>());
            CloseCommand = new RelayCommand(Close);
            Download40Command = new RelayCommand(Download40);
            Download452Command = new RelayCommand(Download452);
        }

        private void Close(object parameter)
        {
            // The command parameter must be the window itself; any other parameter leaves the
            // window open.
            if (parameter is Window window)
            {
                window.Close();
            }
        }

        private void Download40(object parameter)
        {
            string url = "https://dotnet.microsoft.com/zh-cn/download/dotnet-framework/thank-you/net40-offline-installer";
            OpenBrowser(url);
        }

        private void Download452(object parameter)
        {
            string url = "https://dotnet.microsoft.com/zh-cn/download/dotnet-framework/thank-you/net452-offline-installer";
            OpenBrowser(url);
        }

        private void OpenBrowser(string url)
        {
            try
            {
                // UseShellExecute lets the shell open the address in the default browser instead
                // of starting it as a program; any failure is shown in a message box.
                Process.Start(new ProcessStartInfo
                {
                    FileName = url,
                    UseShellExecute = true
                });
            }
            catch (Exception ex)
            {
                MessageBox.Show("无法打开浏览器：" + ex.Message, "错误", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }

}
