/*
 * Checks internet reachability by sending one ping, with a one-second timeout, to a fixed public
 * host. A successful reply yields a green normal status. A failed reply, or any exception such as
 * a name lookup failure, yields red.
 */
using System;
using System.Net.NetworkInformation;
using System.Windows.Media;
using System.Threading.Tasks;

namespace _albenix.Services
{
    public class NetworkCheckService
    {
        public async Task<(string status, Brush color)> CheckNetworkAsync()
        {
            try
            {
                using (var ping = new Ping())
                {
                    var reply = await ping.SendPingAsync("baidu.com", 1000);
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
