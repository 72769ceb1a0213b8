// Stand-in for the product's licence server, which can't be had here. It listens on a loopback
// address and answers the SOAP 1.1 requests (BasicHttpBinding) of IActivationService's three
// operations, and it always refuses: each reply is an ActivationResponse whose ErrorCode is not 0,
// whose ErrorMessage says the licence was refused, and which carries no activation data. It grants
// nothing, and no setting makes it. Anything else gets a SOAP fault.
//
// Start it by hand: mono LicenceServer.exe http://127.0.0.1:8731/ (or set LICENCE_SERVER_URL).
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace LicenceServer
{
    public sealed class RefusingLicenceServer : IDisposable
    {
        public const int RefusedErrorCode = 1;

        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace Service = "https://key.licensing.example";
        private static readonly XNamespace ResponseBase = "http://schemas.datacontract.org/2004/07/CLS.Service.Models.Prototyping";
        private static readonly string[] Operations = { "RequestLicenseActivationBySerial", "RequestLicenseActivationByIP", "RevokeActivation" };

        private readonly HttpListener listener = new HttpListener();

        /// <param name="prefix">The address to listen on, such as http://127.0.0.1:8731/</param>
        public RefusingLicenceServer(string prefix)
        {
            listener.Prefixes.Add(prefix);
        }

        public void Start()
        {
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            listener.Close();
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
                {
                    return;
                }
                Answer(context);
            }
        }

        private static void Answer(HttpListenerContext context)
        {
            XElement reply;
            try
            {
                var request = XDocument.Load(context.Request.InputStream).Root.Element(Soap + "Body").Elements().First();
                var operation = request.Name.LocalName;
                if (request.Name.Namespace != Service || !Operations.Contains(operation))
                    throw new InvalidOperationException("No such operation: " + request.Name);

                reply = Envelope(new XElement(Service + (operation + "Response"),
                    new XElement(Service + (operation + "Result"),
                        new XElement(ResponseBase + "ErrorCode", RefusedErrorCode),
                        new XElement(ResponseBase + "ErrorMessage", operation + ": the licence was refused."))));
            }
            catch (Exception e)
            {
                context.Response.StatusCode = 500;
                reply = Envelope(new XElement(Soap + "Fault", new XElement("faultcode", "s:Client"), new XElement("faultstring", e.Message)));
            }

            var body = Encoding.UTF8.GetBytes(reply.ToString(SaveOptions.DisableFormatting));
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        private static XElement Envelope(XElement content)
        {
            return new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "s", Soap), new XElement(Soap + "Body", content));
        }

        public static void Main(string[] args)
        {
            var prefix = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("LICENCE_SERVER_URL") ?? "http://127.0.0.1:8731/";
            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
            using (var server = new RefusingLicenceServer(prefix))
            {
                server.Start();
                Console.WriteLine("Refusing every licence request at " + prefix + " (Ctrl+C stops).");
                stop.WaitOne();
            }
        }
    }
}
