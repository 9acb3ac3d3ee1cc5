/*
 * Drives the Services class directly through the whole life of one directory user's account. The
 * account is checked while missing, then created, given a new password, used to get a ticket,
 * deactivated, deleted, reactivated, and finally has its role changed. Each step depends on the
 * state the step before it left, so the order of the asserts matters. Settings changed on the
 * shared services.Configuration are restored in finally blocks so that later tests see the usual
 * values. A second test covers an unknown user and a wrong conference-center administrator
 * password.
 */
namespace PortalTests
{
    using Microsoft.LiveMeeting;
    using Xunit;

    // Services against the conference-center stand-in at CcUrl, for NORTH\otto
    public class ServicesTests
    {
        private readonly AuthenticatedUser otto = new AuthenticatedUser("NORTH\\otto", null);
        private readonly Services services = new Services("/LMPortal");

        /// <summary>
        /// Wraps GetTicket for the organizer account and drops the user it returns, keeping only
        /// the status and the ticket URL.
        /// </summary>
        private Status Ticket(out string url)
        {
            LMUser lmUser;
            return services.GetTicket(otto, out lmUser, out url);
        }

        [Fact]
        public void AccountLifeCycle()
        {
            LMUser lmUser;
            string url;
            // Even when the account is missing, the returned user already carries the ID, which is
            // the sign-in name without its domain.
            Assert.Equal(Status.UserNotFound, services.GetUserStatus(otto, out lmUser));
            Assert.Equal("otto", lmUser.LMUserId);
            // A user without an account is refused a ticket with LicenseUnsigned, not with
            // UserNotFound.
            Assert.Equal(Status.LicenseUnsigned, Ticket(out url));
            Assert.Equal(Status.UserCreated, services.CreateUser(otto, out lmUser));
            Assert.Equal(8, lmUser.LMPassword.Length);
            // Creating an account that already exists returns Ok rather than an error.
            Assert.Equal(Status.Ok, services.CreateUser(otto, out lmUser));
            Assert.Equal(Status.Ok, services.GetUserStatus(otto, out lmUser));
            Assert.Equal("otto", lmUser.LMUserId);
            Assert.Equal(LMRoleType.Organizer, lmUser.LMRole);

            // Of these cases only the first passes: one is all lower case, one has seven
            // characters, and one contains '<'.
            Assert.Equal(Status.PasswordChanged, services.ChangePassword(otto, "Secret23", out lmUser));
            Assert.Equal(Status.IllegalPassword, services.ChangePassword(otto, "secret23", out lmUser));
            Assert.Equal(Status.IllegalPassword, services.ChangePassword(otto, "Secre23", out lmUser));
            Assert.Equal(Status.IllegalPassword, services.ChangePassword(otto, "Secret23<", out lmUser));

            Assert.Equal(Status.Success, Ticket(out url));
            Site session = Site.Get(url, null, null);
            Assert.Equal(200, session.Status);
            Assert.Contains("otto (Otto Organizer, Organizer)", session.Body);
            string ticketUrl = url;

            Assert.Equal(Status.UserDeactivated, services.DeactivateUser(otto));
            Assert.Equal(Status.UserDisabled, Ticket(out url));
            Assert.Equal(403, Site.Get(ticketUrl, null, null).Status);
            // Changing the password of a deactivated account gives IllegalUser, not NoSuchUser.
            Assert.Equal(Status.IllegalUser, services.ChangePassword(otto, "Secret34", out lmUser));
            Assert.Equal(Status.Ok, services.ActivateUser(otto));
            Assert.Equal(Status.UserDeleted, services.DeleteUser(otto));
            Assert.Equal(Status.UserDeleted, services.GetUserStatus(otto, out lmUser));
            // ActivateUser returns Ok even after deletion, and the Ticket call below succeeds
            // again.
            Assert.Equal(Status.Ok, services.ActivateUser(otto));

            // The timeout is cut to 1 so that the 1500 ms wait outlasts it. After the wait the
            // ticket URL returns 403.
            services.Configuration.ConferenceCenter.CcTicketTimeout = 1;
            try
            {
                Assert.Equal(Status.Success, Ticket(out url));
                System.Threading.Thread.Sleep(1500);
                Assert.Equal(403, Site.Get(url, null, null).Status);
            }
            finally
            {
                services.Configuration.ConferenceCenter.CcTicketTimeout = 60;
            }

            // a changed role is updated at the conference center only with CcAccountUpdate on
            Configuration configuration = services.Configuration;
            // The test user is in this directory group, so making it an administrator group raises
            // the user's role to Administrator.
            configuration.Administrator.AddDirGroup("NORTH\\Organizers");
            try
            {
                services.GetUserStatus(new AuthenticatedUser("NORTH\\otto", null), out lmUser);
                Assert.Equal(LMRoleType.Administrator, lmUser.LMRole);
                // With account updates switched off, the role stored at the conference center
                // stays Administrator even after the group is removed.
                configuration.ConferenceCenter.CcAccountUpdate = false;
                configuration.Administrator.RemoveDirGroup("NORTH\\Organizers");
                services.GetUserStatus(new AuthenticatedUser("NORTH\\otto", null), out lmUser);
                Assert.Equal(LMRoleType.Administrator, lmUser.LMRole);
            }
            finally
            {
                configuration.Administrator.RemoveDirGroup("NORTH\\Organizers");
                configuration.ConferenceCenter.CcAccountUpdate = true;
            }
            services.GetUserStatus(new AuthenticatedUser("NORTH\\otto", null), out lmUser);
            Assert.Equal(LMRoleType.Organizer, lmUser.LMRole);
        }

        [Fact]
        public void UnknownUserAndWrongAdministratorPassword()
        {
            LMUser lmUser;
            string url;
            AuthenticatedUser nobody = new AuthenticatedUser("NORTH\\nobody", null);
            Assert.Equal(Status.UserNotFound, services.GetTicket(nobody, out lmUser, out url));
            // Without a directory entry, GetTicket reports UserNotFound and ChangePassword reports
            // NoSuchUser.
            Assert.Equal(Status.NoSuchUser, services.ChangePassword(nobody, "Secret23", out lmUser));

            ConferenceCenterSection cc = services.Configuration.ConferenceCenter;
            string saved = cc.CcAdminPassword;
            // With the wrong administrator password, the conference-center call fails and
            // GetTicket returns AuthenticationFailed with no URL. The saved password is put back
            // in finally.
            cc.CcAdminPassword = "wrong";
            try
            {
                Assert.Equal(Status.AuthenticationFailed, Ticket(out url));
                Assert.Null(url);
            }
            finally
            {
                cc.CcAdminPassword = saved;
            }
        }
    }
}
