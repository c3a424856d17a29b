// Stand-in for the licence vendor's activation web service, which can't be had. Like any
// licence server stand-in it always refuses: it issues no licence and holds no key.
// Run with mono and the prefix to listen on, e.g. "mono ActivationService.exe http://127.0.0.1:8731/".
// For each SOAP request it prints the serial number and hardware id it received, and answers
// with a SOAP 1.1 fault that names that serial number.
using System;
using System.Net;
using System.Security;
using System.Text;
using System.Xml;

namespace ActivationService
{
	class Program
	{
		static void Main(string[] args)
		{
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add(args[0]);
			listener.Start();
			Console.WriteLine("Activation service stand-in listening on " + args[0]);

			while (true)
			{
				HttpListenerContext context = listener.GetContext();
				XmlDocument request = new XmlDocument();
				request.XmlResolver = null;
				request.Load(context.Request.InputStream);
				string serialNumber = ReadElement(request, "SerialNumber");
				Console.WriteLine("SerialNumber: " + serialNumber);
				Console.WriteLine("HardwareId: " + ReadElement(request, "HardwareId"));

				string fault = "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
					"<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><soap:Fault>" +
					"<faultcode>soap:Server</faultcode><faultstring>Activation refused for serial number " +
					SecurityElement.Escape(serialNumber) + "</faultstring></soap:Fault></soap:Body></soap:Envelope>";
				byte[] body = Encoding.UTF8.GetBytes(fault);
				context.Response.StatusCode = 500;
				context.Response.ContentType = "text/xml; charset=utf-8";
				context.Response.ContentLength64 = body.Length;
				context.Response.OutputStream.Write(body, 0, body.Length);
				context.Response.Close();
			}
		}

		private static string ReadElement(XmlDocument doc, string name)
		{
			XmlNode node = doc.SelectSingleNode("//*[local-name()='" + name + "']");
			return node == null ? string.Empty : node.InnerText;
		}
	}
}
