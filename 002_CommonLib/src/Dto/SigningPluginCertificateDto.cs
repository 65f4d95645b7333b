/*
 * Selected certificate fields for a signing plugin, held as strings and flags, with the raw bytes
 * and an optional X509Certificate2 object. That object is excluded by the System.Text.Json ignore
 * attribute, which Newtonsoft serializers do not read. Validity dates are kept as strings, so
 * their format is whatever the producer writes.
 */
using System.Text.Json.Serialization;

namespace CommonLib.Dto
{
    public class SigningPluginCertificateDto
    {
        public SigningPluginCertificateDto() { }

        // выбранные поля сертификата
        public string SubjectKeyId { get; set; }
        public string ThumbPrint { get; set; }
        public string SerialNumber { get; set; }
        public string ClientName { get; set; }
        public string Organization { get; set; }
        public string Subdivision { get; set; }
        public string ClientId { get; set; }
        public string Description { get; set; }
        public string NotBefore { get; set; }
        public string NotAfter { get; set; }
        public string Issuer { get; set; }
        public bool IsQualified { get; set; }
        public byte[] RawData { get; set; }
        public string TokenSerialNumber { get; set; }
        //объект сертификата с набором инетересующих нас свойство - не сериализуется
        [JsonIgnore]
        public System.Security.Cryptography.X509Certificates.X509Certificate2 X509Certificate { get; set; }
    }
}
