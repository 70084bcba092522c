/*
 * Integration tests that run PuntoFirma.Main in token mode and check the signed PDF with
 * iTextSharp. The Certificados fixture is built once for the class. It uses openssl and certmgr to
 * make a valid and an expired certificate from one key, installs both in the current user's My
 * store, and writes a three-page PDF and a PNG. Its Dispose removes both certificates by serial
 * number and deletes the folder. Each test captures what Main prints and writes to its own output
 * file.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Xunit;

namespace AlleVel.Tests
{
    // A certificate with its key and an expired one, put into the user's store as the README says,
    // and a three-page PDF and a PNG image to sign with.
    public class Certificados : IDisposable
    {
        /// <summary>
        /// A GUID in "N" form gives each fixture its own folder, and Run uses it as working
        /// directory, so the relative file names in the commands resolve there.
        /// </summary>
        public readonly string Carpeta = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        public readonly string Vigente, Caducado, Documento, Imagen;

        public Certificados()
        {
            Directory.CreateDirectory(Carpeta);
            // -nodes leaves k.pem unencrypted, so the later commands that reuse it need no
            // passphrase.
            Run("openssl", "req -x509 -newkey rsa:2048 -nodes -keyout k.pem -out c.pem -days 30 -subj /CN=Vigente");
            // The password "clave" has to match the -p given to certmgr -importKey below.
            Run("openssl", "pkcs12 -export -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1 -in c.pem -inkey k.pem -out c.pfx -passout pass:clave");
            Run("openssl", "req -new -key k.pem -subj /CN=Caducado -out e.csr");
            // A validity of -1 days makes this certificate already expired, and it is signed with
            // the same k.pem as the valid one.
            Run("openssl", "x509 -req -in e.csr -signkey k.pem -days -1 -outform der -out e.cer");
            Run("openssl", "x509 -in c.pem -outform der -out c.cer");
            Run("certmgr", "-add -c My c.cer");
            // Only the valid certificate gets its private key, from c.pfx; the expired one is
            // added from e.cer alone.
            Run("certmgr", "-importKey -c -p clave My c.pfx");
            Run("certmgr", "-add -c My e.cer");
            // SerialNumber gives hex text, which the tests pass as the serial argument and which
            // Dispose searches by.
            Vigente = new X509Certificate2(Path.Combine(Carpeta, "c.cer")).SerialNumber;
            Caducado = new X509Certificate2(Path.Combine(Carpeta, "e.cer")).SerialNumber;

            Documento = Path.Combine(Carpeta, "documento.pdf");
            Document doc = new Document();
            PdfWriter.GetInstance(doc, new FileStream(Documento, FileMode.Create));
            doc.Open();
            // Three pages, so the page "last" resolves to 3 in FirmaVisibleEnLaPaginaPedida.
            for (int pagina = 1; pagina <= 3; pagina++)
            {
                doc.NewPage();
                doc.Add(new Paragraph("Página " + pagina));
            }
            // Close finishes the PDF and, through the writer, the FileStream, which nothing else
            // disposes.
            doc.Close();

            Imagen = Path.Combine(Carpeta, "firma.png");
            using (Bitmap firma = new Bitmap(120, 60))
            {
                using (Graphics g = Graphics.FromImage(firma))
                    g.FillRectangle(Brushes.DarkBlue, 10, 10, 100, 40);
                firma.Save(Imagen, ImageFormat.Png);
            }
        }

        /// <summary>
        /// A non-zero exit fails the constructor, and with it every test of the class, with the
        /// command line and its output in the message.
        /// </summary>
        void Run(string programa, string argumentos)
        {
            ProcessStartInfo psi = new ProcessStartInfo(programa, argumentos) { WorkingDirectory = Carpeta, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (Process p = Process.Start(psi))
            {
                string salida = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
                p.WaitForExit();
                Assert.True(p.ExitCode == 0, programa + " " + argumentos + ": " + salida);
            }
        }

        public void Dispose()
        {
            X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadWrite);
            foreach (string serie in new[] { Vigente, Caducado })
                store.RemoveRange(store.Certificates.Find(X509FindType.FindBySerialNumber, serie, false));
            store.Close();
            Directory.Delete(Carpeta, true);
        }
    }

    /// <summary>
    /// xUnit builds one Certificados for all tests of this class and disposes it after the last.
    /// </summary>
    public class FirmaTokenTests : IClassFixture<Certificados>
    {
        readonly Certificados cert;

        public FirmaTokenTests(Certificados cert)
        {
            this.cert = cert;
        }

        // Runs the start's "token" command and gives its exit code and what it printed.
        static (int, string) Token(params string[] args)
        {
            TextWriter consola = Console.Out;
            StringWriter salida = new StringWriter();
            Console.SetOut(salida);
            try
            {
                int codigo = PuntoFirma.Main(args);
                return (codigo, salida.ToString().Trim());
            }
            finally
            {
                Console.SetOut(consola);
            }
        }

        /// <summary>
        /// A fresh name each call means no test sees another's output, and RespuestasDeError relies
        /// on the file not existing beforehand.
        /// </summary>
        string Firmado()
        {
            return Path.Combine(cert.Carpeta, Guid.NewGuid().ToString("N") + ".pdf");
        }

        [Fact]
        public void FirmaElPdfConElCertificadoDelAlmacen()
        {
            string firmado = Firmado();
            // The serial number as a user may type it: lower case, with spaces.
            string serie = cert.Vigente.ToLower().Insert(4, " ");

            Assert.Equal((0, "OK"), Token("token", cert.Documento, firmado, serie, "Aprobado", "Santiago"));

            AcroFields campos = new PdfReader(firmado).AcroFields;
            string nombre = Assert.Single(campos.GetSignatureNames());
            PdfPkcs7 firma = campos.VerifySignature(nombre);
            Assert.True(firma.Verify());
            Assert.Equal("SHA256", firma.GetHashAlgorithm());
            // The serial is read as base 16 to compare with the signing certificate's BigInteger
            // serial.
            Assert.Equal(new Org.BouncyCastle.Math.BigInteger(cert.Vigente, 16), firma.SigningCertificate.SerialNumber);
            Assert.Equal("Aprobado", firma.Reason);
            Assert.Equal("Santiago", firma.Location);
        }

        [Theory]
        [InlineData("2", 2)]
        [InlineData("last", 3)]
        public void FirmaVisibleEnLaPaginaPedida(string pagina, int esperada)
        {
            string firmado = Firmado();

            // The last four arguments are llx 50, lly 50, urx 250 and ury 150.
            Assert.Equal((0, "OK"), Token("token", cert.Documento, firmado, cert.Vigente, "Aprobado", "Santiago", cert.Imagen, pagina, "50", "50", "250", "150"));

            AcroFields campos = new PdfReader(firmado).AcroFields;
            string nombre = Assert.Single(campos.GetSignatureNames());
            Assert.True(campos.VerifySignature(nombre).Verify());
            float[] posicion = campos.GetFieldPositions(nombre);
            // GetFieldPositions gives five floats per widget, page then the rectangle, so one
            // widget on page 2 yields {2, 50, 50, 250, 150}.
            Assert.Equal(new float[] { esperada, 50, 50, 250, 150 }, posicion);
        }

        [Theory]
        [InlineData("caducado", "El certificado digital se encuentra caducado")]
        [InlineData("00DEADBEEF", "No se encontró el certificado digital")]
        [InlineData("", "Número de serie del certificado digital no se encuentra registrado en DEL")]
        public void RespuestasDeError(string serie, string respuesta)
        {
            string firmado = Firmado();
            if (serie == "caducado")
                serie = cert.Caducado;

            Assert.Equal((1, respuesta), Token("token", cert.Documento, firmado, serie, "Aprobado", "Santiago"));
            // A failed signing leaves no output file behind.
            Assert.False(File.Exists(firmado));
        }
    }
}
