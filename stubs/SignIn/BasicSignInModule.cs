// Stand-in for the web server's Windows sign-in (Mono has none): an IHttpModule, registered in
// the site's web.config, that signs users in with HTTP Basic as DOMAIN\logon and the password
// of the directory data (stubs/directory.ldif, through the directory stand-in), and sets
// HttpContext.User to a principal named DOMAIN\logon. Other requests get 401 with a Basic
// challenge.
namespace SignInStandIn
{
    using System;
    using System.DirectoryServices;
    using System.Security.Principal;
    using System.Text;
    using System.Web;

    public class BasicSignInModule : IHttpModule
    {
        public void Init(HttpApplication application)
        {
            application.AuthenticateRequest += new EventHandler(OnAuthenticateRequest);
        }

        public void Dispose()
        {
        }

        private void OnAuthenticateRequest(object sender, EventArgs e)
        {
            HttpApplication application = (HttpApplication)sender;
            string header = application.Request.Headers["Authorization"];
            if (header != null && header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            {
                string credentials = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim()));
                int colon = credentials.IndexOf(':');
                string name = colon < 0 ? "" : credentials.Substring(0, colon);
                if (colon > 0 && PasswordIsRight(name, credentials.Substring(colon + 1)))
                {
                    // The principal carries no roles, so User.IsInRole is false for every group,
                    // unlike the WindowsPrincipal of Windows sign-in, which answers from the
                    // user's groups.
                    application.Context.User = new GenericPrincipal(new GenericIdentity(name, "Basic"), new string[0]);
                    return;
                }
            }
            application.Response.StatusCode = 401;
            application.Response.AddHeader("WWW-Authenticate", "Basic realm=\"Portal\"");
            application.Response.Write("Sign in as DOMAIN\\logon.");
            application.CompleteRequest();
        }

        private static bool PasswordIsRight(string name, string password)
        {
            string[] names = name.Split('\\');
            if (names.Length != 2 || name.IndexOfAny("()*\0".ToCharArray()) >= 0)
                return false;
            DirectorySearcher domains = new DirectorySearcher(new DirectoryEntry("GC://RootDSE"));
            domains.Filter = "(&(objectClass=domain)(name=" + names[0] + "))";
            SearchResultCollection domain = domains.FindAll();
            if (domain.Count != 1)
                return false;
            DirectorySearcher users = new DirectorySearcher(new DirectoryEntry("LDAP://" + domain[0].Properties["distinguishedName"][0]));
            users.Filter = "(&(sAMAccountName=" + names[1] + ")(objectClass=user))";
            users.PropertiesToLoad.Add("userPassword");
            SearchResultCollection user = users.FindAll();
            return user.Count == 1 && user[0].Properties["userPassword"] != null
                && (string)user[0].Properties["userPassword"][0] == password;
        }
    }
}
