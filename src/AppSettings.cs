/*
 * Holds app-wide settings as static values: service endpoints, blob container names, default
 * picture and legal page addresses, contact strings and the three credit packages. Fields can be
 * reassigned at run time, and the => properties are recomputed on every read. A new ApiUrl or
 * StorageBlobUrl therefore changes every address built from it at once.
 */
namespace FenleRen
{
    // The app's settings. Every address points at this machine: the backend stand-in (stubs/Server) on
    // 127.0.0.1:5000, which also answers the Google Places and geocoding calls and serves the default pictures,
    // and Azurite for the picture blobs. Static fields, so a test can point the app at its own server.
    public static class AppSettings
    {
        public static string ApiUrl = "http://127.0.0.1:5000/";
        /// <summary>
        /// Paths are appended straight onto ApiUrl, so ApiUrl must end with a slash; the same holds
        /// for the picture and legal addresses below.
        /// </summary>
        public static string GoogleApiUrl => ApiUrl + "maps/api/place/autocomplete/json?";
        public static string GoogleLatLongApiUrl => ApiUrl + "maps/api/geocode/json?";
        public static string GoogleMapsAPIKey = "local";
        public static string GoogleMapsAPIKey_Android = "local-android";
        public static string GoogleMapsAPIKey_iOS = "local-ios";
        public static string ContentModeratorKey = "local";

        public static string StorageUrl = "UseDevelopmentStorage=true";
        public static string StorageBlobUrl = "http://127.0.0.1:10000/devstoreaccount1/";
        public static string StorageUsers = "users";
        public static string StoragePublicEvents = "publicevents";
        public static string StoragePrivateEvents = "privateevents";
        /// <summary>
        /// A container address is StorageBlobUrl + container name + "/", ready for a blob name to
        /// be appended, so StorageBlobUrl must also end with a slash.
        /// </summary>
        public static string StorageUrlUsers => StorageBlobUrl + StorageUsers + "/";
        public static string StorageUrlPublic => StorageBlobUrl + StoragePublicEvents + "/";
        public static string StorageUrlPrivate => StorageBlobUrl + StoragePrivateEvents + "/";

        public static string DefaultProfilePicURL => ApiUrl + "pictures/default_profile.png";
        public static string DefaultPublicEventPicURL => ApiUrl + "pictures/default_public_event.png";
        public static string DefaultPrivateEventPicURL => ApiUrl + "pictures/default_private_event.png";

        public static string TOS_URL => ApiUrl + "legal/terms";
        public static string PrivacyPolicy_URL => ApiUrl + "legal/privacy";
        public static string EULA_URL => ApiUrl + "legal/eula";

        public static string InfoCallevioContact = "info@kadwi.app";
        public static string InfoKadwiContact = "info@kadwi.app";
        public static string FeedbackCallevioContact = "feedback@kadwi.app";

        /// <summary>
        /// There is one set of product ids per platform, and the package values match by number:
        /// package one gives 1 credit for 1.99, package two 3 for 4.99, package three 5 for 8.99.
        /// </summary>
        public static string PurchaseIdOne = "kadwi.credits.one";
        public static string PurchaseIdTwo = "kadwi.credits.two";
        public static string PurchaseIdThree = "kadwi.credits.three";
        public static string PurchaseIdOne_iOS = "kadwi.credits.one.ios";
        public static string PurchaseIdTwo_iOS = "kadwi.credits.two.ios";
        public static string PurchaseIdThree_iOS = "kadwi.credits.three.ios";
        public static int NbMatchCreditsPackageOne = 1;
        public static int NbMatchCreditsPackageTwo = 3;
        public static int NbMatchCreditsPackageThree = 5;
        public static double CreditsPackageOne = 1.99;
        public static double CreditsPackageTwo = 4.99;
        public static double CreditsPackageThree = 8.99;
    }
}
