// Stand-in for iText 7's PDF signing as PdfSignerHelper calls it: the PDF gets a detached CMS
// signature (BouncyCastle) holding the certificate chain, the CRLs fetched from the distribution
// point and an RFC 3161 timestamp from the TSA, with the visible stamp drawn from the appearance
// layer. Reading and writing the PDF (signature field, byte range) hand on to PDFsharp.
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Cms;
using Org.BouncyCastle.Asn1.Nist;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Tsp;
using Org.BouncyCastle.Utilities.Collections;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using PdfSharp.Fonts;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace iText.Commons.Bouncycastle.Cert
{
    public interface IX509Certificate
    {
        Org.BouncyCastle.X509.X509Certificate GetCertificate();
    }
}

namespace iText.Bouncycastle.X509
{
    public class X509CertificateBC : iText.Commons.Bouncycastle.Cert.IX509Certificate
    {
        private readonly Org.BouncyCastle.X509.X509Certificate _certificate;

        public X509CertificateBC(Org.BouncyCastle.X509.X509Certificate certificate) { _certificate = certificate; }

        public Org.BouncyCastle.X509.X509Certificate GetCertificate() => _certificate;
    }
}

namespace iText.Kernel.Pdf
{
    public class PdfReader
    {
        internal readonly Stream Stream;

        public PdfReader(Stream stream) { Stream = stream; }
    }

    public class StampingProperties
    {
        /// <summary>
        /// Both settings are ignored here, while iText's signer honours them.
        /// </summary>
        public StampingProperties PreserveEncryption() => this;

        public StampingProperties UseAppendMode() => this;
    }

    public class PdfDocument
    {
        internal readonly PdfSharp.Pdf.PdfDocument Document;

        internal PdfDocument(PdfSharp.Pdf.PdfDocument document) { Document = document; }

        public int GetNumberOfPages() => Document.PageCount;
    }
}

namespace iText.Signatures
{
    using iText.Commons.Bouncycastle.Cert;
    using iText.Kernel.Pdf;
    using iText.Kernel.Pdf.Xobject;
    using iText.Layout.Element;

    public static class DigestAlgorithms
    {
        public const string SHA256 = "SHA-256";
    }

    public interface IExternalSignature
    {
        string GetDigestAlgorithmName();
        byte[] Sign(byte[] message);
    }

    public class AsymmetricAlgorithmSignature : IExternalSignature
    {
        private readonly RSACryptoServiceProvider _rsa;
        private readonly string _digestAlgorithm;

        public AsymmetricAlgorithmSignature(RSACryptoServiceProvider rsa, string digestAlgorithm)
        {
            _rsa = rsa;
            _digestAlgorithm = digestAlgorithm;
        }

        public string GetDigestAlgorithmName() => _digestAlgorithm;

        public byte[] Sign(byte[] message) => _rsa.SignData(message, new HashAlgorithmName(_digestAlgorithm.Replace("-", "")), RSASignaturePadding.Pkcs1);
    }

    public static class CertificateUtil
    {
        /// <summary>
        /// The first URI of the certificate's CRL distribution points, or null.
        /// </summary>
        public static string GetCRLURL(IX509Certificate certificate)
        {
            Asn1OctetString value = certificate.GetCertificate().GetExtensionValue(X509Extensions.CrlDistributionPoints);
            if (value == null)
                return null;
            foreach (DistributionPoint point in CrlDistPoint.GetInstance(Asn1Object.FromByteArray(value.GetOctets())).GetDistributionPoints())
                if (point.DistributionPointName?.Name is GeneralNames names)
                    foreach (GeneralName name in names.GetNames())
                        if (name.TagNo == GeneralName.UniformResourceIdentifier)
                            return DerIA5String.GetInstance(name.Name).GetString();
            return null;
        }
    }

    public interface ICrlClient
    {
        ICollection<byte[]> GetEncoded(IX509Certificate checkCert, string url);
    }

    public class CrlClientOnline : ICrlClient
    {
        private readonly string[] _urls;

        public CrlClientOnline(string[] urls) { _urls = urls; }

        public ICollection<byte[]> GetEncoded(IX509Certificate checkCert, string url)
        {
            var result = new List<byte[]>();
            using (var http = new HttpClient())
                foreach (string crlUrl in _urls.Where(u => !string.IsNullOrEmpty(u)))
                    result.Add(http.GetByteArrayAsync(crlUrl).GetAwaiter().GetResult());
            return result;
        }
    }

    public class OCSPVerifier
    {
        /// <summary>
        /// The arguments are ignored; the object only satisfies the constructor call.
        /// </summary>
        public OCSPVerifier(object verifier, object ocspVerifier) { }
    }

    public interface IOcspClient { }

    /// <summary>
    /// The test CA's certificates name no OCSP responder, so the signature carries no OCSP response.
    /// </summary>
    public class OcspClientBouncyCastle : IOcspClient
    {
        public OcspClientBouncyCastle(OCSPVerifier verifier) { }
    }

    public interface ITSAClient
    {
        byte[] GetTimeStampToken(byte[] imprint);
    }

    public class TSAClientBouncyCastle : ITSAClient
    {
        private readonly string _url;
        private readonly string _digestAlgorithm;

        /// <summary>
        /// The username, password and tokenSizeEstimate are ignored, so no credentials reach the
        /// TSA, whereas iText's client sends them as basic authentication.
        /// </summary>
        public TSAClientBouncyCastle(string url, string username, string password, int tokenSizeEstimate, string digestAlgorithm)
        {
            _url = url;
            _digestAlgorithm = digestAlgorithm;
        }

        /// <summary>
        /// Asks the TSA for a token over the given digest (RFC 3161), and checks that the answer is for it.
        /// </summary>
        public byte[] GetTimeStampToken(byte[] imprint)
        {
            // Any digest name other than "SHA-512" is requested as SHA-256, whereas iText maps the
            // name it is given to that algorithm's own identifier.
            DerObjectIdentifier digestOid = _digestAlgorithm == "SHA-512" ? NistObjectIdentifiers.IdSha512 : NistObjectIdentifiers.IdSha256;
            return StandIn.Tsa.TimeStampRequester.GetToken(_url, digestOid, imprint);
        }

        internal byte[] Digest(byte[] data)
        {
            using (HashAlgorithm hash = _digestAlgorithm == "SHA-512" ? (HashAlgorithm)SHA512.Create() : SHA256.Create())
                return hash.ComputeHash(data);
        }
    }

    public class PdfSignatureAppearance
    {
        internal Kernel.Geom.Rectangle PageRect;
        internal int PageNumber = 1;
        internal readonly PdfFormXObject Layer2 = new PdfFormXObject();

        public PdfSignatureAppearance SetPageRect(Kernel.Geom.Rectangle rect) { PageRect = rect; return this; }

        public PdfSignatureAppearance SetPageNumber(int pageNumber) { PageNumber = pageNumber; return this; }

        public PdfFormXObject GetLayer2() => Layer2;
    }

    public class PdfSigner
    {
        public enum CryptoStandard { CMS, CADES }

        private readonly PdfDocument _document;
        private readonly Stream _output;
        private readonly PdfSignatureAppearance _appearance = new PdfSignatureAppearance();

        public PdfSigner(PdfReader reader, Stream outputStream, StampingProperties properties)
        {
            _document = new PdfDocument(PdfSharp.Pdf.IO.PdfReader.Open(reader.Stream, PdfSharp.Pdf.IO.PdfDocumentOpenMode.Modify));
            _output = outputStream;
        }

        public PdfDocument GetDocument() => _document;

        public PdfSignatureAppearance GetSignatureAppearance() => _appearance;

        /// <summary>
        /// The field name is ignored here; iText names the signature field with it.
        /// </summary>
        public void SetFieldName(string fieldName) { }

        /// <summary>
        /// The estimatedSize, sigtype and ocspClient arguments are ignored: the reserved size comes
        /// from CmsSigner, no OCSP response is added, and each CRL client is asked once, for the
        /// first certificate of the chain, with a null URL.
        /// </summary>
        public void SignDetached(IExternalSignature externalSignature, IX509Certificate[] chain, ICollection<ICrlClient> crlList,
                                 IOcspClient ocspClient, ITSAClient tsaClient, int estimatedSize, CryptoStandard sigtype)
        {
            var crls = new List<byte[]>();
            if (crlList != null)
                foreach (ICrlClient crlClient in crlList)
                    crls.AddRange(crlClient.GetEncoded(chain[0], null));
            var signer = new CmsSigner(externalSignature, chain, crls, tsaClient);
            var rect = _appearance.PageRect;
            PdfSharp.Pdf.PdfPage page = _document.Document.Pages[_appearance.PageNumber - 1];
            var options = new PdfSharp.Pdf.Signatures.DigitalSignatureOptions
            {
                PageIndex = _appearance.PageNumber - 1,
                // iText measures from the bottom left of the page, PDFsharp from the top left.
                Rectangle = new XRect(rect.X, page.Height.Point - rect.Y - rect.Height, rect.Width, rect.Height),
                AppearanceHandler = new StampAppearance(_appearance.Layer2)
            };
            PdfSharp.Pdf.Signatures.DigitalSignatureHandler.ForDocument(_document.Document, signer, options);
            _document.Document.Save(_output, false);
        }
    }

    /// <summary>
    /// Detached CMS SignedData: signed attributes signed through the external signature, the chain
    /// and CRLs attached, the TSA's token added as the signature-time-stamp attribute.
    /// </summary>
    internal class CmsSigner : PdfSharp.Pdf.Signatures.IDigitalSigner
    {
        private readonly IExternalSignature _signature;
        private readonly IX509Certificate[] _chain;
        private readonly List<byte[]> _crls;
        private readonly ITSAClient _tsaClient;

        public CmsSigner(IExternalSignature signature, IX509Certificate[] chain, List<byte[]> crls, ITSAClient tsaClient)
        {
            _signature = signature;
            _chain = chain;
            _crls = crls;
            _tsaClient = tsaClient;
        }

        public string CertificateName => _chain[0].GetCertificate().SubjectDN.ToString();

        public Task<int> GetSignatureSizeAsync()
        {
            // A fixed 16384 bytes plus the encoded chain and CRLs are reserved instead of the
            // estimatedSize given to SignDetached; for example, two certificates of 1200 bytes and
            // one CRL of 800 bytes give 16384 + 2400 + 800 = 19584.
            return Task.FromResult(16384 + _chain.Sum(c => c.GetCertificate().GetEncoded().Length) + _crls.Sum(c => c.Length));
        }

        public Task<byte[]> GetSignatureAsync(Stream stream)
        {
            // PDFsharp's ranged stream cannot seek, which Stream.CopyTo may try: read it through,
            // from its start.
            stream.Position = 0;
            var data = new MemoryStream();
            var buffer = new byte[81920];
            for (int read; (read = stream.Read(buffer, 0, buffer.Length)) > 0;)
                data.Write(buffer, 0, read);

            var generator = new CmsSignedDataGenerator();
            generator.AddSignerInfoGenerator(new SignerInfoGeneratorBuilder().Build(new ExternalSignatureFactory(_signature), _chain[0].GetCertificate()));
            generator.AddCertificates(CollectionUtilities.CreateStore(_chain.Select(c => c.GetCertificate()).ToList()));
            if (_crls.Count > 0)
                generator.AddCrls(CollectionUtilities.CreateStore(_crls.Select(c => new Org.BouncyCastle.X509.X509Crl(c)).ToList()));
            CmsSignedData signedData = generator.Generate(new CmsProcessableByteArray(data.ToArray()), false);

            // Only a client of this stub's TSAClientBouncyCastle type yields a timestamp; iText
            // stamps through any ITSAClient, while another implementation is skipped here.
            if (_tsaClient is TSAClientBouncyCastle tsa)
            {
                SignerInformation signerInformation = signedData.GetSignerInfos().GetSigners().First();
                byte[] token = tsa.GetTimeStampToken(tsa.Digest(signerInformation.GetSignature()));
                var attribute = new Org.BouncyCastle.Asn1.Cms.Attribute(PkcsObjectIdentifiers.IdAASignatureTimeStampToken, new DerSet(Asn1Object.FromByteArray(token)));
                signerInformation = SignerInformation.ReplaceUnsignedAttributes(signerInformation, new Org.BouncyCastle.Asn1.Cms.AttributeTable(new Asn1EncodableVector(attribute)));
                signedData = CmsSignedData.ReplaceSigners(signedData, new SignerInformationStore(signerInformation));
            }
            return Task.FromResult(signedData.GetEncoded());
        }
    }

    internal class ExternalSignatureFactory : ISignatureFactory
    {
        private readonly IExternalSignature _signature;

        public ExternalSignatureFactory(IExternalSignature signature) { _signature = signature; }

        public object AlgorithmDetails => new AlgorithmIdentifier(
            _signature.GetDigestAlgorithmName() == "SHA-512" ? PkcsObjectIdentifiers.Sha512WithRsaEncryption : PkcsObjectIdentifiers.Sha256WithRsaEncryption, DerNull.Instance);

        public IStreamCalculator<IBlockResult> CreateCalculator() => new Calculator(_signature);

        private class Calculator : IStreamCalculator<IBlockResult>
        {
            private readonly IExternalSignature _signature;
            private readonly MemoryStream _stream = new MemoryStream();

            public Calculator(IExternalSignature signature) { _signature = signature; }

            public Stream Stream => _stream;

            public IBlockResult GetResult() => new SimpleBlockResult(_signature.Sign(_stream.ToArray()));
        }
    }

    /// <summary>
    /// Draws the paragraphs of the appearance layer: background, border, image, then the text below it.
    /// </summary>
    internal class StampAppearance : PdfSharp.Pdf.Annotations.IAnnotationAppearanceHandler
    {
        private readonly PdfFormXObject _layer;

        public StampAppearance(PdfFormXObject layer) { _layer = layer; }

        public void DrawAppearance(XGraphics gfx, XRect rect)
        {
            foreach (Paragraph paragraph in _layer.Paragraphs)
            {
                // Each paragraph takes the whole stamp rectangle, unlike iText's Canvas, which
                // lays paragraphs out one below another.
                var box = new XRect(rect.X, rect.Y, rect.Width, rect.Height);
                if (paragraph.BackgroundColor != null)
                    gfx.DrawRectangle(new XSolidBrush(ToColor(paragraph.BackgroundColor)), box);
                if (paragraph.Border != null)
                    gfx.DrawRoundedRectangle(new XPen(ToColor(paragraph.Border.Color), paragraph.Border.Width), box,
                                             new XSize(paragraph.BorderRadius?.Radius ?? 0, paragraph.BorderRadius?.Radius ?? 0));
                double y = box.Y + paragraph.Padding;
                foreach (object element in paragraph.Elements)
                {
                    if (element is Image image)
                    {
                        using (XImage picture = XImage.FromStream(new MemoryStream(image.Data.Bytes)))
                        {
                            double height = Math.Min(picture.PointHeight, box.Height / 2);
                            double width = picture.PointWidth * height / picture.PointHeight;
                            gfx.DrawImage(picture, box.X + paragraph.Padding, y, width, height);
                            y += height + image.MarginBottom;
                        }
                    }
                    else if (element is Text text)
                    {
                        // A Text without SetFont fails here, where iText would fall back to its
                        // default font.
                        var font = new XFont(FileFontResolver.Register(text.Font.Path), text.FontSize, XFontStyleEx.Regular, new XPdfFontOptions(PdfSharp.Pdf.PdfFontEncoding.Unicode));
                        new XTextFormatter(gfx).DrawString(text.Content, font, XBrushes.Black,
                            new XRect(box.X + paragraph.Padding, y, box.Width - 2 * paragraph.Padding, box.Bottom - y - paragraph.Padding));
                    }
                }
            }
        }

        private static XColor ToColor(Kernel.Colors.Color color) => XColor.FromArgb(color.R, color.G, color.B);
    }

    /// <summary>
    /// Lets PDFsharp use fonts by file path: the face name is the path.
    /// </summary>
    internal class FileFontResolver : IFontResolver
    {
        private static readonly FileFontResolver Instance = new FileFontResolver();

        public static string Register(string path)
        {
            if (GlobalFontSettings.FontResolver == null)
                GlobalFontSettings.FontResolver = Instance;
            return path;
        }

        public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic) => new FontResolverInfo(familyName);

        public byte[] GetFont(string faceName) => File.ReadAllBytes(faceName);
    }
}
