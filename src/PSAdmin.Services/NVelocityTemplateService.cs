/*
 * Renders a template string with NVelocity. The dictionary's entries become context variables, and
 * a fresh engine is created for each call. The evaluated text is captured through a string writer
 * and returned.
 */
using NVelocity;
using NVelocity.App;
using System.IO;
using PSAdmin.Core.Interfaces;
using System;
using System.Collections.Generic;
namespace PSAdmin.Services
{
    public class NVelocityTemplateService : ITemplateService
    {
        public string ProcessTemplate(string templateContent, IDictionary<string, object> data)
        {

            // Both null and empty content raise ArgumentException before any engine is built.
            if (string.IsNullOrEmpty(templateContent))
            {
                throw new ArgumentException("Template content cannot be null", "templateContent");
            }
            // A new engine per call means no engine state carries over between calls.
            VelocityEngine velocity = new VelocityEngine();
            velocity.Init();
            VelocityContext context = GetContext(data);
            // Write the template
            using (StringWriter stringWriter = new StringWriter())
            {
                velocity.Evaluate(context, stringWriter, "", templateContent);
                return stringWriter.GetStringBuilder().ToString();
            }
        }

        private VelocityContext GetContext(IDictionary<string, object> data)
        {
            VelocityContext context = new VelocityContext();

            // A null dictionary yields an empty context, so the template renders with no variables
            // set.
            IDictionary<string, object> values = data ?? new Dictionary<string, object>();

            foreach (string key in values.Keys)
            {
                context.Put(key, values[key]);
            }

            return context;
        }
    }
}
