/*
 * Result wrapping one SoftVersionDto together with the base success flag and message.
 */
using CommonLib.Dto.Base;

namespace CommonLib.Dto.Result
{
    public class SoftVersionResultDto : BaseResultDto
    {
        public SoftVersionDto SoftVersion { get; set; }
    }
}
