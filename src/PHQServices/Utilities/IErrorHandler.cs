using System.Collections.Generic;

namespace PHQServices.Utilities
{
    /// <summary>
    /// Interface to handle exceptions by reporting in the Status and Log collections.
    /// </summary>
    public interface IErrorHandler
    {

        /// <summary>
        /// Implementations decide how the coded message and parameters become status.
        /// </summary>
        void AppendError(string errorMessage, Dictionary<string, string> parameters);
    }
}
