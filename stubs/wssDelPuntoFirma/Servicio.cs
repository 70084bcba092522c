// Stand-in for the web service wssDelPuntoFirma, the signing server, which can't be had here.
// A SOAP 1.1 server on this machine for the one operation the client calls, SolicitaFirma
// (document/literal, wrapped): it checks the request's wsse:UsernameToken against its own settings,
// checks that huel_clob is an image, and keeps the image (a JPEG, as the client sends it) and the
// request in the folder it is given.
using System;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Net;
using System.Security;
using System.Text;
using System.Xml;

namespace wssDelPuntoFirma
{
    static class Servicio
    {
        const string Ns = "http://www.calmezo.cl/wssDelPuntoFirma";
        const string Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        const string Wsse = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";

        static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("uso: wssDelPuntoFirma.exe <carpeta>");
                return 2;
            }
            Directory.CreateDirectory(args[0]);
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(ConfigurationManager.AppSettings["wssDelPuntoFirma"] + "/");
            listener.Start();
            Console.WriteLine("Escuchando en " + ConfigurationManager.AppSettings["wssDelPuntoFirma"]);
            while (true)
            {
                HttpListenerContext ctx = listener.GetContext();
                XmlDocument peticion = new XmlDocument();
                peticion.Load(ctx.Request.InputStream);
                string respuesta;
                try
                {
                    respuesta = "<SolicitaFirmaResponse xmlns=\"" + Ns + "\"><SolicitaFirmaResult>" + SolicitaFirma(peticion, args[0]) + "</SolicitaFirmaResult></SolicitaFirmaResponse>";
                }
                catch (UnauthorizedAccessException ex)
                {
                    ctx.Response.StatusCode = 500;
                    respuesta = "<soap:Fault><faultcode>soap:Client</faultcode><faultstring>" + SecurityElement.Escape(ex.Message) + "</faultstring></soap:Fault>";
                }
                byte[] cuerpo = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"" + Soap + "\"><soap:Body>" + respuesta + "</soap:Body></soap:Envelope>");
                ctx.Response.ContentType = "text/xml; charset=utf-8";
                ctx.Response.OutputStream.Write(cuerpo, 0, cuerpo.Length);
                ctx.Response.Close();
            }
        }

        // Gives the inner XML of SolicitaFirmaResult, or throws UnauthorizedAccessException for a SOAP fault.
        static string SolicitaFirma(XmlDocument peticion, string carpeta)
        {
            XmlNamespaceManager ns = new XmlNamespaceManager(peticion.NameTable);
            ns.AddNamespace("soap", Soap);
            ns.AddNamespace("wsse", Wsse);
            ns.AddNamespace("p", Ns);
            XmlNode token = peticion.SelectSingleNode("/soap:Envelope/soap:Header/wsse:Security/wsse:UsernameToken", ns);
            if (token == null || token.SelectSingleNode("wsse:Username", ns)?.InnerText != ConfigurationManager.AppSettings["wssUsr"]
                || token.SelectSingleNode("wsse:Password", ns)?.InnerText != ConfigurationManager.AppSettings["wssPwd"])
                throw new UnauthorizedAccessException("Usuario o clave del servicio incorrectos");

            XmlNode solicitud = peticion.SelectSingleNode("/soap:Envelope/soap:Body/p:SolicitaFirma/p:RespFirmHuell", ns);
            string corr_docu = solicitud?.SelectSingleNode("p:corr_docu", ns)?.InnerText;
            byte[] huella;
            try
            {
                huella = Convert.FromBase64String(solicitud.SelectSingleNode("p:huel_clob", ns).InnerText);
                Image.FromStream(new MemoryStream(huella)).Dispose();
            }
            catch (Exception)
            {
                return "<Estado>ERROR</Estado><Mensaje>Huella dactilar ausente o ilegible</Mensaje>";
            }
            File.WriteAllBytes(Path.Combine(carpeta, corr_docu + ".jpg"), huella);
            File.WriteAllText(Path.Combine(carpeta, corr_docu + ".xml"), solicitud.OuterXml);
            return "<Estado>OK</Estado><Mensaje>Firma registrada para el documento " + SecurityElement.Escape(corr_docu) + "</Mensaje>";
        }
    }
}
