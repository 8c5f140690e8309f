// Stand-in for NVelocity (not served for .NET Framework): only the engine calls the services make,
// substituting $name, ${name} and $!name references from the context.
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace NVelocity
{
    public class VelocityContext
    {
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        public object Put(string key, object value)
        {
            object old;
            Values.TryGetValue(key, out old);
            Values[key] = value;
            return old;
        }
    }
}

namespace NVelocity.App
{
    public class VelocityEngine
    {
        // $name, ${name}, $!name, $!{name}
        private static readonly Regex Reference =
            new Regex(@"\$(!)?(\{)?([a-zA-Z][a-zA-Z0-9_-]*)(?(2)\})");

        public void Init()
        {
        }

        public bool Evaluate(VelocityContext context, TextWriter writer, string logTag, string template)
        {
            string text = Reference.Replace(template ?? "", m =>
            {
                object value;
                if (context.Values.TryGetValue(m.Groups[3].Value, out value) && value != null)
                {
                    return value.ToString();
                }
                return m.Groups[1].Success ? "" : m.Value;
            });
            writer.Write(text);
            return true;
        }
    }
}
