/*
 * Holds customer and address data in two shapes. CustomerAddresss is a flat SQLite row for local
 * storage. Customers and Address mirror the shop's customer JSON with nested addresses, and
 * AllCustomerList wraps a list of customers. The two shapes differ in field types, so copying
 * between them needs conversion: street is a list in JSON but one string locally, and gender is an
 * int in JSON but a string locally.
 */
using SQLite;

namespace CalmeTo.Models
{
    public class CustomerAddresss
    {
        /// <summary>
        /// ID is assigned locally by SQLite on insert and is separate from Address_id, which holds
        /// the shop's address id.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public int Address_id { get; set; }
        public int CustomerID { get; set; }
        public string Region_code { get; set; }
        public string Region { get; set; }
        public int Region_id { get; set; }
        public string Country_id { get; set; }
        public string Street { get; set; }
        public string Phone { get; set; }
        public string Postcode { get; set; }
        public string City { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public bool Default_shipping { get; set; }
        public bool Default_billing { get; set; }
        public bool Default_address { get; set; }
        public string Password { get; set; }
        public string Gender { get; set; }
        /// <summary>
        /// Yields "Green" only when Default_address is true and "White" otherwise, so the value
        /// follows that one flag alone.
        /// </summary>
        public string Default_Color {
            get
            {
                if (this.Default_address == false)
                    return "White";
                else
                    return "Green";
            }
        }
    }
    public class Customers
    {
        [Newtonsoft.Json.JsonProperty("id")]
		public int id { get; set; }
		
		[Newtonsoft.Json.JsonProperty("group_id")]
        public int group_id { get; set; }

        /// <summary>
        /// Here the default billing and shipping fields are ints, while on Address the same keys
        /// are bools.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("default_billing")]
        public int default_billing { get; set; }
		
		[Newtonsoft.Json.JsonProperty("default_shipping")]
        public int default_shipping { get; set; }

        [Newtonsoft.Json.JsonProperty("created_at")]
        public string created_at { get; set; }

        [Newtonsoft.Json.JsonProperty("updated_at")]
        public string updated_at { get; set; }

        [Newtonsoft.Json.JsonProperty("created_in")]
        public string created_in { get; set; }

        [Newtonsoft.Json.JsonProperty("email")]
        public string email { get; set; }

        [Newtonsoft.Json.JsonProperty("firstname")]
        public string firstname { get; set; }

        [Newtonsoft.Json.JsonProperty("lastname")]
        public string lastname { get; set; }

        /// <summary>
        /// Gender is an int in the shop JSON, whereas CustomerAddresss.Gender is a string.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("gender")]
        public int gender { get; set; }

        [Newtonsoft.Json.JsonProperty("store_id")]
        public int store_id { get; set; }

        [Newtonsoft.Json.JsonProperty("website_id")]
        public int website_id { get; set; }

        /// <summary>
        /// Json.NET leaves this null when the key is missing, so check it before iterating.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("addresses")]
        public System.Collections.Generic.List<Address> addresses { get; set; }

        [Newtonsoft.Json.JsonProperty("disable_auto_group_change")]
        public int disable_auto_group_change { get; set; }
    }
    public class Address
    {
        /// <summary>
        /// The JSON key "id" maps to address_id, which keeps it apart from customer_id.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("id")]
        public int address_id { get; set; }
        [Newtonsoft.Json.JsonProperty("customer_id")]
        public int customer_id { get; set; }
        /// <summary>
        /// Region is a nested JSON object, while region_id carries its numeric id separately.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("region")]
        public Region region { get; set; }
        [Newtonsoft.Json.JsonProperty("region_id")]
        public int region_id { get; set; }
        [Newtonsoft.Json.JsonProperty("country_id")]
        public string country_id { get; set; }
        /// <summary>
        /// Each list entry is one street line, so copying into CustomerAddresss.Street means
        /// combining the lines into a single string.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("street")]
        public System.Collections.Generic.List<string> street { get; set; }
        [Newtonsoft.Json.JsonProperty("telephone")]
        public string telephone { get; set; }
        [Newtonsoft.Json.JsonProperty("postcode")]
        public string postcode { get; set; }
        [Newtonsoft.Json.JsonProperty("city")]
        public string city { get; set; }
        [Newtonsoft.Json.JsonProperty("firstname")]
        public string firstname { get; set; }
        [Newtonsoft.Json.JsonProperty("lastname")]
        public string lastname { get; set; }
        [Newtonsoft.Json.JsonProperty("default_shipping")]
        public bool default_shipping { get; set; }
        [Newtonsoft.Json.JsonProperty("default_billing")]
        public bool default_billing { get; set; }
    }
    /// <summary>
    /// Wraps the items list of a customer search response.
    /// </summary>
    public class AllCustomerList
    {
        public System.Collections.Generic.List<Customers> items { get; set; }
    }
}
