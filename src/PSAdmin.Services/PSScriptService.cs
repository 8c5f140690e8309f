using System;
using System.Text;
using PSAdmin.Core.Interfaces;
using PSAdmin.Core.Domain;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Collections.ObjectModel;
using PSAdmin.Core;
using log4net;
using log4net.Config;
using System.IO;
using System.Web;
using System.Runtime.InteropServices;
using System.Security.Principal;
using PSAdmin.Core.Utils;

namespace PSAdmin.Services
{
    public class PSScriptService : IScriptService
    {
        private ITemplateService _templateService;
        private ILoggerService _loggerService;

        #region IScriptService Members

        private WindowsImpersonationContext _impersonationContext;

        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool LogonUser(string lpszUsername,
        string lpszDomain,
        string lpszPassword,
        int dwLogonType,
        int dwLogonProvider,
        ref IntPtr phToken);
        [DllImport("kernel32", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr handle);
        private IntPtr _userToken = IntPtr.Zero;


        public PSScriptService(ITemplateService templateService, ILoggerService loggerService)
        {
            _templateService = templateService;
            _loggerService = loggerService;
        }

        /// <summary>
        /// Impersonation is started before the runspace is created and ended once Invoke returns or
        /// fails, so the script runs under the other account.
        /// </summary>
        public string ExecuteScript(PSScript script)
        {
            StringBuilder sb = new StringBuilder();
            
            // create Powershell runspace
            RunspaceConfiguration runspaceConfiguration = RunspaceConfiguration.Create();

            _loggerService.Info(string.Format("Beginning impersonation for script {0}", script.Name));

            if (script.Impersonate)
            {
                // Impersonation only starts when at least one of username, password or domain is
                // set.
                if (!String.IsNullOrEmpty(script.Username) || !String.IsNullOrEmpty(script.Password) || !String.IsNullOrEmpty(script.Domain))
                {
                    // decrypt password
                    string password = EncryptionHelper.Decrypt(script.Password);

                    BeginImpersonation(script.Username, password, script.Domain);
                }
            }

            // create a new hosted Runspace using the configuration
            Runspace runspace = RunspaceFactory.CreateRunspace(runspaceConfiguration);

            // open it
            if (runspace.RunspaceStateInfo.State == RunspaceState.BeforeOpen)
            {
                // Open is called only when the runspace is in its BeforeOpen state.
                runspace.Open();
            }

            // create a pipeline and feed it the script text
            using (Pipeline pipeline = runspace.CreatePipeline())
            {

                pipeline.Commands.AddScript(script.CommandText);

                // add an extra command to transform the script output objects into nicely formatted strings
                Command cmd = new Command("Out-String");
                // Out-String with a width of 900 turns output objects into formatted text so long
                // lines are not cut at the console default width.
                cmd.Parameters.Add("Width", 900);
                pipeline.Commands.Add(cmd);
                Collection<PSObject> results = null;

                try
                {
                    // execute the script
                    results = pipeline.Invoke();
                }
                catch (CommandNotFoundException cex)
                {
                    // When Invoke throws, the runspace is closed and the message is returned in
                    // place of the timestamped output.
                    runspace.Close();
                    return string.Format("The command {0} does not exist.", cex.CommandName);
                }
                catch (Exception ex)
                {
                    runspace.Close();
                    return ex.Message;
                }
                finally
                {
                    // Runs on both success and failure, so the caller's identity is restored
                    // before results are formatted.
                    EndImpersonation();
                }

                // convert the results into a PowerShell flavored string
                // because M$FT just grabs objecty.ToString()
                foreach (PSObject obj in results)
                {
                    sb.AppendLine(obj.ToString());
                }
            }

            // close runspace
            runspace.Close();

            // output the results
            return string.Format("\n{0}: PSAdmin -> {1}\n{2}\n\n", DateTime.Now.ToLongTimeString(), script.Name, sb.ToString());
        }

        /// <summary>
        /// Any impersonation still active on this instance is ended first, so contexts never nest.
        /// </summary>
        private void BeginImpersonation(string username, string password, string domain)
        {
            // end it if we have it
            EndImpersonation();

            _loggerService.Info("User Before Impersonation: " + WindowsIdentity.GetCurrent().Name);

            // Logon type 2 and provider 0 request an interactive logon through the default
            // provider.
            const int LOGON32_PROVIDER_DEFAULT = 0;
            //This parameter causes LogonUser to create a primary token.
            const int LOGON32_LOGON_INTERACTIVE = 2;

            // Call LogonUser to obtain a handle to an access token.
            bool loggedIn = LogonUser(username, domain, password,
                LOGON32_LOGON_INTERACTIVE, LOGON32_PROVIDER_DEFAULT,
                ref _userToken);

            // On failure the Win32 error code is read right away, since SetLastError holds it only
            // until the next native call.
            if (loggedIn == false)
            {
                // yell...
                throw new Exception(String.Format("LogonUser returned error {0}", Marshal.GetLastWin32Error()));
            }

            // The identity is built from the token LogonUser wrote into _userToken; impersonation
            // lasts until EndImpersonation calls Undo.
            using (WindowsIdentity tempWindowsIdentity = new WindowsIdentity(_userToken))
            {
                _impersonationContext = tempWindowsIdentity.Impersonate();
            }

            _loggerService.Info("User After Impersonation: " + WindowsIdentity.GetCurrent().Name);
        }

        /// <summary>
        /// Does nothing when no impersonation is active; the context is cleared even if Undo
        /// throws.
        /// </summary>
        private void EndImpersonation()
        {
            if (_impersonationContext != null)
            {
                try
                {
                    // revert to pre-impersonation identity
                    _impersonationContext.Undo();
                }
                finally
                {
                    // clean up the underlying token
                    _impersonationContext.Dispose();
                    _impersonationContext = null;
                    CloseHandle(_userToken);
                    _userToken = IntPtr.Zero;
                }
            }
        }

        #endregion
    }
}
