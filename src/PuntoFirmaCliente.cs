/*
 * Shows a fingerprint dialog that captures thumbprints from a SecuGen reader and sends them with
 * pending signature requests to the DEL web service. The constructor that takes requests starts a
 * BackgroundWorker, which initializes the reader and launches a loop thread. While the static
 * readingInProgress flag is set, that thread grabs images, shows each one in pictureBoxR1 and
 * stores it as base64 JPEG in img_huella_64, passing every UI change through InvokeFrmLH. Firmar
 * clears the flag, attaches the latest image to each request and calls SolicitaFirma. Closing the
 * form clears the flag, removes the user from PuntoFirma.arrOUsers and disposes the worker.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AlleVel
{
    public class PrivateMessageSG : System.Windows.Forms.Form
    {
        private AlleVel.wssDelPuntoFirma.wssDelPuntoFirma wss = new AlleVel.wssDelPuntoFirma.wssDelPuntoFirma();
        /// <summary>
        /// Credentials come from the "wssUsr" and "wssPwd" settings and are sent as plain text in
        /// the username token that InsertProcFirma attaches.
        /// </summary>
        private Microsoft.Web.Services3.Security.Tokens.UsernameToken userToken = new Microsoft.Web.Services3.Security.Tokens.UsernameToken(Comun.getAppSettings("wssUsr"), Comun.getAppSettings("wssPwd"), Microsoft.Web.Services3.Security.Tokens.PasswordOption.SendPlainText);

        private static bool readThread = true;
        /// <summary>
        /// Static, so every open instance shares it: signing or closing in one form stops the
        /// capture loop in all of them.
        /// </summary>
        private static bool readingInProgress = false;
        System.Threading.Thread m_readingThread = null;
        private string strUser;
        private System.Drawing.Font font;
        private System.Windows.Forms.Button btnCanc;
        private System.Windows.Forms.FontDialog fontDialog1;
        private System.Windows.Forms.ColorDialog colorDialog1;
        private System.Windows.Forms.Button btnFirmar;
        private System.Windows.Forms.PictureBox pictureBoxR1;
        private System.Windows.Forms.Label lblDedo;
        /// <summary>
        /// Holds the latest capture as base64 JPEG. It stays empty until the first successful
        /// capture, and InsertProcFirma treats empty as no fingerprint.
        /// </summary>
        public string img_huella_64;

        #region SECUGEN
        private SecuGen.FDxSDKPro.Windows.SGFingerPrintManager m_FPM;
        int m_ImageWidth, m_ImageHeight;
        int m_Dpi;
        SecuGen.FDxSDKPro.Windows.SGFPMSecurityLevel m_SecurityLevel;
        private System.ComponentModel.BackgroundWorker bw;

        byte[] m_RegMin1;
        byte[] m_RegMin2;
        byte[] m_VrfMin;
        byte[] m_StoredTemplate;

        private bool m_DeviceOpened;


        /// <summary>
        /// Only the third constructor sets this, so with the other constructors InsertProcFirma
        /// hits a null and shows the exception message.
        /// </summary>
        private AlleVel.wssDelPuntoFirma.RespFirmHuell[] vRespFirm;
        #endregion
        System.ComponentModel.IContainer components = null;


        public PrivateMessageSG()
        {
            InitializeComponent();
        }

        public PrivateMessageSG(String strUserName)
        {
            InitializeComponent();

            strUser = strUserName;
        }
        /// <summary>
        /// Device setup runs on the worker so the form opens without waiting for the reader; the
        /// worker does not read strUser or vRespFirm, which are stored after it starts.
        /// </summary>
        public PrivateMessageSG(String strUserName, AlleVel.wssDelPuntoFirma.RespFirmHuell[] vRespFirmHuell)
        {
            try
            {
                InitializeComponent();

                img_huella_64 = "";

                bw = new System.ComponentModel.BackgroundWorker();

                bw.WorkerSupportsCancellation = true;

                bw.WorkerReportsProgress = true;

                bw.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bw_DoWork);

                bw.RunWorkerAsync();

                strUser = strUserName;
                vRespFirm = vRespFirmHuell;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error in connecting to the wss server. Please try again.");
                ;
            }
        }
        private void readHuellaThread()
        {
            // Loops with no pause until readingInProgress is cleared. Until bw_DoWork opens the
            // device, each pass returns false at once.
            while (readingInProgress)
            {
                if (CapturaHuella())
                {
                    // Imagen reads pictureBoxR1, so it must run on the UI thread; it encodes the
                    // image CapturaHuella has just placed there.
                    this.InvokeFrmLH<PrivateMessageSG>(f => img_huella_64 = Imagen());

                }
            }
        }
        #region SECUGEN

        string Imagen()
        {
            string img = "";

            try
            {
                byte[] img_bit = null;
                using (System.IO.MemoryStream memoryStream = new System.IO.MemoryStream())
                {
                    // Throws when no image has been set yet, and the rethrow passes that error to
                    // the caller.
                    pictureBoxR1.Image.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Jpeg);
                    img_bit = memoryStream.ToArray();
                    img = Convert.ToBase64String(img_bit, 0, img_bit.Length, Base64FormattingOptions.None);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
            return img;
        }

        private void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            // These sizes apply only if Init fails; on success the width and height come from the
            // device info.
            this.m_SecurityLevel = SecuGen.FDxSDKPro.Windows.SGFPMSecurityLevel.NORMAL;
            this.m_StoredTemplate = null;
            this.m_ImageWidth = 512;
            this.m_ImageHeight = 512;
            this.m_Dpi = 500;

            m_FPM = new SecuGen.FDxSDKPro.Windows.SGFingerPrintManager();

            Int32 iError;
            SecuGen.FDxSDKPro.Windows.SGFPMDeviceName device_name = SecuGen.FDxSDKPro.Windows.SGFPMDeviceName.DEV_UNKNOWN;
            int device_id = (Int32)SecuGen.FDxSDKPro.Windows.SGFPMPortAddr.USB_AUTO_DETECT;

            // The device type is fixed to FDU03, so the DEV_UNKNOWN check below always passes.
            device_name = SecuGen.FDxSDKPro.Windows.SGFPMDeviceName.DEV_FDU03;

            /* Initialize */
            iError = m_FPM.Init(device_name);

            m_DeviceOpened = false;
            SecuGen.FDxSDKPro.Windows.SGFPMDeviceInfoParam pInfo;
            if (iError == (Int32)SecuGen.FDxSDKPro.Windows.SGFPMError.ERROR_NONE)
            {
                pInfo = new SecuGen.FDxSDKPro.Windows.SGFPMDeviceInfoParam();
                m_FPM.GetDeviceInfo(pInfo);
                m_ImageWidth = pInfo.ImageWidth;
                m_ImageHeight = pInfo.ImageHeight;

                // The loop thread starts here, before the device is opened below, which is why
                // CapturaHuella checks m_DeviceOpened first.
                if (readThread)
                {
                    readingInProgress = true;
                    m_readingThread = new System.Threading.Thread(new System.Threading.ThreadStart(readHuellaThread));
                    m_readingThread.Start();
                }
            }
            else
            {
                // When Init fails, no thread starts and m_DeviceOpened stays false, so no image
                // appears and Firmar finds img_huella_64 empty.
                readingInProgress = false;
                return;
            }

            iError = m_FPM.SetTemplateFormat(
               SecuGen.FDxSDKPro.Windows.SGFPMTemplateFormat.ANSI378);

            int max_tempsize = 0;

            iError = m_FPM.GetMaxTemplateSize(ref max_tempsize);

            m_RegMin1 = new byte[max_tempsize];
            m_RegMin2 = new byte[max_tempsize];
            m_VrfMin = new byte[max_tempsize];

            if (device_name != SecuGen.FDxSDKPro.Windows.SGFPMDeviceName.DEV_UNKNOWN)
            {
                iError = m_FPM.OpenDevice(device_id);
                if (iError == (Int32)SecuGen.FDxSDKPro.Windows.SGFPMError.ERROR_NONE)
                {
                    m_DeviceOpened = true;
                }
            }


        }

        private Boolean CapturaHuella()
        {
            bool captured = false;
            try
            {
                // One byte per grayscale pixel, so a 512 by 512 reader needs 262144 bytes.
                byte[] buffer = new byte[(this.m_ImageWidth * this.m_ImageHeight)];
                int quality = 0;
                if (!this.m_DeviceOpened)
                {
                    return false;
                }
                int errorCode = this.m_FPM.GetImage(buffer);
                if (errorCode == (Int32)SecuGen.FDxSDKPro.Windows.SGFPMError.ERROR_NONE)
                {
                    this.m_FPM.GetImageQuality(this.m_ImageWidth, this.m_ImageHeight, buffer, ref quality);

                    // The bitmap is built in a temporary PictureBox off the UI thread; only its
                    // Image is handed to pictureBoxR1 through InvokeFrmLH.
                    PictureBox p = new PictureBox();
                    this.DrawImage(buffer, p);

                    this.InvokeFrmLH<PrivateMessageSG>(f => pictureBoxR1.Image = p.Image);
                    this.InvokeFrmLH<PrivateMessageSG>(f => pictureBoxR1.Refresh());

                    SecuGen.FDxSDKPro.Windows.SGFPMFingerInfo info = new SecuGen.FDxSDKPro.Windows.SGFPMFingerInfo();
                    info.FingerNumber = SecuGen.FDxSDKPro.Windows.SGFPMFingerPosition.UNKNOWN;
                    info.ImageQuality = (short)quality;
                    info.ImpressionType = (short)SecuGen.FDxSDKPro.Windows.SGFPMImpressionType.SG_IMPTYPE_LP;
                    info.ViewNumber = 1;

                    captured = true;
                }
                else
                {
                    captured = false;
                }
                return captured;
            }
            catch
            {
                // Any SDK or drawing error counts as no capture, because captured is set only
                // after every step succeeds.
                return captured;
            }

        }

        private void DrawImage(byte[] imgData, PictureBox picBox)
        {
            int gray;

            Bitmap image = new Bitmap(this.m_ImageWidth, this.m_ImageHeight);
            picBox.Image = image;

            for (int i = 0; i < image.Width; i++)
            {
                for (int j = 0; j < image.Height; j++)
                {
                    // Pixel data is row-major: with a width of 260, pixel i=3, j=2 reads index
                    // 2*260+3 = 523.
                    gray = imgData[(j * this.m_ImageWidth) + i];
                    image.SetPixel(i, j, Color.FromArgb(gray, gray, gray));
                }
            }
            picBox.Refresh();
        }


        #endregion
        private void PrivateMessage_Load(object sender, EventArgs e)
        {
            this.Hide();
            this.Text = strUser;
            // The service address is read from PuntoFirma.strWssDelPuntoFirma each time the form
            // loads.
            wss.Url = PuntoFirma.strWssDelPuntoFirma;
        }

        private void PrivateMessage_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Clearing the flag ends readHuellaThread after its current pass, before the user is
            // removed and the worker is disposed.
            readingInProgress = false;
            PuntoFirma.arrOUsers.Remove(strUser);
            bw?.CancelAsync();
            bw?.Dispose();
            Dispose();
        }

        private void btnFirmar_Click(object sender, EventArgs e)
        {
            // Capture stops before sending. The form then closes whatever the outcome, because
            // InsertProcFirma shows its errors instead of throwing.
            readingInProgress = false;
            InsertProcFirma();
            bw?.CancelAsync();
            bw?.Dispose();
            Close();
            Dispose();

        }

        private void InsertProcFirma()
        {

            string sRetorno = string.Empty;

            try
            {
                // Attaches the username token to the SOAP security header before any request is
                // sent.
                wss.RequestSoapContext.Security.Tokens.Add(this.userToken);

                foreach (AlleVel.wssDelPuntoFirma.RespFirmHuell vgRespFirm in this.vRespFirm)
                {
                    // Every request gets the same image. If the image is empty, an error is shown
                    // and the loop breaks, so none of the remaining requests are sent.
                    if (this.img_huella_64 != "")
                    {
                        vgRespFirm.huel_clob = this.img_huella_64;
                    }
                    else
                    {
                        MessageBox.Show("Firma Erronea Huella dactilar no capturada", "Validacion", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        break;
                    }

                    AlleVel.wssDelPuntoFirma.RespSoliFir oRespFirm = this.wss.SolicitaFirma(vgRespFirm);

                    // A non-OK state shows the service message, and the loop continues with the
                    // next request.
                    if (oRespFirm.Estado == "OK")
                    {
                    }
                    else
                    {
                        MessageBox.Show("Firma Erronea " + oRespFirm.Mensaje, "Validacion", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
            catch (Exception ex)
            {
                // Service errors and a null request list end the loop and are shown rather than
                // thrown, so btnFirmar_Click still closes the form.
                MessageBox.Show(ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Reads the file at sRutaArchivo into one array sized to its length and returns the bytes
        /// as base64.
        /// </summary>
        public string ConvtoBase64(string sRutaArchivo)
        {
            /// Obtengo el binario del archivo
            System.IO.FileStream fs = new System.IO.FileStream(sRutaArchivo, System.IO.FileMode.Open);
            System.IO.BinaryReader br = new System.IO.BinaryReader(fs);
            Byte[] bytes = new Byte[(int)fs.Length];
            br.Read(bytes, 0, bytes.Length);
            fs.Close();
            /// Envio el binario como un string: Importante utilizar la clase Convert
            return Convert.ToBase64String(bytes);
        }
        private void btnCanc_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Disposes the designer components first, then the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: a fixed, top-most dialog centred on its parent, holding the image box,
        /// the instruction label and the Cancelar and Firmar buttons.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PrivateMessageSG));
            this.btnCanc = new System.Windows.Forms.Button();
            this.fontDialog1 = new System.Windows.Forms.FontDialog();
            this.colorDialog1 = new System.Windows.Forms.ColorDialog();
            this.btnFirmar = new System.Windows.Forms.Button();
            this.pictureBoxR1 = new System.Windows.Forms.PictureBox();
            this.lblDedo = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxR1)).BeginInit();
            this.SuspendLayout();
            // 
            // btnCanc
            // 
            this.btnCanc.Location = new System.Drawing.Point(57, 202);
            this.btnCanc.Name = "btnCanc";
            this.btnCanc.Size = new System.Drawing.Size(69, 25);
            this.btnCanc.TabIndex = 2;
            this.btnCanc.Text = "Cancelar";
            this.btnCanc.UseVisualStyleBackColor = true;
            this.btnCanc.Click += new System.EventHandler(this.btnCanc_Click);
            // 
            // btnFirmar
            // 
            this.btnFirmar.BackColor = System.Drawing.SystemColors.Control;
            this.btnFirmar.Cursor = System.Windows.Forms.Cursors.Default;
            this.btnFirmar.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.btnFirmar.FlatAppearance.BorderSize = 0;
            this.btnFirmar.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnFirmar.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnFirmar.Location = new System.Drawing.Point(136, 202);
            this.btnFirmar.Name = "btnFirmar";
            this.btnFirmar.Size = new System.Drawing.Size(69, 25);
            this.btnFirmar.TabIndex = 94;
            this.btnFirmar.Text = "Firmar";
            this.btnFirmar.UseVisualStyleBackColor = true;
            this.btnFirmar.Click += new System.EventHandler(this.btnFirmar_Click);
            // 
            // pictureBoxR1
            // 
            this.pictureBoxR1.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.pictureBoxR1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pictureBoxR1.Location = new System.Drawing.Point(57, 46);
            this.pictureBoxR1.Name = "pictureBoxR1";
            this.pictureBoxR1.Size = new System.Drawing.Size(148, 151);
            this.pictureBoxR1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBoxR1.TabIndex = 87;
            this.pictureBoxR1.TabStop = false;
            // 
            // lblDedo
            // 
            this.lblDedo.Location = new System.Drawing.Point(12, 9);
            this.lblDedo.Name = "lblDedo";
            this.lblDedo.Size = new System.Drawing.Size(245, 34);
            this.lblDedo.TabIndex = 89;
            this.lblDedo.Text = "Poner dedo pulgar derecho en el lector y pulsar el botón \"Firmar\"";
            // 
            // PrivateMessageSG
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(260, 254);
            this.Controls.Add(this.btnFirmar);
            this.Controls.Add(this.pictureBoxR1);
            this.Controls.Add(this.lblDedo);
            this.Controls.Add(this.btnCanc);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "PrivateMessageSG";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "CalmeZo DEC - Firma con Huella Dactilar";
            this.TopMost = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.PrivateMessage_FormClosing);
            this.Load += new System.EventHandler(this.PrivateMessage_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxR1)).EndInit();
            this.ResumeLayout(false);

        }
    }

    public static class ISynchronizeInvokeExtensions
    {
        /// <summary>
        /// Runs action on the thread that owns the target. Invoke is synchronous, so the capture
        /// thread waits until the UI has applied the change.
        /// </summary>
        public static void InvokeFrmLH<T>(this T @this, Action<T> action) where T : System.ComponentModel.ISynchronizeInvoke
        {
            if (@this.InvokeRequired)
                @this.Invoke(action, new object[] { @this });
            else
                action(@this);
        }
    }
}
