/*
 * Result wrapping one ClientDto together with the base success flag and message.
 */
using CommonLib.Dto.Base;

namespace CommonLib.Dto.Result
{
    public class GetClientByIdResultDto : BaseResultDto
    {
        public ClientDto ClientDto { get; set; }
    }
}
