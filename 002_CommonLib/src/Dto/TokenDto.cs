/*
 * Token DTO holding serial number and model name strings, plus an IsActOfAcceptingRegDocExist
 * flag.
 */
namespace CommonLib.Dto
{
    public class TokenDto
    {
        public string SerialNumber { get; set; }
        public string ModelName { get; set; }
        public bool IsActOfAcceptingRegDocExist { get; set; }
    }
}
