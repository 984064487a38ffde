/*
 * Data class flagging, per category id, whether discounts are disallowed.
 */
namespace BriraDor
{
    public partial class Categories
    {
        public int CategoryId { get; set; }
        public bool IsDiscountNotAllowed { get; set; }
    }
}
