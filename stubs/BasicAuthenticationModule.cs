// Stand-in for IIS Windows authentication (a sign-in service): the user name is taken from an
// HTTP Basic Authorization header and the password is not checked. A 401 answer gets a Basic
// challenge, so a browser asks for a name.
using System;
using System.Security.Principal;
using System.Text;
using System.Web;

namespace Stubs
{
    public class BasicAuthenticationModule : IHttpModule
    {
        public void Init(HttpApplication application)
        {
            application.AuthenticateRequest += (sender, e) =>
            {
                var context = ((HttpApplication)sender).Context;
                string header = context.Request.Headers["Authorization"];
                if (header == null || !header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }
                string credentials = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim()));
                string username = credentials.Split(':')[0];
                if (username.Length > 0)
                {
                    context.User = new GenericPrincipal(new GenericIdentity(username, "Basic"), new string[0]);
                }
            };
            application.EndRequest += (sender, e) =>
            {
                var response = ((HttpApplication)sender).Context.Response;
                if (response.StatusCode == 401)
                {
                    response.AddHeader("WWW-Authenticate", "Basic realm=\"PSAdmin\"");
                }
            };
        }

        public void Dispose()
        {
        }
    }
}
