/*
 * Entry point with two command-line modes. "huella" deserializes an array of RespFirmHuell
 * requests from an XML file, adds the user to the shared arrOUsers list and runs the
 * PrivateMessageSG dialog with them until it closes, then returns 0. "token" signs a PDF through
 * FirmaToken.FirmarPdf, visibly when six extra arguments give image, page and rectangle, then
 * prints the result and returns 0 only for "OK", else 1. Any other argument shape prints usage to
 * standard error and returns 2.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace AlleVel
{
    static class PuntoFirma
    {
        public static string strWssDelPuntoFirma = Comun.getAppSettings("wssDelPuntoFirma");
        public static List<string> arrOUsers = new List<string>();

        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length == 3 && args[0] == "huella")
            {
                AlleVel.wssDelPuntoFirma.RespFirmHuell[] solicitudes;
                using (FileStream fs = File.OpenRead(args[2]))
                    solicitudes = (AlleVel.wssDelPuntoFirma.RespFirmHuell[])new XmlSerializer(typeof(AlleVel.wssDelPuntoFirma.RespFirmHuell[]), "http://www.calmezo.cl/wssDelPuntoFirma").Deserialize(fs);
                arrOUsers.Add(args[1]);
                Application.Run(new PrivateMessageSG(args[1], solicitudes));
                return 0;
            }

            if ((args.Length == 6 || args.Length == 12) && args[0] == "token")
            {
                FirmaToken firma = new FirmaToken();
                string imagen = null;
                if (args.Length == 12)
                {
                    firma.vVisi = true;
                    // The image travels as Base64 text, while the page stays a string, so the
                    // tests can pass both "2" and "last".
                    imagen = Convert.ToBase64String(File.ReadAllBytes(args[6]));
                    firma.vPAG = args[7];
                    // With the invariant culture, "50.5" parses with a point whatever the
                    // machine's locale.
                    firma.vLLX = float.Parse(args[8], CultureInfo.InvariantCulture);
                    firma.vLLY = float.Parse(args[9], CultureInfo.InvariantCulture);
                    firma.vURX = float.Parse(args[10], CultureInfo.InvariantCulture);
                    firma.vURY = float.Parse(args[11], CultureInfo.InvariantCulture);
                }
                string resultado = firma.FirmarPdf(args[1], args[2], null, null, imagen, args[4], args[5], args[3]);
                Console.WriteLine(resultado);
                return resultado == "OK" ? 0 : 1;
            }

            Console.Error.WriteLine("uso: PuntoFirma.exe huella <usuario> <solicitudes.xml>");
            Console.Error.WriteLine("     PuntoFirma.exe token <documento.pdf> <firmado.pdf> <nume_seri> <razon> <lugar> [<imagen> <pagina> <llx> <lly> <urx> <ury>]");
            return 2;
        }
    }
}
