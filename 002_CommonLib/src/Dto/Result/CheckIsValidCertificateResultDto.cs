/*
 * Result that carries an integer Disposition next to the base OK and ErrorMessage.
 */
using CommonLib.Dto.Base;

namespace CommonLib.Dto.Result
{
    public class CheckIsValidCertificateResultDto : BaseResultDto
    {
        public int Disposition { get; set; }
    }
}
