/*
 * Reports whether the Windows Firewall allows a program whose file name contains "机房管理".
 * GetAllowedFirewallPrograms reads every rule stored under the firewall policy key and keeps the
 * application paths of active allow rules. CheckFirewallProgramAsync filters those paths by file
 * name and builds the status text, the colour and a newline-joined path list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media;

using Microsoft.Win32;


namespace _albenix.Services
{
    public class FirewallProgramCheckService
    {
        /// <summary>
        /// 异步检查机房管理是否被防火墙放通
        /// </summary>
        /// <returns>返回元组：(状态消息, 状态颜色, 放通的程序路径)</returns>
        public async Task<(string status, Brush color, string returnProgram)> CheckFirewallProgramAsync()
        {

            List<string> allowedPrograms = await Task.Run(() => GetAllowedFirewallPrograms());
            List<string> matchedPrograms = allowedPrograms
              .Where(p => Path.GetFileName(p).Contains("机房管理"))
              .ToList();

            if (matchedPrograms.Any())
            {
                // Matching paths are joined with "\n"; FirewallManagementWindow splits this text
                // on the same character to fill its list.
                return (
                    "程序 机房管理 已被防火墙放通。\n点按钮查看是否是启动的机房版路径",
                    Brushes.GreenYellow,
                     string.Join("\n", matchedPrograms)
                );
            }

            return (
            "程序 机房管理 未被防火墙放通",
            Brushes.Red,
            "无对应规则"
            );

        }

        private List<string> GetAllowedFirewallPrograms()
        {
            var allowedPrograms = new List<string>();

            using (var key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\SharedAccess\Parameters\FirewallPolicy\FirewallRules"))
            {
                if (key == null)
                    return allowedPrograms;

                foreach (var name in key.GetValueNames())
                {
                    var ruleValue = key.GetValue(name)?.ToString();
                    if (string.IsNullOrEmpty(ruleValue))
                        continue;

                    // Each rule value is a '|'-separated list of Key=Value pieces. Pieces without
                    // '=' are dropped, and a key repeated in any letter case keeps its last value.
                    // For "Action=Allow|Active=TRUE|App=%SystemRoot%\a.exe" the dictionary holds
                    // Action, Active and App.
                    var ruleData = ruleValue.Split('|')
                        .Where(p => p.Contains('='))
                        .Select(p =>
                        {
                            var split = p.Split(new[] { '=' }, 2);
                            return new { Key = split[0].Trim(), Value = split.Length > 1 ? split[1].Trim() : null };
                        })
                        .GroupBy(x => x.Key, StringComparer.OrdinalIgnoreCase)
                        .ToDictionary(g => g.Key, g => g.Last().Value, StringComparer.OrdinalIgnoreCase);

                    // Only rules whose Action is Allow and whose Active is TRUE, compared ignoring
                    // case, are kept; a rule lacking either key is skipped.
                    if (!ruleData.TryGetValue("Action", out var action) || !action.Equals("Allow", StringComparison.OrdinalIgnoreCase))
                        continue;

                    if (!ruleData.TryGetValue("Active", out var active) || !active.Equals("TRUE", StringComparison.OrdinalIgnoreCase))
                        continue;

                    if (ruleData.TryGetValue("App", out var appPath))
                    {
                        appPath = Environment.ExpandEnvironmentVariables(appPath);
                        allowedPrograms.Add(appPath);
                    }
                }
            }

            // Several rules may name the same program, so duplicate paths are removed here.
            return allowedPrograms.Distinct().ToList();
        }
    }
}
