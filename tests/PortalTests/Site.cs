/*
 * Turning off parallel test runs is needed because the tests share one running site, its
 * Portal.config, its accounts and its logs, and many of them change these. Site acts as a small
 * browser. Get sends one request with an optional Basic sign-in. Post rebuilds the form from the
 * HTML of the page that came back and sends it to the same path with the same sign-in. Each reply
 * becomes a new Site holding the status, the Location header and the body, so tests can chain Post
 * calls. Results and Text pull single values out of span elements.
 */
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace PortalTests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Web;
    using Xunit;

    // The started site (PORTAL_URL), called as a browser would with Basic sign-in
    public class Site
    {
        /// <summary>
        /// The URL ends with a slash because page paths are added straight after it.
        /// </summary>
        public static readonly string Url = Environment.GetEnvironmentVariable("PORTAL_URL") ?? "http://127.0.0.1:8090/LMPortal/";
        // the started site's folder, which holds Portal.config
        public static readonly string Folder = Environment.GetEnvironmentVariable("PORTAL_SITE");

        public int Status;
        public string Location;
        public string Body;
        /// <summary>
        /// The credentials and path of the request are kept so that Post resends to the page that
        /// produced this body.
        /// </summary>
        private string user;
        private string password;
        private string path;

        public static Site Get(string path, string user, string password)
        {
            return Send(path, user, password, null);
        }

        // Posts the page's form as a browser would (its fields, checked boxes and selected
        // options), with the given name/value pairs set
        public Site Post(params string[] fields)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            // The regexes find inputs that have a name, leaving out submit buttons and unchecked
            // boxes. A clicked button is sent only when the caller passes it, which is how the
            // page knows which button was clicked.
            foreach (Match input in Regex.Matches(Body, "<input[^>]*>"))
            {
                string tag = input.Value;
                string name = Attribute(tag, "name"), type = Attribute(tag, "type");
                if (name == null || type == "submit" || (type == "checkbox" && !tag.Contains("checked")))
                    continue;
                // A checked box without a value sends "on", as a browser does. Other inputs
                // without a value send "".
                form[name] = Attribute(tag, "value") ?? (type == "checkbox" ? "on" : "");
            }
            // A list is sent only when one of its options is written exactly as
            // selected="selected" followed by value, and the name must be the first attribute of
            // the select tag.
            foreach (Match select in Regex.Matches(Body, "<select name=\"([^\"]+)\".*?</select>", RegexOptions.Singleline))
                foreach (Match option in Regex.Matches(select.Value, "<option selected=\"selected\" value=\"([^\"]*)\""))
                    form[select.Groups[1].Value] = HttpUtility.HtmlDecode(option.Groups[1].Value);
            // Fields come as name/value pairs. A null value removes the field, which unchecks a
            // box; any other value adds the field or replaces it.
            for (int i = 0; i < fields.Length; i += 2)
                if (fields[i + 1] == null)
                    form.Remove(fields[i]);
                else
                    form[fields[i]] = fields[i + 1];
            StringBuilder body = new StringBuilder();
            foreach (KeyValuePair<string, string> field in form)
                body.Append(HttpUtility.UrlEncode(field.Key)).Append('=').Append(HttpUtility.UrlEncode(field.Value)).Append('&');
            return Send(path, user, password, body.ToString());
        }

        public string Results
        {
            // A failed match gives an empty group, so a page without a results span returns "".
            // Singleline lets the message span several lines, up to the first </span>.
            get { return HttpUtility.HtmlDecode(Regex.Match(Body, "id=\"results\">(.*?)</span>", RegexOptions.Singleline).Groups[1].Value); }
        }

        public string Text(string id)
        {
            // Unlike Results, this match is not Singleline, so the content of the span must sit on
            // one line.
            return HttpUtility.HtmlDecode(Regex.Match(Body, "id=\"" + id + "\">(.*?)</span>").Groups[1].Value);
        }

        private static string Attribute(string tag, string name)
        {
            // The leading space in the pattern stops it from matching an attribute whose name
            // merely ends with the one asked for. A missing attribute gives null, not "".
            Match match = Regex.Match(tag, " " + name + "=\"([^\"]*)\"");
            return match.Success ? HttpUtility.HtmlDecode(match.Groups[1].Value) : null;
        }

        private static Site Send(string path, string user, string password, string form)
        {
            // Absolute URLs, such as ticket URLs that point to the conference center, are used as
            // given. Other paths are taken relative to the site.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(path.StartsWith("http") ? path : Url + path);
            // Redirects are not followed, so tests can check the 302 status and its Location.
            request.AllowAutoRedirect = false;
            if (user != null)
                request.Headers["Authorization"] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password));
            if (form != null)
            {
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                byte[] bytes = Encoding.UTF8.GetBytes(form);
                using (Stream stream = request.GetRequestStream())
                    stream.Write(bytes, 0, bytes.Length);
            }
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException exception) when (exception.Response != null)
            {
                response = (HttpWebResponse)exception.Response;
            }
            using (response)
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                return new Site { Status = (int)response.StatusCode, Location = response.Headers["Location"], Body = reader.ReadToEnd(), user = user, password = password, path = path };
        }
    }
}
