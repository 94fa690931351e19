/*
 * The Controller web reference: the SOAP proxy that registers a tablet, and its own CDeviceInfo.
 */
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace com.fenrevio.android.objects.ControlAPI
{
    /// <summary>
    /// No Url is set here; calls go to the inherited Url property, which a caller sets before the
    /// first call.
    /// </summary>
    [WebServiceBinding(Name = "ControllerSoap", Namespace = "http://tempuri.org/")]
    public class Controller : SoapHttpClientProtocol
    {
        /// <summary>
        /// Parameter names become the request's element names, in the order of the array below;
        /// element 0 of what Invoke returns is the deserialized return value.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/GetDeviceInfo2", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public CDeviceInfo GetDeviceInfo2(string name, string pass, string device, string version)
        {
            return (CDeviceInfo)Invoke("GetDeviceInfo2", new object[] { name, pass, device, version })[0];
        }
    }

    /// <summary>
    /// This is a separate C# type from MediaAPI.CDeviceInfo, although both map to the same XML type
    /// name and namespace.
    /// </summary>
    [XmlType(Namespace = "http://tempuri.org/")]
    public class CDeviceInfo
    {
        public string Device { get; set; }
        public string Port { get; set; }
        public string Server { get; set; }
        public string UserName { get; set; }
        public string UserPass { get; set; }
        public bool RequireLogin { get; set; }
    }
}
