// Stand-in for Web Services Enhancements (WSE) 3.0, which no package registry serves.
// It holds only the client protocol base class that the activation proxy derives from;
// the SOAP work is done by the framework's SoapHttpClientProtocol.
namespace Microsoft.Web.Services3
{
    public class WebServicesClientProtocol : System.Web.Services.Protocols.SoapHttpClientProtocol
    {
    }
}
