/*
 * Checks the site's rules without a web server: the HTML helpers, the script edit model, template
 * filling and script running through the services, and role lookup through NHibernate. Each test
 * class joins the PSAdmin collection, so all of them share its database fixture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.Mvc;
using PSAdmin.Core.Domain;
using PSAdmin.Core.Security;
using PSAdmin.Data;
using PSAdmin.Data.Repositories;
using PSAdmin.Services;
using PSAdmin.Web;
using PSAdmin.Web.Models;
using Xunit;

namespace PSAdmin.Tests
{
    /// <summary>
    /// All tests run one after another in this collection. NHibernateHelper's factory is built
    /// first: once System.Web is in use under Mono, it reads connection strings from the web
    /// configuration instead of the test's own.
    /// </summary>
    [CollectionDefinition("PSAdmin")]
    public class PSAdminCollection : ICollectionFixture<PSAdminCollection.Database>
    {
        public class Database
        {
            public Database()
            {
                // Opening and at once disposing one session is enough to get the factory built.
                NHibernateHelper.OpenSession().Dispose();
            }
        }
    }

    [Collection("PSAdmin")]
    public class WebRuleTests
    {
        [Fact]
        public void CheckBoxListTicksTheSelectedValuesAndEncodesLabels()
        {
            var ticked = Guid.NewGuid();
            var items = new[] { new KeyValuePair<string, Guid>("<b>Ops</b>", ticked), new KeyValuePair<string, Guid>("Other", Guid.NewGuid()) };

            // CheckBoxList is an extension method, so it can be called on a null HtmlHelper; this
            // test passes only because the helper itself is never used.
            string html = ((HtmlHelper)null).CheckBoxList("scriptRoles", items, new[] { ticked }).ToString();

            // Exactly one box is ticked, the one whose value is the single selected Guid.
            Assert.Single(Regex.Matches(html, "checked="));
            Assert.Matches("<input checked=\"checked\"[^>]*value=\"" + ticked + "\"", html);
            // The label's markup is HTML-encoded instead of being rendered.
            Assert.Contains("&lt;b&gt;Ops&lt;/b&gt;", html);
            // A null selection leaves every box unticked.
            Assert.DoesNotContain("checked", ((HtmlHelper)null).CheckBoxList("scriptRoles", items, null).ToString());
        }

        [Fact]
        public void PageLinksMarkTheCurrentPage()
        {
            // Page 2 of 3: the current page's link carries class "selected", and no link goes past
            // the last page.
            string html = ((HtmlHelper)null).PageLinks(2, 3, i => "/Script/List/Page" + i);

            Assert.Contains("<a class=\"selected\" href=\"/Script/List/Page2\">2</a>", html);
            Assert.Contains("<a href=\"/Script/List/Page3\">3</a>", html);
            Assert.DoesNotContain("Page4", html);
        }

        [Fact]
        public void CRToHtmlEncodesAndBreaksLines()
        {
            // Worked case: "<b>" is encoded to "&lt;b&gt;", the two CRLFs in a row give a single
            // "<br />", and a lone LF also gives one.
            Assert.Equal("a&lt;b&gt;<br />c<br />d", ((HtmlHelper)null).CRToHtml("a<b>\r\n\r\nc\nd").ToString());
        }

        [Fact]
        public void EditViewModelSelectsTheScriptsRoles()
        {
            var ops = new UserRole { Id = Guid.NewGuid(), Name = "Ops" };
            var other = new UserRole { Id = Guid.NewGuid(), Name = "Other" };
            var script = new PSScript();
            script.Roles.Add(ops);

            // Roles are matched by Id here, so the script's role is found in the list of all
            // roles.
            var model = new PSScriptEditViewModel(script, new List<UserRole> { ops, other });

            // SelectedRoles holds the Ids of the script's own roles, while AvailableRoles lists
            // every role by name in the order given.
            Assert.Equal(new[] { ops.Id }, model.SelectedRoles);
            Assert.Equal(new[] { "Ops", "Other" }, model.AvailableRoles.Select(r => r.Key));
        }
    }

    [Collection("PSAdmin")]
    public class ServiceRuleTests
    {
        [Fact]
        public void TemplateServiceReplacesTokensFromTheData()
        {
            var data = new Dictionary<string, object> { { "path", "/tmp" }, { "count", 3 } };

            // $path and ${count} come from the data, and the integer 3 is written as "3". $other
            // has no entry, so it stays as typed.
            string text = new NVelocityTemplateService().ProcessTemplate("ls $path | select -first ${count} $other", data);

            Assert.Equal("ls /tmp | select -first 3 $other", text);
            // An empty template is refused with ArgumentException; the NVelocity stub itself would
            // just give empty text.
            Assert.Throws<ArgumentException>(() => new NVelocityTemplateService().ProcessTemplate("", data));
        }

        [Fact]
        public void ScriptServiceReturnsOutputAndNamesAMissingCommand()
        {
            var service = new PSScriptService(new NVelocityTemplateService(), new Log4NetLoggerService());

            // The output starts with a "PSAdmin -> " line naming the script, followed by the
            // result. The \r characters are removed so the check holds whichever line ending the
            // process uses.
            Assert.Contains("PSAdmin -> Sum\n6", service.ExecuteScript(new PSScript { Name = "Sum", CommandText = "1 + 5" }).Replace("\r", ""));
            // For a command that does not exist, the returned text is just this message, not an
            // exception.
            Assert.Equal("The command Get-Nothing does not exist.", service.ExecuteScript(new PSScript { Name = "Missing", CommandText = "Get-Nothing" }));
        }
    }

    [Collection("PSAdmin")]
    public class DataTests
    {
        [Fact]
        public void HelperOpensASessionAndRolesAreFoundByNameInAnyCase()
        {
            using (var session = NHibernateHelper.OpenSession())
            {
                var repository = new UserRoleRepository(session);
                // A Guid in the name keeps it apart from rows left by other runs in the shared
                // database.
                string name = "Case" + Guid.NewGuid().ToString("N");
                repository.Save(new UserRole { Name = name });

                // The lookup ignores case: the upper-cased name still finds the row and gives back
                // its stored spelling.
                Assert.Equal(name, repository.GetByName(name.ToUpper()).Name);
                Assert.Null(repository.GetByName(name + "x"));
            }
        }
    }
}
