/*
 * Declares native entry points and Win32 constants for reading the current user's name,
 * translating account names, locating a domain controller and changing a file's owner or access
 * list. Callers pass the constants below as the integer and flag arguments of these functions and
 * compare the uint results with ERROR_SUCCESS.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace Microsoft.LiveMeeting
{
    public class Wrapper
    {
        public const uint GENERIC_READ = 0x80000000;

        /// <summary>
        /// Values for the objectType argument of AddToSecurityDescriptor, following the order of
        /// the Win32 SE_OBJECT_TYPE enumeration.
        /// </summary>
        public const int SE_UNKNOWN_OBJECT_TYPE = 0;
        public const int SE_FILE_OBJECT = 1;
        public const int SE_SERVICE = 2;
        public const int SE_PRINTER = 3;
        public const int SE_REGISTRY_KEY = 4;

        /// <summary>
        /// Bit flags combined with OR into the flags argument of DsGetDcName; for example,
        /// DS_IS_DNS_NAME | DS_RETURN_DNS_NAME gives 0x40020000.
        /// </summary>
        public const uint DS_IS_FLAT_NAME = 0x00010000;
        public const uint DS_IS_DNS_NAME = 0x00020000;
        public const uint DS_RETURN_DNS_NAME = 0x40000000;
        public const uint DS_RETURN_FLAT_NAME = 0x80000000;
        public const uint DS_ONLY_LDAP_NEEDED = 0x00008000;

        public const uint ERROR_SUCCESS = 0;

        /// <summary>
        /// Cast to int when passed as the name format arguments of GetUserNameEx and TranslateName.
        /// </summary>
        public enum EXTENDED_NAME_FORMAT { NameFullyQualifiedDN = 1, NameSamCompatible = 2 }

        [DllImport("InterOpLibrary.dll", CharSet = CharSet.Auto)]
        public static extern uint TakeOwnership(string fileName);

        [DllImport("InterOpLibrary.dll", CharSet = CharSet.Auto)]
        public static extern uint AddToSecurityDescriptor(string objectName, int objectType, string trustee, UInt32 accessRights);

        /// <summary>
        /// size is counted in characters, and the call both reads it as the buffer capacity and
        /// writes a value back to it.
        /// </summary>
        [DllImport("secur32.dll", CharSet = CharSet.Unicode)]
        public static extern int GetUserNameEx(int nameFormat, StringBuilder nameBuffer, ref int size);

        [DllImport("secur32.dll", CharSet = CharSet.Unicode)]
        public static extern int TranslateName(string accountName, int accountNameFormat, int desiredNameFormat, StringBuilder translatedName, ref int size);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        public static extern uint GetLastError();

        [DllImport("Netapi32.dll", CharSet = CharSet.Unicode)]
        public static extern uint NetApiBufferFree(DOMAIN_CONTROLLER_INFO domainControllerInfo);

        [DllImport("Netapi32.dll", CharSet = CharSet.Unicode)]
        public static extern uint DsGetDcName(string computerName, string domainName, IntPtr domainGuid, string siteName, uint flags, out DOMAIN_CONTROLLER_INFO domainControllerInfo);

        /// <summary>
        /// Fields are marshaled in declaration order, so their order and types must match the
        /// native structure that DsGetDcName fills.
        /// </summary>
        [StructLayout(LayoutKind.Sequential,
            CharSet = CharSet.Unicode)]
        public class DOMAIN_CONTROLLER_INFO
        {
            public string domainControllerName = null;
            public string domainControllerAddress = null;
            public uint domainControllerAddressType = 0;
            public Guid domainGuid = Guid.Empty;
            public string domainName = null;
            public string dnsForestName = null;
            public uint flags = 0;
            public string dcSiteName = null;
            public string clientSiteName = null;
        }
    }
}
