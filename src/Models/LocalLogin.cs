/*
 * Stores the signed-in customer's profile as a local SQLite row. It copies the shop customer's
 * ids, names, email and timestamps, and adds a phone field and a done flag.
 */
using SQLite;

namespace CalmeTo.Models
{
    public class LocalLogin
    {
        /// <summary>
        /// SQLite assigns LocalLoginID on insert, and it is separate from the shop's CustomerID.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int LocalLoginID { get; set; }
        public int CustomerID { get; set; }
        public int Group_id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }

        public string Email { get; set; }

        public int Gender { get; set; }
        public int Store_id { get; set; }
        public string Created_in { get; set; }
        public int Website_id { get; set; }
        public string Phone { get; set; }
        public string Created_at { get; set; }
        public string Updated_at { get; set; }
        public bool Done { get; set; }
        /// <summary>
        /// Joins the two names with one space, and a null part becomes empty, so FirstName "Ana"
        /// with a null LastName gives "Ana ".
        /// </summary>
        public string FullName
        {
            get
            {
                return this.FirstName + " " + this.LastName;
            }
        }
    }
}
