using System;
using System.Windows.Forms;
using GalvaRo.Framework.Library.UI.WinForms;

namespace GalvaRo.Framework.Library
{
    /// <summary>
    /// A helpter/utility class that handles the display and logging of errors to the
    /// user interface.
    /// </summary>
    public static class ErrorHandler
    {
        /// <summary>
        /// Class contructor
        /// </summary>
        static ErrorHandler()
        {
        }

        /// <summary>
        /// Returns true if the handler is initialsied, false otherwise.
        /// </summary>
        /// <returns></returns>
        private static bool IsInitialised()
        {
            return m_initialised;
        }

        /// <summary>
        /// Initialises the Error Handler (NOT USED).
        /// </summary>
        private static void Initialise()
        {
            m_initialised = true;
        }

        /// <summary>
        /// Displays an Error Dialog that uses the exception information passed to the
        /// handler to initialise the window.
        /// </summary>
        /// <param name="ExceptionToShow"></param>
        public static void DisplayExceptionDetails( GeneralException ExceptionToShow )
        {
            // A null exception falls back to the default resource message with no cause, so a
            // dialog is shown in either case.
            if( null != ExceptionToShow )
            {
                // No owner window is passed from this overload.
                DisplayErrorDialog( ExceptionToShow, null );
            }
            else
            {
                DisplayErrorDialog( Properties.Resources.ErrorHandlerDefaultMessageDisplay, string.Empty, null );
            }
        }

        /// <summary>
        /// Displays an Error Dialog that uses the exception information passed to the
        /// handler to initialise the window.
        /// </summary>
        /// <param name="ExceptionToShow"></param>
        /// <param name="WindowOwnerToAssociate">Any parent window to associate exception dialog with.</param>
        public static void DisplayExceptionDetails(GeneralException ExceptionToShow, IWin32Window WindowOwnerToAssociate)
        {
            // Uses the same null fallback as the overload above, but keeps the given owner.
            if( null != ExceptionToShow )
            {
                DisplayErrorDialog(ExceptionToShow, WindowOwnerToAssociate);
            }
            else
            {
                DisplayErrorDialog( Properties.Resources.ErrorHandlerDefaultMessageDisplay, string.Empty, WindowOwnerToAssociate );
            }
        }

        /// <summary>
        /// Displays an Error Dialog that uses the exception information passed to the
        /// handler to initialise the window.
        /// </summary>
        /// <param name="ExceptionToShow">Exception to be used to initialise exception dialog.</param>
        /// <param name="WindowOwnerToAssociate">Any parent window to associate exception dialog with.</param>
        private static void DisplayErrorDialog( GeneralException ExceptionToShow, IWin32Window WindowOwnerToAssociate )
        {
            // The public methods check for null before calling this, so it is only reached with a
            // non-null exception.
            ErrorDialog e = new ErrorDialog(ExceptionToShow);
            // Show is modeless. It returns at once, and the caller carries on while the dialog
            // stays open.
            e.Show( WindowOwnerToAssociate );
        }

        /// <summary>
        /// Displays an Error Dialog that uses the message and cause information passed
        /// to the handler to initialise the window.
        /// </summary>
        /// <param name="ExceptionMessageToInitialiseWith">Description of the exception.</param>
        /// <param name="ExceptionCauseToInitialiseWith">Reason, if any, of exception.</param>
        /// <param name="WindowOwnerToAssociate">Any owning window to associate exception dialog with.</param>
        private static void DisplayErrorDialog(string ExceptionMessageToInitialiseWith, string ExceptionCauseToInitialiseWith, IWin32Window WindowOwnerToAssociate)
        {
            ErrorDialog e = new ErrorDialog(ExceptionMessageToInitialiseWith, ExceptionCauseToInitialiseWith);
            // Show is modeless. It returns at once, and the caller carries on while the dialog
            // stays open.
            e.Show( WindowOwnerToAssociate );
        }

        /// <summary>
        /// Read only by IsInitialised and set only by Initialise.
        /// </summary>
        private static bool m_initialised = false;
    }
}
