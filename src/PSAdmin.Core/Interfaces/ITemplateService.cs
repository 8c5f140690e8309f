/*
 * Fills a template's tokens from named values and returns the resulting text.
 */
using System.Collections.Generic;

namespace PSAdmin.Core.Interfaces
{
    public interface ITemplateService
    {
        string ProcessTemplate(string templateContent, IDictionary<string, object> data);
    }
}
