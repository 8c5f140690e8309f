/*
 * Runs the security, role and audit pages of a running site through HTTP as an "admin" user and as
 * a fresh non-admin user. Each test builds its own data under names from Site.Unique, so the page
 * checks can look for those names without clashing with other tests or earlier runs. Role and
 * script setup goes through ScriptJobTests helpers, while the audit test writes events straight
 * into the database through an NHibernate session.
 */
using System;
using System.Net;
using System.Text.RegularExpressions;
using PSAdmin.Core.Domain;
using PSAdmin.Data;
using PSAdmin.Data.Repositories;
using Xunit;

namespace PSAdmin.Tests
{
    [Collection("PSAdmin")]
    public class SecurityJobTests
    {
        private readonly Site _admin = new Site("admin");

        [Fact]
        public void RolesAreRenamedAndGainAndLoseUsers()
        {
            string oldName = Site.Unique("Role"), newName = Site.Unique("Renamed");
            string roleId = ScriptJobTests.CreateRole(_admin, oldName);

            Assert.Contains("<h2>Role " + newName + "</h2>", Site.Text(_admin.Post("/Security/EditRole/" + roleId, "Name", newName)));
            string index = _admin.Page("/Security");
            Assert.DoesNotContain(oldName, index);
            // Exactly one match means the new name is shown once and has not been copied into a
            // second row.
            Assert.Single(Regex.Matches(index, newName));

            _admin.Post("/Security/AddUserToRole/" + roleId, "username", "Carol" + oldName);
            // Takes the id from the first "userId=" link on the role page, which this test expects
            // to belong to the user just added.
            string userId = Regex.Match(_admin.Page("/Security/EditRole/" + roleId), "userId=([0-9a-f-]+)").Groups[1].Value;
            // The user was posted as "Carol…" but is expected to be listed in lower case.
            Assert.Contains("<td>carol" + oldName.ToLower() + "</td>", _admin.Page("/Security/EditRole/" + roleId));

            Assert.Equal("true", Site.Text(_admin.Post("/Security/RemoveUserFromRole/" + roleId + "?userId=" + userId)));
            Assert.DoesNotContain("carol", _admin.Page("/Security/EditRole/" + roleId));
        }

        [Fact]
        public void DeletingARoleThatAScriptHoldsWorks()
        {
            string name = Site.Unique("Held");
            string roleId = ScriptJobTests.CreateRole(_admin, name);
            string scriptId = ScriptJobTests.CreateScript(_admin, Site.Unique("Holder"), "Get-Date");
            // Puts the role on the script through the scriptRoles field, so the delete below
            // removes a role that is still in use.
            _admin.Post("/Script/Edit", "Id", scriptId, "Name", "Holder", "CommandText", "Get-Date", "scriptRoles", roleId);

            Assert.Equal("/Security", Site.Location(_admin.Post("/Security/DeleteRole/" + roleId)));
            Assert.DoesNotContain(name, _admin.Page("/Security"));
            // The script's edit page must no longer refer to the deleted role's id.
            Assert.DoesNotContain(roleId, _admin.Page("/Script/Edit/" + scriptId));
        }

        [Fact]
        public void AuditLogIsNewestFirstAndPaged()
        {
            string marker = Site.Unique("Audited");
            using (var session = NHibernateHelper.OpenSession())
            {
                var repository = new UserEventRepository(session);
                // Eleven events for markers 0 to 10, each one second later than the one before, so
                // marker-10 is the newest.
                for (int i = 0; i < 11; i++)
                {
                    repository.Save(new UserEvent { Username = "admin", DateCreated = DateTime.Now.AddSeconds(i), ScriptName = marker + "-" + i });
                }
            }

            string first = _admin.Page("/Audit");
            // The trailing "<" stops "-1" from also matching inside "-10", so this compares
            // marker-10 against marker-1 alone.
            Assert.True(first.IndexOf(marker + "-10") < first.IndexOf(marker + "-1<"));
            // The oldest event, marker-0, must fall past the first page and show up on page 2.
            Assert.DoesNotContain(marker + "-0<", first);
            Assert.Contains(marker + "-0<", _admin.Page("/Audit/Index/Page2"));
        }

        [Fact]
        public void NonAdministratorsAreRefused()
        {
            // A new unique username that is not "admin", so it holds no administrator rights.
            var user = new Site(Site.Unique("user"));

            Assert.Equal(HttpStatusCode.Unauthorized, user.Get("/Security").StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, user.Get("/Audit").StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, user.Post("/Script/Create", "Name", "x").StatusCode);
        }
    }
}
