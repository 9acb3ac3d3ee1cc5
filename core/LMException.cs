/*
 * Defines the portal's exception and its parameters, with all user-facing text looked up by key in
 * an assembly named Resources. An LMException takes its message from the key "Exception_" plus its
 * type name. A ParamList renders each Param as a line holding the resource label and the value.
 * GetText falls back to the key itself, so missing text never throws. ToString gives a plain-text
 * report and ToHtml an encoded one for pages, optionally following inner exceptions and stack
 * traces.
 */
namespace Microsoft.LiveMeeting
{
    using System;
    using System.Collections;
    using System.Reflection;
    using System.Resources;
    using System.Text;
    using System.Web;

    // Exception types; the number is the event id in the system event log
    public enum LMExceptionType
    {
        /// <summary>
        /// Members count up from 1000, so inserting one in the middle shifts the event ids of all
        /// that follow; the names also form resource keys.
        /// </summary>
        NotAuthenticated = 1000,
        WebPortal,
        WebPortal_PolicyResponse,
        Param_Invalid,
        Config_MissingOrInvalidItem,
        CreateRoleInvalid,
        CreateStatusInvalid,
        GetStatusInvalid,
        GetStatusInvalidRole,
        Directory_ActiveDirectoryError,
        Directory_GlobalCatalogError,
        Directory_NameNotUnique,
        Directory_UnrecogonizedDomain,
        Directory_UserWithoutEMail,
        ExceptionBadArguments,
        ExceptionLogFailed,
        ConferenceCenter_RequestFailed
    }

    // A named value shown with a message; the name is a Resources key of its label
    public class Param
    {
        private string name;
        private string value;

        /// <summary>
        /// The value is shown as given; only the name is translated.
        /// </summary>
        public Param(string name, string value)
        {
            this.name = name;
            this.value = value;
        }

        public string Name { get { return name; } }

        public string Value { get { return value; } }
    }

    // Parameters of an exception or an event
    public class ParamList : ArrayList
    {
        /// <summary>
        /// Copies the given parameters; with none, the list starts empty.
        /// </summary>
        public ParamList(params Param[] parameters) : base(parameters)
        {
        }

        // "label: value" lines, labels from Resources
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            foreach (Param param in this)
                sb.Append(Environment.NewLine).Append(LMException.GetText(param.Name)).Append(": ").Append(param.Value);
            return sb.ToString();
        }
    }

    // Portal exception with its text from Resources
    public class LMException : Exception
    {
        private LMExceptionType exceptionType;
        private ParamList paramList;

        public LMException(LMExceptionType exceptionType)
            : this(exceptionType, new ParamList(), null)
        {
        }

        public LMException(LMExceptionType exceptionType, ParamList paramList)
            : this(exceptionType, paramList, null)
        {
        }

        public LMException(LMExceptionType exceptionType, Exception innerException)
            : this(exceptionType, new ParamList(), innerException)
        {
        }

        /// <summary>
        /// The message is resolved at construction: for Param_Invalid the key is
        /// "Exception_Param_Invalid", and without that entry the key itself becomes the message.
        /// </summary>
        private LMException(LMExceptionType exceptionType, ParamList paramList, Exception innerException)
            : base(GetText("Exception_" + exceptionType.ToString()), innerException)
        {
            this.exceptionType = exceptionType;
            this.paramList = paramList;
        }

        public LMExceptionType ExceptionType { get { return exceptionType; } }

        public ParamList ParamList { get { return paramList; } }

        // Text of a Resources key, or the key itself when Resources lacks it
        internal static string GetText(string key)
        {
            try
            {
                // The assembly and manager are loaded on every call; any failure, such as a
                // missing assembly, is swallowed and the key returned.
                ResourceManager resources = new ResourceManager("Resources", Assembly.Load("Resources"));
                string text = resources.GetString(key);
                if (text != null)
                    return text;
            }
            catch (Exception)
            {
            }
            return key;
        }

        public override string ToString()
        {
            string text = Message + paramList.ToString();
            if (InnerException != null)
                text += Environment.NewLine + "---> " + InnerException.ToString();
            // StackTrace is null for an exception that was never thrown, so nothing is appended
            // after the final newline.
            return text + Environment.NewLine + StackTrace;
        }

        // The exception as HTML: its message and parameters, then optionally the inner exceptions
        // and the stack traces
        public static string ToHtml(Exception exception, bool innerExceptions, bool stackTrace)
        {
            StringBuilder sb = new StringBuilder();
            // Without innerExceptions the loop stops after the outermost exception; with it, each
            // inner exception follows, separated by <br>.
            for (Exception ex = exception; ex != null; ex = innerExceptions ? ex.InnerException : null)
            {
                if (ex != exception)
                    sb.Append("<br>");
                sb.Append(HttpUtility.HtmlEncode(ex.Message));
                LMException lmEx = ex as LMException;
                if (lmEx != null)
                    foreach (Param param in lmEx.ParamList)
                        sb.Append("<br>").Append(HttpUtility.HtmlEncode(GetText(param.Name) + ": " + param.Value));
                if (stackTrace && ex.StackTrace != null)
                    sb.Append("<br>").Append(HttpUtility.HtmlEncode(ex.StackTrace).Replace("\n", "<br>"));
            }
            return sb.ToString();
        }
    }
}
