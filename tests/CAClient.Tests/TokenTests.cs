/*
 * Runs the token library's jobs against the one attached reader through both
 * SmartCardLib.CryptoAPI and CryptoAPILib.CryptoAPI, and often writes with one library and reads
 * with the other to show that both agree on the token's state. Issue signs requests with a CA key
 * made once for the whole test class. This lets the key, request, certificate, write and delete
 * path run end to end without a real CA. Tests that change PINs or names set them back before
 * ending, because later tests log in with the same values.
 */
using CommonLib;
using CommonLib.Dto;
using CommonLib.Dto.Result;
using CommonLib.Enums;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Xunit;
using NativeMethods = SmartCardLib.NativeMethods;

namespace CAClient.Tests
{
    /// <summary>
    /// The token library's jobs, through SmartCardLib.CryptoAPI and CryptoAPILib.CryptoAPI, on the
    /// token stand-in that test.sh sets up.
    /// </summary>
    public class TokenTests
    {
        /// <summary>
        /// One 2048-bit RSA pair is built per test process and shared by every Issue call, so all
        /// issued certificates name the same issuer key.
        /// </summary>
        private static readonly AsymmetricCipherKeyPair CaKey = NewKey();

        public TokenTests()
        {
            // Silences logging by replacing the shared writer with a callback that does nothing,
            // so the libraries' WriteLog calls have no effect.
            CommonObject.WriteLog = (msg, important, closing) => { };
        }

        private static AsymmetricCipherKeyPair NewKey()
        {
            var generator = new RsaKeyPairGenerator();
            generator.Init(new Org.BouncyCastle.Crypto.KeyGenerationParameters(new SecureRandom(), 2048));
            return generator.GenerateKeyPair();
        }

        public static string Reader
        {
            get
            {
                // Single() throws unless exactly one reader is listed, so every test needs exactly
                // one reader attached.
                using (var card = new SmartCardLib.CardNative())
                    return card.ListReaders().Single();
            }
        }

        /// <summary>
        /// A certificate for the request's key, as a CA would issue it.
        /// </summary>
        public static byte[] Issue(string csrPem)
        {
            // Reads the PEM text back into a PKCS#10 request so that its subject and public key
            // can be copied into the certificate.
            var request = (Pkcs10CertificationRequest)new PemReader(new StringReader(csrPem)).ReadObject();
            var generator = new X509V3CertificateGenerator();
            // The current tick count serves as the serial, so certificates issued at different
            // moments get different serial numbers.
            generator.SetSerialNumber(BigInteger.ValueOf(DateTime.Now.Ticks));
            generator.SetIssuerDN(new X509Name("CN=Token Test CA"));
            generator.SetSubjectDN(request.GetCertificationRequestInfo().Subject);
            // Backdating by an hour makes the certificate already valid when the test checks it
            // straight away.
            generator.SetNotBefore(DateTime.UtcNow.AddHours(-1));
            generator.SetNotAfter(DateTime.UtcNow.AddYears(1));
            generator.SetPublicKey(request.GetPublicKey());
            // Signs with SHA-256 and RSA under the shared CA key and returns the certificate in
            // DER form.
            return generator.Generate(new Asn1SignatureFactory("SHA256WITHRSA", CaKey.Private)).GetEncoded();
        }

        [Fact]
        public void ReadersAndSerialNumber()
        {
            string reader = Reader;
            Assert.StartsWith("SoftHSM slot", reader);
            Assert.False(string.IsNullOrWhiteSpace(SmartCardLib.CryptoAPI.GetCardSerialNumber(reader, out TokenManufacturers manufacturer)));
            Assert.Equal(TokenManufacturers.Feitian, manufacturer);
            Assert.Equal(SmartCardLib.CryptoAPI.GetCardSerialNumber(reader, out _), CryptoAPILib.CryptoAPI.GetCardSerialNumber(reader));
            // An unknown reader name must give null from CryptoAPILib rather than throw.
            Assert.Null(CryptoAPILib.CryptoAPI.GetCardSerialNumber("no such reader"));
        }

        [Fact]
        public void KeyPairCertificateOnTokenAndRemoval()
        {
            FormDriver.Run(async () =>
            {
                // Runs the whole path once with SmartCardLib (true) and once with CryptoAPILib
                // (false).
                foreach (bool smartCardLib in new[] { true, false })
                {
                    string reader = Reader;
                    var subject = new SubjectDto { LastName = "Иванов", FirstName = "Иван", EMail = "ivanov@example.md" };
                    var certificateDto = new CertificateDto();
                    string csr = null;
                    // The callback takes the place of the CA. It keeps the generated CSR and
                    // answers OK with RequestId 7, which the library must copy into
                    // certificateDto.
                    AddCertificateRequestToCAResultDto result = smartCardLib
                        ? await SmartCardLib.CryptoAPI.CreateKeyPairAndCSR(reader, subject, certificateDto, CommonObject.WriteLog,
                            (s, c) => { csr = c.CSR; return Task.FromResult(new AddCertificateRequestToCAResultDto { OK = true, RequestId = 7 }); })
                        : await CryptoAPILib.CryptoAPI.CreateKeyPairAndCSR(reader, subject, certificateDto, CommonObject.WriteLog,
                            (s, c) => { csr = c.CSR; return Task.FromResult(new AddCertificateRequestToCAResultDto { OK = true, RequestId = 7 }); });
                    Assert.Equal(7, certificateDto.RequestId);
                    var request = (Pkcs10CertificationRequest)new PemReader(new StringReader(csr)).ReadObject();
                    // Verify checks the request's signature against its own public key, which
                    // shows that the token key signed the CSR.
                    Assert.True(request.Verify());

                    var certificate = new X509Certificate2(Issue(csr));
                    // Only the public part is exported (false), and the resulting XML is used as
                    // the lookup key for the container.
                    string publicKeyXml = certificate.PublicKey.Key.ToXmlString(false);
                    string container = smartCardLib ? SmartCardLib.CryptoAPI.FindContainerByPublicKey(reader, publicKeyXml)
                                                    : CryptoAPILib.CryptoAPI.FindContainerByPublicKey(reader, publicKeyXml);
                    Assert.NotNull(container);

                    if (smartCardLib)
                        SmartCardLib.CryptoAPI.WriteCertificateToSmartCard(reader, certificate.RawData, CommonObject.WriteLog);
                    else
                        CryptoAPILib.CryptoAPI.WriteCertificateToSmartCard(reader, certificate.RawData, CommonObject.WriteLog);
                    // The test goes on only once FormDriver.UntilMessage returns for the library's
                    // success text.
                    await FormDriver.UntilMessage("Сертификат успешно загружен на смарт-карту.");

                    // Single throws if the written certificate is missing or listed twice.
                    var onToken = (smartCardLib ? SmartCardLib.CryptoAPI.GetCertificates(reader) : CryptoAPILib.CryptoAPI.GetCertificates(reader))
                        .Single(c => c.SerialNumber == certificate.SerialNumber);
                    Assert.True(onToken.HasPrivateKey);
                    // The private key reached through the certificate on the token must have the
                    // same public half as the issued certificate, so the certificate is linked to
                    // the right container.
                    Assert.Equal(publicKeyXml, onToken.PrivateKey.ToXmlString(false));
                    Assert.Equal(reader, smartCardLib ? SmartCardLib.CryptoAPI.GetCertificateCardReaderName(certificate, CommonObject.WriteLog)
                                                      : CryptoAPILib.CryptoAPI.GetCertificateCardReaderName(certificate, CommonObject.WriteLog));

                    if (smartCardLib)
                        SmartCardLib.CryptoAPI.DeleteCertificateFromToken(reader, certificate, CommonObject.WriteLog);
                    else
                        CryptoAPILib.CryptoAPI.DeleteCertificateFromToken(reader, certificate, CommonObject.WriteLog);
                    await FormDriver.UntilMessage("Сертификат успешно удален из смарт-карты.");
                    // These checks after deletion always use SmartCardLib, whichever library did
                    // the delete. The certificate and its container must both be gone.
                    Assert.DoesNotContain(SmartCardLib.CryptoAPI.GetCertificates(reader), c => c.SerialNumber == certificate.SerialNumber);
                    Assert.Null(SmartCardLib.CryptoAPI.FindContainerByPublicKey(reader, publicKeyXml));
                    var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
                    store.Open(OpenFlags.ReadOnly);
                    // Deletion must also leave no copy of the certificate in the current user's
                    // personal store.
                    Assert.Empty(store.Certificates.Find(X509FindType.FindBySerialNumber, certificate.SerialNumber, false));
                }
            });
        }

        [Fact]
        public void FailedRequestRemovesTheKeyContainer()
        {
            FormDriver.Run(async () =>
            {
                string reader = Reader;
                string csr = null;
                // The callback keeps the CSR and then throws, so the request fails after the key
                // pair has already been made on the token.
                await CryptoAPILib.CryptoAPI.CreateKeyPairAndCSR(reader, new SubjectDto { LastName = "Иванов", FirstName = "Иван" }, new CertificateDto(),
                    CommonObject.WriteLog, (s, c) => { csr = c.CSR; throw new Exception("CA refused"); });
                await FormDriver.UntilMessage("CA refused");
                var request = (Pkcs10CertificationRequest)new PemReader(new StringReader(csr)).ReadObject();
                // Rebuilds the public key from the CSR's modulus and exponent as unsigned bytes,
                // so it can be exported in the same XML form the container search takes.
                var key = (Org.BouncyCastle.Crypto.Parameters.RsaKeyParameters)request.GetPublicKey();
                var rsa = new System.Security.Cryptography.RSACryptoServiceProvider();
                rsa.ImportParameters(new System.Security.Cryptography.RSAParameters { Modulus = key.Modulus.ToByteArrayUnsigned(), Exponent = key.Exponent.ToByteArrayUnsigned() });
                // Null means the key container made for the failed request no longer exists.
                Assert.Null(SmartCardLib.CryptoAPI.FindContainerByPublicKey(reader, rsa.ToXmlString(false)));
            });
        }

        [Fact]
        public void KeyFoundInContainerListedAfterShorterName()
        {
            string reader = Reader;
            IntPtr hProv = IntPtr.Zero, hKey = IntPtr.Zero;
            // A card lists "Key" before "Key of another program"; only the second holds a key.
            Assert.True(NativeMethods.CryptAcquireContext(ref hProv, $@"\\.\{reader}\Key", null, NativeMethods.ProviderType.PROV_RSA_FULL, NativeMethods.ContextFlags.CRYPT_NEWKEYSET));
            // hProv is reused, so this handle replaces the one for "Key", which holds no key pair.
            Assert.True(NativeMethods.CryptAcquireContext(ref hProv, $@"\\.\{reader}\Key of another program", null, NativeMethods.ProviderType.PROV_RSA_FULL, NativeMethods.ContextFlags.CRYPT_NEWKEYSET));
            // The key length of 2048 bits goes in the upper 16 bits of the flags. Only this second
            // container gets a key.
            Assert.True(NativeMethods.CryptGenKey(hProv, NativeMethods.KeySpec.AT_SIGNATURE, 2048u << 16, ref hKey));
            try
            {
                string publicKeyXml;
                // UseExistingKey opens the existing container without creating a new key, so the
                // XML is that container's public key.
                using (var rsa = new System.Security.Cryptography.RSACryptoServiceProvider(new System.Security.Cryptography.CspParameters(1, null, "Key of another program")
                    { Flags = System.Security.Cryptography.CspProviderFlags.UseExistingKey }))
                    publicKeyXml = rsa.ToXmlString(false);
                // Both libraries must return the longer name. A search that stopped at the
                // earlier, keyless container or matched on a name prefix would fail here.
                Assert.Equal("Key of another program", SmartCardLib.CryptoAPI.FindContainerByPublicKey(reader, publicKeyXml));
                Assert.Equal("Key of another program", CryptoAPILib.CryptoAPI.FindContainerByPublicKey(reader, publicKeyXml));
            }
            finally
            {
                // Deleting both containers in finally leaves the token clean even when an
                // assertion above fails.
                NativeMethods.CryptAcquireContext(ref hProv, $@"\\.\{reader}\Key", null, NativeMethods.ProviderType.PROV_RSA_FULL, NativeMethods.ContextFlags.CRYPT_DELETEKEYSET);
                NativeMethods.CryptAcquireContext(ref hProv, $@"\\.\{reader}\Key of another program", null, NativeMethods.ProviderType.PROV_RSA_FULL, NativeMethods.ContextFlags.CRYPT_DELETEKEYSET);
            }
        }

        [Fact]
        public void TokenNameAndPins()
        {
            string reader = Reader;
            // Each name is written with one library and read with the other, which checks that
            // both use the same storage for the token name.
            CryptoAPILib.CryptoAPI.SetTokenName(reader, "Рабочий токен");
            Assert.Equal("Рабочий токен", SmartCardLib.CryptoAPI.GetTokenName(reader));
            SmartCardLib.CryptoAPI.SetTokenName(reader, "Token 1");
            Assert.Equal("Token 1", CryptoAPILib.CryptoAPI.GetTokenName(reader));

            CryptoAPILib.CryptoAPI.CheckLogin(reader, "12345678", false);
            Assert.ThrowsAny<Exception>(() => SmartCardLib.CryptoAPI.CheckLogin(reader, "00000000", false));
            SmartCardLib.CryptoAPI.CheckLogin(reader, SmartCardLib.CryptoAPI.DEFAULT_SOPIN, true);

            // The PIN is changed and then changed back, so the token ends with "12345678" as other
            // tests expect.
            SmartCardLib.CryptoAPI.SetTokenPin(reader, "12345678", "87654321");
            CryptoAPILib.CryptoAPI.CheckLogin(reader, "87654321", false);
            CryptoAPILib.CryptoAPI.SetTokenPin(reader, "87654321", "12345678");
            SmartCardLib.CryptoAPI.CheckLogin(reader, "12345678", false);

            CryptoAPILib.CryptoAPI.ChangeTokenPINs(reader, SmartCardLib.CryptoAPI.DEFAULT_SOPIN, "so-pin-2", "11112222", "Token 1");
            CryptoAPILib.CryptoAPI.CheckLogin(reader, "11112222", false);
            Assert.ThrowsAny<Exception>(() => SmartCardLib.CryptoAPI.CheckLogin(reader, SmartCardLib.CryptoAPI.DEFAULT_SOPIN, true));
            // Puts back the default SO PIN and user PIN "12345678", so the token ends in the state
            // this test started with.
            SmartCardLib.CryptoAPI.ChangeTokenPINs(reader, "so-pin-2", SmartCardLib.CryptoAPI.DEFAULT_SOPIN, "12345678", "Token 1");
            SmartCardLib.CryptoAPI.CheckLogin(reader, "12345678", false);
        }
    }
}
