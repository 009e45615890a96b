namespace Quavenor
{
    public class Constants
    {
        public static string BaseApiAddress => "https://app.service-host.example:4300/";

        /// <summary>
        /// Both settings are re-read on every access and throw if the key is missing from the
        /// loaded settings.
        /// </summary>
        public static string OauthScopes => AppSettingsManager.Settings["PROD_OAUTH_SCOPES"];

        public static string OauthApplicationId => AppSettingsManager.Settings["PROD_OAUTH_APPLICATION_ID"];
    }
}
