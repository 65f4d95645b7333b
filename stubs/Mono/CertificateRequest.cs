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
        private readonly byte[] _subject;
        private readonly RSA _key;
        private readonly HashAlgorithmName _hashAlgorithm;
        private readonly RSASignaturePadding _padding;

        public Collection<X509Extension> CertificateExtensions { get; } = new Collection<X509Extension>();

        public CertificateRequest(string subjectName, RSA key, HashAlgorithmName hashAlgorithm, RSASignaturePadding padding)
        {
            _subject = EncodeName(subjectName);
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
            byte[] requestInfo = Der(0x30, Integer(new byte[] { 0 }), _subject, subjectPublicKeyInfo, attributes);

            string signatureOid;
            if (_hashAlgorithm == HashAlgorithmName.SHA256) signatureOid = "1.2.840.113549.1.1.11";
            else if (_hashAlgorithm == HashAlgorithmName.SHA384) signatureOid = "1.2.840.113549.1.1.12";
            else if (_hashAlgorithm == HashAlgorithmName.SHA512) signatureOid = "1.2.840.113549.1.1.13";
            else if (_hashAlgorithm == HashAlgorithmName.SHA1) signatureOid = "1.2.840.113549.1.1.5";
            else throw new ArgumentOutOfRangeException(nameof(_hashAlgorithm), _hashAlgorithm.Name);

            byte[] signature = _key.SignData(requestInfo, _hashAlgorithm, _padding);
            return Der(0x30, requestInfo, Der(0x30, Oid(signatureOid), new byte[] { 0x05, 0x00 }), BitString(signature));
        }

        /// <summary>
        /// The DER Name of a distinguished-name string ("CN=..., O=""..."", C=MD"): attributes in
        /// reverse order, as the framework encodes them; text as UTF8String, C as PrintableString,
        /// E as IA5String. A quoted value keeps its commas, and "" inside it is one quote.
        /// </summary>
        private static byte[] EncodeName(string name)
        {
            var oids = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                ["CN"] = "2.5.4.3", ["SN"] = "2.5.4.4", ["SERIALNUMBER"] = "2.5.4.5", ["C"] = "2.5.4.6", ["L"] = "2.5.4.7", ["S"] = "2.5.4.8",
                ["ST"] = "2.5.4.8", ["STREET"] = "2.5.4.9", ["O"] = "2.5.4.10", ["OU"] = "2.5.4.11", ["T"] = "2.5.4.12", ["G"] = "2.5.4.42",
                ["E"] = "1.2.840.113549.1.9.1"
            };
            var parts = new List<string>();
            var current = new System.Text.StringBuilder();
            bool quoted = false;
            for (int i = 0; i < name.Length; i++)
            {
                char c = name[i];
                if (c == '"' && quoted && i + 1 < name.Length && name[i + 1] == '"')
                {
                    current.Append('"');
                    i++;
                }
                else if (c == '"')
                    quoted = !quoted;
                else if ((c == ',' || c == ';') && !quoted)
                {
                    parts.Add(current.ToString());
                    current.Clear();
                }
                else
                    current.Append(c);
            }
            parts.Add(current.ToString());

            var rdns = new List<byte[]>();
            foreach (string part in parts)
            {
                int equals = part.IndexOf('=');
                // A part without '=' is skipped here, whereas the framework's distinguished-name
                // parsing rejects such a name with a CryptographicException.
                if (equals < 0)
                    continue;
                string key = part.Substring(0, equals).Trim(), value = part.Substring(equals + 1).Trim();
                if (!oids.TryGetValue(key, out string oid))
                    throw new CryptographicException($"Unknown attribute in distinguished name: {key}");
                byte tag = key == "C" || key.Equals("SERIALNUMBER", StringComparison.OrdinalIgnoreCase) ? (byte)0x13 : key == "E" ? (byte)0x16 : (byte)0x0C;
                rdns.Insert(0, Der(0x31, Der(0x30, Oid(oid), Der(tag, System.Text.Encoding.UTF8.GetBytes(value)))));
            }
            return Der(0x30, rdns.ToArray());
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
