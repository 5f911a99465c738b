/*
 * Each test hands a ProgramException, ProgramWarning or ProgramInformation subclass, or null, to
 * one of the static display calls, which return while the dialog stays open. Shown then lets
 * queued messages run and picks out the one open form of the expected dialog type, and Find reads
 * that form's child controls by name. Dialogs that carry details are checked with
 * AssertDetailsToggle, and those without with AssertNoDetails. Dispose closes every open form
 * after each test, because Shown fails when a form left over from an earlier test is still open.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using GalvaRo.Framework.Library;
using GalvaRo.Framework.Library.UI.WinForms;
using Xunit;

namespace GalvaRo.Framework.Tests
{
    /// <summary>
    /// Shows the dialogs through the three handlers (run under Xvfb) and reads the open form.
    /// </summary>
    public class DialogTests : IDisposable
    {
        class TestException : ProgramException
        {
            /// <summary>
            /// The constructor takes Message before Cause but passes Cause before Message to the
            /// base, so Message fills the description box and Cause fills the details box, as the
            /// first error test reads them.
            /// </summary>
            public TestException( string Message, string Cause ) : base( ErrorSeverity.High, "Tests", Cause, Message ) { }
        }

        class TestWarning : ProgramWarning
        {
            public TestWarning( string Description, string Reason ) : base( Description, Reason ) { }
        }

        class TestInformation : ProgramInformation
        {
            public TestInformation( string Description ) : base( Description ) { }
        }

        /// <summary>
        /// Outer Form.Height the tests expect: TallHeight when details can be shown, ShortHeight
        /// when the details button is disabled.
        /// </summary>
        const int TallHeight = 406, ShortHeight = 176;

        static T Shown<T>() where T : Form
        {
            // DoEvents lets queued window messages run before OpenForms is read; Assert.Single
            // fails when there is no form of type T or more than one.
            Application.DoEvents();
            return Assert.Single( Application.OpenForms.OfType<T>() );
        }

        static C Find<C>( Form dialog, string name ) where C : Control
        {
            // searchAllChildren is false, so only the form's direct children are found; the cast
            // throws if the control found has another type.
            return (C)Assert.Single( dialog.Controls.Find( name, false ) );
        }

        // The details box is in view when the client area reaches its bottom edge.
        static void AssertDetailsToggle( Form dialog )
        {
            Button details = Find<Button>( dialog, "buttonDetails" );
            TextBox detailsBox = Find<TextBox>( dialog, "textBoxDetails" );
            Assert.True( details.Enabled );
            Assert.Equal( TallHeight, dialog.Height );
            // Three clicks: the first brings the box fully into view and sets the "<< Details"
            // label, the second cuts its bottom off and sets "Details >>", and the third shows it
            // again.
            details.PerformClick();
            Assert.Equal( "<< Details", details.Text );
            Assert.True( dialog.ClientSize.Height >= detailsBox.Bottom );
            details.PerformClick();
            Assert.Equal( "Details >>", details.Text );
            Assert.True( dialog.ClientSize.Height < detailsBox.Bottom );
            details.PerformClick();
            Assert.True( dialog.ClientSize.Height >= detailsBox.Bottom );
        }

        static void AssertNoDetails( Form dialog, string description )
        {
            Assert.Equal( description, Find<TextBox>( dialog, "textBoxDescription" ).Text );
            Assert.False( Find<Button>( dialog, "buttonDetails" ).Enabled );
            Assert.Equal( ShortHeight, dialog.Height );
        }

        public void Dispose()
        {
            // OpenForms is copied with ToArray because closing a form removes it from that
            // collection while the loop is still walking it.
            foreach( Form open in Application.OpenForms.Cast<Form>().ToArray() )
                open.Close();
            Application.DoEvents();
        }

        [Fact]
        public void ErrorWithCauseOpensTallAndDetailsCollapseAndExpand()
        {
            ErrorHandler.DisplayExceptionDetails( new TestException( "Disk full", "No space left" ) );
            ErrorDialog dialog = Shown<ErrorDialog>();
            Assert.Equal( "Disk full", Find<TextBox>( dialog, "textBoxDescription" ).Text );
            Assert.Equal( "No space left", Find<TextBox>( dialog, "textBoxDetails" ).Text );
            AssertDetailsToggle( dialog );
        }

        [Fact]
        public void ErrorWithoutCauseHasDetailsDisabled()
        {
            ErrorHandler.DisplayExceptionDetails( new TestException( "Disk full", null ) );
            AssertNoDetails( Shown<ErrorDialog>(), "Disk full" );
        }

        [Fact]
        public void NullErrorShowsDefaultMessage()
        {
            ErrorHandler.DisplayExceptionDetails( null );
            AssertNoDetails( Shown<ErrorDialog>(), "An error has occurred in the application." );
        }

        [Fact]
        public void WarningWithReasonOpensTallAndDetailsCollapseAndExpand()
        {
            WarningHandler.DisplayWarningDetails( new TestWarning( "Low memory", "Many files open" ) );
            WarningDialog dialog = Shown<WarningDialog>();
            Assert.Equal( "Many files open", Find<TextBox>( dialog, "textBoxDetails" ).Text );
            AssertDetailsToggle( dialog );
        }

        [Fact]
        public void WarningWithoutReasonHasDetailsDisabled()
        {
            // An empty Reason counts as no reason, just as the null Cause does for errors.
            WarningHandler.DisplayWarningDetails( new TestWarning( "Low memory", string.Empty ) );
            AssertNoDetails( Shown<WarningDialog>(), "Low memory" );
        }

        [Fact]
        public void NullWarningShowsDefaultMessage()
        {
            WarningHandler.DisplayWarningDetails( null );
            AssertNoDetails( Shown<WarningDialog>(), "The application has raised a warning." );
        }

        [Fact]
        public void InformationDialogShowsItsText()
        {
            // An information dialog has only its description box to check; no details button is
            // looked up.
            InformationHandler.DisplayWarningDetails( new TestInformation( "Return saved" ) );
            Assert.Equal( "Return saved", Find<TextBox>( Shown<InformationDialog>(), "textBoxDescription" ).Text );
        }

        [Fact]
        public void NullInformationShowsDefaultMessage()
        {
            InformationHandler.DisplayWarningDetails( null );
            Assert.Equal( "The application has information to display.", Find<TextBox>( Shown<InformationDialog>(), "textBoxDescription" ).Text );
        }
    }
}
