namespace Quavenor
{
    public class Constants
    {
        public static string BaseApiAddress => AppSettingsManager.Settings["API_BASE_ADDRESS"];

        /// <summary>
        /// These settings are re-read on every access and throw if the key is missing from the
        /// loaded settings.
        /// </summary>
        public static string OauthScopes => AppSettingsManager.Settings["PROD_OAUTH_SCOPES"];

        public static string OauthApplicationId => AppSettingsManager.Settings["PROD_OAUTH_APPLICATION_ID"];
    }
}
