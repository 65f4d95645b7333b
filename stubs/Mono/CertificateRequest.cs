// Stand-in for the framework's CertificateRequest under Mono, whose CreateSigningRequest throws
// PlatformNotSupportedException. Compiled into SmartCardLib and CryptoAPILib only when not building
// on Windows (a source type wins over the referenced one). Only the members CreateCSR calls.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;

namespace System.Security.Cryptography.X509Certificates
{
    internal sealed class CertificateRequest
    {
        private readonly X500DistinguishedName _subject;
        private readonly RSA _key;
        private readonly HashAlgorithmName _hashAlgorithm;
        private readonly RSASignaturePadding _padding;

        public Collection<X509Extension> CertificateExtensions { get; } = new Collection<X509Extension>();

        public CertificateRequest(string subjectName, RSA key, HashAlgorithmName hashAlgorithm, RSASignaturePadding padding)
        {
            _subject = new X500DistinguishedName(subjectName);
            _key = key;
            _hashAlgorithm = hashAlgorithm;
            _padding = padding;
        }

        /// <summary>
        /// PKCS#10 CertificationRequest (RFC 2986), DER, signed by the key with PKCS#1 v1.5.
        /// </summary>
        public byte[] CreateSigningRequest()
        {
            RSAParameters parameters = _key.ExportParameters(false);
            byte[] rsaPublicKey = Der(0x30, Integer(parameters.Modulus), Integer(parameters.Exponent));
            byte[] subjectPublicKeyInfo = Der(0x30,
                Der(0x30, Oid("1.2.840.113549.1.1.1"), new byte[] { 0x05, 0x00 }),
                BitString(rsaPublicKey));
            byte[] attributes = Der(0xA0);
            if (CertificateExtensions.Count > 0)
            {
                var extensions = new List<byte[]>();
                foreach (X509Extension extension in CertificateExtensions)
                    extensions.Add(extension.Critical
                        ? Der(0x30, Oid(extension.Oid.Value), new byte[] { 0x01, 0x01, 0xFF }, Der(0x04, extension.RawData))
                        : Der(0x30, Oid(extension.Oid.Value), Der(0x04, extension.RawData)));
                // PKCS#9 extensionRequest attribute
                attributes = Der(0xA0, Der(0x30, Oid("1.2.840.113549.1.9.14"), Der(0x31, Der(0x30, extensions.ToArray()))));
            }
            byte[] requestInfo = Der(0x30, Integer(new byte[] { 0 }), _subject.RawData, subjectPublicKeyInfo, attributes);

            string signatureOid;
            if (_hashAlgorithm == HashAlgorithmName.SHA256) signatureOid = "1.2.840.113549.1.1.11";
            else if (_hashAlgorithm == HashAlgorithmName.SHA384) signatureOid = "1.2.840.113549.1.1.12";
            else if (_hashAlgorithm == HashAlgorithmName.SHA512) signatureOid = "1.2.840.113549.1.1.13";
            else if (_hashAlgorithm == HashAlgorithmName.SHA1) signatureOid = "1.2.840.113549.1.1.5";
            else throw new ArgumentOutOfRangeException(nameof(_hashAlgorithm), _hashAlgorithm.Name);

            byte[] signature = _key.SignData(requestInfo, _hashAlgorithm, _padding);
            return Der(0x30, requestInfo, Der(0x30, Oid(signatureOid), new byte[] { 0x05, 0x00 }), BitString(signature));
        }

        private static byte[] Der(byte tag, params byte[][] contents)
        {
            var body = new MemoryStream();
            foreach (byte[] content in contents)
                body.Write(content, 0, content.Length);
            var result = new MemoryStream();
            result.WriteByte(tag);
            long length = body.Length;
            if (length < 0x80)
            {
                result.WriteByte((byte)length);
            }
            else
            {
                var lengthBytes = new List<byte>();
                for (; length > 0; length >>= 8)
                    lengthBytes.Insert(0, (byte)length);
                result.WriteByte((byte)(0x80 | lengthBytes.Count));
                result.Write(lengthBytes.ToArray(), 0, lengthBytes.Count);
            }
            body.WriteTo(result);
            return result.ToArray();
        }

        private static byte[] Integer(byte[] unsignedBigEndian)
        {
            int start = 0;
            while (start < unsignedBigEndian.Length - 1 && unsignedBigEndian[start] == 0)
                start++;
            var value = new List<byte>();
            if ((unsignedBigEndian[start] & 0x80) != 0)
                value.Add(0);
            for (int i = start; i < unsignedBigEndian.Length; i++)
                value.Add(unsignedBigEndian[i]);
            return Der(0x02, value.ToArray());
        }

        private static byte[] BitString(byte[] content)
        {
            var value = new byte[content.Length + 1];
            Buffer.BlockCopy(content, 0, value, 1, content.Length);
            return Der(0x03, value);
        }

        private static byte[] Oid(string oid)
        {
            string[] parts = oid.Split('.');
            var value = new List<byte> { (byte)(int.Parse(parts[0]) * 40 + int.Parse(parts[1])) };
            for (int i = 2; i < parts.Length; i++)
            {
                long arc = long.Parse(parts[i]);
                var arcBytes = new List<byte> { (byte)(arc & 0x7F) };
                for (arc >>= 7; arc > 0; arc >>= 7)
                    arcBytes.Insert(0, (byte)(0x80 | (arc & 0x7F)));
                value.AddRange(arcBytes);
            }
            return Der(0x06, value.ToArray());
        }
    }
}
