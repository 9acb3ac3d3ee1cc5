// Stand-in for the conference center server: a small HTTP server on 127.0.0.1 that keeps the
// accounts in a file, answers the portal's XML requests (the protocol of the portal's Services
// class) from that state after checking the administrator credentials, issues login tickets
// that expire, and serves the ticket URL.
//   mono ConferenceCenter.exe <port> <admin user id> <admin password> <accounts file>
namespace ConferenceCenterStandIn
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Security.Cryptography;
    using System.Text;
    using System.Web;
    using System.Xml;

    public class Program
    {
        private static int port;
        private static string adminUserId;
        private static string adminPassword;
        private static string accountsFile;
        private static XmlDocument accounts = new XmlDocument();
        private static Dictionary<string, KeyValuePair<string, DateTime>> tickets = new Dictionary<string, KeyValuePair<string, DateTime>>();

        public static void Main(string[] args)
        {
            port = Int32.Parse(args[0]);
            adminUserId = args[1];
            adminPassword = args[2];
            accountsFile = args[3];
            if (File.Exists(accountsFile))
                accounts.Load(accountsFile);
            else
                accounts.LoadXml("<Accounts/>");

            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("Conference center stand-in listening on http://127.0.0.1:" + port + "/");
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                string body;
                try
                {
                    context.Response.ContentType = "text/xml; charset=utf-8";
                    if (context.Request.Url.AbsolutePath == "/login")
                        body = Login(context);
                    else
                        using (StreamReader reader = new StreamReader(context.Request.InputStream))
                            body = Answer(reader.ReadToEnd()).OuterXml;
                }
                catch (Exception exception)
                {
                    context.Response.StatusCode = 400;
                    body = "<Error>" + HttpUtility.HtmlEncode(exception.Message) + "</Error>";
                }
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        // The ticket URL: whose session it is while the ticket lasts, refused after
        private static string Login(HttpListenerContext context)
        {
            context.Response.ContentType = "text/html; charset=utf-8";
            string ticket = context.Request.QueryString["ticket"] ?? "";
            KeyValuePair<string, DateTime> entry;
            XmlElement account = null;
            if (tickets.TryGetValue(ticket, out entry) && entry.Value > DateTime.UtcNow)
                account = Find(entry.Key);
            if (account == null || account.GetAttribute("State") != "Active")
            {
                context.Response.StatusCode = 403;
                return "<html><body>The ticket is not valid.</body></html>";
            }
            return "<html><body>Conference session of " + HttpUtility.HtmlEncode(account.GetAttribute("UserId")) + " ("
                + HttpUtility.HtmlEncode(account.GetAttribute("Name")) + ", " + account.GetAttribute("Role") + ")</body></html>";
        }

        private static XmlElement Find(string userId)
        {
            foreach (XmlElement account in accounts.DocumentElement.ChildNodes)
                if (account.GetAttribute("UserId") == userId)
                    return account;
            return null;
        }

        private static XmlElement Answer(string requestXml)
        {
            XmlDocument requestDocument = new XmlDocument();
            requestDocument.LoadXml(requestXml);
            XmlElement request = requestDocument.DocumentElement;
            XmlDocument responseDocument = new XmlDocument();
            XmlElement response = responseDocument.CreateElement("Response");
            responseDocument.AppendChild(response);

            if (request.GetAttribute("AdminUserId") != adminUserId || request.GetAttribute("AdminPassword") != adminPassword)
            {
                response.SetAttribute("Result", "AuthenticationFailed");
                return response;
            }
            string action = request.GetAttribute("Action");
            string userId = request.GetAttribute("UserId");
            XmlElement account = Find(userId);
            if (action == "CreateUser" && account == null)
            {
                account = accounts.CreateElement("Account");
                account.SetAttribute("UserId", userId);
                account.SetAttribute("Name", request.GetAttribute("Name"));
                account.SetAttribute("Role", request.GetAttribute("Role"));
                account.SetAttribute("State", "Active");
                account.SetAttribute("Password", request.GetAttribute("Password"));
                accounts.DocumentElement.AppendChild(account);
            }
            else if (account == null)
            {
                response.SetAttribute("Result", "NotFound");
                return response;
            }
            else if (action == "CreateUser")
            {
                response.SetAttribute("Result", "Exists");
                return response;
            }
            else if (action == "UpdateUser")
            {
                account.SetAttribute("Name", request.GetAttribute("Name"));
                account.SetAttribute("Role", request.GetAttribute("Role"));
            }
            else if (action == "SetPassword")
                account.SetAttribute("Password", request.GetAttribute("Password"));
            else if (action == "SetState")
                account.SetAttribute("State", request.GetAttribute("State"));
            else if (action == "GetTicket" && account.GetAttribute("State") == "Active")
            {
                byte[] bytes = new byte[16];
                RandomNumberGenerator.Create().GetBytes(bytes);
                string ticket = BitConverter.ToString(bytes).Replace("-", "");
                tickets[ticket] = new KeyValuePair<string, DateTime>(userId, DateTime.UtcNow.AddSeconds(Int32.Parse(request.GetAttribute("Timeout"))));
                response.SetAttribute("TicketUrl", "http://127.0.0.1:" + port + "/login?ticket=" + ticket);
            }
            else if (action != "GetUser" && action != "GetTicket")
                throw new ArgumentException("Unknown action " + action);
            accounts.Save(accountsFile);

            response.SetAttribute("Result", "Ok");
            foreach (string name in new string[] { "Name", "Role", "State" })
                response.SetAttribute(name, account.GetAttribute(name));
            return response;
        }
    }
}
