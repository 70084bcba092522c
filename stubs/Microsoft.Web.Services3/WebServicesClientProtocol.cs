// Stand-in for Microsoft's WSE 3.0 (Microsoft.Web.Services3), which no registry serves.
// Only what the program calls: a SOAP client protocol whose every request carries a WS-Security
// header, wsse:Security with a wsse:UsernameToken for each token added to RequestSoapContext.Security.Tokens.
using System.Collections.Generic;
using System.Web.Services.Protocols;
using System.Xml;
using Microsoft.Web.Services3.Security.Tokens;

namespace Microsoft.Web.Services3
{
    public class WebServicesClientProtocol : SoapHttpClientProtocol
    {
        const string Wsse = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
        const string PasswordText = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-username-token-profile-1.0#PasswordText";

        public SoapContext RequestSoapContext { get; } = new SoapContext();

        protected override XmlWriter GetWriterForMessage(SoapClientMessage message, int bufferSize)
        {
            XmlDocument doc = new XmlDocument();
            // This header holds only a Username and a Password for each token, whereas the WSE
            // client also writes a wsu:Timestamp here, and a wsse:Nonce and a wsu:Created in each
            // UsernameToken.
            XmlElement security = doc.CreateElement("wsse", "Security", Wsse);
            foreach (UsernameToken token in RequestSoapContext.Security.Tokens)
            {
                XmlNode usernameToken = security.AppendChild(doc.CreateElement("wsse", "UsernameToken", Wsse));
                usernameToken.AppendChild(doc.CreateElement("wsse", "Username", Wsse)).InnerText = token.Username;
                XmlElement password = (XmlElement)usernameToken.AppendChild(doc.CreateElement("wsse", "Password", Wsse));
                password.SetAttribute("Type", PasswordText);
                password.InnerText = token.Password;
            }
            message.Headers.Add(new SoapUnknownHeader { Element = security });
            return base.GetWriterForMessage(message, bufferSize);
        }
    }

    public class SoapContext
    {
        public Security.Security Security { get; } = new Security.Security();
    }
}

namespace Microsoft.Web.Services3.Security
{
    public class Security
    {
        public List<UsernameToken> Tokens { get; } = new List<UsernameToken>();
    }
}

namespace Microsoft.Web.Services3.Security.Tokens
{
    public enum PasswordOption { SendPlainText }

    public class UsernameToken
    {
        public UsernameToken(string username, string password, PasswordOption passwordOption)
        {
            Username = username;
            Password = password;
        }

        public string Username { get; }
        public string Password { get; }
    }
}
