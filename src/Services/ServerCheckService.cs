/*
 * Reads server addresses from Storage/server.txt, one per line, and pings each host in turn with a
 * one-second timeout. The summary is green when at least one server replied, and the detail lists
 * every line that did not.
 */
using System;
using System.IO;
using System.Net.NetworkInformation;
using System.Windows.Media;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace _albenix.Services
{
    public class ServerCheckService
    {
        public async Task<(string status, Brush color, string loseServerList)> CheckServersFromFileAsync()
        {
            // The relative path resolves against the current working directory. A missing file
            // throws out of this method, because only the per-server ping is guarded.
            string filePath = Path.Combine("Storage", "server.txt");
            var servers = await Task.Run(() => File.ReadAllLines(filePath));
            int successCount = 0;
            List<string> unreachableServers = new List<string>();

            foreach (var server in servers)
            {
                var result = await CheckServerAsync(server);
                // This compares against the exact status literal that CheckServerAsync returns on
                // success, so the two must change together.
                if (result.status == "正常")
                {
                    successCount++;
                }
                else
                {
                    unreachableServers.Add(server);
                }
            }

            Brush color = successCount > 0 ? Brushes.Green : Brushes.Red;
            string status = $"连通服务器数量: {successCount}";
            string detail = unreachableServers.Count > 0 ? $"Ping 不通的服务器地址:\n{string.Join("\n", unreachableServers)}" : "所有服务器均正常";

            return (status, color, detail);
        }

        public async Task<(string status, Brush color)> CheckServerAsync(string server)
        {
            try
            {
                using (var ping = new Ping())
                {
                    // A line that is not an absolute URI, such as a blank line or a bare host
                    // name, throws here and is counted as unreachable.
                    var uri = new Uri(server);
                    var host = uri.Host;

                    var reply = await ping.SendPingAsync(host, 1000);
                    if (reply.Status == IPStatus.Success)
                    {
                        return ("正常", Brushes.Green);
                    }
                    return ("异常", Brushes.Red);
                }
            }
            catch
            {
                return ("异常", Brushes.Red);
            }
        }
    }
}
