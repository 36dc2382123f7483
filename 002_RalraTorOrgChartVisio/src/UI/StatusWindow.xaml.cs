/*
 * Shows a small WPF status window while Visio work runs on a BackgroundWorker, and closes it when
 * the work ends. The static ShowStatus and HideStatus methods reuse one shared window for plain
 * messages. The Start methods each wire up a fresh worker on an instance, start it and show the
 * window; the completion handler then reports any error and closes the window. The worker does
 * something only when it is given an OwDocument argument, in which case it lays out that
 * document's active page off the UI thread.
 */
using System.Windows;
using System.ComponentModel;
using RalraTor.OrgChart.Visio.View;

namespace RalraTor.OrgChart.Visio.UI

{
    /// <summary>
    /// Interaction logic for StatusWindow.xaml
    /// </summary>
    public partial class StatusWindow: Window
    {
        #region --- props, members, subclass ---
        public delegate void FinishedEventHandler(object sender, System.EventArgs e);
        /// <summary>
        /// Single shared window used by ShowStatus and HideStatus; it is created on the first
        /// ShowStatus call and kept for later calls.
        /// </summary>
        static StatusWindow _applicationStatusWindow = null;
        BackgroundWorker _bw;
        Microsoft.Office.Interop.Visio.Application _visApp;
        System.Action _workToDo;
        #endregion
        #region --- main methods ---
        /// <summary>
        /// Creates the shared window lazily, then updates its title and message before showing it,
        /// so repeated calls retarget the same window.
        /// </summary>
        public static void ShowStatus(string title, string message)
        {
            if (null == _applicationStatusWindow)
            {
                _applicationStatusWindow = new StatusWindow();
            }
            _applicationStatusWindow.Title = title;
            _applicationStatusWindow.MessageTextBlock.Text = message;
            _applicationStatusWindow.Show();
        }
        /// <summary>
        /// Hides rather than closes, so the shared window stays alive for the next ShowStatus; does
        /// nothing if no window was ever created.
        /// </summary>
        public static void HideStatus()
        {
            if (null == _applicationStatusWindow)
                return;
            _applicationStatusWindow.Hide();
        }
        #endregion
        #region --- ctor, dtor ---
        /// <summary>
        /// The title comes from the resource strings; the default message is replaced by the Start
        /// methods that take a message.
        /// </summary>
        public StatusWindow()
        {
            InitializeComponent();
            this.Title = Resource.Dialog_owTitle;
            this.MessageTextBlock.Text = "Doing something...";
         
        }
        #endregion
        #region --- events and event handlers ---
        /// <summary>
        /// Stores the Visio application and runs the worker with no argument; _doWork acts only on
        /// an OwDocument argument.
        /// </summary>
        public void StartProcess(Microsoft.Office.Interop.Visio.Application visApp)
        {
           _visApp = visApp;
            _bw = new BackgroundWorker(); 
            _bw.WorkerSupportsCancellation = false; 
            _bw.WorkerReportsProgress = true; 
            _bw.DoWork += new DoWorkEventHandler(_doWork); 
            _bw.ProgressChanged += new ProgressChangedEventHandler(_progressChanged); 
            _bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(_runWorkerCompleted); 
            if (!_bw.IsBusy) 
                _bw.RunWorkerAsync(); 
            this.Show(); 
        } 
        /// <summary>
        /// Passes owDoc as the worker argument, which _doWork uses to lay out the active page; the
        /// window is shown right after starting, while the layout runs in the background.
        /// </summary>
        public void StartLayoutPageProcess(OwDocument owDoc, string message)
        {
            this.MessageTextBlock.Text = message;
        _bw = new BackgroundWorker(); 
            _bw.WorkerSupportsCancellation = false; 
            _bw.WorkerReportsProgress = false; 
            _bw.DoWork += new DoWorkEventHandler(_doWork); 
            _bw.ProgressChanged += new ProgressChangedEventHandler(_progressChanged); 
            _bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(_runWorkerCompleted); 
            if (!_bw.IsBusy) 
                _bw.RunWorkerAsync(owDoc); 
            this.Show(); 
        } 

        /// <summary>
        /// Keeps the action in _workToDo and also passes it as the worker argument.
        /// </summary>
        public void StartProcess(System.Action workToDo, string message)
        {
            this.MessageTextBlock.Text = message;
            _workToDo = workToDo;
            _bw = new BackgroundWorker();
            _bw.WorkerSupportsCancellation = false;
            _bw.WorkerReportsProgress = false; 
            _bw.DoWork += new DoWorkEventHandler(_doWork); 
            _bw.ProgressChanged += new ProgressChangedEventHandler(_progressChanged); 
            _bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(_runWorkerCompleted); 
            if (!_bw.IsBusy) 
                _bw.RunWorkerAsync(workToDo); 
            this.Show(); 
        }  
        /// <summary>
        /// Runs on a thread-pool thread; any exception from LayoutActivePage is caught by the
        /// BackgroundWorker and arrives as e.Error in _runWorkerCompleted.
        /// </summary>
        private void _doWork(object sender, DoWorkEventArgs e) 
        {
            OwDocument owdoc;
            if (e.Argument is OwDocument)
            {
                owdoc = e.Argument as OwDocument;
                owdoc.LayoutActivePage(false);
            }
        
        }
        private void _progressChanged(object sender, ProgressChangedEventArgs e) 
        { 
        } 
        /// <summary>
        /// The error is reported as critical, then the close is queued on the window's dispatcher
        /// with BeginInvoke, so it runs after this handler returns.
        /// </summary>
        private void _runWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) 
        { 
            if (e.Error != null) RalraTor.OrgChart.Tools.Tools.HandleError(RalraTor.OrgChart.Tools.Tools.enumErrorLevel.Critical, "Visio.UI.StatusWindow._doWork", e.Error);
            this.Dispatcher.BeginInvoke((System.Action) delegate
                                {
                                    this.Close();
                                }
                );
        } 
        #endregion
    }
}
