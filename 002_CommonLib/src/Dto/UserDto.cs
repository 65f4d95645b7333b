/*
 * DTO holding a user's Username and Email strings.
 */
namespace CommonLib.Dto
{
    public class UserDto
    {
        public string Username { get; set; }
        public string Email { get; set; }
    }
}
