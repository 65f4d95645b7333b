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
        /// <summary>
        /// This stub offers only RSA with SHA-256, unlike FirmaXadesNet, whose SignatureMethod also
        /// offers RSA with SHA-1 and RSA with SHA-512.
        /// </summary>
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
    /// <summary>
    /// Only enveloped packaging exists in this stub, while FirmaXadesNet also offers enveloping and
    /// detached packaging.
    /// </summary>
    public enum SignaturePackaging { ENVELOPED }

    /// <summary>
    /// This stub carries only these five parameters, while FirmaXadesNet's SignatureParameters also
    /// holds settings such as a signature policy, a signer role and a data format.
    /// </summary>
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
            return StandIn.Tsa.TimeStampRequester.GetToken(_url, digestMethod.Oid, digest);
        }
    }
}

namespace FirmaXadesNet.Upgraders
{
    using FirmaXadesNet.Signature;
    using FirmaXadesNet.Upgraders.Parameters;

    /// <summary>
    /// This stub lacks the XAdES-EPES and XAdES-XL formats that FirmaXadesNet also offers.
    /// </summary>
    public enum SignatureFormat { XAdES_BES, XAdES_T }

    public class XadesUpgraderService
    {
        /// <summary>
        /// XAdES-T: adds a SignatureTimeStamp over the canonical SignatureValue element.
        /// </summary>
        public void Upgrade(SignatureDocument signatureDocument, SignatureFormat signatureFormat, UpgradeParameters parameters)
        {
            // This stub ignores the signatureFormat argument and always builds XAdES-T, whereas
            // FirmaXadesNet upgrades according to the requested format and, for XAdES-XL, also
            // adds certificate and revocation values.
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
        /// signed properties. The digests are computed here in the context the verifier sees
        /// (Mono's SignedXml keeps a signature element in the enveloped digest).
        /// </summary>
        public SignatureDocument Sign(Stream input, SignatureParameters parameters)
        {
            var doc = new XmlDocument { PreserveWhitespace = true };
            doc.Load(input);
            string id = Guid.NewGuid().ToString("N");
            X509Certificate2 certificate = parameters.Signer.Certificate;
            Crypto.DigestMethod digest = parameters.SignatureMethod.Digest;
            XmlElement target = (XmlElement)doc.SelectSingleNode($"//*[@id='{parameters.ElementIdToSign}' or @Id='{parameters.ElementIdToSign}']");
            // Enveloped transform, then C14N: the element to sign before the signature is added.
            string documentDigest = Convert.ToBase64String(digest.Compute(Canonical(target)));

            XmlElement signature = doc.CreateElement("Signature", SignedXml.XmlDsigNamespaceUrl);
            signature.SetAttribute("Id", "Signature-" + id);
            XmlElement signedInfo = Sig(signature, "SignedInfo");
            Sig(signedInfo, "CanonicalizationMethod").SetAttribute("Algorithm", SignedXml.XmlDsigC14NTransformUrl);
            Sig(signedInfo, "SignatureMethod").SetAttribute("Algorithm", parameters.SignatureMethod.Uri);
            XmlElement documentReference = Sig(signedInfo, "Reference");
            documentReference.SetAttribute("URI", "#" + parameters.ElementIdToSign);
            XmlElement transforms = Sig(documentReference, "Transforms");
            Sig(transforms, "Transform").SetAttribute("Algorithm", SignedXml.XmlDsigEnvelopedSignatureTransformUrl);
            Sig(transforms, "Transform").SetAttribute("Algorithm", SignedXml.XmlDsigC14NTransformUrl);
            Sig(documentReference, "DigestMethod").SetAttribute("Algorithm", digest.Uri);
            Sig(documentReference, "DigestValue").InnerText = documentDigest;
            XmlElement propertiesReference = Sig(signedInfo, "Reference");
            propertiesReference.SetAttribute("Id", "SignedPropertiesReference-" + id);
            propertiesReference.SetAttribute("Type", "http://uri.etsi.org/01903#SignedProperties");
            propertiesReference.SetAttribute("URI", "#SignedProperties-" + id);
            Sig(Sig(propertiesReference, "Transforms"), "Transform").SetAttribute("Algorithm", SignedXml.XmlDsigC14NTransformUrl);
            Sig(propertiesReference, "DigestMethod").SetAttribute("Algorithm", digest.Uri);
            XmlElement propertiesDigest = Sig(propertiesReference, "DigestValue");
            XmlElement signatureValue = Sig(signature, "SignatureValue");
            Sig(Sig(Sig(signature, "KeyInfo"), "X509Data"), "X509Certificate").InnerText = Convert.ToBase64String(certificate.RawData);

            XmlElement qualifying = (XmlElement)Sig(signature, "Object").AppendChild(doc.CreateElement("xades", "QualifyingProperties", XadesNamespace));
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
            target.AppendChild(signature);

            propertiesDigest.InnerText = Convert.ToBase64String(digest.Compute(Canonical(signedProperties)));
            using (var rsa = (RSA)parameters.Signer.SigningKey)
                signatureValue.InnerText = Convert.ToBase64String(rsa.SignData(Canonical(signedInfo), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
            return new SignatureDocument { Document = doc };
        }

        /// <summary>
        /// Inclusive C14N of an element's subtree where it stands (namespaces in scope included).
        /// </summary>
        internal static byte[] Canonical(XmlElement element)
        {
            var transform = new XmlDsigC14NTransform();
            transform.LoadInput(element.SelectNodes("descendant-or-self::node()|descendant-or-self::*/@*|descendant-or-self::*/namespace::*"));
            var output = new MemoryStream();
            ((Stream)transform.GetOutput(typeof(Stream))).CopyTo(output);
            return output.ToArray();
        }

        private static XmlElement Sig(XmlElement parent, string name)
        {
            return (XmlElement)parent.AppendChild(parent.OwnerDocument.CreateElement(name, SignedXml.XmlDsigNamespaceUrl));
        }

        private static XmlElement Add(XmlElement parent, string name)
        {
            return (XmlElement)parent.AppendChild(parent.OwnerDocument.CreateElement("xades", name, XadesNamespace));
        }

        private static XmlElement Ds(XmlElement parent, string name)
        {
            return (XmlElement)parent.AppendChild(parent.OwnerDocument.CreateElement("ds", name, SignedXml.XmlDsigNamespaceUrl));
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
