/*
 * DTO holding only the Name string of a token model.
 */
namespace CommonLib.Dto
{
    public class TokenModelDto
    {
        public string Name { get; set; }
    }
}
