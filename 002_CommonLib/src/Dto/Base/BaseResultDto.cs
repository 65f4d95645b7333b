/*
 * Shared base of the result DTOs below: a success flag and an error message.
 */
namespace CommonLib.Dto.Base
{
    public class BaseResultDto
    {
        public bool OK { get; set; }
        public string ErrorMessage { get; set; }
    }
}
