using System.Windows.Forms;
using GalvaRo.Framework.Library.UI.WinForms;

namespace GalvaRo.Framework.Library
{
    /// <summary>
    /// A helpter/utility class that handles the display and logging of information to the
    /// user interface.
    /// </summary>
    public static class InformationHandler
    {
        /// <summary>
        /// Class constructor
        /// </summary>
        static InformationHandler()
        {

        }

        /// <summary>
        /// Returns true if the Handler is initialised, false otherwise.
        /// </summary>
        /// <returns></returns>
        private static bool IsInitialised()
        {
            return m_initialised;
        }

        /// <summary>
        /// Initialises the Handler (NOT CURRENTLY USED).
        /// </summary>
        private static void Initialise()
        {
            m_initialised = true;
        }

        /// <summary>
        /// Displays a information dialog with information on a applications warnings details.
        /// </summary>
        /// <param name="InformationToShow">Information object to initialise the warning dialog with.</param>
        public static void DisplayWarningDetails( GeneralInformation InformationToShow )
        {
            // A null argument falls back to the default resource message, so a dialog is shown in
            // either case.
            if( null != InformationToShow )
            {
                // No owner window is passed from here.
                DisplayInformationDialog( InformationToShow, null );
            }
            else
            {
                DisplayInformationDialog( Properties.Resources.InformationHandlerDefaultMessageDisplay, null );
            }
        }

        /// <summary>
        /// Displays the warning dialog with information on a applications warnings details.
        /// </summary>
        /// <param name="InformationToShow">Information object to initialise the warning dialog with.</param>
        /// <param name="WindowOwnerToAssociate">Any owning window to attach to owner window.</param>
        private static void DisplayInformationDialog( GeneralInformation InformationToShow, IWin32Window WindowOwnerToAssociate )
        {
            // Uses the same null fallback as the public method and keeps the given owner.
            if( null != InformationToShow )
            {
                // Only the description is passed on, because information carries no reason.
                DisplayInformationDialog
                    (InformationToShow.Description,
                     WindowOwnerToAssociate
                    );
            }
            else
            {
                DisplayInformationDialog( Properties.Resources.InformationHandlerDefaultMessageDisplay, WindowOwnerToAssociate );
            }
        }

        /// <summary>
        /// Displays the information dialog with information on a applications warnings details.
        /// </summary>
        /// <param name="InformationDescriptionToInitialiseWith">Description of the warning.</param>
        /// <param name="WindowOwnerToAssociate">Any owning window to attach to owner window.</param>
        private static void DisplayInformationDialog( string InformationDescriptionToInitialiseWith, IWin32Window WindowOwnerToAssociate )
        {
            InformationDialog w = new InformationDialog(InformationDescriptionToInitialiseWith);
            // Show is modeless. It returns at once, and the caller carries on while the dialog
            // stays open.
            w.Show( WindowOwnerToAssociate );
        }

        /// <summary>
        /// Read only by IsInitialised and set only by Initialise.
        /// </summary>
        private static bool m_initialised = false;
    }
}
