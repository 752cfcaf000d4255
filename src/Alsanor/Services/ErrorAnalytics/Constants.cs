/*
 * Holds error analytics size limits and metadata keys.
 */
namespace Alsanor.Services.ErrorAnalytics
{
    public static class Constants
    {
        public const string MetaPrefix = "__SDK_EA_";
        /// <summary>
        /// Concatenated at compile time into "__SDK_EA_overflow_error".
        /// </summary>
        public const string MetaKeyOverflowError = MetaPrefix+"overflow_error";
        public const int MaxMetaDataSize = 1500;
        public const int MaxParseableExceptionLogSize = 200;
        public const string UserMetaDataObjectsKey = "SerializedObjects";
    }
}
