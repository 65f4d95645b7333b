/*
 * Signs a PDF in append mode with the private key of a Windows certificate, producing a detached
 * CMS signature that carries the certificate chain, a CRL client, an OCSP client and a timestamp
 * from a fixed authority. The chain is built with X509Chain and converted into iText's Bouncy
 * Castle wrappers. The RSA key gets a PIN prompt through the smart card helper before iText asks
 * it to sign. A visible box on the last page holds a logo resource above the description text,
 * drawn in an embedded Times font with Windows-1251 encoding.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using iText.Bouncycastle.X509;
using iText.Commons.Bouncycastle.Cert;
using iText.IO.Image;
using iText.Kernel.Colors;
using iText.Kernel.Font;
using iText.Kernel.Geom;
using iText.Kernel.Pdf;
using iText.Kernel.Pdf.Xobject;
using iText.Layout;
using iText.Layout.Borders;
using iText.Layout.Element;
using iText.Layout.Properties;
using iText.Signatures;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using CAClient.Properties;

namespace CAClient.Helpers
{
    public static class PdfSignerHelper
    {
        /// <summary>
        /// CreateFont reads this file directly, so it must exist on the client machine at this
        /// exact path.
        /// </summary>
        public const string FONT = @"c:\Windows\Fonts\times.ttf";
        /// <summary>
        /// SignHelper also uses this URL for its XAdES-T timestamps, so changing it affects both
        /// PDF and XML signatures.
        /// </summary>
        public const string TSA_URL = "http://keys.example/tsa?workerName=RALMETEC_TimeStampSigner"; 
        public static byte[] Sign(byte[] pdfBytes, X509Certificate2 clientCert, string description)
        {
            //Get Bouncy Castle certificates from selected digital certificate.
            List<Org.BouncyCastle.X509.X509Certificate> chain = new List<Org.BouncyCastle.X509.X509Certificate>();
            X509Chain netChain = new X509Chain();
            // The bool result of Build is not checked; ChainElements, ordered from the signer's
            // certificate upward, supplies the embedded chain.
            netChain.Build(clientCert);
            foreach (var chainElement in netChain.ChainElements)
            {
                chain.Add(DotNetUtilities.FromX509Certificate(chainElement.Certificate));
            }

            //Get Bouncy Castle certificate chain
            IX509Certificate[] chainBC = new IX509Certificate[chain.Count];
            // Order is kept, so index 0 stays the signer's own certificate.
            for (int i = 0; i < chainBC.Length; i++)
            {
                chainBC[i] = new X509CertificateBC(chain[i]);
            }
            using (var signingStream = new System.IO.MemoryStream(pdfBytes))
            using (var signedStream = new System.IO.MemoryStream())
            {
                // The cast requires the key to be exposed as an RSACryptoServiceProvider; any
                // other key type throws InvalidCastException here, before anything is signed.
                System.Security.Cryptography.RSACryptoServiceProvider rsa = (System.Security.Cryptography.RSACryptoServiceProvider)clientCert.PrivateKey;

                //Set pin prompt for the private key.
                SmartCardLib.Helper.SetPinPrompt(rsa, clientCert);

                // Wraps the RSA key so iText can request a SHA-256 based signature from it.
                IExternalSignature externalSignature = new AsymmetricAlgorithmSignature(rsa, DigestAlgorithms.SHA256);

                //Revocation data sources and timestamp authority.
                string crlUrl = CertificateUtil.GetCRLURL(new X509CertificateBC(DotNetUtilities.FromX509Certificate(clientCert)));
                ICrlClient crlClient = new CrlClientOnline(new string[] { crlUrl });
                IList<ICrlClient> crlList = new List<ICrlClient> { crlClient };
                IOcspClient ocspClient = new OcspClientBouncyCastle(new OCSPVerifier(null, null));
                // Empty user name and password send no credentials, 0 leaves the token size
                // estimate to the client's default, and the timestamp request hashes with SHA-512.
                ITSAClient tsaClient = new TSAClientBouncyCastle(TSA_URL, "", "", 0, "SHA-512");

                //Create a sign detached object with the given signature and certificate chain.
                PdfReader updatedReader = new PdfReader(signingStream);

                // Append mode adds the signature as an incremental update after the original
                // bytes, so earlier signatures in the input stay intact; PreserveEncryption keeps
                // an encrypted input encrypted.
                PdfSigner pdfSigner = new PdfSigner(updatedReader, signedStream, new StampingProperties().PreserveEncryption().UseAppendMode());

                //Set the appearance of the signature on the last page.
                Rectangle rectangle = new Rectangle(57f, 65f, 178f, 87f);
                PdfSignatureAppearance appearance = pdfSigner.GetSignatureAppearance();
                appearance.SetPageRect(rectangle).SetPageNumber(pdfSigner.GetDocument().GetNumberOfPages());
                pdfSigner.SetFieldName(null);

                // Content drawn into layer 2 becomes the visible body of the signature box.
                PdfFormXObject layer2 = appearance.GetLayer2();

                // Signature logo
                byte[] logoBytes;
                using (var logoStream = new System.IO.MemoryStream())
                {
                    // The bitmap resource is re-encoded as PNG because ImageDataFactory takes
                    // image file bytes, not a System.Drawing object.
                    Resources.SIGNING_LOGO.Save(logoStream, System.Drawing.Imaging.ImageFormat.Png);
                    logoBytes = logoStream.ToArray();
                }
                iText.Layout.Element.Image img = new iText.Layout.Element.Image(ImageDataFactory.Create(logoBytes));
                img.SetHorizontalAlignment(HorizontalAlignment.LEFT);
                // Autoscale shrinks the logo to fit the 178-point-wide box.
                img.SetAutoScale(true);
                img.SetMarginBottom(2f);

                // Signature description
                Text text = new Text(UTF8ToWin1251(description));
                // Cp1251 maps the text to Windows-1251 glyph codes; FORCE_EMBEDDED stores the font
                // in the PDF so the Cyrillic text renders without the font on the reader's
                // machine.
                PdfFont font = PdfFontFactory.CreateFont(FONT, "Cp1251", PdfFontFactory.EmbeddingStrategy.FORCE_EMBEDDED);
                text.SetFont(font);
                text.SetFontSize(6f);
                text.SetTextAlignment(TextAlignment.LEFT);

                Paragraph paragraph = new Paragraph();
                paragraph.SetPadding(3f);
                // Black is parsed from an HTML hex string and copied channel by channel into an
                // iText RGB color.
                System.Drawing.Color borderDrawingColor = System.Drawing.ColorTranslator.FromHtml("#000000");
                iText.Kernel.Colors.Color borderColor = new DeviceRgb(borderDrawingColor.R, borderDrawingColor.G, borderDrawingColor.B);
                paragraph.SetBorder(new SolidBorder(borderColor, 1f));
                paragraph.SetBorderRadius(new BorderRadius(2f));
                paragraph.SetBackgroundColor(ColorConstants.WHITE);
                paragraph.Add(img);
                paragraph.Add(text);
                // The canvas lays the paragraph out inside layer 2, whose bounds come from the
                // rectangle set above.
                new Canvas(layer2, pdfSigner.GetDocument()).Add(paragraph);

                // An estimated size of 0 lets iText compute the space reserved for signature, CRL,
                // OCSP and timestamp data; CMS selects a plain detached PKCS#7 signature rather
                // than CAdES.
                pdfSigner.SignDetached(externalSignature, chainBC, crlList, ocspClient, tsaClient, 0, PdfSigner.CryptoStandard.CMS);

                // Returns the whole file: the original bytes followed by the appended signed
                // revision.
                return signedStream.ToArray();
            }
        }

        /// <summary>
        /// Round-trips the text through Windows-1251 bytes, so any character that code page cannot
        /// represent is replaced by the encoding's fallback before it reaches the Cp1251 font.
        /// </summary>
        private static string UTF8ToWin1251(string sourceStr)
        {
            Encoding utf8 = Encoding.UTF8;
            Encoding win1251 = Encoding.GetEncoding("Windows-1251");

            byte[] utf8Bytes = utf8.GetBytes(sourceStr);
            byte[] win1251Bytes = Encoding.Convert(utf8, win1251, utf8Bytes);
            return win1251.GetString(win1251Bytes);
        }
    }
}
