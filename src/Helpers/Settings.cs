/*
 * Exposes four values kept in the platform's key-value settings store through the Settings plugin,
 * each property reading on every get and writing on every set under its own fixed key.
 */
using System;
using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace CalmeTo.Helpers
{
    public static class Settings
    {
        private static ISettings AppSettings
        {
            get
            {
                return CrossSettings.Current;
            }
        }

        public static string Username
        {
            get
            {
                // GetValueOrDefault returns the second argument when the key has never been
                // written.
                return AppSettings.GetValueOrDefault("Username", "");
            }
            set
            {
                AppSettings.AddOrUpdateValue("Username", value);
            }
        }

        public static string Password
        {
            get
            {
                return AppSettings.GetValueOrDefault("Password", "");
            }
            set
            {
                AppSettings.AddOrUpdateValue("Password", value);
            }
        }

        public static string AccessToken
        {
            get
            {
                return AppSettings.GetValueOrDefault("AccessToken", "");
            }
            set
            {
                AppSettings.AddOrUpdateValue("AccessToken", value);
            }
        }

        public static DateTime AccessTokenExpirationDate
        {
            get
            {
                // When no expiration has been stored, the getter returns the current UTC time, so
                // a never-set token reads as expiring now; stored values come back as written.
                return AppSettings.GetValueOrDefault("AccessTokenExpirationDate", DateTime.UtcNow);
            }
            set
            {
                AppSettings.AddOrUpdateValue("AccessTokenExpirationDate", value);
            }
        }
    }
}
