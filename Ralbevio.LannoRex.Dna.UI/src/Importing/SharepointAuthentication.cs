/*
 * Client proxy for the Authentication web service of a team site (_vti_bin/Authentication.asmx): forms
 * logon, which sets the login cookie in the proxy's CookieContainer. Written as the
 * web-service proxy the Visual Studio web reference would generate; the caller sets Url.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Serialization;

namespace Ralbevio.LannoRex.Dna.UI.SharepointAuthentication
{
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [WebServiceBinding(Name = "AuthenticationSoap", Namespace = "http://schemas.microsoft.com/sharepoint/soap/")]
    public class Authentication : SoapHttpClientProtocol
    {
        /// <summary>
        /// Logs on with forms authentication; on success the cookie named by the result is set.
        /// </summary>
        [SoapDocumentMethod("http://schemas.microsoft.com/sharepoint/soap/Login", RequestNamespace = "http://schemas.microsoft.com/sharepoint/soap/", ResponseNamespace = "http://schemas.microsoft.com/sharepoint/soap/",
            Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public LoginResult Login(string username, string password)
        {
            object[] results = Invoke("Login", new object[] { username, password });
            return (LoginResult)results[0];
        }
    }

    /// <summary>
    /// Outcome of Login: the name of the login cookie and an error code.
    /// </summary>
    [XmlType(Namespace = "http://schemas.microsoft.com/sharepoint/soap/")]
    public class LoginResult
    {
        public string CookieName;

        public LoginErrorCode ErrorCode;

        public int TimeoutSeconds;
    }

    [XmlType(Namespace = "http://schemas.microsoft.com/sharepoint/soap/")]
    public enum LoginErrorCode
    {
        NoError,
        NotInFormsAuthenticationMode,
        PasswordNotMatch
    }
}
