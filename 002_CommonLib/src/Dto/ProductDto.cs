/*
 * Product that points to a billing product id, may include a token, and targets one subject type.
 */
using CommonLib.Enums;

namespace CommonLib.Dto
{
    public class ProductDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int BillingProductId { get; set; }
        public bool IsIncludeToken { get; set; }
        public SubjectTypes SubjectTypeId { get; set; }
    }
}
