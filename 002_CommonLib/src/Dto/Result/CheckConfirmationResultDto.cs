/*
 * Result with its own IsSuccess flag, which is kept apart from the base OK flag.
 */
using CommonLib.Dto.Base;

namespace CommonLib.Dto.Result
{
    public class CheckConfirmationResultDto : BaseResultDto
    {
        public bool IsSuccess { get; set; }
    }
}
