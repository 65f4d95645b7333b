/*
 * Request DTO naming a request by integer RequestId, together with a token serial number string.
 */
namespace CommonLib.Dto.Request
{
    public class ConfirmCertificateRequestRequestDto
    {
        public int RequestId { get; set; }
        public string TokenSerialNumber { get; set; }
    }
}
