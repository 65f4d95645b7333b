/*
 * Post entry with Name, NameRod and an IsUnique flag.
 */
namespace CommonLib.Dto
{
    public class PostDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string NameRod { get; set; }
        public bool IsUnique { get; set; }
    }
}
