namespace Selsarix {
    
    
    /// <summary>
    /// App
    /// </summary>
    public class App : System.Windows.Application {
        private bool _contentLoaded;
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            this.StartupUri = new System.Uri("TaxstarMain.xaml", System.UriKind.Relative);
            
            System.Uri resourceLocater = new System.Uri("/Selsarix;component/app.xaml", System.UriKind.Relative);
            
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.STAThreadAttribute()]
        public static void Main() {
            System.Windows.SplashScreen splashScreen = new System.Windows.SplashScreen("splashscreen1.png");
            splashScreen.Show(true);
            Selsarix.App app = new Selsarix.App();
            app.InitializeComponent();
            app.Run();
        }
    }
}
