/*
 * Result that carries an integer RequestId in addition to the base OK and ErrorMessage.
 */
using CommonLib.Dto.Base;

namespace CommonLib.Dto.Result
{
    public class AddCertificateRequestToCAResultDto : BaseResultDto
    {
        public int RequestId { get; set; }
    }
}
