// Calls the portal's account web service through the SOAP client proxy and prints the answer.
//   mono ProxyExample.exe <service URL> <DOMAIN\logon> <password> <operation> [<DOMAIN\logon of the account> [<new password>]]
// operation: ActivateAccount, ChangePassword, CreateAccount, DeactivateAccount, DeleteAccount,
// GetAccountStatus or GetTicket (for the caller's own account)
namespace ProxyExample
{
    using System;
    using System.Net;
    using Microsoft.LiveMeeting;

    public class Program
    {
        /// <summary>
        /// Returns 2 for a usage error or an unknown operation, and 0 once the call has answered,
        /// whatever status it reports; an exception from the call is not caught and ends Main.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length < 4)
            {
                Console.Error.WriteLine("usage: ProxyExample.exe <service URL> <DOMAIN\\logon> <password> <operation> [<DOMAIN\\logon of the account> [<new password>]]");
                return 2;
            }
            LMWebService service = new LMWebService();
            service.Url = args[0];
            service.Credentials = new NetworkCredential(args[1], args[2]);
            service.PreAuthenticate = true;
            // The fifth argument names the account acted on; with only four arguments it is null,
            // which GetTicket never sees because it works on the caller's own account.
            string account = args.Length > 4 ? args[4] : null;
            // The outputs start as null so the printing loop can leave out whatever the chosen
            // operation does not fill: only CreateAccount sets password, and only CreateAccount
            // and GetTicket set url.
            string status, lmUserId = null, name = null, role = null, password = null, url = null;
            switch (args[3])
            {
                case "ActivateAccount":
                    status = service.ActivateAccount(account);
                    break;
                case "ChangePassword":
                    // ChangePassword needs the new password as the sixth argument; args[5] throws
                    // IndexOutOfRangeException when it is missing.
                    status = service.ChangePassword(account, args[5], out lmUserId, out name, out role);
                    break;
                case "CreateAccount":
                    status = service.CreateAccount(account, out lmUserId, out name, out role, out password, out url);
                    break;
                case "DeactivateAccount":
                    status = service.DeactivateAccount(account);
                    break;
                case "DeleteAccount":
                    status = service.DeleteAccount(account);
                    break;
                case "GetAccountStatus":
                    status = service.GetAccountStatus(account, out lmUserId, out name, out role);
                    break;
                case "GetTicket":
                    status = service.GetTicket(out lmUserId, out name, out role, out url);
                    break;
                default:
                    Console.Error.WriteLine("unknown operation " + args[3]);
                    return 2;
            }
            Console.WriteLine("status: " + status);
            // Prints each label with its value and skips null ones; for example GetAccountStatus
            // prints id, name and role but never password or url.
            foreach (string[] value in new string[][] { new string[] { "id", lmUserId }, new string[] { "name", name },
                new string[] { "role", role }, new string[] { "password", password }, new string[] { "url", url } })
                if (value[1] != null)
                    Console.WriteLine(value[0] + ": " + value[1]);
            return 0;
        }
    }
}
