/*
 * Request DTO carrying a single e-mail address string.
 */
namespace CommonLib.Dto.Request
{
    public class AddConfirmationRequestDto
    {
        public string EMail { get; set; }
    }
}
