/*
 * Compares the local UTC clock with time fetched from a fixed NTP server and passes when they
 * differ by at most five seconds. The query sends one 48-byte UDP request and waits up to three
 * seconds for a reply. Any failure becomes a red message.
 */
using System;
using System.Net.Sockets;
using System.Windows.Media;
using System.Threading.Tasks;
using Microsoft.Win32;

namespace _albenix.Services
{
    public class SystemTimeCheckService
    {
        private const int AllowedTimeDeviation = 5; // 允许的时间偏差,单位秒
        private const string NtpServer = "ntp.aliyun.com"; // 使用阿里云NTP服务器

        public async Task<(string status, Brush color)> CheckSystemTimeAsync()
        {
            try
            {
                // 获取网络时间
                DateTime networkTime = await GetNetworkTimeAsync();
                DateTime systemTime = DateTime.UtcNow;

                // 计算时间偏差
                TimeSpan deviation = systemTime - networkTime;

                // A positive deviation means the local clock is ahead. With network time 12:00:00
                // and local time 12:00:07, the 7 seconds exceed the limit and the result is red,
                // while -3 seconds passes.
                if (Math.Abs(deviation.TotalSeconds) <= AllowedTimeDeviation)
                {
                    return ("系统时间正确", Brushes.Green);
                }
                else
                {
                    return ($"系统时间偏差过大: {deviation.TotalSeconds} 秒", Brushes.Red);
                }
            }
            catch (Exception ex)
            {
                return ($"无法检查系统时间: {ex.Message}", Brushes.Red);
            }
        }

        private async Task<DateTime> GetNetworkTimeAsync()
        {
            var ntpData = new byte[48];
            ntpData[0] = 0x1B; // LI, Version, Mode

            // 使用异步 UDP
            using (var udpClient = new UdpClient())
            {
                udpClient.Connect(NtpServer, 123);
                await udpClient.SendAsync(ntpData, ntpData.Length);

                var receiveTask = udpClient.ReceiveAsync();
                // If the three-second delay finishes first, the request is given up with a
                // TimeoutException.
                if (await Task.WhenAny(receiveTask, Task.Delay(3000)) != receiveTask)
                {
                    throw new TimeoutException("NTP 服务器无响应");
                }

                var response = receiveTask.Result;
                // Bytes 40 to 47 hold the server's transmit timestamp as big-endian seconds and
                // fraction since 1900, hence the byte swap on a little-endian host.
                ulong intPart = SwapEndianness(BitConverter.ToUInt32(response.Buffer, 40));
                ulong fractPart = SwapEndianness(BitConverter.ToUInt32(response.Buffer, 44));

                // The fraction is scaled by 1000/2^32 into milliseconds, so 0x80000000 adds 500
                // ms.
                DateTime networkDateTime = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc)
                    .AddMilliseconds((intPart * 1000) + (fractPart * 1000UL / 0x100000000UL));

                return networkDateTime;
            }
        }

        /// <summary>
        /// Reverses the byte order of the low 32 bits, turning 0x11223344 into 0x44332211.
        /// </summary>
        private static uint SwapEndianness(ulong x)
        {
            return (uint)(((x & 0x000000ff) << 24) +
                           ((x & 0x0000ff00) << 8) +
                           ((x & 0x00ff0000) >> 8) +
                           ((x & 0xff000000) >> 24));
        }
    }
}
