using System;
using System.Linq;
using System.Windows.Forms;
using GalvaRo.Framework.Library;
using GalvaRo.Framework.LicensingServices;

namespace GalvaRo.Framework.Example
{
    /// <summary>
    /// Shows the library's error, warning and information dialogs for the text given on the
    /// command line and reads a licence file.
    /// Usage: GalvaRo.Framework.Example.exe ERROR WARNING INFORMATION LICENCEFILE [SECONDS]
    /// With SECONDS the dialogs close themselves after that time; without it, when the user has
    /// closed them all.
    /// </summary>
    static class Program
    {
        class ExampleException : ProgramException
        {
            public ExampleException( string Message, string Cause )
                : base( ErrorSeverity.High, "GalvaRo.Framework.Example", Cause, Message ) { }
        }

        class ExampleWarning : ProgramWarning
        {
            public ExampleWarning( string Description, string Reason ) : base( Description, Reason ) { }
        }

        class ExampleInformation : ProgramInformation
        {
            public ExampleInformation( string Description ) : base( Description ) { }
        }

        [STAThread]
        static int Main( string[] args )
        {
            if( args.Length < 4 )
            {
                Console.Error.WriteLine( "Usage: GalvaRo.Framework.Example.exe ERROR WARNING INFORMATION LICENCEFILE [SECONDS]" );
                return 2;
            }

            LicenseContent licence = LicenseReader.ReadLicense( args[3] );
            Console.WriteLine( null != licence ? "Licence file read: " + args[3] : "No licence file at: " + args[3] );

            ErrorHandler.DisplayExceptionDetails( new ExampleException( args[0], "Given on the command line." ) );
            WarningHandler.DisplayWarningDetails( new ExampleWarning( args[1], "Given on the command line." ) );
            InformationHandler.DisplayWarningDetails( new ExampleInformation( args[2] ) );

            Form[] dialogs = Application.OpenForms.Cast<Form>().ToArray();
            foreach( Form dialog in dialogs )
            {
                Console.WriteLine( "Shown: " + dialog.Text );
                dialog.FormClosed += ( s, e ) => { if( 0 == Application.OpenForms.Count ) Application.ExitThread(); };
            }

            if( args.Length > 4 )
            {
                Timer timer = new Timer { Interval = int.Parse( args[4] ) * 1000 };
                timer.Tick += ( s, e ) => { timer.Stop(); foreach( Form dialog in dialogs ) dialog.Close(); };
                timer.Start();
            }

            Application.Run();
            return 0;
        }
    }
}
