/*
 * Resynchronizes the Windows clock by running command-line tools in hidden child processes. It
 * registers the time service with w32tm, starts it with net, then asks w32tm to resync. The public
 * method always runs the registration step first and stops if it fails. Every outcome, thrown
 * exceptions included, is returned as a success flag plus a message.
 */
using System;
using System.Windows;
using System.Diagnostics;
using Microsoft.Win32;
using System.Threading.Tasks;

namespace _albenix.Services
{
    public class SystemTimeService
    {
        /// <summary>
        /// Registration must succeed: a non-zero exit returns a failure carrying its error stream.
        /// The exit code of the later start step is not examined, so a service that is already
        /// running still leads on to the resync.
        /// </summary>
        private async Task<(bool success, string message)> RegisterAndStartTimeServiceAsync()
        {
            return await Task.Run(() =>
            {
                try
                {
                    // 注册 Windows 时间服务
                    using Process registerProcess = new Process
                    {
                        StartInfo = new ProcessStartInfo
                        {
                            FileName = "w32tm",
                            Arguments = "/register",
                            RedirectStandardOutput = true,
                            RedirectStandardError = true,
                            UseShellExecute = false,
                            CreateNoWindow = true
                        }
                    };
                    registerProcess.Start();
                    registerProcess.WaitForExit();

                    if (registerProcess.ExitCode != 0)
                    {
                        string registerError = registerProcess.StandardError.ReadToEnd();
                        return (false, $"注册时间服务失败: {registerError}");
                    }

                    // 启动 Windows 时间服务
                    using Process startProcess = new Process
                    {
                        StartInfo = new ProcessStartInfo
                        {
                            FileName = "net",
                            Arguments = "start w32time",
                            RedirectStandardOutput = true,
                            RedirectStandardError = true,
                            UseShellExecute = false,
                            CreateNoWindow = true
                        }
                    };
                    startProcess.Start();
                    startProcess.WaitForExit();

                    // 无论是否成功启动，都尝试同步时间
                    return (true, "时间服务已注册并启动");
                }
                catch (Exception ex)
                {
                    return (false, $"注册并启动时间服务失败: {ex.Message}");
                }
            });
        }

        public async Task<(bool success, string message)> SyncSystemTimeImmediatelyAsync()
        {
            // The async lambda lets the registration task be awaited inside the thread-pool task,
            // and any exception from either step is caught below.
            return await Task.Run(async () =>
            {
                try
                {
                    // 首先注册并启动时间服务
                    var serviceResult = await RegisterAndStartTimeServiceAsync();
                    // A failed registration result is passed back unchanged, and no resync is
                    // attempted.
                    if (!serviceResult.success)
                    {
                        return serviceResult;
                    }

                    // 执行时间同步
                    using Process process = new Process
                    {
                        StartInfo = new ProcessStartInfo
                        {
                            FileName = "w32tm",
                            Arguments = "/resync",
                            RedirectStandardOutput = true,
                            RedirectStandardError = true,
                            UseShellExecute = false,
                            CreateNoWindow = true
                        }
                    };
                    // The resync asks the time service, now started, to synchronize at once.
                    process.Start();
                    process.WaitForExit();

                    string output = process.StandardOutput.ReadToEnd();
                    string error = process.StandardError.ReadToEnd();

                    // The resync counts as successful only with exit code zero; on failure the
                    // message carries w32tm's standard error.
                    if (process.ExitCode == 0)
                    {
                        return (true, "系统时间校准成功");
                    }
                    else
                    {
                        return (false, $"系统时间校准失败: {error}");
                    }
                }
                catch (Exception ex)
                {
                    return (false, $"系统时间校准失败: {ex.Message}");
                }
            });
        }
    }
}
