namespace GalvaRo.Framework.Library
{
    /// <summary>
    /// Abstract base class implemented by all warning classes across the application.
    /// </summary>
    public abstract class GeneralWarning
    {
        #region Private Members

        /// <summary>
        /// Defaults to empty, so a warning built with only a description reports no reason.
        /// </summary>
        private string m_warningDescription = string.Empty;
        private string m_warningReason      = string.Empty;

	    #endregion Private Members

        #region Constructors

        /// <summary>
        /// Class instance constructor
        /// </summary>
        /// <param name="WarningDescriptionToInitialiseWith">Description of the warning</param>
        protected internal GeneralWarning( string WarningDescriptionToInitialiseWith )
        {
            // Stored as given; a null description is not replaced here.
            m_warningDescription = WarningDescriptionToInitialiseWith;
        }

        /// <summary>
        /// Class instance constructor
        /// </summary>
        /// <param name="WarningDescriptionToInitialiseWith">Description of the warning</param>
        /// <param name="WarningReasonToInitialiseWith">Reason, if at all relevent, of the warning</param>
        protected internal GeneralWarning( string WarningDescriptionToInitialiseWith, string WarningReasonToInitialiseWith )
        {
            m_warningDescription = WarningDescriptionToInitialiseWith;
            // Null and empty reasons are kept as passed; HasReasonAssociated treats both as no
            // reason.
            m_warningReason      = WarningReasonToInitialiseWith;
        }

	    #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Returns a string describing the Warning.
        /// </summary>
        /// <returns></returns>
        public string Description
        {
            get
            {
                return m_warningDescription;
            }
        }

        /// <summary>
        /// Returns a string representing the reason, if any, that caused the Warning.
        /// </summary>
        /// <returns></returns>
        public string Reason
        {
            get
            {
                return m_warningReason;
            }
        }

        /// <summary>
        /// Returns true of the Warning contains a reason, false otherwise.
        /// </summary>
        /// <returns></returns>
        public bool HasReasonAssociated()
        {
            // Null and empty both count as no reason, so a caller that reads Reason only after
            // this returns true never gets null.
            return !string.IsNullOrEmpty( m_warningReason );
        }

	    #endregion Public Methods
    }


    /// <summary>
    /// Abstract base class implemented by all warning classes across the application.
    /// </summary>
    public abstract class ProgramWarning : GeneralWarning
    {
        #region Constructors

        /// <summary>
        /// Class instance constructor
        /// </summary>
        /// <param name="WarningDescriptionToInitialiseWith">Description of the warning</param>
        public ProgramWarning( string WarningDescriptionToInitialiseWith )
            : base( WarningDescriptionToInitialiseWith )
        {

        }

        /// <summary>
        /// Class instance constructor
        /// </summary>
        /// <param name="WarningDescriptionToInitialiseWith">Description of the warning</param>
        /// <param name="WarningReasonToInitialiseWith">Reason, if at all relevent, of the warning</param>
        public ProgramWarning( string WarningDescriptionToInitialiseWith, string WarningReasonToInitialiseWith )
            : base( WarningDescriptionToInitialiseWith, WarningReasonToInitialiseWith )
        {
            
        }

	    #endregion Constructors
    }
}
