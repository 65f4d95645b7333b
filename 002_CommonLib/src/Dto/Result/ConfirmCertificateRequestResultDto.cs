/*
 * Result that adds nothing to BaseResultDto, so only OK and ErrorMessage carry information.
 */
using CommonLib.Dto.Base;

namespace CommonLib.Dto.Result
{
    public class ConfirmCertificateRequestResultDto : BaseResultDto
    {
    }
}
