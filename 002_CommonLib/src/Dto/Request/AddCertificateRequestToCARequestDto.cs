/*
 * Request DTO that pairs one SubjectDto with one CertificateDto.
 */
namespace CommonLib.Dto.Request
{
    public class AddCertificateRequestToCARequestDto
    {
        public SubjectDto Subject { get; set; }
        public CertificateDto Certificate { get; set; }
    }
}
