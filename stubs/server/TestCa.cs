// Stand-in server: the test CA (data/ca: a root, the issuing CA and the TSA certificate, made once
// with openssl). It issues certificates from verified PKCS#10 requests and publishes the CRL.
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.X509.Extension;

namespace StandIn;

public class TestCa
{
    public readonly X509Certificate IssuingCertificate;
    public readonly AsymmetricKeyParameter IssuingKey;
    public readonly X509Certificate TsaCertificate;
    public readonly AsymmetricKeyParameter TsaKey;
    private readonly Store _store;

    public TestCa(string dir, Store store)
    {
        _store = store;
        IssuingCertificate = ReadCertificate(Path.Combine(dir, "issuing.pem"));
        IssuingKey = ReadKey(Path.Combine(dir, "issuing.key"));
        TsaCertificate = ReadCertificate(Path.Combine(dir, "tsa.pem"));
        TsaKey = ReadKey(Path.Combine(dir, "tsa.key"));
    }

    private static X509Certificate ReadCertificate(string path) => (X509Certificate)new PemReader(File.OpenText(path)).ReadObject();

    private static AsymmetricKeyParameter ReadKey(string path)
    {
        object key = new PemReader(File.OpenText(path)).ReadObject();
        return key is AsymmetricCipherKeyPair pair ? pair.Private : (AsymmetricKeyParameter)key;
    }

    public static Pkcs10CertificationRequest ParseRequest(string pem) => (Pkcs10CertificationRequest)new PemReader(new StringReader(pem)).ReadObject();

    /// <summary>
    /// A one-year end-entity certificate for the request's subject and key, with the CRL
    /// distribution point at crlUrl.
    /// </summary>
    public X509Certificate Issue(Pkcs10CertificationRequest request, string crlUrl)
    {
        long serial;
        lock (_store) serial = ++_store.State.LastSerial;
        var generator = new X509V3CertificateGenerator();
        generator.SetSerialNumber(BigInteger.ValueOf(serial));
        generator.SetIssuerDN(IssuingCertificate.SubjectDN);
        generator.SetSubjectDN(request.GetCertificationRequestInfo().Subject);
        generator.SetNotBefore(DateTime.UtcNow.AddHours(-1));
        generator.SetNotAfter(DateTime.UtcNow.AddYears(1));
        AsymmetricKeyParameter publicKey = request.GetPublicKey();
        generator.SetPublicKey(publicKey);
        generator.AddExtension(X509Extensions.BasicConstraints, true, new BasicConstraints(false));
        generator.AddExtension(X509Extensions.KeyUsage, true, new KeyUsage(KeyUsage.DigitalSignature | KeyUsage.NonRepudiation | KeyUsage.KeyEncipherment | KeyUsage.DataEncipherment));
        generator.AddExtension(X509Extensions.SubjectKeyIdentifier, false, new SubjectKeyIdentifierStructure(publicKey));
        generator.AddExtension(X509Extensions.AuthorityKeyIdentifier, false, new AuthorityKeyIdentifierStructure(IssuingCertificate));
        generator.AddExtension(X509Extensions.CrlDistributionPoints, false, new CrlDistPoint(new[] {
            new DistributionPoint(new DistributionPointName(new GeneralNames(new GeneralName(GeneralName.UniformResourceIdentifier, crlUrl))), null, null) }));
        return generator.Generate(new Asn1SignatureFactory("SHA256WITHRSA", IssuingKey));
    }

    /// <summary>
    /// The CRL of the issuing CA: every revoked certificate, suspended ones with the
    /// certificate-hold reason.
    /// </summary>
    public byte[] Crl()
    {
        var generator = new X509V2CrlGenerator();
        generator.SetIssuerDN(IssuingCertificate.SubjectDN);
        generator.SetThisUpdate(DateTime.UtcNow.AddMinutes(-5));
        generator.SetNextUpdate(DateTime.UtcNow.AddDays(1));
        lock (_store)
        {
            foreach (CertificateRecord record in _store.State.Certificates.Where(c => c.RevokedWhen != null))
                generator.AddCrlEntry(new BigInteger(record.SerialNumber, 16), record.RevokedWhen.Value.ToUniversalTime(), record.RevocationReason);
            generator.AddExtension(X509Extensions.CrlNumber, false, new CrlNumber(BigInteger.ValueOf(++_store.State.LastCrlNumber)));
        }
        generator.AddExtension(X509Extensions.AuthorityKeyIdentifier, false, new AuthorityKeyIdentifierStructure(IssuingCertificate));
        return generator.Generate(new Asn1SignatureFactory("SHA256WITHRSA", IssuingKey)).GetEncoded();
    }
}
