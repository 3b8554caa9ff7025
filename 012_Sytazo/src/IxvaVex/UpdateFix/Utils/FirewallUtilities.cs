/*
 * Manages Windows Firewall allow rules by building netsh advfirewall command lines and running
 * them through cmd.exe. Program rules are added and deleted in inbound and outbound pairs, under
 * the file name both with and without its extension. They are looked up by file name, with the
 * full path then searched for in netsh's text. Port rules expand to four rules, TCP and UDP in
 * each direction, and each is checked before and after it is created. ExecuteCommand runs a
 * command without capturing its output, while ExecuteCommandWithOutput returns netsh's text for
 * the existence checks.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Sytazo.IxvaVex.UpdateFix.Utils
{
    internal static class FirewallUtilities
    {

        /// <summary>
        /// 判断是否存在指定文件的入站和出站规则 
        /// </summary>
        public static bool FirewallExceptionExists(string fileName)
        {
            // A missing file is logged and reported as true, so true does not always mean a rule
            // was found.
            if (!File.Exists(fileName))
            {
                LogHelper.Log($"File not exists: {fileName}");
                return true;
            }
            try
            {
                string argument = Path.GetFileName(fileName);
                string output = ExecuteCommandWithOutput($"netsh advfirewall firewall show rule name =\"{argument}\" verbose");
                // The query is by name only, for example "app.exe", so the output must also
                // contain the full path for the program's rule to count.
                if (!string.IsNullOrEmpty(output) && output.Contains(fileName))
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                LogHelper.Log($"Failed to check firewall exception: {ex.Message}");
                // Any failure starting cmd or reading its output yields false.
                return false;
            }
        }

        /// <summary>
        /// 添加Windows防火墙例外（入站和出站均允许）
        /// </summary>
        public static void AddFirewallException(string filePath)
        {
            if (!File.Exists(filePath))
            {
                LogHelper.Log($"File not exists: {filePath}");
                return;
            }
            try
            {
                
                // Path.GetFileName keeps the extension, so C:\Tools\app.exe gives rules named
                // "app.exe" here and "app" below.
                string fileName = Path.GetFileName(filePath);
                string inRuleCommand = $"netsh advfirewall firewall add rule name=\"{fileName}\" dir=in action=allow program=\"{filePath}\"";
                string outRuleCommand = $"netsh advfirewall firewall add rule name=\"{fileName}\" dir=out action=allow program=\"{filePath}\"";
                // Inbound is added before outbound; an exception here skips the remaining commands
                // and is only logged.
                ExecuteCommand(inRuleCommand);
                ExecuteCommand(outRuleCommand);

                // 处理文件简称 因为netsh通过文件名查询的规则会查到文件简称情况下的匹配规则
                fileName = Path.GetFileNameWithoutExtension(filePath);
                // GetFileNameWithoutExtension is empty for a name like ".exe", in which case only
                // the first pair is added.
                if (!string.IsNullOrEmpty(fileName))
                {
                    inRuleCommand = $"netsh advfirewall firewall add rule name=\"{fileName}\" dir=in action=allow program=\"{filePath}\"";
                    outRuleCommand = $"netsh advfirewall firewall add rule name=\"{fileName}\" dir=out action=allow program=\"{filePath}\"";
                    ExecuteCommand(inRuleCommand);
                    ExecuteCommand(outRuleCommand);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log($"Failed to add firewall exception：{ex.Message}");
            }
        }

        /// <summary>
        /// 添加防火墙端口例外
        /// </summary>
        /// <param name="name">例外的端口控制名</param>
        /// <param name="port">端口</param>
        public static void AddFirewallPortException(string name, ushort port)
        {
            // A single port becomes its decimal text, e.g. 8080 gives "8080".
            string localPort = $"{port}";
            AddFirewallPortException(name, localPort);
        }

        /// <summary>
        /// 添加防火墙端口例外
        /// </summary>
        /// <param name="name">例外的端口控制名</param>
        /// <param name="startPoint">起始的端口</param>
        /// <param name="endPoint">终止的端口</param>
        /// <exception cref="ArgumentException">起始的端口号不能大于等于终止的端口号</exception>
        public static void AddFirewallPortException(string name, ushort startPoint, ushort endPoint)
        {
            // Equal ends are rejected too, so 80 and 80 throws; a single port must use the
            // one-port overload.
            if (startPoint >= endPoint)
            {
                throw new ArgumentException($"起始的端口号{startPoint}不能大于等于结束的端口号 {endPoint}");
            }
            // e.g. 1000 and 2000 give "1000-2000", netsh's range syntax.
            string localPort = $"{startPoint}-{endPoint}";
            AddFirewallPortException(name, localPort);
        }

        /// <summary>
        /// localPort goes to netsh as given; there is no catch here, so exceptions from starting
        /// the netsh processes reach the caller.
        /// </summary>
        public static void AddFirewallPortException(string name, string localPort)
        {
            ExecuteExceptionPortCommand(name, "TCP", "in", localPort);
            ExecuteExceptionPortCommand(name, "TCP", "out", localPort);
            ExecuteExceptionPortCommand(name, "UDP", "in", localPort);
            ExecuteExceptionPortCommand(name, "UDP", "out", localPort);
        }

        private static void ExecuteExceptionPortCommand(string name, string protocol, string dir, string localPort)
        {
            // The name is made distinct per direction, protocol and port: "Svc", "in", "TCP",
            // "8080" gives "SvcinTCP8080", so the four rules can be checked one by one.
            name = name + dir + protocol + localPort;

            // A rule that already has this name is left as it is, so repeated calls do not add it
            // again.
            if (ExistFirewallException(name))
            {
                return;
            }
            string cmd =
                $"netsh advfirewall firewall add rule name=\"{name}\" dir={dir} action=allow protocol={protocol} localport={localPort}";
            // Tries at most three times and stops as soon as the rule shows up; after three misses
            // it returns without reporting anything.
            for (int i = 0; i < 3; i++)
            {
                ExecuteCommand(cmd);
                if (ExistFirewallException(name))
                {
                    break;
                }
            }
        }

        private static bool ExistFirewallException(string name)
        {
            string result =
                ExecuteCommandWithOutput($"netsh advfirewall firewall show rule name=\"{name}\" verbose");
            // Matching is a substring search of netsh's text for the name.
            if (!string.IsNullOrEmpty(result) && result.Contains(name))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 移除Windows防火墙例外（入站和出站均允许）
        /// </summary>
        /// <param name="fileName"></param>
        public static void RemoveFirewallException(string fileName)
        {
            try
            {
                // FileInfo only parses the path and the file need not exist, unlike in
                // AddFirewallException, so rules for a deleted program can still be removed.
                FileInfo fileInfo = new FileInfo(fileName);

                string name = fileInfo.Name;
                // The program filter limits deletion to rules of this name that target this path.
                string inRuleCommand = $"netsh advfirewall firewall delete rule name=\"{name}\" dir=in program=\"{fileName}\"";
                string outRuleCommand = $"netsh advfirewall firewall delete rule name=\"{name}\" dir=out program=\"{fileName}\"";
                ExecuteCommand(inRuleCommand);
                ExecuteCommand(outRuleCommand);

                // 处理文件简称 因为netsh通过文件名查询的规则会查到文件简称情况下的匹配规则
                name = Path.GetFileNameWithoutExtension(fileName);
                if(!string.IsNullOrEmpty(name))
                {
                    inRuleCommand = $"netsh advfirewall firewall delete rule name=\"{name}\" dir=in program=\"{fileName}\"";
                    outRuleCommand = $"netsh advfirewall firewall delete rule name=\"{name}\" dir=out program=\"{fileName}\"";
                    ExecuteCommand(inRuleCommand);
                    ExecuteCommand(outRuleCommand);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log($"Failed to remove firewall exception：{ex.Message}");
            }
        }

        public static void RestartFirewall()
        {
            try
            {
                // Through &&, cmd turns the firewall back on only if turning it off succeeded;
                // both commands act on the current profile only.
                ExecuteCommand("netsh advfirewall set currentprofile state off && netsh advfirewall set currentprofile state on");
            }
            catch (Exception ex)
            {
                LogHelper.Log($"Failed to RestartFirewall：{ex.Message}");
            }
        }

        /// <summary>
        /// Starts cmd and waits for it without reading its exit code, so a rule check right after
        /// sees what netsh did.
        /// </summary>
        public static void ExecuteCommand(string command)
        {
            // /C makes cmd exit after the command, and /S sets how cmd treats the quotes around
            // the quoted names and paths in it.
            ProcessStartInfo startInfo = new ProcessStartInfo("cmd.exe", "/S /C " + command)
            {
                CreateNoWindow = true,
                UseShellExecute = true,
                WindowStyle = ProcessWindowStyle.Hidden
            };
            // With UseShellExecute, Process.Start can return null, in which case there is nothing
            // to wait for.
            Process.Start(startInfo)?.WaitForExit();
        }

        public static string ExecuteCommandWithOutput(string command)
        {

            ProcessStartInfo startInfo = new ProcessStartInfo("cmd.exe", "/S /C " + command)
            {
                CreateNoWindow = true,
                UseShellExecute = false,
                WindowStyle = ProcessWindowStyle.Hidden,
                RedirectStandardOutput = true
            };
            Process p = new Process();
            p.StartInfo = startInfo;
            p.Start();
            // Output is read to the end before waiting, since waiting first could block once the
            // pipe buffer fills.
            var result = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return result;
        }
    }
}
