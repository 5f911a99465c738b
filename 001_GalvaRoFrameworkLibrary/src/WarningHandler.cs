using System.Windows.Forms;
using GalvaRo.Framework.Library.UI.WinForms;

namespace GalvaRo.Framework.Library
{
    /// <summary>
    /// A helpter/utility class that handles the display and logging of warnings to the
    /// user interface.
    /// </summary>
    public static class WarningHandler
    {
        /// <summary>
        /// Class constructor
        /// </summary>
        static WarningHandler()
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
        /// Displays a warning dialog with information on a applications warnings details.
        /// </summary>
        /// <param name="WarningToShow">Warning object to initialise the warning dialog with.</param>
        public static void DisplayWarningDetails( GeneralWarning WarningToShow )
        {
            // A null warning falls back to the default resource message with no reason, so a
            // dialog is shown in either case.
            if( null != WarningToShow )
            {
                // No owner window is passed from here.
                DisplayWarningDialog(WarningToShow, null);
            }
            else
            {
                DisplayWarningDialog( Properties.Resources.WarningHandlerDefaultMessageDisplay, string.Empty, null );
            }
        }

        /// <summary>
        /// Displays the warning dialog with information on a applications warnings details.
        /// </summary>
        /// <param name="WarningToShow">Warning object to initialise the warning dialog with.</param>
        /// <param name="WindowOwnerToAssociate">Any owning window to attach to owner window.</param>
        private static void DisplayWarningDialog( GeneralWarning WarningToShow, IWin32Window WindowOwnerToAssociate )
        {
            // Uses the same null fallback as the public method and keeps the given owner.
            if( null != WarningToShow )
            {
                // A null or empty reason is passed as empty, which leaves the dialog's details
                // button disabled.
                DisplayWarningDialog
                    (WarningToShow.Description,
                     WarningToShow.HasReasonAssociated()
                        ? WarningToShow.Reason
                        : string.Empty,
                     WindowOwnerToAssociate
                    );
            }
            else
            {
                DisplayWarningDialog( Properties.Resources.WarningHandlerDefaultMessageDisplay, string.Empty, WindowOwnerToAssociate );
            }
        }

        /// <summary>
        /// Displays the warning dialog with information on a applications warnings details.
        /// </summary>
        /// <param name="WarningDescriptionToInitialiseWith">Description of the warning.</param>
        /// <param name="WarningReasonToInitialiseWith">Reason, if any, of warning.</param>
        /// <param name="WindowOwnerToAssociate">Any owning window to attach to owner window.</param>
        private static void DisplayWarningDialog( string WarningDescriptionToInitialiseWith, string WarningReasonToInitialiseWith, IWin32Window WindowOwnerToAssociate )
        {
            WarningDialog w = new WarningDialog(WarningDescriptionToInitialiseWith, WarningReasonToInitialiseWith);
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
