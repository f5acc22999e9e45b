/*
 * Holds the fault texts as constants. Each constant splits on '|' into a numeric code, a detailed
 * message and a short status message, and the tests split it the same way to compare the code and
 * both texts against a returned status.
 */
namespace PHQServices.Utilities
{
    /// <summary>
    /// Fault definitions in the form "code|detailed message|status message". Words in braces are
    /// replaced by the parameters of the same name.
    /// </summary>
    public static class ErrorFields
    {
        public const string SUCCESS = "0|The request was processed successfully.|Success";
        /// <summary>
        /// The tests replace {RequiredFieldName} with the field name, for example SourceCode or
        /// StartDate.
        /// </summary>
        public const string MISSING_REQUIRED_FIELD = "1001|The required field {RequiredFieldName} is missing.|Missing required field";
        public const string INVALID_REQUEST = "1002|The request is not valid: an end date needs a start date.|Invalid request";
        public const string INVALID_DATE_FORMAT = "1003|The field {RequiredFieldName} is not a valid date.|Invalid date format";
        public const string INVALID_DATES = "1004|The start date is later than the end date.|Invalid dates";
        public const string TIMEOUT = "2001|The external service call timed out.|Timeout";
        public const string SUBSYTEM_EXCEPTION = "2002|The external service call failed.|Subsystem exception";
        public const string PROCESS_FAILURE = "3001|{ExternalServiceCallName} failed with error {ErrorCode}: {ErrorDescription}.|Process failure";
        public const string NOT_IMPLEMENTED = "4001|This operation is not implemented.|Not implemented";
    }
}
