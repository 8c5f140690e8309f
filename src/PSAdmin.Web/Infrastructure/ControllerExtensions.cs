/*
 * Adds helpers for SiteController that check permissions and record user events. CanExecuteScript
 * allows a script when the user holds any role in the script's role list, and otherwise falls back
 * to the administrator check. CreateEvent fills a UserEvent from the current user and request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using PSAdmin.Core.Domain;
using PSAdmin.Core.Security;

namespace PSAdmin.Web.Infrastructure
{
    /// <summary>
    /// 控制器扩展
    /// </summary>
    public static class ControllerExtensions
    {
        /// <summary>
        /// 是否为管理员
        /// </summary>
        /// <param name="controller">控制器</param>
        /// <returns></returns>
        public static bool IsAdminRequest(this SiteController controller)
        {
            // The role name is an exact literal checked against the current principal.
            return controller.User.IsInRole("Administrators");
        }
        /// <summary>
        /// 是否可以执行脚本
        /// </summary>
        /// <param name="controller">控制器</param>
        /// <param name="script">脚本名</param>
        /// <returns></returns>
        public static bool CanExecuteScript(this SiteController controller, PSScript script, IEnumerable<UserRole> roles)
        {
             // Stops at the first of the given roles found in the script's roles, so matching
             // depends on how UserRole defines equality. Empty roles, or none matching, leave only
             // administrators allowed.
             foreach (var userRole in roles)
             { 
                if (script.Roles.Contains(userRole))
                    return true;
             }

            return IsAdminRequest(controller);
        }
        /// <summary>
        /// 建立使用者事件 
        /// </summary>
        /// <param name="controller">控制器</param>
        /// <param name="scriptId">脚本ID</param>
        /// <param name="behaviour">事件行为</param>
        /// <param name="scriptName">脚本名</param>
        /// <param name="scriptVariables">变量</param>
        /// <param name="scriptOutput">结果</param>
        /// <returns></returns>
        public static UserEvent CreateEvent(this SiteController controller,int? scriptId, UserBehaviour behaviour, string scriptName, string scriptVariables, string scriptOutput)
        {
            // The username, host name and IP come from the current request, and the timestamp is
            // the server's local time.
            return new UserEvent
                       {
                             Behaviour = behaviour,
                             Username = controller.User.Identity.Name,
                             HostName = controller.Request.UserHostName,
                             IP = controller.Request.UserHostAddress,
                             DateCreated = DateTime.Now,
                             ScriptId= scriptId,
                             ScriptName = scriptName,
                             ScriptVariables = scriptVariables,
                             ScriptOutput  = scriptOutput
                       };
        }

    }
}
