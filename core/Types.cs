namespace Microsoft.LiveMeeting
{
    // Conference and portal roles; Admin and Attendee are the directory's names for Administrator
    // and Member (ordered so that Mono's ToString gives the portal's names)
    public enum LMRoleType
    {
        Unknown,
        Administrator,
        Admin = Administrator,
        Organizer,
        Member,
        Attendee = Member,
        Dialin,
        PortalSuperAdministrator,
        WebMethodCaller
    }

    // Results of the account and ticket calls of Services; the aliases are ordered so that Mono's
    // ToString gives Ok and UserNotFound
    public enum Status
    {
        OK,
        Ok = OK,
        CreateAccount,
        UserNotFound = CreateAccount,
        UserCreated,
        UserDeactivated,
        UserDeleted,
        UserPending,
        PasswordChanged,
        IllegalPassword,
        NoSuchUser,
        IllegalUser,
        RedirectUser,
        Success,
        AuthenticationFailed,
        UserDisabled,
        LicenseUnsigned
    }

    // A conference center account as the portal sees it
    public class LMUser
    {
        private string lmUserId = null;
        private string name = null;
        private LMRoleType lmRole = LMRoleType.Unknown;
        private string lmPassword = null;

        public string LMUserId { get { return lmUserId; } set { lmUserId = value; } }

        public string Name { get { return name; } set { name = value; } }

        public LMRoleType LMRole { get { return lmRole; } set { lmRole = value; } }

        public string LMPassword { get { return lmPassword; } set { lmPassword = value; } }
    }
}
