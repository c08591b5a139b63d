/*
 * Runs a subscribed handler on a background thread and can show a modal progress dialog on the
 * parent control's UI thread after a delay. Start creates the dialog and a one-shot timer, then
 * starts Run; when the timer fires, OnTimer marshals ShowProgressForm to the control's thread. Run
 * captures any exception and posts CompleteTask back to the control, which closes the dialog,
 * disposes the timer and raises TaskCompleted. Cancelling only sets a flag under the lock, so the
 * running handler must poll Cancelled to stop.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using Seagull.Librarian;

namespace Librarian
{
	public class LibrarianBackgroundTask
	{
		private object _lock = new object();

		/// <summary>
		/// Delay in milliseconds before the dialog appears: a negative value skips creating the
		/// dialog and timer, and 0 shows it at once.
		/// </summary>
		private int _progressFormDelay = 1500;
        private bool _applyMessageFilter = true;
		private bool _showExceptionMessage = true;
		private ProgressBarStyle _progressStyle = ProgressBarStyle.Marquee;
        
        private RunTaskEventHandler _runTask;
        public event RunTaskEventHandler RunTask
        {
            add {_runTask += value;}
            remove {_runTask -= value;}
        }

        private TaskCompletedEventHandler _taskCompleted;
        public event TaskCompletedEventHandler TaskCompleted
        {
            add { _taskCompleted += value; }
            remove { _taskCompleted -= value; }
        }

		private System.Threading.Timer _timer;
		private Exception _exception;
		private object[] _args;

		public int ProgressFormDelay
		{
			set {_progressFormDelay = value;}
		}
        
		private bool _cancelled;
		private ProgressForm _progressForm;
		private string _progressCaption;
		private bool _enableCancel;
		private string _progressMessage;
		private Control _control;

		public string ProgressCaption
		{
			set {_progressCaption = value;}
		}
		public bool AllowCancel
		{
			set {_enableCancel = value;}
		}
        public bool ApplyMessageFilter
        {
            set { _applyMessageFilter = value; }
        }


		public string ProgressMessage
		{
			set 
			{
				// Before the dialog exists, the text is stored and later copied into the dialog by
				// Start; once it exists, the dialog is updated directly.
				if(_progressForm is ProgressForm) 
					_progressForm.ProgressMessage = value;
				else
					_progressMessage = value;
			}
		}
		public bool Cancelled
		{
			get
			{
				lock(_lock)
				{
					return _cancelled;
				}
			}
		}

		public bool ShowExceptionMessage
		{
			get {return _showExceptionMessage;}
			set {_showExceptionMessage = value;}
		}

        private delegate void DelegateProgress(int percentProgress, string message);
        private delegate void DelegateVoid();


        public void ReportProgress(int percentProgress, string message)
		{
			// Updates are dropped until the dialog has been created, for example during the delay,
			// and when the percentage is outside 0 to 100.
			if(_progressForm == null || !_progressForm.Created) return;
			if(percentProgress < 0 || percentProgress > 100) return;
			
			// BeginInvoke queues the update on the dialog's thread without blocking the worker
			// thread.
			_progressForm.BeginInvoke(new DelegateProgress(ReportProgressInvoked),
                new object[] {percentProgress, message});
		}

        private void ReportProgressInvoked(int percentProgress, string message)
        {
            _progressForm.ProgressValue = percentProgress;

            // An empty or null message keeps the current text, so a caller can update only the
            // percentage.
            if(!String.IsNullOrEmpty(message))
                _progressForm.ProgressMessage = message;
        }

        public ProgressBarStyle ProgressBarStyle
        {
            set { _progressStyle = value; }
        }

        public LibrarianBackgroundTask(Control parent)
		{
			_control = parent;
		}

		public void Start(params object[] args)
		{
			_args = args;
			_exception = null;
			_cancelled = false;

			if(_progressFormDelay >= 0)
			{
				this._progressForm = new ProgressForm();

				if(!String.IsNullOrEmpty(_progressCaption))
					this._progressForm.Text = _progressCaption;

				_progressForm.ProgressMessage = _progressMessage;
				_progressForm.ProgressBarStyle = _progressStyle;
				_progressForm.EnableCancel = _enableCancel;

				if(_enableCancel)
					_progressForm.Cancel += new EventHandler(_progressForm_Cancel);

				// One-shot timer: an infinite period stops it repeating, so the dialog is offered
				// once, after the delay in milliseconds.
				_timer = new System.Threading.Timer(new TimerCallback(OnTimer), null, _progressFormDelay, Timeout.Infinite);
			}

            if(_applyMessageFilter)
                AppMessageFilter.Enabled = true;

			Thread thread = new Thread(new ThreadStart(Run));
			thread.IsBackground = true;
			thread.Start();
		}

		private void _progressForm_Cancel(object sender, EventArgs e)
		{
			lock(_lock)
			{
				_cancelled = true;
			}
		}

		private void Run()
		{
			try
			{
				// Exceptions from the handler are stored so that CompleteTask can report them on
				// the UI thread.
				_runTask(this, _args);
			}
			catch(Exception ex)
			{
				_exception = ex;
			}
			finally
			{
				// Runs whether the handler succeeded or threw, so the dialog is always closed and
				// TaskCompleted is raised.
				_control.BeginInvoke(new DelegateVoid(CompleteTask));
			}
		}

		private void ShowProgressForm()
		{
            if(_applyMessageFilter)
                AppMessageFilter.Enabled = false;

            if(_progressForm != null)
                _progressForm.ShowDialog(_control);
		}

		private void CompleteTask()
		{
            if(_applyMessageFilter)
                AppMessageFilter.Enabled = false;

            // If the task finishes before the timer fires, the dialog is cleared here, so a later
            // ShowProgressForm finds null and shows nothing.
            if(_progressForm != null)
			{
				_progressForm.Close();
				_progressForm = null;
			}
			if(_timer != null)
				_timer.Dispose();
				
			if(_exception != null && _showExceptionMessage)
				Support.HandleException(_exception);

        	// Handlers receive the exception even when it was already shown, and null when the
        	// task succeeded.
        	if(_taskCompleted != null)
				_taskCompleted(this, _args, _exception);
		}

		private void OnTimer(object state)
		{
			try
			{
				// Invoke blocks this timer thread while the dialog is modal. Any exception from
				// marshalling or showing is discarded.
				_control.Invoke(new DelegateVoid(ShowProgressForm));			
			}
			catch
			{
			}
		}
	}
}
