/*
 * Tests each page of the running site as the directory users would meet it. Site.Get signs in with
 * Basic, and chained Post calls submit the forms the pages return. Tests read the outcome from the
 * redirect target, from the results span or from the stored configuration and log files.
 * Configuration tests change the shared site settings and rely on tests not running in parallel.
 * Some tests also post twice from one Site object, which resubmits the same earlier page state
 * rather than the latest reply.
 */
namespace PortalTests
{
    using System;
    using System.IO;
    using Xunit;

    // The pages of the started site, signed in with Basic as users of stubs/directory.ldif
    public class SiteTests
    {
        private const string Ada = "NORTH\\ada", AdaPassword = "ada-pass";

        private static Site CreateAccount(string user, string password)
        {
            // Posts the form of the Create page with its create button, leaving the user with an
            // account.
            return Site.Get("Create.aspx", user, password).Post("CreateAccountButton", "Create account");
        }

        [Fact]
        public void DefaultSendsANewUserToCreate()
        {
            Site page = Site.Get("Default.aspx", "NORTH\\lena", "lena-pass");
            // A user without an account is redirected to Create.aspx.
            Assert.Equal(302, page.Status);
            Assert.EndsWith("/Create.aspx", page.Location);
            // A wrong password is refused with 401 before any page runs.
            Assert.Equal(401, Site.Get("Default.aspx", "NORTH\\lena", "wrong").Status);
        }

        [Fact]
        public void CreateShowsThePasswordThenTheWelcomePage()
        {
            Site offer = Site.Get("Create.aspx", "NORTH\\mia", "mia-pass");
            Assert.Equal("mia", offer.Text("UserId"));
            Assert.Equal("Member", offer.Text("Role"));
            Assert.Equal("The account was not created.", offer.Post("CancelButton", "Cancel").Results);

            // Posted from the original offer page, since Cancel did not change it. This creates
            // the account and shows its generated eight-character password.
            Site created = offer.Post("CreateAccountButton", "Create account");
            Assert.Equal(8, created.Text("Password").Length);
            Assert.Equal("Your account was created.<br>Note your password, then click Next.", created.Results);
            // Next and later visits to Default both lead to the welcome page for the Member role.
            Assert.EndsWith("/WelcomeMember.htm", created.Post("NextButton", "Next").Location);
            Assert.EndsWith("/WelcomeMember.htm", Site.Get("Default.aspx", "NORTH\\mia", "mia-pass").Location);
        }

        [Fact]
        public void ChangePasswordRefusesBadPasswordsAndChangesAGoodOne()
        {
            CreateAccount("NORTH\\jsmith", "jsmith-pass");
            Site page = Site.Get("ChangePassword.aspx", "NORTH\\jsmith", "jsmith-pass");
            Assert.StartsWith("Minimum password length: 8<br>", page.Results);

            // Each post goes from the same page object, so every case starts from the page as it
            // was first loaded, not from the previous reply.
            Assert.StartsWith("The password was not changed.<br>The password and its confirmation differ.",
                page.Post("Password", "Abcdefg2", "PasswordConfirm", "Abcdefg3", "ChangePasswordButton", "Change").Results);
            Assert.StartsWith("The password was not changed.<br>The password does not keep the password rules.",
                page.Post("Password", "abcdefg2", "PasswordConfirm", "abcdefg2", "ChangePasswordButton", "Change").Results);
            Assert.Equal("The password was changed.<br>You can close this page.",
                page.Post("Password", "Abcdefg2", "PasswordConfirm", "Abcdefg2", "ChangePasswordButton", "Change").Results);
            Assert.EndsWith("/Create.aspx", Site.Get("ChangePassword.aspx", "NORTH\\lena", "lena-pass").Location);
        }

        [Fact]
        public void LoginRedirectsToATicketTheConferenceCenterAccepts()
        {
            // Login works like Default: a user without an account is redirected to Create.
            Assert.EndsWith("/Create.aspx", Site.Get("Login.aspx", "NORTH\\lena", "lena-pass").Location);
            CreateAccount(Ada, AdaPassword);
            Site login = Site.Get("Login.aspx", Ada, AdaPassword);
            Assert.Equal(302, login.Status);
            // The ticket URL is absolute and points to the conference center, and Site.Get follows
            // it as given.
            Site session = Site.Get(login.Location, null, null);
            Assert.Equal(200, session.Status);
            Assert.Contains("ada (Ada Admin, Administrator)", session.Body);
        }

        [Fact]
        public void ConfigureChecksGroupsAndSavesValidChanges()
        {
            // A user outside the administrator groups sees only this message.
            Assert.Equal("You are not a portal administrator.<br>", Site.Get("Configure.aspx", "NORTH\\mia", "mia-pass").Results);

            Site page = Site.Get("Configure.aspx", Ada, AdaPassword).Post("RolesButton", "Roles");
            Assert.Equal("The name is ambiguous; enter it with its domain, as DOMAIN\\name.<br><br>The group was not added.<br>",
                page.Post("organizerDirGroupName", "jsmith", "organizerDirGroupAddButton", "Add").Results);
            Assert.Equal("The name was not found in the directory.<br><br>The group was not added.<br>",
                page.Post("organizerDirGroupName", "NORTH\\nobody", "organizerDirGroupAddButton", "Add").Results);
            // A name given without its domain is accepted when it is not ambiguous, and the list
            // shows it with its domain filled in.
            page = page.Post("organizerDirGroupName", "Sales", "organizerDirGroupAddButton", "Add");
            Assert.Contains("<option value=\"SOUTH\\Sales\">", page.Body);

            page = page.Post("SettingsButton", "Settings");
            Assert.Equal("The ticket timeout must be a number.<br>The configuration was not saved: correct the errors above.",
                page.Post("ccTicketTimeout", "abc", "SaveButton", "Save").Results.Replace("The conference center URL does not use https.<br>", ""));

            string logFolder = Path.Combine(Path.GetTempPath(), "portal-site-log-" + Guid.NewGuid().ToString("N"));
            page = page.Post("ccTicketTimeout", "120", "SaveButton", "Save").Post("EventsButton", "Events");
            // The update event is switched on and the log folder is set in the same save, so this
            // save is itself written to the new file log with the administrator's Windows user.
            page = page.Post("fileEventLogger_PortalConfigurationUpdated", "on", "fileEventLogger_logDirectoryName", logFolder, "SaveButton", "Save");
            Assert.Equal("The conference center URL does not use https.<br>The configuration was saved with the warnings above.", page.Results);
            Assert.Contains("Portal configuration updated." + Environment.NewLine + "Windows user: NORTH\\ada",
                File.ReadAllText(Path.Combine(logFolder, "PortalEventLog-" + DateTime.Now.ToString("yyyy-MM-dd") + ".txt")));

            // A new Get shows that the timeout and the added group were stored, not just kept in
            // the page state.
            Site reloaded = Site.Get("Configure.aspx", Ada, AdaPassword);
            Assert.Contains("value=\"120\" name=\"ccTicketTimeout\"", reloaded.Body);
            Assert.Contains("<option value=\"SOUTH\\Sales\">", reloaded.Post("RolesButton", "Roles").Body);

            // a blank ticket timeout keeps the stored one
            Assert.Contains("saved", reloaded.Post("ccTicketTimeout", "", "SaveButton", "Save").Results);
            Assert.Contains("value=\"120\" name=\"ccTicketTimeout\"", Site.Get("Configure.aspx", Ada, AdaPassword).Body);
        }

        [Fact]
        public void ConfigureCancelExportAndImport()
        {
            Site page = Site.Get("Configure.aspx", Ada, AdaPassword).Post("SecurityButton", "Security");
            // a failed export leaves the stored passwords in place for the next save
            string export = Path.Combine(Site.Folder, "Portal.export.config");
            File.Delete(export);
            Directory.CreateDirectory(export);
            try
            {
                Assert.NotEqual("The configuration was exported.", page.Post("ExportButton", "Export").Results);
            }
            finally
            {
                Directory.Delete(export);
            }
            Assert.Contains("saved", page.Post("SaveButton", "Save").Results);
            // The save after the failed export still writes the stored conference-center
            // administrator password to Portal.config.
            Assert.Contains("<CcAdminPassword>ccadmin-pass</CcAdminPassword>", File.ReadAllText(Path.Combine(Site.Folder, "Portal.config")));

            Assert.Equal("The configuration was exported.", page.Post("ExportButton", "Export").Results);
            page = page.Post("webMethodCallersDirGroupName", "NORTH\\Members", "webMethodCallersDirGroupAddButton", "Add");
            Assert.Contains("<option value=\"NORTH\\Members\">", page.Body);
            // The result of the delete is not kept, so Cancel below is posted from the page where
            // the group is still listed, and it discards that added group.
            Assert.DoesNotContain("NORTH\\Members", page.Post("webMethodCallersDirGroups", "NORTH\\Members", "webMethodCallersDirGroupDeleteButton", "Delete").Body);
            page = page.Post("CancelButton", "Cancel");
            Assert.Equal("The changes were discarded.", page.Results);
            Assert.DoesNotContain("NORTH\\Members", page.Body);

            page = page.Post("webMethodCallersDirGroupName", "NORTH\\Members", "webMethodCallersDirGroupAddButton", "Add");
            page = page.Post("ImportButton", "Import");
            Assert.Equal("The configuration was imported; save it to use it.", page.Results);
            Assert.DoesNotContain("NORTH\\Members", page.Body);
        }
    }
}
