/*
 * Adds nothing to ResumePausedCertificateRequestDto and is only a separate type name for its
 * fields.
 */
namespace CommonLib.Dto.Request
{
    public class CertificateResumeRequestDto : ResumePausedCertificateRequestDto
    {
    }
}
