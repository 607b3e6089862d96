/*
 * Holds the order shapes the shop's API returns: a search page of orders (MyOrdersList.items), the
 * ids of a saved order (OrderConfirm), and one order's details with its lines (OrderDetails,
 * OrderItem). The first three classes name their properties exactly as the JSON keys, while the
 * detail classes map keys through JsonProperty.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace CalmeTo.Models
{
    /// <summary>
    /// One row of the shopper's orders; button_visible (the Cancel button) is set by the list.
    /// </summary>
    public class MyOrders
    {
        /// <summary>
        /// GetCustomersOrderDetailsAsync and PostCancelOrderAsync take this id as a string and
        /// place it in the request path.
        /// </summary>
        public int entity_id { get; set; }
        public string increment_id { get; set; }
        public string base_currency_code { get; set; }
        public decimal base_grand_total { get; set; }
        public decimal base_subtotal { get; set; }
        public decimal base_total_due { get; set; }
        public decimal grand_total { get; set; }
        /// <summary>
        /// Json.NET parses this into a DateTime, while updated_at and OrderDetails.CreatedAt stay
        /// as the raw strings the shop sent.
        /// </summary>
        public DateTime created_at { get; set; }
        public string updated_at { get; set; }
        public string customer_email { get; set; }
        public string customer_firstname { get; set; }
        public string customer_lastname { get; set; }
        public string shipping_description { get; set; }
        public string state { get; set; }
        public string status { get; set; }
        public bool button_visible { get; set; }
    }

    public class MyOrdersList
    {
        /// <summary>
        /// Null when the answer has no items key; GetCustomersOrderAsync returns an empty list in
        /// that case.
        /// </summary>
        public List<MyOrders> items { get; set; }
    }

    /// <summary>
    /// The ids the shop gives an order it has saved.
    /// </summary>
    public class OrderConfirm
    {
        public int entity_id { get; set; }
        public string increment_id { get; set; }
    }

    public class OrderDetails
    {
        [JsonProperty("increment_id")]
        public string IncrementId { get; set; }
        [JsonProperty("created_at")]
        public string CreatedAt { get; set; }
        [JsonProperty("grand_total")]
        public decimal GrandTotal { get; set; }
        [JsonProperty("status")]
        public string Status { get; set; }
        [JsonProperty("items")]
        public List<OrderItem> Items { get; set; }
    }

    public class OrderItem
    {
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("base_price")]
        public decimal BasePrice { get; set; }
        /// <summary>
        /// Decimal, so a fractional quantity in the shop's answer is kept exactly.
        /// </summary>
        [JsonProperty("qty_ordered")]
        public decimal QtyOrdered { get; set; }
    }
}
