/*
 * Signs a PDF with a certificate from the current user's personal store, chosen by serial number.
 * FirmarPdf finds and checks the certificate and returns a status text. AdjuntarFirma then uses
 * iText to reserve a signature field, collects the bytes the signature must cover, and closes the
 * PDF with a detached CMS blob built by SignMsg. Set the page and coordinate properties before
 * calling FirmarPdf, because the visible signature box is built from them.
 */
using System;
using System.Collections;
using System.IO; 
using System.Drawing;
using System.Drawing.Imaging;
using System.Security.Cryptography; 
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.X509; 
using Org.BouncyCastle.Ocsp;
using System.Windows.Forms;
using iTextSharp.text;
using iTextSharp.text.pdf;
using iTextSharp.text.xml;


namespace AlleVel
{
    class FirmaToken
    {
        /// <summary>
        /// When true, AdjuntarFirma draws a visible signature using the image and the box from
        /// vLLX, vLLY (lower-left) and vURX, vURY (upper-right).
        /// </summary>
        public bool vVisi { get; set; }
        public float vURX { get; set; }
        public float vLLX { get; set; }
        public float vURY { get; set; }
        public float vLLY { get; set; }
        /// <summary>
        /// Page for the visible signature: "last" or "999" mean the final page, and any other text
        /// is parsed as a 16-bit number.
        /// </summary>
        public string vPAG { get; set; }

        /// <summary>
        /// Returns "OK" on success and a message text otherwise; the inner catch turns signing
        /// errors into the returned text instead of throwing.
        /// </summary>
        public string FirmarPdf(string pDocu, string pPath, string pPathTemp, string pCodiPers, string p_imagen, string p_razon, string p_local, string p_nume_seri)
        {
            String strNume;

            System.Security.Cryptography.X509Certificates.X509Store store = new System.Security.Cryptography.X509Certificates.X509Store(System.Security.Cryptography.X509Certificates.StoreName.My, System.Security.Cryptography.X509Certificates.StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadOnly);

            foreach (X509Certificate2 certificate in store.Certificates)
            {
                try
                {
                    strNume = certificate.SerialNumber;

                    // Serials are compared ignoring spaces and case, so "0a 1b" matches "0A1B". A
                    // null p_nume_seri throws here and the outer catch swallows it for every
                    // certificate, so the method ends with the not-found message.
                    if (strNume.Replace(" ", "").ToUpper().Equals(p_nume_seri.Replace(" ", "").ToUpper()))
                    {
                        try
                        {
                            String strFech = certificate.GetExpirationDateString();

                            // The expiry text is in local time and is parsed back with the current
                            // culture.
                            if (DateTime.Parse(strFech) < DateTime.Now)
                            {
                                return "El certificado digital se encuentra caducado";
                            }

                            AdjuntarFirma(pDocu, pPath, pPathTemp, certificate, p_razon, p_local, vVisi, vPAG, p_imagen);
                            return "OK";
                        }
                        catch (System.Exception ex)
                        {
                            return ex.Message;
                        }
                    }
                    else if (p_nume_seri.Equals(string.Empty))
                    {
                        // With an empty serial, the first certificate whose serial is not empty
                        // returns this message, so an empty serial never leads to signing.
                        return "Número de serie del certificado digital no se encuentra registrado en DEL";
                    }
                }
                catch (Exception e)
                {
                }

            }

            // Reached when no serial matched, including when the comparison threw for every
            // certificate.
            return "No se encontró el certificado digital";
        }

        public void AdjuntarFirma(string Source, string Target, string TargetTemp, X509Certificate2 Certificate, string Reason, string Location, bool AddVisibleSign, string p_pagina, string p_img)
        {
            // source = Documento a Firmar || target = Documento firmado
            X509CertificateParser cp = new X509CertificateParser();
            // The chain holds only the signer's certificate; no intermediates are added.
            Org.BouncyCastle.X509.X509Certificate[] chain = new Org.BouncyCastle.X509.X509Certificate[] { cp.ReadCertificate(Certificate.RawData) };
            PdfReader r = new PdfReader(Source);

            FileStream fs = new FileStream(Target, FileMode.Create);
            // Append mode with a temporary file adds the signature as an incremental update, so
            // earlier revisions and signatures stay intact; '\0' keeps the source PDF version.
            PdfStamper stamper = PdfStamper.CreateSignature(r, fs, '\0', TargetTemp, true);
            PdfSignatureAppearance apr = stamper.SignatureAppearance;

            if (AddVisibleSign)
            {
                iTextSharp.text.Image gif = iTextSharp.text.Image.GetInstance(Convert.FromBase64String(p_img));
                apr.SignatureGraphic = gif;
                apr.SignatureGraphic.Alignment = Element.ALIGN_LEFT;

                int p_nro_pag;
                // Example: "2" gives page 2. Non-numeric text throws FormatException, which
                // FirmarPdf returns as its message.
                if (p_pagina == "last" || p_pagina == "999")
                    p_nro_pag = r.NumberOfPages;
                else
                    p_nro_pag = Convert.ToInt16(p_pagina);

                apr.SetVisibleSignature(new iTextSharp.text.Rectangle(vLLX, vLLY, vURX, vURY), p_nro_pag, null);
            }

            apr.SignDate = DateTime.Now;
            // No private key is passed to iText; SignMsg produces the signature bytes, which are
            // written into the reserved Contents below.
            apr.SetCrypto(null, chain, null, null);
            apr.Reason = Reason;
            apr.Location = Location;
            apr.Acro6Layers = true;
            apr.Render = PdfSignatureAppearance.SignatureRender.GraphicAndDescription;
            PdfSignature dic = new PdfSignature(PdfName.AdobePpkms, PdfName.AdbePkcs7Detached);
            dic.Date = new iTextSharp.text.pdf.PdfDate(apr.SignDate);
            dic.Name = PdfPkcs7.GetSubjectFields(chain[0]).GetField("CN"); // This name will be used as the field name of the new digital signature field.
            if (apr.Reason != null) dic.Reason = apr.Reason;
            if (apr.Location != null) dic.Location = apr.Location;
            apr.CryptoDictionary = dic;
            // Bytes reserved for the CMS signature. The placeholder is written as hex, so 4000
            // bytes take 8000 characters plus two angle brackets, 8002 in total.
            int csize = 4000;
            System.util.NullValueDictionary<PdfName, int> exc = new System.util.NullValueDictionary<PdfName, int>();
            exc[PdfName.Contents] = csize * 2 + 2;
            apr.PreClose(exc);


            MemoryStream rango = new MemoryStream();
            // RangeStream returns the whole file except the reserved Contents gap, which is
            // exactly what the detached signature covers.
            Stream s = apr.RangeStream;
            int read = 0;
            byte[] buff = new byte[8192];
            while ((read = s.Read(buff, 0, 8192)) > 0)
                rango.Write(buff, 0, read);

            byte[] pk = SignMsg(rango.ToArray(), Certificate, true);
            // The buffer is zero-filled to the reserved size so the hex string fills the gap
            // exactly. A signature longer than 4000 bytes makes Array.Copy throw.
            byte[] outc = new byte[csize];

            PdfDictionary dic2 = new PdfDictionary();

            System.Array.Copy(pk, 0, outc, 0, pk.Length);
            dic2.Put(PdfName.Contents, new PdfString(outc).SetHexWriting(true));
            apr.Close(dic2);
        }

        private static byte[] SignMsg(byte[] Message, X509Certificate2 SignerCertificate, bool Detached)
        {
            ContentInfo contentInfo = new ContentInfo(Message);
            SignedCms signedCms = new SignedCms(contentInfo, Detached);
            CmsSigner signer = new CmsSigner(SignerCertificate);
            // Only the end certificate is embedded in the CMS, matching the one-element chain in
            // AdjuntarFirma.
            signer.IncludeOption = X509IncludeOption.EndCertOnly;
            signer.DigestAlgorithm = new Oid("2.16.840.1.101.3.4.2.1"); // SHA-256
            // Passing silent as false lets the platform show a prompt, such as a PIN dialog, when
            // the key needs one.
            signedCms.ComputeSignature(signer, false);
            return signedCms.Encode();
        }
    }
}
