/*
 * Result carrying an IsEmailConfirmed flag beside the base OK flag.
 */
using CommonLib.Dto.Base;

namespace CommonLib.Dto.Result
{
    public class GetIsEmailConfirmedResultDto : BaseResultDto
    {
        public bool IsEmailConfirmed { get; set; }
    }
}
