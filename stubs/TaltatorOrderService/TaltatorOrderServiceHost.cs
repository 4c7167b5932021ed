// Stand-in for the regional portal's order-status service (the contract ITaltatorOrderService of
// src/TaltatorOrderServiceReference/Reference.cs): an HTTP listener on 127.0.0.1 that serves
// SetStatus and SetStatus71 over SOAP 1.1, records each call's arguments and answers as the
// contract says: no result when it accepted the status, an error text when it refused one (a
// request without requestId).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace TaltatorOrderService
{
    public class TaltatorOrderServiceHost : IDisposable
    {
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace Service = "http://tempuri.org/";
        private readonly HttpListener listener = new HttpListener();

        /// <summary>
        /// Each call: the operation and its arguments by name.
        /// </summary>
        public List<KeyValuePair<string, Dictionary<string, string>>> Calls { get; } = new List<KeyValuePair<string, Dictionary<string, string>>>();

        public string Url { get; }

        public TaltatorOrderServiceHost()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port + "/TaltatorOrderService/";
            listener.Prefixes.Add(Url);
            listener.Start();
            Task.Run(Serve);
        }

        private async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                XElement call;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    call = XDocument.Parse(reader.ReadToEnd()).Root.Element(Soap + "Body").Elements().First();
                var arguments = call.Elements().ToDictionary(x => x.Name.LocalName, x => x.Value);
                lock (Calls)
                    Calls.Add(new KeyValuePair<string, Dictionary<string, string>>(call.Name.LocalName, arguments));
                string requestId;
                arguments.TryGetValue("requestId", out requestId);
                var result = string.IsNullOrEmpty(requestId)
                    ? new XElement(Service + call.Name.LocalName + "Result", "Не указан идентификатор запроса")
                    : new XElement(Service + call.Name.LocalName + "Result", new XAttribute(XNamespace.Xmlns + "i", "http://www.w3.org/2001/XMLSchema-instance"), new XAttribute(XName.Get("nil", "http://www.w3.org/2001/XMLSchema-instance"), true));
                var response = new XDocument(new XElement(Soap + "Envelope", new XElement(Soap + "Body", new XElement(Service + call.Name.LocalName + "Response", result))));
                var bytes = Encoding.UTF8.GetBytes(response.ToString(SaveOptions.DisableFormatting));
                context.Response.ContentType = "text/xml; charset=utf-8";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Stop();
            listener.Close();
        }
    }
}
