using System.Collections.Generic;
using PSAdmin.Core.Security;

namespace PSAdmin.Core.Domain
{
    /// <summary>
    /// A stored script: its text with variable tokens, the roles that may run it and the account
    /// it may run as (the password is kept encrypted).
    /// </summary>
    public class PSScript
    {
        public PSScript()
        {
            Roles = new List<UserRole>();
            Variables = new List<PSScriptVariable>();
        }

        public virtual int Id { get; set; }
        public virtual string Name { get; set; }
        public virtual string CommandText { get; set; }
        public virtual bool Impersonate { get; set; }
        public virtual string Username { get; set; }
        public virtual string Password { get; set; }
        public virtual string Domain { get; set; }
        public virtual ICollection<UserRole> Roles { get; set; }
        public virtual ICollection<PSScriptVariable> Variables { get; set; }

        public virtual bool HasVariables
        {
            get { return Variables.Count > 0; }
        }

        public virtual void AddScriptVariable(PSScriptVariable variable)
        {
            variable.Script = this;
            Variables.Add(variable);
        }
    }
}
