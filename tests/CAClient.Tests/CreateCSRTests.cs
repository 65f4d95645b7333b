/*
 * Checks the PKCS#10 request text that CreateCSR produces in the program's two crypto libraries,
 * by parsing it back with BouncyCastle. A request must be PEM, have a signature that verifies
 * against its own public key, keep the subject it was given, and carry the modulus of the RSA key
 * it was made for. Csr() is reused elsewhere: MainFormTests passes its output to TokenTests.Issue
 * to get a certificate for a key that exists nowhere else.
 */
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Pkcs;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Xunit;

namespace CAClient.Tests
{
    public class CreateCSRTests
    {
        /// <summary>
        /// A request made by CreateCSR for a new key.
        /// </summary>
        public static string Csr()
        {
            // The key object is disposed as soon as the request text is returned, so callers only
            // ever get the request, never the key.
            using (var rsa = new RSACryptoServiceProvider(2048))
                return CryptoAPILib.CryptoAPI.CreateCSR(rsa, "CN=Сторонний, C=MD");
        }

        [Fact]
        public void CreateCSRGivesVerifiablePemRequestWithSubject()
        {
            using (var rsa = new RSACryptoServiceProvider(2048))
            {
                // Both libraries get the same key and subject, so one set of assertions covers
                // each. The Cyrillic values check that non-ASCII subject text survives encoding.
                foreach (string pem in new[] { SmartCardLib.CryptoAPI.CreateCSR(rsa, "CN=Иванов Иван, O=Ромашка, C=MD"),
                                               CryptoAPILib.CryptoAPI.CreateCSR(rsa, "CN=Иванов Иван, O=Ромашка, C=MD") })
                {
                    Assert.StartsWith("-----BEGIN CERTIFICATE REQUEST-----", pem);
                    var request = (Pkcs10CertificationRequest)new PemReader(new StringReader(pem)).ReadObject();
                    Assert.True(request.Verify());
                    var info = request.GetCertificationRequestInfo();
                    Assert.Contains("CN=Иванов Иван", info.Subject.ToString());
                    Assert.Contains("O=Ромашка", info.Subject.ToString());
                    // ToByteArrayUnsigned drops the sign byte a BigInteger can carry, so for a
                    // 2048-bit key both sides are 256 bytes and compare equal.
                    Assert.Equal(rsa.ExportParameters(false).Modulus, ((Org.BouncyCastle.Crypto.Parameters.RsaKeyParameters)request.GetPublicKey()).Modulus.ToByteArrayUnsigned());
                }
            }
        }

        [Fact]
        public void RequestSubjectKeepsOrganizationNameWithCommaAndQuotes()
        {
            // The organization name holds a comma and quotes, both special in a distinguished-name
            // string. Reading O back as a single whole value shows that SubjectName escapes them
            // rather than splitting the name at the comma.
            var subject = new CommonLib.Dto.SubjectDto { LastName = "Иванов", FirstName = "Иван", EMail = "ivanov@example.md", OrgName = "ООО \"Ромашка\", филиал" };
            using (var rsa = new RSACryptoServiceProvider(2048))
            {
                var request = (Pkcs10CertificationRequest)new PemReader(new StringReader(CryptoAPILib.CryptoAPI.CreateCSR(rsa, subject.SubjectName))).ReadObject();
                var name = request.GetCertificationRequestInfo().Subject;
                Assert.Equal(new[] { "ООО \"Ромашка\", филиал" }, name.GetValueList(Org.BouncyCastle.Asn1.X509.X509Name.O).Cast<string>());
                // The DTO sets no locality, so this L value comes from SubjectName itself.
                Assert.Equal(new[] { "Тирасполь" }, name.GetValueList(Org.BouncyCastle.Asn1.X509.X509Name.L).Cast<string>());
            }
        }
    }
}
