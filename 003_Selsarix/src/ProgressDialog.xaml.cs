using System.ComponentModel;
using System.Windows;

namespace Selsarix
{
    /// <summary>
    /// Modal window that runs a piece of work on a BackgroundWorker and shows its progress. The
    /// work reports status text through ReportProgress and may honour a cancel request.
    /// </summary>
    public partial class ProgressDialog : Window
    {
        private BackgroundWorker worker;

        public ProgressDialog()
        {
            InitializeComponent();
        }

        public string DialogText
        {
            get => Title;
            set => Title = value;
        }

        public bool IsCancellingEnabled
        {
            get => btnCancel.Visibility == Visibility.Visible;
            set => btnCancel.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
        }

        public bool ShowProgressBar
        {
            get => progressBar.Visibility == Visibility.Visible;
            set => progressBar.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Step by which the bar's maximum is reached: a reported step of n fills n times this.
        /// </summary>
        public int ProgressBarIncrement { get; set; } = 1;

        /// <summary>
        /// Starts the work with its argument and shows the dialog until the work ends. The dialog
        /// result is true when the work ran to its end, false when it was cancelled or failed.
        /// </summary>
        public void RunWorkerThread(object argument, DoWorkEventHandler workHandler)
        {
            worker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
            worker.DoWork += workHandler;
            worker.ProgressChanged += (s, e) =>
            {
                progressBar.Value = e.ProgressPercentage * ProgressBarIncrement;
                if (e.UserState != null)
                    lblStatus.Content = e.UserState.ToString();
            };
            worker.RunWorkerCompleted += (s, e) =>
            {
                if (e.Error != null)
                    MessageBox.Show(e.Error.Message, Title, MessageBoxButton.OK, MessageBoxImage.Error);
                DialogResult = e.Error == null && !e.Cancelled;
            };
            worker.RunWorkerAsync(argument);
            ShowDialog();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            btnCancel.IsEnabled = false;
            worker.CancelAsync();
        }
    }
}
