/*
 * Client proxy for the Views web service of a team site (_vti_bin/Views.asmx): the views of a list. Written as the
 * web-service proxy the Visual Studio web reference would generate; the caller sets Url.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Serialization;

namespace Ralbevio.LannoRex.Dna.UI.SharepointViews
{
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [WebServiceBinding(Name = "ViewsSoap", Namespace = "http://schemas.microsoft.com/sharepoint/soap/")]
    public class Views : SoapHttpClientProtocol
    {
        /// <summary>
        /// Returns the &lt;Views&gt; element with one &lt;View&gt; per view of the list.
        /// </summary>
        [SoapDocumentMethod("http://schemas.microsoft.com/sharepoint/soap/GetViewCollection", RequestNamespace = "http://schemas.microsoft.com/sharepoint/soap/", ResponseNamespace = "http://schemas.microsoft.com/sharepoint/soap/",
            Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public XmlNode GetViewCollection(string listName)
        {
            object[] results = Invoke("GetViewCollection", new object[] { listName });
            return (XmlNode)results[0];
        }
    }
}
