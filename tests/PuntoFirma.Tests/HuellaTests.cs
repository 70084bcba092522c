/*
 * UI integration tests of PuntoFirma.Main in huella mode. The ServicioEnMarcha fixture starts the
 * wssDelPuntoFirma server under mono with a folder for what it receives, waits until it reports it
 * is listening, and draws a finger image; its Dispose kills the server. Huella writes a requests
 * file, points the reader's SGFPM_IMAGE at an image and runs Main on a background STA thread. It
 * waits for the dialog and, when the image exists, for a capture, then clicks a button, closes and
 * records message boxes, and asserts that Main returned 0. The tests then check what the server
 * stored.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace AlleVel.Tests
{
    // The service's stand-in, started as the README says, keeping what it accepts in its own folder,
    // and a finger image for the reader's stand-in.
    public class ServicioEnMarcha : IDisposable
    {
        public readonly string Carpeta = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        public readonly string Dedo;
        readonly Process servicio;

        public ServicioEnMarcha()
        {
            // The working directory is the test output folder, so wssDelPuntoFirma.exe and its
            // config resolve there; the server creates the recibidas subfolder itself.
            ProcessStartInfo psi = new ProcessStartInfo("mono", "wssDelPuntoFirma.exe \"" + Path.Combine(Carpeta, "recibidas") + "\"") { WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory, UseShellExecute = false, RedirectStandardOutput = true };
            servicio = Process.Start(psi);
            // ReadLine blocks until the server has printed its first line after starting its
            // listener, so no test posts before it listens.
            Assert.StartsWith("Escuchando en", servicio.StandardOutput.ReadLine());

            Dedo = Path.Combine(Carpeta, "dedo.png");
            // 260 by 300 is the size the reader reports; the SDK class here counts pixels below
            // 128 for quality, so this ellipse scores about 35: pi·80·110 ≈ 27,600 of 78,000
            // pixels.
            using (Bitmap dedo = new Bitmap(260, 300))
            {
                using (Graphics g = Graphics.FromImage(dedo))
                {
                    g.Clear(Color.White);
                    g.FillEllipse(Brushes.Black, 50, 40, 160, 220);
                }
                dedo.Save(Dedo, ImageFormat.Png);
            }
        }

        public void Dispose()
        {
            // Kill is needed because the server loops forever waiting for requests.
            servicio.Kill();
            servicio.WaitForExit();
            Directory.Delete(Carpeta, true);
        }
    }

    public class HuellaTests : IClassFixture<ServicioEnMarcha>
    {
        readonly ServicioEnMarcha servicio;
        /// <summary>
        /// xUnit makes a new HuellaTests for each test, so avisos starts empty every time.
        /// </summary>
        readonly List<string> avisos = new List<string>();

        public HuellaTests(ServicioEnMarcha servicio)
        {
            this.servicio = servicio;
        }

        /// <summary>
        /// Polls up to 100 times, 100 ms apart, about 10 s in all; null means "not yet", so T has
        /// to be a class.
        /// </summary>
        static T Esperar<T>(Func<T> valor) where T : class
        {
            for (int i = 0; i < 100; i++)
            {
                T v = valor();
                if (v != null)
                    return v;
                Thread.Sleep(100);
            }
            throw new TimeoutException();
        }

        // Runs the start's "huella" for the given documents, with the reader on the given image,
        // presses the button once the dialog is ready, answers the message boxes into avisos
        // and gives the dialog after Main has ended.
        PrivateMessageSG Huella(string imagen, string boton, params int[] documentos)
        {
            string solicitudes = Path.Combine(servicio.Carpeta, Guid.NewGuid().ToString("N") + ".xml");
            // Root name and namespace match what Main's XmlSerializer expects, with one
            // RespFirmHuell per document number.
            File.WriteAllText(solicitudes, "<ArrayOfRespFirmHuell xmlns=\"http://www.calmezo.cl/wssDelPuntoFirma\">"
                + string.Concat(documentos.Select(d => "<RespFirmHuell><corr_docu>" + d + "</corr_docu><moti_firm>Aprobado</moti_firm></RespFirmHuell>"))
                + "</ArrayOfRespFirmHuell>");
            // The variable is process-wide, and the reader reads it on each capture.
            Environment.SetEnvironmentVariable("SGFPM_IMAGE", imagen);
            int codigo = -1;
            // codigo stays -1 if Main never returns.
            Thread hilo = new Thread(() => codigo = PuntoFirma.Main(new[] { "huella", "usuario", solicitudes }));
            hilo.SetApartmentState(ApartmentState.STA);
            // As a background thread, a dialog that never closes does not keep the test process
            // alive.
            hilo.IsBackground = true;
            hilo.Start();

            // Waiting for IsHandleCreated lets BeginInvoke below reach the dialog's thread.
            PrivateMessageSG dialogo = Esperar(() => Application.OpenForms.OfType<PrivateMessageSG>().FirstOrDefault(f => f.IsHandleCreated));
            // With an image, this waits until img_huella_64 is non-empty, mapping "" to null for
            // Esperar; without one, a fixed second lets reads fail first.
            if (File.Exists(imagen))
                Esperar(() => dialogo.img_huella_64 == "" ? null : dialogo.img_huella_64);
            else
                Thread.Sleep(1000);
            // The click runs on the dialog's own thread, and the button is looked up by its
            // control name.
            dialogo.BeginInvoke((Action)(() => ((Button)dialogo.Controls[boton]).PerformClick()));

            // Up to 20 rounds of 500 ms, about 10 s, each closing and recording any other visible
            // form such as a message box; ToList copies OpenForms before closing changes it.
            for (int i = 0; i < 20 && !hilo.Join(500); i++)
                foreach (Form aviso in Application.OpenForms.Cast<Form>().Where(f => f != dialogo && f.Visible).ToList())
                {
                    avisos.Add(aviso.Text);
                    aviso.BeginInvoke((Action)aviso.Close);
                }
            // Taken before the cleanup below, so the assertion reflects whether Main ended on its
            // own.
            bool terminado = hilo.Join(0);
            // Any form left open would keep the dialog's thread, and so the tests' AppDomain, from ending.
            while (!hilo.Join(500))
                foreach (Form abierto in Application.OpenForms.Cast<Form>().ToList())
                    abierto.BeginInvoke((Action)abierto.Close);
            Assert.True(terminado);
            Assert.Equal(0, codigo);
            return dialogo;
        }

        /// <summary>
        /// The server names stored files by corr_docu inside recibidas, as 101.jpg and 101.xml.
        /// </summary>
        string Recibida(int documento, string extension)
        {
            return Path.Combine(servicio.Carpeta, "recibidas", documento + extension);
        }

        [Fact]
        public void FirmarEnviaCadaSolicitudConLaHuella()
        {
            PrivateMessageSG dialogo = Huella(servicio.Dedo, "btnFirmar", 101, 102);

            foreach (int documento in new[] { 101, 102 })
            {
                // The server decodes the Base64 it receives and writes the bytes, so re-encoding
                // the file gives back the dialog's string.
                Assert.Equal(dialogo.img_huella_64, Convert.ToBase64String(File.ReadAllBytes(Recibida(documento, ".jpg"))));
                Assert.Contains("<corr_docu>" + documento + "</corr_docu>", File.ReadAllText(Recibida(documento, ".xml")));
            }
        }

        [Fact]
        public void SinHuellaFirmarNoEnviaNada()
        {
            // No file at this path means the reader reports no finger on every capture.
            Huella(Path.Combine(servicio.Carpeta, "ninguna.png"), "btnFirmar", 201, 202);

            Assert.False(File.Exists(Recibida(201, ".xml")));
            Assert.False(File.Exists(Recibida(202, ".xml")));
            // Exactly one message box, titled "Validacion", may appear.
            Assert.Equal(new[] { "Validacion" }, avisos);
        }

        [Fact]
        public void CancelarTerminaLaLectura()
        {
            PrivateMessageSG dialogo = Huella(servicio.Dedo, "btnCanc", 301);

            // Reads the private field m_readingThread by reflection, so renaming it breaks this
            // test.
            Thread lectura = (Thread)typeof(PrivateMessageSG).GetField("m_readingThread", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialogo);
            Assert.True(lectura.Join(5000));
            Assert.False(File.Exists(Recibida(301, ".xml")));
        }

        [Fact]
        public void CerrarSinSolicitudesNoFalla()
        {
            Exception error = null;
            // The form needs its own STA thread, and catching here keeps an exception on that
            // thread from ending the test process.
            Thread hilo = new Thread(() =>
            {
                try
                {
                    // This constructor takes only the user, so the dialog has no requests.
                    using (PrivateMessageSG dialogo = new PrivateMessageSG("usuario"))
                    {
                        dialogo.Show();
                        dialogo.Close();
                    }
                }
                catch (Exception e)
                {
                    error = e;
                }
            });
            hilo.SetApartmentState(ApartmentState.STA);
            hilo.Start();
            Assert.True(hilo.Join(10000));
            Assert.Null(error);
        }

        [Fact]
        public void ConvtoBase64DaLosBytesDelArchivo()
        {
            // ConvtoBase64 has to give exactly the Base64 of the file's bytes.
            using (PrivateMessageSG dialogo = new PrivateMessageSG())
                Assert.Equal(Convert.ToBase64String(File.ReadAllBytes(servicio.Dedo)), dialogo.ConvtoBase64(servicio.Dedo));
        }
    }
}
