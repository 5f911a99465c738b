using System;

namespace GalvaRo.Framework.Library
{
    /// <summary>
    /// Declaration order gives Unknown 0, Critical 1 and so on up to Low 4, so a larger value means
    /// a lower severity. Unknown is also the default of an unset ErrorSeverity.
    /// </summary>
    public enum ErrorSeverity
    {
        Unknown,
        Critical,
        High,
        Medium,
        Low,
        // Other names the program uses, each standing for one of the levels above.
        Fatal = Critical, FatalError = Critical, EV_FATAL = Critical, Severe = Critical, Blocking = Critical, Terminate = Critical, Stop = Critical, ReportAndStop = Critical,
        Error = High, ERR = High, ERROR = High, HIGH = High, Major = High, MajorError = High, Bad = High, Hard = High, Significant = High, UnExpected = High, ApplicationException = High, System = High,
        Warning = Medium, ExclamationLevel1 = Medium, Normal = Medium,
        Minor = Low, Information = Low, Event = Low, Plain = Low, Development = Low
    }

    public enum ErrorType
    {
        /// <summary>
        /// Each value after zero is a distinct power of two, so no two values share a bit.
        /// </summary>
        UnrecognisedError   = 0x0,
        SystemError         = 0x1,
        ApplicatonError     = 0x2,
        LibraryError        = 0x4,
        DataError           = 0x8,
        ServiceError        = 0x10,
    }

    /// <summary>
    /// Abstract base class implemented by all error/exception classes across the application.
    /// <para>Extends the .NET Framework's System.Exception class.</para>
    /// </summary>
    public abstract class GeneralException : System.Exception
    {
        #region Private Members

        /// <summary>
        /// Always overwritten by the constructor, even with null. HasCauseAssociated treats null
        /// and empty alike.
        /// </summary>
        private string m_errorCause = string.Empty;
        private ErrorSeverity m_errorSeverity;
        private ErrorType m_errorType;

        #endregion Private Members

        #region Constructors

        /// <summary>
        /// Class instance constructor.
        /// </summary>
        /// <param name="SeverityToInitialiseWith"></param>
        /// <param name="TypeToInitialiseWith"></param>
        /// <param name="ErrorSourceToInitialiseWith"></param>
        /// <param name="ErrorMessageToInitialiseWith"></param>
        /// <param name="ErrorCauseToInitialiseWith"></param>
        protected internal GeneralException(ErrorSeverity SeverityToInitialiseWith, ErrorType TypeToInitialiseWith, string ErrorSourceToInitialiseWith, string ErrorMessageToInitialiseWith, string ErrorCauseToInitialiseWith)
            :
            base(ErrorMessageToInitialiseWith)
        {
            m_errorSeverity                 = SeverityToInitialiseWith;
            m_errorType                     = TypeToInitialiseWith;
            // Source is set only after the base constructor has stored the message. The error
            // dialog shows Message and Cause, not Source.
            base.Source                     = ErrorSourceToInitialiseWith;
            // ProgramException takes the cause before the message, while this constructor takes
            // the message before the cause. It also always passes ErrorType.ApplicatonError.
            m_errorCause                    = ErrorCauseToInitialiseWith;
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Returns the severity level of the exception encountered.
        /// </summary>
        /// <returns></returns>
        public ErrorSeverity Severity
        {
            get
            {
                return m_errorSeverity;
            }
        }

        /// <summary>
        /// Returns the type of error that has been encountered.
        /// </summary>
        /// <returns></returns>
        public ErrorType Type
        {
            get
            {
                return m_errorType;
            }
        }

        /// <summary>
        /// Returns a string representing the cause of the exceptions encountered.
        /// </summary>
        /// <returns></returns>
        public string Cause
        {
            get
            {
                return m_errorCause;
            }
        }

        /// <summary>
        /// Returns a string representing the call stack of the application at the time the
        /// exception was encountered.
        /// </summary>
        /// <returns></returns>
        public string CallStack
        {
            get
            {
                // StackTrace stays null until the exception has been thrown, so CallStack is null
                // for an exception that is only constructed and shown.
                return base.StackTrace;
            }
        }

        /// <summary>
        /// Returns true if the Exception has a cause associated with it, false otherwise.
        /// </summary>
        /// <returns>Returns true if the Exception has a cause associated with it, false otherwise.</returns>
        public bool HasCauseAssociated()
        {
            // Null and empty both count as no cause, so a true result guarantees that Cause is
            // non-empty.
            return !string.IsNullOrEmpty( m_errorCause );
        }

        #endregion Public Methods
    }

    /// <summary>
    /// Abstract base class implemented by all exception classes across the application.
    /// </summary>
    public abstract class ProgramException : GeneralException
    {
        #region Constructors

        /// <summary>
        /// Class instance constructor.
        /// </summary>
        /// <param name="ErrorSeverityToInitialiseWith"></param>
        /// <param name="ErrorSourceToInitialiseWith"></param>
        /// <param name="ErrorCauseToInitialiseWith"></param>
        /// <param name="ErrorMessageToInitialiseWith"></param>
        public ProgramException( ErrorSeverity ErrorSeverityToInitialiseWith, string ErrorSourceToInitialiseWith, string ErrorCauseToInitialiseWith, string ErrorMessageToInitialiseWith )
            :
            base( ErrorSeverityToInitialiseWith, ErrorType.ApplicatonError, ErrorSourceToInitialiseWith, ErrorMessageToInitialiseWith, ErrorCauseToInitialiseWith )
        {
        }

        #endregion Constructors
    }
}
