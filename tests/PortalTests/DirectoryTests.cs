/*
 * Tests DirectoryService's name validation and user lookup against the directory data and test
 * configuration, and AuthenticatedUser's role checks against the configured group lists. Tests
 * that change the ConferenceCenter parameters or a Portal group list do so on the object Load
 * returns and put the old value back in finally, since that object is shared with the other tests.
 */
namespace PortalTests
{
    using Microsoft.LiveMeeting;
    using Xunit;

    public class DirectoryTests
    {
        /// <summary>
        /// A qualified name must be found in its own domain, a bare name comes back qualified with
        /// the domain it is found in, as "Sales" gives "SOUTH\Sales", a name with two backslashes
        /// is Invalid, and every result but Valid gives a null name.
        /// </summary>
        [Theory]
        [InlineData("NORTH\\mia", ValidateResult.Valid, "NORTH\\mia")]
        [InlineData("Sales", ValidateResult.Valid, "SOUTH\\Sales")]
        [InlineData("NORTH\\nobody", ValidateResult.NotFound, null)]
        [InlineData("nobody", ValidateResult.NotFound, null)]
        [InlineData("NOWHERE\\mia", ValidateResult.NotFound, null)]
        [InlineData("NORTH\\LocalStaff", ValidateResult.NotFound, null)]
        [InlineData("NORTH\\Helpdesk", ValidateResult.NotFound, null)]
        [InlineData("Newsletter", ValidateResult.Valid, "SOUTH\\Newsletter")]
        [InlineData("jsmith", ValidateResult.Ambiguous, null)]
        [InlineData("NORTH\\a\\b", ValidateResult.Invalid, null)]
        public void ValidateName(string name, ValidateResult expected, string expectedName)
        {
            string nameOut;
            Assert.Equal(expected, DirectoryService.ValidateName(name, out nameOut));
            Assert.Equal(expectedName, nameOut);
        }

        [Theory]
        [InlineData("logonusername", "mia")]
        [InlineData("emailfullname", "mia.member@north.example.com")]
        [InlineData("emailnickname", "mia.member")]
        public void GetDirectoryUserByAccountNamePolicy(string policy, string expectedId)
        {
            ConferenceCenterSection cc = ConfigurationManager.Load().ConferenceCenter;
            string saved = cc.CcDirectoryServiceParameters;
            cc.CcDirectoryServiceParameters = "accountNamePolicy=" + policy;
            try
            {
                DirectoryUser user = DirectoryService.GetDirectoryUser(new AuthenticatedUser("NORTH\\mia", null));
                Assert.Equal(expectedId, user.LMUserId);
                Assert.Equal("Mia Member", user.Name);
                Assert.Equal(LMRoleType.Member, user.LMRole);
            }
            finally
            {
                cc.CcDirectoryServiceParameters = saved;
            }
        }

        [Fact]
        public void GetDirectoryUserErrors()
        {
            // An unknown user gives null rather than an exception, while a user without an e-mail
            // address and a domain the directory does not know both throw.
            Assert.Null(DirectoryService.GetDirectoryUser(new AuthenticatedUser("NORTH\\nobody", null)));
            LMException noMail = Assert.Throws<LMException>(() => DirectoryService.GetDirectoryUser(new AuthenticatedUser("SOUTH\\nora", null)));
            Assert.Equal(LMExceptionType.Directory_UserWithoutEMail, noMail.ExceptionType);
            LMException noDomain = Assert.Throws<LMException>(() => DirectoryService.GetDirectoryUser(new AuthenticatedUser("NOWHERE\\mia", null)));
            Assert.Equal(LMExceptionType.Directory_UnrecogonizedDomain, noDomain.ExceptionType);

            ConferenceCenterSection cc = ConfigurationManager.Load().ConferenceCenter;
            string saved = cc.CcDirectoryServiceParameters;
            // A policy that is not one of the known names is reported as a configuration error.
            cc.CcDirectoryServiceParameters = "accountNamePolicy=unknown";
            try
            {
                LMException badPolicy = Assert.Throws<LMException>(() => DirectoryService.GetDirectoryUser(new AuthenticatedUser("NORTH\\mia", null)));
                Assert.Equal(LMExceptionType.Config_MissingOrInvalidItem, badPolicy.ExceptionType);
            }
            finally
            {
                cc.CcDirectoryServiceParameters = saved;
            }
        }

        [Fact]
        public void IsInRoleFollowsTheGroupLists()
        {
            AuthenticatedUser ada = new AuthenticatedUser("NORTH\\ada", null);
            AuthenticatedUser otto = new AuthenticatedUser("NORTH\\otto", null);
            // ada passes both the super-administrator and the administrator check; otto passes
            // only the organizer check, and GetDirectoryUser gives him that role.
            Assert.True(ada.IsInRole(LMRoleType.PortalSuperAdministrator));
            Assert.True(ada.IsInRole(LMRoleType.Administrator));
            Assert.False(otto.IsInRole(LMRoleType.PortalSuperAdministrator));
            Assert.True(otto.IsInRole(LMRoleType.Organizer));
            Assert.Equal(LMRoleType.Organizer, DirectoryService.GetDirectoryUser(otto).LMRole);

            Configuration configuration = ConfigurationManager.Load();
            // A "*" in the web method callers list admits any user; once it is removed otto fails
            // again, so the list is read at each check.
            configuration.Portal.WebMethodCallersDirGroups.Add("*");
            try
            {
                Assert.True(otto.IsInRole(LMRoleType.WebMethodCaller));
            }
            finally
            {
                configuration.Portal.WebMethodCallersDirGroups.Remove("*");
            }
            Assert.False(otto.IsInRole(LMRoleType.WebMethodCaller));
        }
    }
}
