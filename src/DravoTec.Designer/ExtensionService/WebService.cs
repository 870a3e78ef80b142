/*
 * Calls a remote SOAP web service to fetch a list of extension descriptions, either synchronously
 * or as a Begin/End asynchronous pair. WebService gets its HTTP transport and SOAP message
 * handling from SoapHttpClientProtocol. ExtensionInfo is the XML-serialized element type of the
 * returned array.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace DravoTec.Designer.ExtensionService
{
    [DebuggerStepThrough]
    [WebServiceBinding(Name="WebServiceSoap", Namespace="http://tempuri.org/")]
    [DesignerCategory("code")]
    [ToolboxItem(false)]
    public class WebService : SoapHttpClientProtocol
    {
        public WebService()
        {
            // This is the default endpoint; callers can assign Url before invoking to target
            // another server.
            this.Url = "http://localhost/webapplication3/webservice.asmx";
        }

        [SoapDocumentMethod("http://tempuri.org/GetExtensionInfo", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", ParameterStyle=SoapParameterStyle.Wrapped, Use=SoapBindingUse.Literal)]
        public ExtensionInfo[] GetExtensionInfo(DateTime lastCheck)
        {
            object[] objArray;
            // Invoke returns the response values in an array whose first element is the method's
            // return value, hence the cast of objArray[0].
            objArray = base.Invoke("GetExtensionInfo", new object[] { lastCheck });
            return (ExtensionInfo[]) objArray[0];
        }

        public IAsyncResult BeginGetExtensionInfo(DateTime lastCheck, AsyncCallback callback, object asyncState)
        {
            return base.BeginInvoke("GetExtensionInfo", new object[] { lastCheck }, callback, asyncState);
        }

        /// <summary>
        /// Pass the IAsyncResult returned by BeginGetExtensionInfo; the result is unpacked the same
        /// way as in the synchronous call.
        /// </summary>
        public ExtensionInfo[] EndGetExtensionInfo(IAsyncResult asyncResult)
        {
            object[] objArray;
            objArray = base.EndInvoke(asyncResult);
            return (ExtensionInfo[]) objArray[0];
        }
    }

    [XmlType(Namespace="http://tempuri.org/")]
    [Serializable]
    public class ExtensionInfo
    {
        public string name;

        public string description;

        public string assemblyName;

        public string className;

        public string moreUrl;

        public string uuCodedIcon;

        public bool newControl;

        public bool combinable;
    }
}
