/*
 * Declares the role and result values exchanged with the conference center account calls, and
 * LMUser, a plain mutable account record of id, name, role and password whose setters take any
 * value without checks.
 */
namespace Microsoft.LiveMeeting
{
    // Conference and portal roles
    public enum LMRoleType
    {
        Unknown,
        Administrator,
        Organizer,
        Member,
        Dialin,
        PortalSuperAdministrator,
        WebMethodCaller
    }

    // Results of the account and ticket calls of Services
    public enum Status
    {
        Ok,
        UserNotFound,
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
        /// <summary>
        /// A new LMUser has role Unknown until one is set, and its three strings start as null.
        /// </summary>
        private LMRoleType lmRole = LMRoleType.Unknown;
        private string lmPassword = null;

        public string LMUserId { get { return lmUserId; } set { lmUserId = value; } }

        public string Name { get { return name; } set { name = value; } }

        public LMRoleType LMRole { get { return lmRole; } set { lmRole = value; } }

        public string LMPassword { get { return lmPassword; } set { lmPassword = value; } }
    }
}
