/*
 * Defines a cart line stored as a row in the local SQLite database, holding product identity,
 * pricing, quantity, display data and a done flag.
 */
using SQLite;

namespace CalmeTo.Models
{
    public class Cart 
    {
        /// <summary>
        /// SQLite assigns CartID on insert, so new rows should leave it at zero.
        /// </summary>
        [PrimaryKey,AutoIncrement]
		public int CartID { get; set; }

        public string Sku { get; set; }
        public string Item_ID { get; set; }
        public decimal Price { get; set; }
        public decimal netPrice { get; set; }
        public decimal Quantity { get; set; }
        public string Name { get; set; }
        public string Imageurl { get; set; }
        public bool Done { get; set; }
        public string IsTaxClass { get; set; }
        public string CategoryIds { get; set; }
        /// <summary>
        /// Both branches return netPrice, so the value does not depend on Done and Price is never
        /// read here.
        /// </summary>
        public decimal CartPrice
        {
            get
            {
                if(Done ==false)
                {   
                    return netPrice;
                }
                else
                {
                    return netPrice;
                }
            }
        }
    }
}
