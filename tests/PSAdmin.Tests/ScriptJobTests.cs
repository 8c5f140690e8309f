/*
 * Drives the running site over HTTP with a Site client that carries a user name. The tests cover
 * the Basic sign-in challenge, the console's execute, clear and download actions, creating and
 * editing scripts, roles and variables, running a script with variable values and its audit entry,
 * limits on which scripts a user may see and run, impersonation, and deletion. Several tests then
 * read the database through NHibernate sessions to confirm what was stored. xUnit builds a new
 * instance for each test, so every test gets its own admin client.
 */
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using PSAdmin.Core.Domain;
using PSAdmin.Core.Utils;
using PSAdmin.Data;
using Xunit;

namespace PSAdmin.Tests
{
    [Collection("PSAdmin")]
    public class ScriptJobTests
    {
        private readonly Site _admin = new Site("admin");

        /// <summary>
        /// The fields are posted as name/value pairs, followed by any extra pairs. A successful
        /// create redirects to /Script/Edit/{id}, and that id is returned.
        /// </summary>
        internal static string CreateScript(Site admin, string name, string commandText, params string[] fields)
        {
            var response = admin.Post("/Script/Create", new[] { "Name", name, "CommandText", commandText }.Concat(fields).ToArray());
            Assert.StartsWith("/Script/Edit/", Site.Location(response));
            return Site.RedirectId(response);
        }

        /// <summary>
        /// A successful create redirects to /Security/EditRole/{id}, and that id is returned.
        /// </summary>
        internal static string CreateRole(Site admin, string name)
        {
            var response = admin.Post("/Security/CreateRole", "Name", name);
            Assert.StartsWith("/Security/EditRole/", Site.Location(response));
            return Site.RedirectId(response);
        }

        /// <summary>
        /// The three fields are copied into a new PSScript so they can still be read after the
        /// session is disposed.
        /// </summary>
        private static PSScript Stored(string id)
        {
            using (var session = NHibernateHelper.OpenSession())
            {
                var script = session.Get<PSScript>(int.Parse(id));
                return new PSScript { Name = script.Name, CommandText = script.CommandText, Password = script.Password };
            }
        }

        [Fact]
        public void SiteChallengesAnonymousUsersAndShowsTheConsole()
        {
            // With no user name the site answers 401, and the response carries a Basic challenge.
            var anonymous = new Site(null).Get("/");
            Assert.Equal(HttpStatusCode.Unauthorized, anonymous.StatusCode);
            Assert.Equal("Basic", anonymous.Headers.WwwAuthenticate.First().Scheme);

            Assert.Contains("name=\"submitButton\" value=\"Execute\"", _admin.Page("/"));
        }

        [Fact]
        public void ConsoleExecutesClearsAndDownloads()
        {
            // Nothing has been run yet in this test, and Download answers with a redirect to the
            // console.
            Assert.Equal("/", Site.Location(_admin.Get("/Script/Download")));

            // An Ajax execute returns the console text as plain text. A header line names the run
            // "Ad hoc script", and the output follows it.
            var executed = _admin.Ajax("/Script/Execute", "submitButton", "Execute", "command", "Write-Output 'hello & console'");
            Assert.Equal("text/plain", executed.Content.Headers.ContentType.MediaType);
            Assert.Contains("PSAdmin -> Ad hoc script\nhello & console", Site.Text(executed).Replace("\r", ""));
            // Executing an empty command adds nothing, so the same text comes back.
            Assert.Equal(Site.Text(executed), Site.Text(_admin.Ajax("/Script/Execute", "submitButton", "Execute", "command", "")));
            // On the console page the output is HTML-encoded, so & appears as &amp;.
            Assert.Contains("hello &amp; console", _admin.Page("/"));

            var download = _admin.Get("/Script/Download");
            // The download is an attachment named PSAdminSession.txt whose body is the same
            // console text.
            Assert.Equal("PSAdminSession.txt", download.Content.Headers.ContentDisposition.FileName);
            Assert.Equal(Site.Text(executed), Site.Text(download));

            // A plain (non-Ajax) post redirects to the console, which then shows the
            // missing-command message.
            Assert.Equal("/", Site.Location(_admin.Post("/Script/Execute", "submitButton", "Execute", "command", "Get-Nothing")));
            Assert.Contains("The command Get-Nothing does not exist.", _admin.Page("/"));

            // Clear empties the console, so the Ajax answer is an empty string.
            Assert.Equal("", Site.Text(_admin.Ajax("/Script/Execute", "submitButton", "Clear", "command", "")));
        }

        [Fact]
        public void CreateStoresThePasswordEncryptedAndEditSavesFieldsAndRoles()
        {
            string id = CreateScript(_admin, Site.Unique("Created"), "Get-Date", "Password", "plain secret");
            // The stored password differs from what was typed. It decrypts back with
            // EncryptionHelper in this process because the machine scope lets any process on the
            // machine decrypt.
            Assert.NotEqual("plain secret", Stored(id).Password);
            Assert.Equal("plain secret", EncryptionHelper.Decrypt(Stored(id).Password));

            string roleId = CreateRole(_admin, Site.Unique("EditRole"));
            string name = Site.Unique("Edited");
            // Posting scriptRoles with the role's id assigns that role to the script, and the edit
            // page then shows its box ticked.
            _admin.Post("/Script/Edit", "Id", id, "Name", name, "CommandText", "Get-Location", "scriptRoles", roleId);

            string page = _admin.Page("/Script/Edit/" + id);
            Assert.Contains("value=\"" + name + "\"", page);
            Assert.Contains("Get-Location</textarea>", page);
            Assert.Matches("<input checked=\"checked\"[^>]*value=\"" + roleId + "\"", page);
        }

        [Fact]
        public void VariablesAreAddedShownSavedAndDeleted()
        {
            string id = CreateScript(_admin, Site.Unique("Variables"), "Write-Output $name");
            // The variable is added through the New* fields, and its id is then read from the
            // GetVariable link on the edit page.
            _admin.Post("/Script/CreateVariable?scriptId=" + id, "NewVariableName", "First", "NewVariableDescription", "said first", "NewVariableToken", "name");
            string variableId = Regex.Match(_admin.Page("/Script/Edit/" + id), "GetVariable/(\\d+)").Groups[1].Value;

            string details = Site.Text(_admin.Post("/Script/GetVariable/" + variableId + "?scriptId=" + id));
            Assert.Contains("value=\"said first\"", details);

            // The Script.Id field ties the saved variable to its script.
            _admin.Post("/Script/SaveVariable", "Id", variableId, "Script.Id", id, "Name", "Renamed", "Description", "d", "Token", "other");
            Assert.Contains("<td>Renamed</td>", _admin.Page("/Script/Edit/" + id));

            // A successful delete answers with the text "true", after which no variable links
            // remain on the edit page.
            Assert.Equal("true", Site.Text(_admin.Post("/Script/DeleteVariable/" + variableId + "?scriptId=" + id)));
            Assert.DoesNotContain("GetVariable/", _admin.Page("/Script/Edit/" + id));
        }

        [Fact]
        public void RunReplacesVariablesKeepsTheTokensAndIsAudited()
        {
            string name = Site.Unique("Greet");
            string id = CreateScript(_admin, name, "Write-Output \"Hi $who\"");
            _admin.Post("/Script/CreateVariable?scriptId=" + id, "NewVariableName", "Who", "NewVariableDescription", "", "NewVariableToken", "who");
            // The details page lists each variable as a hidden variables[n].Key field holding its
            // id; the run posts the value beside it.
            string variableId = Regex.Match(_admin.Page("/Script/Details/" + id), "name=\"variables\\[0\\].Key\" type=\"hidden\" value=\"(\\d+)\"").Groups[1].Value;

            // An empty value is refused, and the page names the variable.
            var refused = _admin.Post("/Script/Details/" + id, "variables[0].Key", variableId, "variables[0].Value", "");
            Assert.Contains("A value has not been entered for variable Who", Site.Text(refused));

            Assert.Equal("/", Site.Location(_admin.Post("/Script/Details/" + id, "variables[0].Key", variableId, "variables[0].Value", "World")));
            Assert.Contains("Hi World", _admin.Page("/"));
            // The value is used only for the run; the stored script still holds the $who token.
            Assert.Equal("Write-Output \"Hi $who\"", Stored(id).CommandText);
            using (var session = NHibernateHelper.OpenSession())
            {
                // The script's unique name means exactly one audit row matches.
                var audit = session.QueryOver<UserEvent>().Where(e => e.ScriptName == name).SingleOrDefault();
                Assert.Equal("admin", audit.Username);
                // The variables are recorded as Name=Value pairs, here "Who=World".
                Assert.Equal("Who=World", audit.ScriptVariables);
            }

            // A value holding a dollar sign comes out exactly as typed.
            _admin.Post("/Script/Details/" + id, "variables[0].Key", variableId, "variables[0].Value", "$5 off");
            Assert.Contains("Hi $5 off", _admin.Page("/"));

            // An unknown script id sends the user back to the list.
            Assert.Equal("/Script/List", Site.Location(_admin.Get("/Script/Details/999999")));
        }

        [Fact]
        public void UsersListAndRunOnlyTheScriptsOfTheirRoles()
        {
            string user = Site.Unique("user");
            // The user joins two roles, and the script gets both, so the list must still show it
            // once.
            string roleId = CreateRole(_admin, Site.Unique("Runners")), secondRoleId = CreateRole(_admin, Site.Unique("Runners"));
            _admin.Post("/Security/AddUserToRole/" + roleId, "username", user);
            _admin.Post("/Security/AddUserToRole/" + secondRoleId, "username", user);
            string mine = Site.Unique("Mine"), other = Site.Unique("Other");
            string mineId = CreateScript(_admin, mine, "Write-Output mine");
            _admin.Post("/Script/Edit", "Id", mineId, "Name", mine, "CommandText", "Write-Output mine", "scriptRoles", roleId, "scriptRoles", secondRoleId);
            string otherId = CreateScript(_admin, other, "Write-Output other");

            // The user name is upper-cased here, so the role check has to ignore case to match the
            // lower-case names that were stored.
            var site = new Site(user.ToUpper());
            string list = site.Page("/Script/List");
            Assert.Single(Regex.Matches(list, mine));
            Assert.DoesNotContain(other, list);
            // Only the admin sees the link for creating a script.
            Assert.DoesNotContain("Create a script", list);
            // Opening a script none of the user's roles holds redirects to the Unauthorized page.
            Assert.Equal("/Script/Unauthorized", Site.Location(site.Get("/Script/Details/" + otherId)));
            Assert.Contains("None of your roles may run this script.", site.Page("/Script/Unauthorized"));
            Assert.Equal("/", Site.Location(site.Post("/Script/Details/" + mineId)));
            Assert.Contains("mine", site.Page("/"));

            string adminList = _admin.Page("/Script/List");
            Assert.Contains("Create a script", adminList);
            // The admin list is paged, so each page that has a link is searched for the other
            // script.
            int pages = Regex.Matches(adminList, "href=\"/Script/List/Page(\\d+)\"").Count;
            Assert.True(Enumerable.Range(1, pages).Any(p => _admin.Page("/Script/List/Page" + p).Contains(other)));
        }

        [Fact]
        public void ImpersonatedScriptRunsAsTheAccount()
        {
            // With Impersonate set, the script runs as psrunner, and whoami prints that account.
            string id = CreateScript(_admin, Site.Unique("WhoAmI"), "whoami", "Impersonate", "true", "Username", "psrunner", "Password", "any", "Domain", "local");

            _admin.Post("/Script/Details/" + id);

            // On the console page the output lines are separated by <br /> tags.
            Assert.Contains("<br />psrunner<br />", _admin.Page("/"));
        }

        [Fact]
        public void DeleteRemovesTheScript()
        {
            string id = CreateScript(_admin, Site.Unique("Deleted"), "Get-Date");

            // The delete redirects to the list, and a later edit of the same id also goes back to
            // the list.
            Assert.Equal("/Script/List", Site.Location(_admin.Post("/Script/Delete/" + id)));
            Assert.Equal("/Script/List", Site.Location(_admin.Get("/Script/Edit/" + id)));
        }
    }
}
