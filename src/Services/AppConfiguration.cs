using System;
using SQLite;
using System.IO;

namespace CalmeTo.Services
{
    public class AppConfiguration
    {
        /// <summary>
        /// Used as the Authorization scheme, with AccessToken as its parameter.
        /// </summary>
        public static string AccessName = "Bearer";

        public static string AccessToken = "YOUR_ACCESS_TOKEN"; 


        public static string BaseApiAddress { get => "https://shop.example/index.php/rest/"; }

        public const string DatabaseFilename = "CalmeTo.db3";

        /// <summary>
        /// Create makes the file on first open. SharedCache lets connections in the same process
        /// share one cache.
        /// </summary>
        public const SQLiteOpenFlags Flags =
            SQLiteOpenFlags.ReadWrite |
            SQLiteOpenFlags.Create |
            SQLiteOpenFlags.SharedCache;

        /// <summary>
        /// The database file lives in the app's LocalApplicationData folder.
        /// </summary>
        public static string DatabasePath =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), DatabaseFilename);

    }
}
