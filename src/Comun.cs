/*
 * Looks up one appSettings value by key; null when the key is absent.
 */
using System.Configuration;

namespace AlleVel
{
    static class Comun
    {
        public static string getAppSettings(string key)
        {
            return ConfigurationManager.AppSettings[key];
        }
    }
}
