#pragma warning disable 1591

namespace Microsoft.LiveMeeting {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    
    
    /// <summary>
    /// The attributes tie the class to the LMWebServiceSoap binding in its XML namespace, and
    /// DebuggerStepThrough makes the debugger step over these members. Network I/O, serialization
    /// and fault handling all come from SoapHttpClientProtocol.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="LMWebServiceSoap", Namespace="http://www.microsoft.com/livemeeting/")]
    public class LMWebService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// The default endpoint is on localhost, so callers must set Url to the real service
        /// address before any call, or every request goes to the local machine.
        /// </summary>
        public LMWebService() {
            this.Url = "http://localhost/LMPortal/LMWebService.asmx";
        }
        
        /// <summary>
        /// The attribute fixes the SOAPAction header, the request and response namespaces, and
        /// literal, wrapped encoding, so renaming the C# method does not change what goes on the
        /// wire.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.microsoft.com/livemeeting/ActivateAccount", RequestNamespace="http://www.microsoft.com/livemeeting/", ResponseNamespace="http://www.microsoft.com/livemeeting/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string ActivateAccount(string authName) {
            // A SOAP fault returned by the server surfaces as a SoapException thrown from Invoke,
            // so no result is unpacked.
            object[] results = this.Invoke("ActivateAccount", new object[] {
                        authName});
            // This operation's reply holds only the return value, so the array has a single
            // element to read.
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Starts the same request without blocking; callback runs when the reply arrives, and
        /// asyncState rides along on the IAsyncResult for the caller.
        /// </summary>
        public System.IAsyncResult BeginActivateAccount(string authName, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ActivateAccount", new object[] {
                        authName}, callback, asyncState);
        }
        
        /// <summary>
        /// Waits for the request begun by BeginActivateAccount and rethrows any fault at this point
        /// rather than in Begin.
        /// </summary>
        public string EndActivateAccount(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.microsoft.com/livemeeting/ChangePassword", RequestNamespace="http://www.microsoft.com/livemeeting/", ResponseNamespace="http://www.microsoft.com/livemeeting/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string ChangePassword(string authName, string password, out string lmUserId, out string name, out string role) {
            // Sends authName and password as two wrapped request parts, in that order.
            object[] results = this.Invoke("ChangePassword", new object[] {
                        authName,
                        password});
            // Example: a reply of four strings puts the first in the return value and the second,
            // third and fourth in lmUserId, name and role. The indices must stay in step with the
            // order the service returns them.
            lmUserId = ((string)(results[1]));
            name = ((string)(results[2]));
            role = ((string)(results[3]));
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// The out values are not available here; they come only from EndChangePassword with the
        /// returned IAsyncResult.
        /// </summary>
        public System.IAsyncResult BeginChangePassword(string authName, string password, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ChangePassword", new object[] {
                        authName,
                        password}, callback, asyncState);
        }
        
        /// <summary>
        /// Uses the same four-element layout as ChangePassword, so a change to one must be mirrored
        /// in the other.
        /// </summary>
        public string EndChangePassword(System.IAsyncResult asyncResult, out string lmUserId, out string name, out string role) {
            object[] results = this.EndInvoke(asyncResult);
            lmUserId = ((string)(results[1]));
            name = ((string)(results[2]));
            role = ((string)(results[3]));
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.microsoft.com/livemeeting/CreateAccount", RequestNamespace="http://www.microsoft.com/livemeeting/", ResponseNamespace="http://www.microsoft.com/livemeeting/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string CreateAccount(string authName, out string lmUserId, out string name, out string role, out string password, out string welcomePageUrl) {
            // Only authName is sent, yet the reply carries six values, the largest layout in this
            // class.
            object[] results = this.Invoke("CreateAccount", new object[] {
                        authName});
            lmUserId = ((string)(results[1]));
            name = ((string)(results[2]));
            role = ((string)(results[3]));
            // Indices 4 and 5 hold password and welcomePageUrl, after the same three entries
            // ChangePassword and GetAccountStatus place at 1 to 3.
            password = ((string)(results[4]));
            welcomePageUrl = ((string)(results[5]));
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Like the blocking call, this sends only authName; all five out values wait for
        /// EndCreateAccount.
        /// </summary>
        public System.IAsyncResult BeginCreateAccount(string authName, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("CreateAccount", new object[] {
                        authName}, callback, asyncState);
        }
        
        /// <summary>
        /// Must unpack the same six indices as CreateAccount; reading fewer would silently drop the
        /// password and welcome page values.
        /// </summary>
        public string EndCreateAccount(System.IAsyncResult asyncResult, out string lmUserId, out string name, out string role, out string password, out string welcomePageUrl) {
            object[] results = this.EndInvoke(asyncResult);
            lmUserId = ((string)(results[1]));
            name = ((string)(results[2]));
            role = ((string)(results[3]));
            password = ((string)(results[4]));
            welcomePageUrl = ((string)(results[5]));
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Same one-string-in, one-string-out shape as ActivateAccount, differing only in the
        /// operation name and SOAPAction.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.microsoft.com/livemeeting/DeactivateAccount", RequestNamespace="http://www.microsoft.com/livemeeting/", ResponseNamespace="http://www.microsoft.com/livemeeting/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string DeactivateAccount(string authName) {
            object[] results = this.Invoke("DeactivateAccount", new object[] {
                        authName});
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Begins DeactivateAccount asynchronously with the single authName part.
        /// </summary>
        public System.IAsyncResult BeginDeactivateAccount(string authName, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("DeactivateAccount", new object[] {
                        authName}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes BeginDeactivateAccount; only index 0 exists in this reply.
        /// </summary>
        public string EndDeactivateAccount(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Same one-string-in, one-string-out shape as DeactivateAccount, under its own SOAPAction.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.microsoft.com/livemeeting/DeleteAccount", RequestNamespace="http://www.microsoft.com/livemeeting/", ResponseNamespace="http://www.microsoft.com/livemeeting/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string DeleteAccount(string authName) {
            object[] results = this.Invoke("DeleteAccount", new object[] {
                        authName});
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Begins DeleteAccount asynchronously with the single authName part.
        /// </summary>
        public System.IAsyncResult BeginDeleteAccount(string authName, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("DeleteAccount", new object[] {
                        authName}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes BeginDeleteAccount and returns the lone result string.
        /// </summary>
        public string EndDeleteAccount(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.microsoft.com/livemeeting/GetAccountStatus", RequestNamespace="http://www.microsoft.com/livemeeting/", ResponseNamespace="http://www.microsoft.com/livemeeting/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetAccountStatus(string authName, out string lmUserId, out string name, out string role) {
            // Sends only authName and gets back the same four-value layout as ChangePassword, with
            // the status string at index 0.
            object[] results = this.Invoke("GetAccountStatus", new object[] {
                        authName});
            lmUserId = ((string)(results[1]));
            name = ((string)(results[2]));
            role = ((string)(results[3]));
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Begins GetAccountStatus; lmUserId, name and role arrive only through
        /// EndGetAccountStatus.
        /// </summary>
        public System.IAsyncResult BeginGetAccountStatus(string authName, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetAccountStatus", new object[] {
                        authName}, callback, asyncState);
        }
        
        /// <summary>
        /// Mirrors the index order of GetAccountStatus so the out values match the synchronous
        /// call.
        /// </summary>
        public string EndGetAccountStatus(System.IAsyncResult asyncResult, out string lmUserId, out string name, out string role) {
            object[] results = this.EndInvoke(asyncResult);
            lmUserId = ((string)(results[1]));
            name = ((string)(results[2]));
            role = ((string)(results[3]));
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.microsoft.com/livemeeting/GetTicket", RequestNamespace="http://www.microsoft.com/livemeeting/", ResponseNamespace="http://www.microsoft.com/livemeeting/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetTicket(out string lmUserId, out string name, out string role, out string ticket) {
            // The operation takes no parameters, so an empty argument array is sent and the
            // request body names no user.
            object[] results = this.Invoke("GetTicket", new object[0]);
            lmUserId = ((string)(results[1]));
            name = ((string)(results[2]));
            role = ((string)(results[3]));
            // The ticket sits at index 4, after the same three entries the account operations
            // return at 1 to 3.
            ticket = ((string)(results[4]));
            return ((string)(results[0]));
        }
        
        public System.IAsyncResult BeginGetTicket(System.AsyncCallback callback, object asyncState) {
            // Begins GetTicket with an empty argument array, matching the synchronous call.
            return this.BeginInvoke("GetTicket", new object[0], callback, asyncState);
        }
        
        /// <summary>
        /// Unpacks the same five indices as GetTicket, so the two must be changed together.
        /// </summary>
        public string EndGetTicket(System.IAsyncResult asyncResult, out string lmUserId, out string name, out string role, out string ticket) {
            object[] results = this.EndInvoke(asyncResult);
            lmUserId = ((string)(results[1]));
            name = ((string)(results[2]));
            role = ((string)(results[3]));
            ticket = ((string)(results[4]));
            return ((string)(results[0]));
        }
    }
}

#pragma warning restore 1591
