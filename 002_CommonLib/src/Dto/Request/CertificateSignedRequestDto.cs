/*
 * Carries a signed XML string with its token serial number and document registry data.
 */
namespace CommonLib.Dto.Request
{
    public class CertificateSignedRequestDto
    {
        public string SignedXmlString { get; set; }

        public string TokenSerialNumber { get; set; }
        public DocumentRegistryDto DocumentRegistryDto { get; set; }
    }
}
