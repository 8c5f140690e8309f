/*
 * Two HTML helpers for views: one builds pager links and the other turns line breaks in text into
 * HTML breaks.
 */
#region

using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Mvc;

#endregion

namespace PSAdmin.Web
{
    public static class HtmlExtensions
    {
        public static string PageLinks(this HtmlHelper html, int currentPage, int totalPages, Func<int, string> pageUrl)
        {
            var sb = new StringBuilder();

            // Builds one anchor for each page from 1 to totalPages, with its URL from pageUrl and
            // class selected on the current page: totalPages 3 and currentPage 2 give three links
            // with the second selected.
            for (int i = 1; i <= totalPages; i++)
            {
                TagBuilder tag = new TagBuilder("a");
                tag.MergeAttribute("href", pageUrl(i));
                tag.InnerHtml = i.ToString();
                if (i == currentPage)
                {
                    tag.AddCssClass("selected");
                }
                sb.AppendLine(tag.ToString());
            }

            return sb.ToString();
        }

        public static MvcHtmlString CRToHtml(this HtmlHelper helper, string input)
        {
            Regex reg = new Regex("(\\r\\n|\\r|\\n)+");
            // The input is HTML-encoded before breaks are inserted, and a run of line breaks such
            // as \r\n\r\n becomes a single <br />.
            return MvcHtmlString.Create(reg.Replace(HttpUtility.HtmlEncode(input), "<br />"));
        }

    }
}
