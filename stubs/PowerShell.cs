// Stand-in for System.Management.Automation (the PowerShell SDK for .NET Framework is not served):
// the runspace and command objects; PowerShellPipeline.cs runs them with the PowerShell program.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace System.Management.Automation
{
    public class PSObject
    {
        private readonly object value;

        public PSObject(object value)
        {
            this.value = value;
        }

        public override string ToString()
        {
            return value == null ? "" : value.ToString();
        }
    }

    public class CommandNotFoundException : Exception
    {
        public CommandNotFoundException(string message) : base(message)
        {
        }

        public string CommandName { get; set; }
    }
}

namespace System.Management.Automation.Runspaces
{
    public enum RunspaceState
    {
        BeforeOpen, Opened, Closed
    }

    public class RunspaceStateInfo
    {
        public RunspaceState State { get; internal set; }
    }

    public class RunspaceConfiguration
    {
        public static RunspaceConfiguration Create()
        {
            return new RunspaceConfiguration();
        }
    }

    public static class RunspaceFactory
    {
        /// <summary>
        /// The configuration is ignored here, whereas the SDK builds the runspace from it.
        /// </summary>
        public static Runspace CreateRunspace(RunspaceConfiguration configuration)
        {
            return new Runspace();
        }
    }

    public class Runspace
    {
        public RunspaceStateInfo RunspaceStateInfo { get; } = new RunspaceStateInfo();

        /// <summary>
        /// Open and Close only record the state. No session is started, so the pipelines of one
        /// runspace share no variables, unlike the SDK.
        /// </summary>
        public void Open()
        {
            RunspaceStateInfo.State = RunspaceState.Opened;
        }

        public void Close()
        {
            RunspaceStateInfo.State = RunspaceState.Closed;
        }

        public Pipeline CreatePipeline()
        {
            return new Pipeline();
        }
    }

    public class CommandParameterCollection : Collection<KeyValuePair<string, object>>
    {
        public void Add(string name, object value)
        {
            Add(new KeyValuePair<string, object>(name, value));
        }
    }

    public class Command
    {
        internal bool IsScript;

        public Command(string command)
        {
            CommandText = command;
        }

        public string CommandText { get; }
        public CommandParameterCollection Parameters { get; } = new CommandParameterCollection();
    }

    public class CommandCollection : Collection<Command>
    {
        public void AddScript(string scriptContents)
        {
            Add(new Command(scriptContents) { IsScript = true });
        }
    }
}
