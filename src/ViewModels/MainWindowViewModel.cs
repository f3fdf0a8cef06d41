/*
 * Drives the main diagnostic screen of six CheckItem rows, each with a status and a colour, most
 * with a button. StartCheckAsync runs the network, server, .NET Framework, system time, firewall
 * and local IPv4 checks one after another and stores parts of their results in public fields. The
 * button handlers later read those fields to show unreachable servers, open the runtime and
 * firewall windows, or write the server file. Until a check run finishes, those fields hold their
 * defaults.
 */
using _albenix.Models;
using _albenix.Services;
using _albenix.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Forms;
using System.Windows.Media;
using Button = System.Windows.Controls.Button;
using MessageBox = System.Windows.MessageBox;

namespace _albenix.ViewModels
{
    public class MainWindowViewModel
    {

        /// <summary>
        /// Filled by StartCheckAsync and null before the first run; the matching button handler
        /// shows it as it is.
        /// </summary>
        public string loseServer;
        public string fireWall;
        public string localIpv4;
        public List<string> version;
        public ObservableCollection<CheckItem> CheckItems { get; set; }

        public MainWindowViewModel()
        {
            // 初始化检查项列表
            CheckItems = new ObservableCollection<CheckItem>
            {
                new CheckItem { Name = "外网连接", Status = "检查中...",StatusColor = Brushes.Green ,IconPath="/Assets/network.png" },
                new CheckItem { Name = "服务器连接", Status = "检查中...",StatusColor = Brushes.Green ,IconPath="/Assets/server.png"  , ShowButton=true, ButtonText="显示不通的服务器", ActionCommand=new RelayCommand(OnShowUnreachableServers)},
                new CheckItem { Name = "运行时安装", Status = "检查中...",StatusColor = Brushes.Green ,IconPath="/Assets/dep.png" , ShowButton=true, ButtonText="显示运行时",ActionCommand=new RelayCommand(OnShowRuntime) },
                new CheckItem { Name = "系统时间同步", Status = "检查中...",StatusColor = Brushes.Green ,IconPath="/Assets/synctime.png", ShowButton=true,ButtonText="校准系统时间" ,ActionCommand=new RelayCommand(OnSyncSystemTime)},
                new CheckItem { Name = "防火墙设置", Status = "检查中...",StatusColor = Brushes.Green ,IconPath="/Assets/synctime.png", ShowButton=true,ButtonText="机房管理路径" ,ActionCommand=new RelayCommand(OnManageFirewall)},
                new CheckItem { Name = "本机ipv4地址", Status = "检查中...",StatusColor = Brushes.Green ,IconPath="/Assets/synctime.png", ShowButton=true,ButtonText="一键生成fuwuqi.wb" , ActionCommand=new RelayCommand(OnGenerateServerFile)},
              };

        }

        private void OnShowUnreachableServers(object obj)
        {
            MessageBox.Show(loseServer);
        }

        private void OnShowRuntime(object obj)
        {

            // version is null until StartCheckAsync has read the .NET Framework result.
            var nfManagementWindow = new NFManagementWindow(version);
            nfManagementWindow.ShowDialog();
            MessageBox.Show("如果运行时没有安装成功报错 您可以联系QQ:123456789");
        }

        private async void OnSyncSystemTime(object obj)
        {
            SystemTimeService systemTimeService = new SystemTimeService();
            // On failure the service's own message is shown instead of the fixed success text.
            var syncResult = await systemTimeService.SyncSystemTimeImmediatelyAsync();
            if (syncResult.success)
            { MessageBox.Show("同步成功,您看下是不是可以正常登录了亲"); }
            else
            { MessageBox.Show(syncResult.message); }

        }

        private void OnManageFirewall(object obj)
        {
      
                // fireWall holds the newline-joined paths from the firewall check, or null before
                // any run; the window treats null as an empty list.
                var win = new FirewallManagementWindow(fireWall);
                win.ShowDialog();
                MessageBox.Show("机房管理状态修改后试一下学生端是否正常连接了亲");
           
        }

        public void OnGenerateServerFile(object obj)
        {
            // Before the check run, or when it found no address, the field holds no IPv4 address.
            if (!System.Net.IPAddress.TryParse(localIpv4, out _))
            {
                MessageBox.Show("还没有获取到本机ipv4地址，请先点击“开始检查”");
                return;
            }
            MessageBox.Show("选择学生端所在的文件夹，以生成 fuwuqi.wb 文件");
            // This is the Windows Forms folder dialog, so its result is compared with the Windows
            // Forms DialogResult.
            var folderBrowserDialog = new FolderBrowserDialog();
            folderBrowserDialog.Description = "选择学生端所在的文件夹";
            folderBrowserDialog.ShowNewFolderButton = true;

            if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
            {
                string selectedFolderPath = folderBrowserDialog.SelectedPath;
                // An existing fuwuqi.wb in the chosen folder is overwritten by WriteAllText.
                string filePath = Path.Combine(selectedFolderPath, "fuwuqi.wb");

                try
                {
                    string fileContent = localIpv4 + ":545";
                    File.WriteAllText(filePath, fileContent);
                    System.Windows.MessageBox.Show($"文件已成功生成：{filePath}", "成功", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show($"文件生成失败：{ex.Message}", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        public async Task StartCheckAsync()
        {
            // Each check is awaited before the next one starts, so rows update top to bottom and a
            // slow check delays all later rows; an exception in any check stops the rest.
            var networkCheckService = new NetworkCheckService();

            var result_net = await networkCheckService.CheckNetworkAsync();
            CheckItems[0].Status = result_net.status;
            CheckItems[0].StatusColor = result_net.color;

            var serverCheckService = new ServerCheckService();
            var result_server = await serverCheckService.CheckServersFromFileAsync();
            CheckItems[1].Status = result_server.status;
            CheckItems[1].StatusColor = result_server.color;
            loseServer= result_server.loseServerList;

            var dotNetFrameworkCheckService = new DotNetFrameworkCheckService();
            var result_dotnet = await dotNetFrameworkCheckService.CheckDotNetFrameworkAsync();
            CheckItems[2].Status = result_dotnet.status;
            CheckItems[2].StatusColor = result_dotnet.color;
            version = result_dotnet.foundReleases;

            var systemTimeCheckService = new SystemTimeCheckService();
            var result_time = await systemTimeCheckService.CheckSystemTimeAsync();
            CheckItems[3].Status = result_time.status;
            CheckItems[3].StatusColor = result_time.color;

            var firewallProgramCheckService = new FirewallProgramCheckService();
            var result_fw = await firewallProgramCheckService.CheckFirewallProgramAsync();
            CheckItems[4].Status = result_fw.status;
            CheckItems[4].StatusColor = result_fw.color;
            fireWall = result_fw.returnProgram;

            var localIPv4CheckService = new LocalIPv4CheckService();
            var result_ip = await localIPv4CheckService.GetLocalIPv4Async();
            // This row shows the address itself as its status, and the same text later feeds the
            // IP check in OnGenerateServerFile.
            CheckItems[5].Status = result_ip.localIP;
            CheckItems[5].StatusColor = result_ip.color;
            localIpv4 = result_ip.localIP;
        }

    }
}
