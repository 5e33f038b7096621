namespace GarlaRo.Common
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Describes various error codes that can be thrown in the library and maps each of them with a user friendly message.
    /// </summary>
    public class GarlaRoException : Exception
    {
        public enum ErrorCode
        {
            /// <summary>
            /// Besides being passed explicitly, this code supplies the message for the constructor
            /// that only wraps an inner exception, so unknown internal failures show this generic
            /// text.
            /// </summary>
            API101
        }

        /// <summary>
        /// Every ErrorCode member needs an entry here, because the ErrorCode constructor indexes
        /// this map and would throw KeyNotFoundException instead of building the exception if a
        /// code had no description.
        /// </summary>
        private static readonly Dictionary<ErrorCode, string> errorCodeVsDesc =
            new Dictionary<ErrorCode, string>
            {
                { ErrorCode.API101, "An internal error has occurred" }
            };

        /// <summary>
        /// Initializes a new instance of the <see cref="GarlaRoException" /> class.
        /// Initializes the instance of exception with an error code.
        /// </summary>
        public GarlaRoException(ErrorCode errorCode)
            : base(errorCodeVsDesc[errorCode])
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GarlaRoException" /> class.
        /// Initializes the instance of exception with inner exception.
        /// </summary>
        public GarlaRoException(Exception innerException)
            : base(errorCodeVsDesc[ErrorCode.API101], innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GarlaRoException" /> class.
        /// Initializes the instance of exception with a specific error message.
        /// </summary>
        public GarlaRoException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GarlaRoException" /> class.
        /// Initializes the instance of exception with a specific error message and inner exception.
        /// </summary>
        public GarlaRoException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
