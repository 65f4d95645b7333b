/*
 * Adds nothing to CertificateSignedRequestDto and is only a separate type name with the same
 * fields.
 */
namespace CommonLib.Dto.Request
{
    public class CertificateResumeSignedRequestDto : CertificateSignedRequestDto
    {
    }
}
