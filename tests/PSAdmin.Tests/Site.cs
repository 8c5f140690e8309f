/*
 * Acts as a small synchronous browser for the integration tests. It wraps one HttpClient per user,
 * sends that user in a Basic Authorization header, and blocks on each call with .Result. Because
 * redirects are not followed, tests read the redirect target with Location and RedirectId instead
 * of landing on the next page. Ajax briefly adds a header to the client's shared defaults.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.RegularExpressions;

namespace PSAdmin.Tests
{
    /// <summary>
    /// A browser on the started site (PSADMIN_URL, default http://localhost:8080), signed in as
    /// the given user, with its own session cookie; redirects are not followed.
    /// </summary>
    public class Site
    {
        private readonly HttpClient _client;

        public Site(string username)
        {
            var handler = new HttpClientHandler { AllowAutoRedirect = false, CookieContainer = new CookieContainer() };
            _client = new HttpClient(handler) { BaseAddress = new Uri(Environment.GetEnvironmentVariable("PSADMIN_URL") ?? "http://localhost:8080") };
            if (username != null)
            {
                // The password is always "any". When username is null no header is set at all, so
                // the requests go out unauthenticated.
                _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(username + ":any")));
            }
        }

        public HttpResponseMessage Get(string path)
        {
            return _client.GetAsync(path).Result;
        }

        public string Page(string path)
        {
            return Get(path).Content.ReadAsStringAsync().Result;
        }

        /// <summary>Posts the form fields given as name, value, name, value …</summary>
        public HttpResponseMessage Post(string path, params string[] fields)
        {
            var pairs = new List<KeyValuePair<string, string>>();
            // Fields are read in name/value pairs, so an odd count throws when fields[i + 1] runs
            // past the end.
            for (int i = 0; i < fields.Length; i += 2)
            {
                pairs.Add(new KeyValuePair<string, string>(fields[i], fields[i + 1]));
            }
            return _client.PostAsync(path, new FormUrlEncodedContent(pairs)).Result;
        }

        public HttpResponseMessage Ajax(string path, params string[] fields)
        {
            // The header goes on the client's shared default headers, and the finally block
            // removes it so later Get and Post calls do not carry it, even if the post throws.
            _client.DefaultRequestHeaders.Add("X-Requested-With", "XMLHttpRequest");
            try
            {
                return Post(path, fields);
            }
            finally
            {
                _client.DefaultRequestHeaders.Remove("X-Requested-With");
            }
        }

        public static string Text(HttpResponseMessage response)
        {
            return response.Content.ReadAsStringAsync().Result;
        }

        public static string Location(HttpResponseMessage response)
        {
            // Returns null when the response is not a redirect, for example a 200 page.
            return response.Headers.Location == null ? null : response.Headers.Location.OriginalString;
        }

        /// <summary>The last path segment of the redirect, e.g. the id in /Script/Edit/5.</summary>
        public static string RedirectId(HttpResponseMessage response)
        {
            // With no Location the pattern runs on "" and returns an empty string rather than
            // null.
            return Regex.Match(Location(response) ?? "", "[^/]+$").Value;
        }

        public static string Unique(string prefix)
        {
            // Adds the first 8 hex characters of a new GUID, e.g. "Role" followed by 8 characters,
            // so data from separate tests and runs does not collide.
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 8);
        }
    }
}
