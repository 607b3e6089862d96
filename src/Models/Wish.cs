/*
 * sqlite-net maps this class to a table, one row per wish list item. WishID is filled in on
 * insert, so a new Wish leaves it 0. Price is a decimal while SpecialPrice is a string, as in
 * Products.
 */
using SQLite;

namespace CalmeTo.Models
{
    /// <summary>
    /// A wish list row kept in SQLite (WishDatabase).
    /// </summary>
    public class Wish
    {
        [PrimaryKey, AutoIncrement]
        public int WishID { get; set; }
        public string Sku { get; set; }
        public string Item_ID { get; set; }
        public decimal Price { get; set; }
        public string SpecialPrice { get; set; }
        public decimal netPrice { get; set; }
        public int Quantity { get; set; }
        public string Name { get; set; }
        public string Imageurl { get; set; }
        public string quantityandstockstatus { get; set; }
        public bool Done { get; set; }
        public bool HasItemInStock { get; set; }
    }
}
