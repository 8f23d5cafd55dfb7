/*
 * Holds one category's fields; the tests expect the root's CategoryParent to read -1.
 */
namespace Paros.Domain
{
    public class CategoryItem
    {
        public int CategoryID { get; set; }
        public string CategoryName { get; set; }
        public int CategoryParent { get; set; }
        public string CategoryDescription { get; set; }
        public int Count { get; set; }
    }
}
