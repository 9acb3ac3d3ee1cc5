/*
 * Calls the portal's account web methods through the SOAP proxy class, signed in as different
 * directory users. A caller allowed to use the web methods works on another user's account, with
 * each result given as a status string. Callers are refused when they lack permission, when their
 * password is wrong, or when web method calls or login are turned off in the site configuration.
 * That setting is changed through the Configure page and switched back in finally.
 */
namespace PortalTests
{
    using System;
    using System.Net;
    using Microsoft.LiveMeeting;
    using Xunit;

    // The account web service through the SOAP client proxy
    public class WebServiceTests
    {
        /// <summary>
        /// Builds a proxy aimed at the web service of the running site, with the caller's
        /// credentials and PreAuthenticate set.
        /// </summary>
        private static LMWebService Proxy(string user, string password)
        {
            LMWebService service = new LMWebService();
            service.Url = Site.Url + "LMWebService.asmx";
            service.Credentials = new NetworkCredential(user, password);
            service.PreAuthenticate = true;
            return service;
        }

        [Fact]
        public void ACallerCreatesAndReadsAnotherUsersAccount()
        {
            LMWebService walt = Proxy("NORTH\\walt", "walt-pass");
            string lmUserId, name, role, password, welcomePageUrl;
            // The caller names another user's account. The new account gets the ID without its
            // domain, the Member role, an eight-character password and a relative welcome page
            // URL.
            Assert.Equal("UserCreated", walt.CreateAccount("NORTH\\kim", out lmUserId, out name, out role, out password, out welcomePageUrl));
            Assert.Equal("kim", lmUserId);
            Assert.Equal("Member", role);
            Assert.Equal(8, password.Length);
            Assert.Equal("WelcomeMember.htm", welcomePageUrl);

            // The asynchronous Begin/End pair returns the same status and out values as the other
            // calls.
            IAsyncResult pending = walt.BeginGetAccountStatus("NORTH\\kim", null, null);
            Assert.Equal("Ok", walt.EndGetAccountStatus(pending, out lmUserId, out name, out role));
            Assert.Equal("Kim Lee", name);
            Assert.Equal("Member", role);

            Assert.Equal("UserDeactivated", walt.DeactivateAccount("NORTH\\kim"));
            Assert.Equal("Ok", walt.ActivateAccount("NORTH\\kim"));
            Assert.Equal("PasswordChanged", walt.ChangePassword("NORTH\\kim", "Secret34", out lmUserId, out name, out role));
            Assert.Equal("UserDeleted", walt.DeleteAccount("NORTH\\kim"));
            string ticket;
            // GetTicket takes no user and returns LicenseUnsigned here, the same status a user
            // without an account gets in the Services tests.
            Assert.Equal("LicenseUnsigned", walt.GetTicket(out lmUserId, out name, out role, out ticket));
        }

        [Fact]
        public void GatesRefuseCallers()
        {
            string lmUserId, name, role, ticket;
            // A signed-in user without web method rights gets the status "Unauthorized". A wrong
            // password fails at the HTTP level, so the proxy throws.
            Assert.Equal("Unauthorized", Proxy("NORTH\\mia", "mia-pass").GetAccountStatus("NORTH\\kim", out lmUserId, out name, out role));
            Assert.Throws<WebException>(() => Proxy("NORTH\\mia", "wrong").GetAccountStatus("NORTH\\kim", out lmUserId, out name, out role));

            Site configure = Site.Get("Configure.aspx", "NORTH\\ada", "ada-pass");
            // Null values remove both checkboxes from the form, which turns off web method calls
            // and account login when the form is saved.
            Assert.Contains("saved", configure.Post("ccWebMethodCalls", null, "ccAccountLogin", null, "SaveButton", "Save").Results);
            try
            {
                LMWebService walt = Proxy("NORTH\\walt", "walt-pass");
                Assert.Equal("WebMethodCallsDisabled", walt.DeleteAccount("NORTH\\kim"));
                Assert.Equal("LoginDisabled", walt.GetTicket(out lmUserId, out name, out role, out ticket));
                Assert.Equal("Account login is disabled.", Site.Get("Login.aspx", "NORTH\\walt", "walt-pass").Results);
            }
            finally
            {
                // Both boxes are checked again in finally so that later tests can call the web
                // methods and log in.
                Assert.Contains("saved", configure.Post("ccWebMethodCalls", "on", "ccAccountLogin", "on", "SaveButton", "Save").Results);
            }
        }
    }
}
