/*
 * Client proxy for the Lists web service of a team site (_vti_bin/Lists.asmx): the collection of lists, one
 * list's schema and a view's items. Written as the
 * web-service proxy the Visual Studio web reference would generate; the caller sets Url.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Serialization;

namespace Ralbevio.LannoRex.Dna.UI.SharepointLists
{
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [WebServiceBinding(Name = "ListsSoap", Namespace = "http://schemas.microsoft.com/sharepoint/soap/")]
    public class Lists : SoapHttpClientProtocol
    {
        /// <summary>
        /// Returns the &lt;Lists&gt; element with one &lt;List&gt; per list of the site.
        /// </summary>
        [SoapDocumentMethod("http://schemas.microsoft.com/sharepoint/soap/GetListCollection", RequestNamespace = "http://schemas.microsoft.com/sharepoint/soap/", ResponseNamespace = "http://schemas.microsoft.com/sharepoint/soap/",
            Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public XmlNode GetListCollection()
        {
            object[] results = Invoke("GetListCollection", new object[] {  });
            return (XmlNode)results[0];
        }
        /// <summary>
        /// Returns the &lt;List&gt; element of one list, with its &lt;Fields&gt; schema.
        /// </summary>
        [SoapDocumentMethod("http://schemas.microsoft.com/sharepoint/soap/GetList", RequestNamespace = "http://schemas.microsoft.com/sharepoint/soap/", ResponseNamespace = "http://schemas.microsoft.com/sharepoint/soap/",
            Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public XmlNode GetList(string listName)
        {
            object[] results = Invoke("GetList", new object[] { listName });
            return (XmlNode)results[0];
        }
        /// <summary>
        /// Returns the &lt;listitems&gt; element holding the rows of a view.
        /// </summary>
        [SoapDocumentMethod("http://schemas.microsoft.com/sharepoint/soap/GetListItems", RequestNamespace = "http://schemas.microsoft.com/sharepoint/soap/", ResponseNamespace = "http://schemas.microsoft.com/sharepoint/soap/",
            Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public XmlNode GetListItems(string listName, string viewName, XmlNode query, XmlNode viewFields, string rowLimit, XmlNode queryOptions)
        {
            object[] results = Invoke("GetListItems", new object[] { listName, viewName, query, viewFields, rowLimit, queryOptions });
            return (XmlNode)results[0];
        }
    }
}
