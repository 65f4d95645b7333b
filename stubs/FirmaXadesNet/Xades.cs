// Stand-in for FirmaXadesNet as SignHelper calls it: an enveloped XML signature (SignedXml) with
// XAdES signed properties (signing time, signing certificate), upgraded to XAdES-T with an RFC 3161
// token from the TSA over the signature value.
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Nist;
using Org.BouncyCastle.Asn1.Oiw;
using Org.BouncyCastle.Tsp;
using System;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;

namespace FirmaXadesNet.Crypto
{
    public class SignatureMethod
    {
        public static readonly SignatureMethod RSAwithSHA256 = new SignatureMethod("http://www.w3.org/2001/04/xmldsig-more#rsa-sha256", DigestMethod.SHA256);

        internal readonly string Uri;
        internal readonly DigestMethod Digest;

        private SignatureMethod(string uri, DigestMethod digest) { Uri = uri; Digest = digest; }
    }

    public class DigestMethod
    {
        public static readonly DigestMethod SHA256 = new DigestMethod("http://www.w3.org/2001/04/xmlenc#sha256", NistObjectIdentifiers.IdSha256);
        public static readonly DigestMethod SHA1 = new DigestMethod("http://www.w3.org/2000/09/xmldsig#sha1", OiwObjectIdentifiers.IdSha1);

        internal readonly string Uri;
        internal readonly DerObjectIdentifier Oid;

        private DigestMethod(string uri, DerObjectIdentifier oid) { Uri = uri; Oid = oid; }

        internal byte[] Compute(byte[] data)
        {
            using (HashAlgorithm hash = this == SHA1 ? (HashAlgorithm)System.Security.Cryptography.SHA1.Create() : System.Security.Cryptography.SHA256.Create())
                return hash.ComputeHash(data);
        }
    }

    public class Signer : IDisposable
    {
        public Signer(X509Certificate2 certificate)
        {
            Certificate = certificate;
            SigningKey = certificate.PrivateKey;
        }

        internal X509Certificate2 Certificate { get; }

        internal AsymmetricAlgorithm SigningKey { get; }

        public void Dispose() { }
    }
}

namespace FirmaXadesNet.Signature.Parameters
{
    public enum SignaturePackaging { ENVELOPED }

    public class SignatureParameters
    {
        public Crypto.SignatureMethod SignatureMethod { get; set; }
        public DateTime SigningDate { get; set; }
        public SignaturePackaging SignaturePackaging { get; set; }
        public string ElementIdToSign { get; set; }
        public Crypto.Signer Signer { get; set; }
    }
}

namespace FirmaXadesNet.Signature
{
    public class SignatureDocument
    {
        public XmlDocument Document { get; internal set; }
    }
}

namespace FirmaXadesNet.Clients
{
    public class TimeStampClient
    {
        private readonly string _url;

        public TimeStampClient(string url) { _url = url; }

        /// <summary>
        /// An RFC 3161 time-stamp token over the digest, checked against the request.
        /// </summary>
        internal byte[] GetTimeStamp(byte[] digest, Crypto.DigestMethod digestMethod)
        {
            var generator = new TimeStampRequestGenerator();
            generator.SetCertReq(true);
            TimeStampRequest request = generator.Generate(digestMethod.Oid, digest, new Org.BouncyCastle.Math.BigInteger(64, new Random()));
            using (var http = new HttpClient())
            {
                var content = new ByteArrayContent(request.GetEncoded());
                content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/timestamp-query");
                HttpResponseMessage answer = http.PostAsync(_url, content).GetAwaiter().GetResult();
                answer.EnsureSuccessStatusCode();
                var response = new TimeStampResponse(answer.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult());
                response.Validate(request);
                if (response.TimeStampToken == null)
                    throw new Exception("TSA refused the request: " + response.GetStatusString());
                return response.TimeStampToken.GetEncoded();
            }
        }
    }
}

namespace FirmaXadesNet.Upgraders
{
    using FirmaXadesNet.Signature;
    using FirmaXadesNet.Upgraders.Parameters;

    public enum SignatureFormat { XAdES_BES, XAdES_T }

    public class XadesUpgraderService
    {
        /// <summary>
        /// XAdES-T: adds a SignatureTimeStamp over the canonical SignatureValue element.
        /// </summary>
        public void Upgrade(SignatureDocument signatureDocument, SignatureFormat signatureFormat, UpgradeParameters parameters)
        {
            XmlDocument doc = signatureDocument.Document;
            var ns = new XmlNamespaceManager(doc.NameTable);
            ns.AddNamespace("ds", SignedXml.XmlDsigNamespaceUrl);
            ns.AddNamespace("xades", XadesService.XadesNamespace);
            var signatureValue = (XmlElement)doc.SelectSingleNode("//ds:Signature/ds:SignatureValue", ns);
            var transform = new XmlDsigExcC14NTransform();
            transform.LoadInput(ToDocument(signatureValue));
            byte[] canonical = ReadAll((Stream)transform.GetOutput(typeof(Stream)));
            byte[] token = parameters.TimeStampClient.GetTimeStamp(parameters.DigestMethod.Compute(canonical), parameters.DigestMethod);

            var qualifying = (XmlElement)doc.SelectSingleNode("//xades:QualifyingProperties", ns);
            XmlElement unsigned = Add(qualifying, "UnsignedProperties");
            XmlElement timeStamp = Add(Add(unsigned, "UnsignedSignatureProperties"), "SignatureTimeStamp");
            timeStamp.SetAttribute("Id", "SignatureTimeStamp-" + Guid.NewGuid().ToString("N"));
            XmlElement method = (XmlElement)timeStamp.AppendChild(doc.CreateElement("ds", "CanonicalizationMethod", SignedXml.XmlDsigNamespaceUrl));
            method.SetAttribute("Algorithm", SignedXml.XmlDsigExcC14NTransformUrl);
            Add(timeStamp, "EncapsulatedTimeStamp").InnerText = Convert.ToBase64String(token);
        }

        private static XmlElement Add(XmlElement parent, string name)
        {
            return (XmlElement)parent.AppendChild(parent.OwnerDocument.CreateElement("xades", name, XadesService.XadesNamespace));
        }

        private static XmlDocument ToDocument(XmlElement element)
        {
            var doc = new XmlDocument { PreserveWhitespace = true };
            doc.AppendChild(doc.ImportNode(element, true));
            return doc;
        }

        private static byte[] ReadAll(Stream stream)
        {
            var buffer = new MemoryStream();
            stream.CopyTo(buffer);
            return buffer.ToArray();
        }
    }
}

namespace FirmaXadesNet.Upgraders.Parameters
{
    public class UpgradeParameters
    {
        public Crypto.DigestMethod DigestMethod { get; set; }
        public Clients.TimeStampClient TimeStampClient { get; set; }
    }
}

namespace FirmaXadesNet
{
    using FirmaXadesNet.Signature;
    using FirmaXadesNet.Signature.Parameters;

    public class XadesService
    {
        internal const string XadesNamespace = "http://uri.etsi.org/01903/v1.3.2#";

        /// <summary>
        /// Enveloped XAdES-BES: the signature goes inside the element to sign and covers it and the
        /// signed properties.
        /// </summary>
        public SignatureDocument Sign(Stream input, SignatureParameters parameters)
        {
            var doc = new XmlDocument { PreserveWhitespace = true };
            doc.Load(input);
            string id = Guid.NewGuid().ToString("N");
            X509Certificate2 certificate = parameters.Signer.Certificate;
            Crypto.DigestMethod digest = parameters.SignatureMethod.Digest;

            // The qualifying properties, placed in the document first so that their reference is
            // computed in the context they keep.
            var placeholder = doc.CreateElement("Signature", SignedXml.XmlDsigNamespaceUrl);
            XmlElement qualifying = doc.CreateElement("xades", "QualifyingProperties", XadesNamespace);
            qualifying.SetAttribute("Target", "#Signature-" + id);
            XmlElement signedProperties = Add(qualifying, "SignedProperties");
            signedProperties.SetAttribute("Id", "SignedProperties-" + id);
            XmlElement signatureProperties = Add(signedProperties, "SignedSignatureProperties");
            Add(signatureProperties, "SigningTime").InnerText = XmlConvert.ToString(parameters.SigningDate, XmlDateTimeSerializationMode.Local);
            XmlElement cert = Add(Add(signatureProperties, "SigningCertificate"), "Cert");
            XmlElement certDigest = Add(cert, "CertDigest");
            Ds(certDigest, "DigestMethod").SetAttribute("Algorithm", digest.Uri);
            Ds(certDigest, "DigestValue").InnerText = Convert.ToBase64String(digest.Compute(certificate.RawData));
            XmlElement issuerSerial = Add(cert, "IssuerSerial");
            Ds(issuerSerial, "X509IssuerName").InnerText = certificate.Issuer;
            Ds(issuerSerial, "X509SerialNumber").InnerText = new System.Numerics.BigInteger(Unsigned(certificate.GetSerialNumber())).ToString();
            var dataObject = new DataObject { Data = ToNodeList(qualifying) };
            XmlElement objectElement = (XmlElement)placeholder.AppendChild(doc.ImportNode(dataObject.GetXml(), true));

            XmlElement target = (XmlElement)doc.SelectSingleNode($"//*[@id='{parameters.ElementIdToSign}' or @Id='{parameters.ElementIdToSign}']");
            target.AppendChild(placeholder);

            var signedXml = new SignedXml(doc) { SigningKey = parameters.Signer.SigningKey };
            signedXml.Signature.Id = "Signature-" + id;
            signedXml.SignedInfo.SignatureMethod = parameters.SignatureMethod.Uri;
            signedXml.SignedInfo.CanonicalizationMethod = SignedXml.XmlDsigExcC14NTransformUrl;
            var documentReference = new Reference("#" + parameters.ElementIdToSign) { DigestMethod = digest.Uri };
            documentReference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            documentReference.AddTransform(new XmlDsigExcC14NTransform());
            signedXml.AddReference(documentReference);
            var propertiesReference = new Reference("#SignedProperties-" + id) { DigestMethod = digest.Uri, Type = "http://uri.etsi.org/01903#SignedProperties" };
            propertiesReference.AddTransform(new XmlDsigExcC14NTransform());
            signedXml.AddReference(propertiesReference);
            var keyInfo = new KeyInfo();
            keyInfo.AddClause(new KeyInfoX509Data(certificate));
            signedXml.KeyInfo = keyInfo;
            signedXml.AddObject(new DataObject { Data = objectElement.ChildNodes });
            signedXml.ComputeSignature();

            target.ReplaceChild(doc.ImportNode(signedXml.GetXml(), true), placeholder);
            return new SignatureDocument { Document = doc };
        }

        private static XmlElement Add(XmlElement parent, string name)
        {
            return (XmlElement)parent.AppendChild(parent.OwnerDocument.CreateElement("xades", name, XadesNamespace));
        }

        private static XmlElement Ds(XmlElement parent, string name)
        {
            return (XmlElement)parent.AppendChild(parent.OwnerDocument.CreateElement("ds", name, SignedXml.XmlDsigNamespaceUrl));
        }

        private static XmlNodeList ToNodeList(XmlElement element)
        {
            var holder = element.OwnerDocument.CreateElement("holder");
            holder.AppendChild(element);
            return holder.ChildNodes;
        }

        /// <summary>
        /// The little-endian serial with a zero high byte, so that it reads as a positive number.
        /// </summary>
        private static byte[] Unsigned(byte[] bytes)
        {
            var result = new byte[bytes.Length + 1];
            Array.Copy(bytes, result, bytes.Length);
            return result;
        }
    }
}
