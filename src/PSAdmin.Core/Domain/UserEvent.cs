/*
 * One audit record of a script run: who ran it, from which host and address, when, which script,
 * the variable values given and the text it produced.
 */
using System;

namespace PSAdmin.Core.Domain
{
    /// <summary>
    /// One line of the audit log.
    /// </summary>
    public class UserEvent
    {
        public virtual Guid Id { get; set; }
        public virtual UserBehaviour Behaviour { get; set; }
        public virtual string Username { get; set; }
        public virtual string HostName { get; set; }
        public virtual string IP { get; set; }
        public virtual DateTime DateCreated { get; set; }
        public virtual int? ScriptId { get; set; }
        public virtual string ScriptName { get; set; }
        /// <summary>
        /// The values entered for the run, for example "Who=World" for one variable.
        /// </summary>
        public virtual string ScriptVariables { get; set; }
        public virtual string ScriptOutput { get; set; }
    }
}
