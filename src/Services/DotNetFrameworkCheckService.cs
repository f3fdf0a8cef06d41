/*
 * Finds the installed .NET Framework versions by walking the setup keys under HKEY_LOCAL_MACHINE
 * and turns the result into a status text and a colour. CheckDotNetFrameworkAsync runs the
 * registry scan on a worker thread. IsDotNetFrameworkReady opens each root path, TraverseSubKeys
 * recurses through every subkey below it, and ProcessVersionInfo adds each version it can read
 * from a key to one shared set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows.Media;
using Microsoft.Win32;

namespace _albenix.Services
{
    public class DotNetFrameworkCheckService
    {
        // Release值 -> 版本号映射
        private static readonly Dictionary<int, string> ReleaseToVersion = new Dictionary<int, string>
    {
        { 378389, "4.5" }, { 378675, "4.5.1" }, { 378758, "4.5.1" }, { 379893, "4.5.2" },
        { 393295, "4.6" }, { 393297, "4.6" }, { 394254, "4.6.1" }, { 394271, "4.6.1" },
        { 394802, "4.6.2" }, { 394806, "4.6.2" }, { 460798, "4.7" }, { 460805, "4.7" },
        { 461308, "4.7.1" }, { 461310, "4.7.1" }, { 461808, "4.7.2" }, { 461814, "4.7.2" },
        { 528040, "4.8" }, { 528049, "4.8" }, { 528209, "4.8" }, { 528372, "4.8" },
        { 528449, "4.8" }, { 528450, "4.8" }, { 533320, "4.8.1" }, { 533325, "4.8.1" }
    };

        /// <summary>
        /// 检查.NET Framework是否安装并获取版本列表
        /// </summary>
        public async Task<(string status, Brush color, List<string> foundReleases)> CheckDotNetFrameworkAsync()
        {

            // The registry scan blocks, so it runs through Task.Run; the found list is returned to
            // the caller in both outcomes.
            var (isReady, versions) = await Task.Run(() => IsDotNetFrameworkReady());

            return isReady
                ? (".NET Framework 就绪", Brushes.Green, versions)
                : ("未检测到 .NET Framework", Brushes.Red, versions);
        }

        private (bool, List<string>) IsDotNetFrameworkReady()
        {
            var versions = new HashSet<string>(); // 自动去重

            // The second path is the 32-bit view on 64-bit Windows. A missing path is skipped, and
            // a version found under both paths is kept once in the set.
            string[] registryPaths =
            {
            @"SOFTWARE\Microsoft\NET Framework Setup\NDP",
            @"SOFTWARE\WOW6432Node\Microsoft\NET Framework Setup\NDP"
        };

            foreach (string regPath in registryPaths)
            {
                using (RegistryKey ndpKey = Registry.LocalMachine.OpenSubKey(regPath))
                {
                    if (ndpKey != null)
                    {
                        // 递归遍历所有子项
                        TraverseSubKeys(ndpKey, versions);
                    }
                }
            }
            // Ready means at least one version was found. Sorting compares strings, so "4.0.30319"
            // comes before "4.5.1".
            return (versions.Count > 0, versions.OrderBy(v => v).ToList()); // 按版本排序
        }

        /// <summary>
        /// 递归遍历注册表所有子项
        /// </summary>
        private void TraverseSubKeys(RegistryKey parentKey, HashSet<string> versions)
        {
            foreach (string subKeyName in parentKey.GetSubKeyNames())
            {
                // Each subkey is checked for version values before its own children, and it is
                // disposed only once its whole branch is done.
                using (RegistryKey subKey = parentKey.OpenSubKey(subKeyName))
                {
                    // 检查当前子项是否包含版本信息
                    ProcessVersionInfo(subKey, versions);

                    // 递归遍历下一级子项
                    TraverseSubKeys(subKey, versions);
                }
            }
        }

        /// <summary>
        /// 提取所有版本格式
        /// </summary>
        private void ProcessVersionInfo(RegistryKey key, HashSet<string> versions)
        {
            // 1. 直接获取Version值 (适用于v4.0 Client/Full)
            if (key.GetValue("Version") is string version &&
                !string.IsNullOrEmpty(version))
            {
                versions.Add(version);
            }

            // 2. 处理更新版本 (v4.5+)
            if (key.GetValue("Release") is int release &&
                ReleaseToVersion.TryGetValue(release, out string mappedVersion))
            {
                // Reached only when Release is stored as an integer that ReleaseToVersion lists:
                // Release 528040 adds "4.8", while an unlisted value adds nothing.
                versions.Add(mappedVersion);
            }

            // 3. 处理4.0补丁版本 (如v4.0 4.0.30319.560)
            if (key.GetValue("TargetVersion") is string targetVer &&
                key.GetValue("Servicing") != null &&
                key.GetValue("Install") != null)
            {
                // TargetVersion counts only when the same key also has Servicing and Install
                // values, whatever those values hold.
                versions.Add(targetVer);
            }
        }
    }
}
