// Stand-in for the Pipeline of System.Management.Automation (the PowerShell SDK for .NET Framework is not
// served): the commands are run by the PowerShell program (pwsh; the PWSH variable may name it).
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.Text;

namespace System.Management.Automation.Runspaces
{
    public class Pipeline : IDisposable
    {
        private const int NotFound = 87, Failed = 88;

        public CommandCollection Commands { get; } = new CommandCollection();

        public void Dispose()
        {
        }

        /// <summary>
        /// Each call starts a new pwsh process, so nothing carries over between calls, unlike SDK
        /// pipelines that share their runspace's session. The call gives at most one PSObject
        /// holding all of the text written, where the SDK gives one per object. Error-stream text
        /// is used only when the process fails with no output.
        /// </summary>
        public Collection<PSObject> Invoke()
        {
            var psi = new ProcessStartInfo(Environment.GetEnvironmentVariable("PWSH") ?? "pwsh",
                "-NoLogo -NoProfile -NonInteractive -Command -");
            psi.UseShellExecute = false;
            psi.RedirectStandardInput = psi.RedirectStandardOutput = psi.RedirectStandardError = true;
            psi.StandardOutputEncoding = psi.StandardErrorEncoding = new UTF8Encoding(false);
            psi.EnvironmentVariables["NO_COLOR"] = "1";
            psi.EnvironmentVariables["POWERSHELL_TELEMETRY_OPTOUT"] = "1";
            string output, error;
            int code;
            using (Process p = Process.Start(psi))
            {
                var errorTask = p.StandardError.ReadToEndAsync();
                byte[] input = Encoding.ASCII.GetBytes(Script() + "\n");
                p.StandardInput.BaseStream.Write(input, 0, input.Length);
                p.StandardInput.Close();
                output = p.StandardOutput.ReadToEnd();
                error = errorTask.Result;
                p.WaitForExit();
                code = p.ExitCode;
            }
            if (code == NotFound)
            {
                string[] parts = output.Split(new[] { '\n' }, 2);
                throw new CommandNotFoundException(parts[parts.Length - 1]) { CommandName = parts[0] };
            }
            if (code == Failed || (code != 0 && output.Length == 0 && error.Length > 0))
            {
                throw new Exception(code == Failed ? output : error.Trim());
            }
            var results = new Collection<PSObject>();
            if (output.Length > 0)
            {
                results.Add(new PSObject(output));
            }
            return results;
        }

        // One line: script blocks made from the scripts, piped into the commands.
        private string Script()
        {
            var blocks = new StringBuilder();
            var pipe = new StringBuilder();
            for (int i = 0; i < Commands.Count; i++)
            {
                Command c = Commands[i];
                pipe.Append(i == 0 ? "& " : " | & ");
                if (c.IsScript)
                {
                    blocks.AppendFormat("$b{0} = [ScriptBlock]::Create({1}); ", i, Text(c.CommandText));
                    pipe.Append("$b" + i);
                    continue;
                }
                pipe.Append(Text(c.CommandText));
                foreach (KeyValuePair<string, object> p in c.Parameters)
                {
                    pipe.AppendFormat(" -{0}:{1}", p.Key, Value(p.Value));
                }
            }
            return "try { " + blocks + "} catch { [Console]::Out.Write($_.Exception.InnerException.Message); exit " + Failed + " }; "
                + "try { " + pipe + " } "
                + "catch [System.Management.Automation.CommandNotFoundException] { [Console]::Out.Write($_.Exception.CommandName + \"`n\" + $_.Exception.Message); exit " + NotFound + " } "
                + "catch { [Console]::Out.Write($_.Exception.Message); exit " + Failed + " }";
        }

        // PowerShell's parameter binding converts the text to the parameter's type.
        private static string Value(object value)
        {
            return Text(Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        // A string expression that survives any quotes or braces in the text.
        private static string Text(string s)
        {
            return "([Text.Encoding]::UTF8.GetString([Convert]::FromBase64String('"
                + Convert.ToBase64String(Encoding.UTF8.GetBytes(s ?? "")) + "')))";
        }
    }
}
