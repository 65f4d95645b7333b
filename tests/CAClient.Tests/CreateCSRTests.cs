using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Pkcs;
using System.IO;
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
            using (var rsa = new RSACryptoServiceProvider(2048))
                return CryptoAPILib.CryptoAPI.CreateCSR(rsa, "CN=Сторонний, C=MD");
        }

        [Fact]
        public void CreateCSRGivesVerifiablePemRequestWithSubject()
        {
            using (var rsa = new RSACryptoServiceProvider(2048))
            {
                foreach (string pem in new[] { SmartCardLib.CryptoAPI.CreateCSR(rsa, "CN=Иванов Иван, O=Ромашка, C=MD"),
                                               CryptoAPILib.CryptoAPI.CreateCSR(rsa, "CN=Иванов Иван, O=Ромашка, C=MD") })
                {
                    Assert.StartsWith("-----BEGIN CERTIFICATE REQUEST-----", pem);
                    var request = (Pkcs10CertificationRequest)new PemReader(new StringReader(pem)).ReadObject();
                    Assert.True(request.Verify());
                    var info = request.GetCertificationRequestInfo();
                    Assert.Contains("CN=Иванов Иван", info.Subject.ToString());
                    Assert.Contains("O=Ромашка", info.Subject.ToString());
                    Assert.Equal(rsa.ExportParameters(false).Modulus, ((Org.BouncyCastle.Crypto.Parameters.RsaKeyParameters)request.GetPublicKey()).Modulus.ToByteArrayUnsigned());
                }
            }
        }
    }
}
