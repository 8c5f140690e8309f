#region

using System;
using System.Configuration;
using System.Linq;
using System.Web.Security;
using PSAdmin.Core.Interfaces;

#endregion

namespace PSAdmin.Web.Infrastructure
{
    public class SiteStartUpTask : IStartUpTask
    {
        public bool IsEnabled
        {
            get { return true; }
        }

        /// <summary>
        /// Sets up the administrators role on first run
        /// Adds any users to the administrators role based on the entry in the web config
        /// </summary>
        public void Execute()
        {
            string adminRoleName = "Administrators";

            // Set up the administrators role
            if (!Roles.RoleExists(adminRoleName))
            {
                Roles.CreateRole(adminRoleName);    
            }
            
            // If there are default admin users add them to the role
            string adminUserString = ConfigurationManager.AppSettings["AdminUsers"];
            if (!string.IsNullOrEmpty(adminUserString))
            {
                var adminUsers = adminUserString.ToLower().Split(",".ToCharArray()).Select(x => x.Trim()).Where(x => x.Length > 0);
                foreach (string adminUsername in adminUsers)
                {
                    if (!Roles.IsUserInRole(adminUsername, adminRoleName))
                    {
                        Roles.AddUserToRole(adminUsername, adminRoleName);
                    }    
                }
            }
        }
    }
}
