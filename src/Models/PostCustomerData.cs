/*
 * Describes the nested body for creating a customer. Property names are already the shop's
 * lowercase keys, so Json.NET's default serialization produces them without attributes.
 */
using System.Collections.Generic;

namespace CalmeTo.Models
{
    /// <summary>
    /// The body of a new customer as the shop takes it: {"customer": {...}, "password": ...}.
    /// </summary>
    public class PostCustomerData
    {
        public PostCustomer customer { get; set; }
        public string password { get; set; }
    }

    public class PostCustomer
    {
        public string created_at { get; set; }
        public string created_in { get; set; }
        public string updated_at { get; set; }
        public string email { get; set; }
        public string firstname { get; set; }
        public string lastname { get; set; }
        public string middlename { get; set; }
        /// <summary>
        /// These ints are 0 when left unset, and Json.NET still writes them out as 0.
        /// </summary>
        public int gender { get; set; }
        public int store_id { get; set; }
        public int website_id { get; set; }
        public List<CusAddress> addresses { get; set; }
    }

    public class CusAddress
    {
        public string created_at { get; set; }
        /// <summary>
        /// Each string in this list is one line of the street address.
        /// </summary>
        public List<string> street { get; set; }
        public string telephone { get; set; }
        public string postcode { get; set; }
        public string city { get; set; }
        public string firstname { get; set; }
        public string lastname { get; set; }
        public string middlename { get; set; }
        /// <summary>
        /// These two flags mark the address as the customer's default for shipping and for billing.
        /// </summary>
        public bool default_shipping { get; set; }
        public bool default_billing { get; set; }
    }
}
