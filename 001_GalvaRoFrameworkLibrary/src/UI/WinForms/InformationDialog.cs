using System;
using System.Windows.Forms;

namespace GalvaRo.Framework.Library.UI.WinForms
{
    /// <summary>
    /// Class derives from the base Form class and displays information to the user.
    /// The class is used by the Information Handler.
    /// </summary>
    public partial class InformationDialog : Form
    {
        #region Constructors

        /// <summary>
        /// Class instance constructor.
        /// </summary>
        /// <param name="InformationDescriptionToInitialiseWith">Description of the information</param>
        internal InformationDialog( string InformationDescriptionToInitialiseWith )
        {
            // InitializeComponent must run before InitialiseVisuals, which sets the text box it
            // creates.
            InitializeComponent();
            InitialiseVisuals( InformationDescriptionToInitialiseWith );
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Initialises the visuals using an information description.
        /// </summary>
        /// <param name="InformationDescriptionToInitialiseWith">Description of the information</param>
        private void InitialiseVisuals( string InformationDescriptionToInitialiseWith )
        {
            textBoxDescription.Text = InformationDescriptionToInitialiseWith;
        }

        #region UI Event Handlers

        /// <summary>
        /// Handles the click event of the OK Button on the information dialog.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Any event arguments associated with the event.</param>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            // Closing a form that was opened with Show also disposes it.
            Close();
        }

        #endregion UI Event Handlers

        #endregion Methods
    }
}
