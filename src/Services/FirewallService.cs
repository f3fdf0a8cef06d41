/*
 * Runs netsh in a hidden child process to add an inbound allow rule for a program, or to delete
 * every rule bound to a program path. Both methods do the blocking process work on a thread-pool
 * task and never throw. Each returns a success flag and a message built from netsh's output, its
 * error stream or the caught exception.
 */
using System;
using System.Diagnostics;
using Microsoft.Win32;
using System.Threading.Tasks;
using System.Security.Principal;

namespace _albenix.Services
{
    public class FirewallService
    {
        public async Task<(bool success, string message)> AddProgramToFirewallAsync(string programPath)
        {
            return await Task.Run(() =>
            {
                try
                {
                    // Double quotes are stripped so the path cannot close the quoted name or
                    // program argument early; a null path becomes an empty value in the command.
                    string safePath = programPath?.Replace("\"", string.Empty);
                    using var process = new Process
                    {
                        StartInfo = new ProcessStartInfo
                        {
                            FileName = "netsh",
                            Arguments = $"advfirewall firewall add rule name=\"Allow {safePath}\" dir=in action=allow program=\"{safePath}\" enable=yes",
                            RedirectStandardOutput = true,
                            RedirectStandardError = true,
                            UseShellExecute = false,
                            CreateNoWindow = true
                        }
                    };
                    process.Start();
                    process.WaitForExit();

                    string output = process.StandardOutput.ReadToEnd();
                    string error = process.StandardError.ReadToEnd();

                    // Only exit code zero counts as success; the message then carries standard
                    // output, otherwise standard error.
                    if (process.ExitCode == 0)
                    {
                        return (true, $"程序已成功添加到防火墙允许列表: {output}");
                    }
                    else
                    {
                        return (false, $"添加程序到防火墙允许列表失败: {error}");
                    }
                }
                catch (Exception ex)
                {
                    return (false, $"添加程序到防火墙允许列表失败: {ex.Message}");
                }
            });
        }

        public async Task<(bool success, string message)> RemoveProgramFromFirewallAsync(string programPath)
        {
            return await Task.Run(() =>
            {
                try
                {
                    // A null path throws here and lands in the generic catch, which reports the
                    // exception type and message.
                    programPath = programPath.Trim().Trim('"').Replace("\"", string.Empty);  // 清理路径

                    // name=all combined with a program filter deletes every rule bound to that
                    // path, whatever the rule is called.
                    using var process = new Process
                    {
                        StartInfo = new ProcessStartInfo
                        {
                            FileName = "netsh",
                            Arguments = $"advfirewall firewall delete rule name=all program=\"{programPath}\"",
                            RedirectStandardOutput = true,
                            RedirectStandardError = true,
                            UseShellExecute = false,
                            CreateNoWindow = true,
                            Verb = "runas"
                        }
                    };

                    // Redirecting the output streams needs shell execution turned off.
                    process.StartInfo.UseShellExecute = false;
                    process.Start();
                    // Waits at most ten seconds for netsh to exit before its output is read.
                    process.WaitForExit(10000);  // 10秒超时

                    string output = process.StandardOutput.ReadToEnd();
                    string error = process.StandardError.ReadToEnd();

                    // 错误处理
                    if (output.Contains("No rules match"))
                        return (false, $"规则不存在: {programPath}");

                    // A no-match line on standard output and the localized not-found text on
                    // standard error are both reported as a missing rule, before the exit code is
                    // looked at.
                    if (error.Contains("找不到"))
                        return (false, $"规则不存在: {programPath}");

                    return process.ExitCode == 0
                        ? (true, $"成功删除{output.Trim()}")
                        : (false, $"失败 (代码{process.ExitCode}): {error.Trim()}");
                }
                catch (System.ComponentModel.Win32Exception ex) when (ex.NativeErrorCode == 1223)
                {
                    // A Win32Exception with native code 1223 is reported as a cancellation rather
                    // than as a general error.
                    return (false, "操作被用户取消");
                }
                catch (Exception ex)
                {
                    return (false, $"意外错误: {ex.GetType().Name} - {ex.Message}");
                }
            });
        }
    }
}
