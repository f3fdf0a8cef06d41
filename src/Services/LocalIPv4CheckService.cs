/*
 * Finds one IPv4 address of this machine for display, paired with green when one is found and red
 * otherwise. The lookup runs on a thread-pool task. It gathers IPv4 unicast addresses from
 * adapters that are up, not loopback, and whose description does not mention virtual. It then
 * ranks them by address range.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows.Media;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace _albenix.Services
{
    public class LocalIPv4CheckService
    {
        public async Task<(string localIP, Brush color)> GetLocalIPv4Async()
        {
            try
            {
                // A null or empty result, as when no adapter qualifies, becomes a red not-found
                // message.
                var ipAddress = await Task.Run(() => GetActiveIPv4Address());
                return string.IsNullOrEmpty(ipAddress)
                    ? ("未找到有效IPv4地址", Brushes.Red)
                    : (ipAddress, Brushes.Green);
            }
            catch (Exception ex)
            {
                return ($"获取IP地址失败: {ex.Message}", Brushes.Red);
            }
        }

        private string GetActiveIPv4Address()
        {
            var candidates = new List<string>();

            foreach (var nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                // The description test ignores case.
                if ((nic.OperationalStatus != OperationalStatus.Up ||
                     nic.NetworkInterfaceType == NetworkInterfaceType.Loopback ||
                     nic.Description.IndexOf("virtual", StringComparison.OrdinalIgnoreCase) >= 0) ) continue;

                foreach (var addr in nic.GetIPProperties().UnicastAddresses)
                {
                    if (addr.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    {
                        candidates.Add(addr.Address.ToString());
                    }
                }
            }

            // 优先10.x.x.x‌，其次192.168.x.x‌，最后172.16-31.x.x‌及169.254.x.x
            return candidates
                .OrderByDescending(ip =>
                    ip.StartsWith("10.") ? 3 :
                    ip.StartsWith("192.168.") ? 2 :
                    IsInPrivateRange(ip) ? 1 : 0)
                .FirstOrDefault();
        }

        // 辅助方法：验证是否属于172.16.0.0/12‌或169.254.0.0/16
        private bool IsInPrivateRange(string ipAddress)
        {
            // Text that fails to parse counts as outside both ranges.
            if (System.Net.IPAddress.TryParse(ipAddress, out var ip))
            {
                var bytes = ip.GetAddressBytes();
                if ((bytes[0] == 172) && (bytes[1] >= 16) && (bytes[1] <= 31)) return true;
                if ((bytes[0] == 169) && (bytes[1] == 254)) return true;
            }
            return false;
        }
    }
}
