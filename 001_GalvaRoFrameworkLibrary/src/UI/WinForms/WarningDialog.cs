using System;
using System.Windows.Forms;

namespace GalvaRo.Framework.Library.UI.WinForms
{
    /// <summary>
    /// Class derives from the base Form class and displays warning information to the user.
    /// The class is used by the Warning Handler.
    /// </summary>
    public partial class WarningDialog : Form
    {
        #region Constructors

        /// <summary>
        /// Class instance constructor.
        /// </summary>
        /// <param name="WarningToInitialiseWith">Warning object to use for initialising the class instance.</param>
        internal WarningDialog( GeneralWarning WarningToInitialiseWith )
        {
            if( null != WarningToInitialiseWith )
            {
                // InitializeComponent must run first, because InitialiseVisuals writes to the text
                // boxes and form sizes that it creates.
                InitializeComponent();
                InitialiseVisuals( WarningToInitialiseWith );
            }
        }

        /// <summary>
        /// Class instance constructor.
        /// </summary>
        /// <param name="WarningDescriptionToInitialiseWith">Description of the warning</param>
        /// <param name="WarningReasonToInitialiseWith">Reason, if at all relevent, of the warning</param>
        internal WarningDialog( string WarningDescriptionToInitialiseWith, string WarningReasonToInitialiseWith )
        {
            // InitializeComponent must run before InitialiseVisuals, which sets the text boxes it
            // creates.
            InitializeComponent();
            InitialiseVisuals( WarningDescriptionToInitialiseWith, WarningReasonToInitialiseWith );
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Initialises the visuals using the warning object.
        /// </summary>
        /// <param name="WarningToInitialiseWith">Warning object to use for initialising the visuals.</param>
        private void InitialiseVisuals( GeneralWarning WarningToInitialiseWith )
        {
            // A null or empty reason becomes empty, which AdjustVisuals reads as having no
            // details.
            InitialiseVisuals
                 ( WarningToInitialiseWith.Description, 
                   WarningToInitialiseWith.HasReasonAssociated() ? WarningToInitialiseWith.Reason : string.Empty
                 );
        }

        /// <summary>
        /// Initialises the visuals using a warning description and reason (if at all relevent).
        /// </summary>
        /// <param name="WarningDescriptionToInitialiseWith">Description of the warning</param>
        /// <param name="WarningReasonToInitialiseWith">Reason, if at all relevent, of the warning</param>
        private void InitialiseVisuals( string WarningDescriptionToInitialiseWith, string WarningReasonToInitialiseWith )
        {
            textBoxDescription.Text = WarningDescriptionToInitialiseWith;
            // Set before AdjustVisuals, which chooses the height and the button state from this
            // text.
            textBoxDetails.Text = WarningReasonToInitialiseWith;

            AdjustVisuals();
        }

        /// <summary>
        /// Adjusts the visual representation of the warning details.
        /// </summary>
        private void AdjustVisuals()
        {
            // With details the form opens at the maximum height (406 in the designer) and the
            // button is enabled. Without details it opens at the minimum (176) and the button
            // stays disabled, so the details area cannot be opened.
            if( false == string.IsNullOrEmpty( textBoxDetails.Text ) )
            {
                this.Height = this.MaximumSize.Height;
                this.buttonDetails.Enabled = true;
            }
            else
            {
                this.buttonDetails.Enabled = false;
                this.Height = this.MinimumSize.Height;
            }
        }

        /// <summary>
        /// Returns true if the details area of the dialog is expended, false otherwise.
        /// </summary>
        /// <returns></returns>
        private bool IsDetailsExpanded()
        {
            // The expanded state is held only in the button text, so Collapse and Expand must both
            // set it, and the two resource strings must differ.
            return ( this.buttonDetails.Text == GalvaRo.Framework.Library.Properties.Resources.DetailsButtonCollapsed );
        }

        /// <summary>
        /// Collapses the area on the dialog that displays the details of the warning.
        /// </summary>
        private void CollapseDetails()
        {
            this.buttonDetails.Text = GalvaRo.Framework.Library.Properties.Resources.DetailsButtonExpanded;
            // With the designer sizes this is 98 + 76 = 174, below the 176 minimum, so the form
            // stops at 176.
            this.Height = this.buttonDetails.Top + this.textBoxDescription.Height;
        }

        /// <summary>
        /// Expands the area on the dialog that displays the details of the warning.
        /// </summary>
        private void ExpandDetails()
        {
            this.buttonDetails.Text = GalvaRo.Framework.Library.Properties.Resources.DetailsButtonCollapsed;
            // With the designer sizes this is 76 + 357 + 4 + padding, at least 437, above the 406
            // maximum, so the form stops at 406.
            this.Height = this.textBoxDescription.Height + this.textBoxDetails.Bottom + textBoxDetails.Margin.Bottom + this.Padding.Bottom;
        }

        #region UI Event Handlers

        /// <summary>
        /// Click event handler for the Detail Button.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonDetails_Click( object sender, EventArgs e )
        {
            AdjustDetailsArea();
        }

        /// <summary>
        /// Handles the click event of the OK Button on the warning dialog.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Any event arguments associated with the event.</param>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            // Closing a form that was opened with Show also disposes it.
            Close();
        }

        /// <summary>
        /// Adjusts the details area on the dialog, if necessary.
        /// </summary>
        private void AdjustDetailsArea()
        {
            // Each click flips between the two states, based on the current button text.
            if( IsDetailsExpanded() )
                CollapseDetails();
            else
                ExpandDetails();
        }

        #endregion UI Event Handlers

        #endregion Methods
    }
}
