namespace GalvaRo.Framework.Library
{
    /// <summary>
    /// Abstract base class implemented by all information classes across the application.
    /// </summary>
    public abstract class GeneralInformation
    {
        #region Private Members

        /// <summary>
        /// Always overwritten by the constructor, even with null.
        /// </summary>
        private string m_informationDescription = string.Empty;

	    #endregion Private Members

        #region Constructors

        /// <summary>
        /// Class instance constructor
        /// </summary>
        /// <param name="DescriptionToInitialiseWith">Description of the information</param>
        protected internal GeneralInformation( string DescriptionToInitialiseWith )
        {
            // Stored as given. A null description is passed on to the dialog unchanged.
            m_informationDescription = DescriptionToInitialiseWith;
        }

	    #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Returns a string describing the Information.
        /// </summary>
        /// <returns></returns>
        public string Description
        {
            get
            {
                return m_informationDescription;
            }
        }

	    #endregion Public Methods
    }


    /// <summary>
    /// Abstract base class implemented by all information classes across the application.
    /// </summary>
    public abstract class ProgramInformation : GeneralInformation
    {
        #region Constructors

        /// <summary>
        /// Class instance constructor.
        /// </summary>
        /// <param name="DescriptionToInitialiseWith"></param>
        public ProgramInformation( string DescriptionToInitialiseWith )
            : base( DescriptionToInitialiseWith )
        {
        }
	    #endregion Constructors
    }
}
