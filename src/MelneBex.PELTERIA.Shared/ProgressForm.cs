/*
 * Shows a topmost progress window with no control box and an animated bar, on its own thread,
 * while other work runs. DisplayProgressForm stores the title and messages in static fields and
 * starts a background STA thread that builds the form and shows it modally. It then waits until
 * the static progressForm reference is set. CloseForm later runs Close on the form's own thread
 * and clears the shared statics. RunMethod instead calls a named public method of a target object
 * by reflection on a worker thread, shows the form on the calling thread, and rethrows the
 * method's exception once the form closes.
 */
namespace MelneBex.PELTERIA.Shared
{
	using System;
	using System.Diagnostics;
	using System.Drawing;
	using System.Reflection;
	using System.Threading;
	using System.Windows.Forms;

	public class ProgressForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lbNotification1;
		private System.Windows.Forms.Label lbNotification2;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Static settings that DisplayProgressForm writes and DisplayForm reads on the display
		/// thread, so each call overwrites them for the next form.
		/// </summary>
		private static string m_title;
		private static bool m_cancelBtVisible = false;
		private static LayoutType m_layoutType;
		private static string m_defaultMessage;
		private static string m_warningMessage = "";
		private string m_methodName;

		public bool m_displayModal = true;

		private TimelessProgressBar timelessProgressBar;

		/// <summary>
		/// The current form. Each constructor overwrites it, and CloseForm or DisplayForm's finally
		/// block sets it back to null.
		/// </summary>
		public static ProgressForm progressForm = null;
		private object m_target	= null;
		private object[] m_args = null; 
		/// <summary>
		/// Set by CallMethod on the worker thread and rethrown by RunMethod on the calling thread.
		/// </summary>
		private Exception m_error = null;

		/// <summary>
		/// DisplayForm sets this to true before showing the form, and both closing paths set it
		/// back to false.
		/// </summary>
		public static bool UpdateControls = false;

		private Thread executeMethodThread = null;
		private static Thread displayProgressFormThread = null;

		private ProgressForm()
		{
			InitializeComponent();
			progressForm = this;
		}

		private ProgressForm(string title, LayoutType layoutType, string defaultMessage, string warningMessage )
		{
			InitializeComponent();			
			progressForm = this;

			m_displayModal	= true;
			lbNotification1.Text = defaultMessage;
			
			m_warningMessage = warningMessage;

			this.Text = title;
		}
        protected void OnForm_Load(object sender, EventArgs e)
        {
        }
		public static void DisplayProgressForm ( string title, 
												 LayoutType layoutType, 
												 string defaultMessage, 
												 bool cancelBtVisible, 
												 string warningMessage )
		{
			m_title = title;
			m_layoutType = layoutType;
			m_cancelBtVisible = cancelBtVisible;
			m_defaultMessage = defaultMessage;
			m_warningMessage = warningMessage;

			DisplayProgressFormThread();

			// Polls every 5 ms until the display thread's constructor has published the form, so
			// callers can use progressForm as soon as this returns.
			while ( progressForm == null )
				Thread.Sleep(5);
		}
		
		protected override void Dispose( bool disposing ) 
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
				executeMethodThread = null;
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.lbNotification1 = new System.Windows.Forms.Label();
			this.lbNotification2 = new System.Windows.Forms.Label();
            this.timelessProgressBar = new TimelessProgressBar();
			this.SuspendLayout();
			this.lbNotification1.FlatStyle		= System.Windows.Forms.FlatStyle.System;
			this.lbNotification1.Font			= new System.Drawing.Font ( "Tahoma", 8.25f, System.Drawing.FontStyle.Regular,  System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)) );
			this.lbNotification1.Location		= new System.Drawing.Point ( 24, 48 );
			this.lbNotification1.Name			= "lbNotification1";
            this.lbNotification1.Size			= new System.Drawing.Size ( 280, 42 );
			this.lbNotification1.TabIndex		= 1;
			this.lbNotification2.FlatStyle		= System.Windows.Forms.FlatStyle.System;
			this.lbNotification2.Font			= new System.Drawing.Font ( "Tahoma", 8.25f, System.Drawing.FontStyle.Regular,  System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)) );
			this.lbNotification2.Location		= new System.Drawing.Point ( 24, 72 );
			this.lbNotification2.Name			= "lbNotification2";
			this.lbNotification2.Size			= new System.Drawing.Size ( 280, 18 );
			this.lbNotification2.TabIndex		= 3;
			this.timelessProgressBar.BorderStyle		= Border3DStyle.Adjust;
			this.timelessProgressBar.CycleSpeed			= 2000;
			this.timelessProgressBar.Font				= new System.Drawing.Font ( "Tahoma", 9.75f, System.Drawing.FontStyle.Regular,  System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)) );
			this.timelessProgressBar.ForeColor			= Color.SteelBlue;
			this.timelessProgressBar.Location			= new System.Drawing.Point ( 8, 16 );
			this.timelessProgressBar.Name				= "timelessProgressBar";
			this.timelessProgressBar.ShapeSize			= 7;
			this.timelessProgressBar.ShapeSpacing		= 20;
			this.timelessProgressBar.ShapeToDraw		= ElementStyle.Circle;
			this.timelessProgressBar.Size				= new System.Drawing.Size ( 320, 23 );
			this.timelessProgressBar.TabIndex			= 4;
			this.timelessProgressBar.Text				= "timelessProgressBar";
			this.ClientSize		= new System.Drawing.Size ( 330, 105 );
			this.ControlBox		= false;
            this.Controls.Add(this.timelessProgressBar);
            this.Controls.Add(this.lbNotification2);
            this.Controls.Add(this.lbNotification1);
			this.Font			= new System.Drawing.Font ( "Tahoma", 9.75f, System.Drawing.FontStyle.Regular,  System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)) );					
			this.Name			= "ProgressForm";
			this.StartPosition	= System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text			= "Progress Indicator";
			this.TopMost = true;

			this.ResumeLayout(false);
		}

		public void RunMethod ( object target, string methodName, object[] args )
		{
			m_target	  = target;
			m_methodName  = methodName;
			m_args		  = args;
			m_error		  = null;
        
			RunMethodThread();
			// DisplayForm returns only after the form closes, and the worker closes it when it
			// finishes, so m_error holds its final value here.
			if ( m_error != null )
				throw m_error;
		}

		private void RunMethodThread()
		{
			executeMethodThread				= new Thread ( new ThreadStart(this.ExecuteMethod) );
			executeMethodThread.Name		= "Execute target method";

			executeMethodThread.Start();
                
			// Keeps the calling thread inside the form's modal loop until the worker's CloseForm
			// closes the form.
			DisplayForm();			
		}

		private static void DisplayProgressFormThread()
		{
			displayProgressFormThread				= new Thread ( new ThreadStart(ProgressForm.DisplayForm) );
			displayProgressFormThread.IsBackground	= true;
			// WinForms windows need a single-threaded apartment. The background flag lets the
			// process exit without waiting for this thread.
			displayProgressFormThread.ApartmentState = ApartmentState.STA;
			displayProgressFormThread.Name			= "Display progress form";
                
			displayProgressFormThread.Start();
		}

		private static void DisplayForm()
		{
			try 
			{
				progressForm	= new ProgressForm ( m_title, m_layoutType, m_defaultMessage,  m_warningMessage );
				
				Cursor.Current	= Cursors.WaitCursor;

				UpdateControls = true;

				// The constructor has just set m_displayModal to true, so ShowDialog runs the
				// message loop here and returns only when the form closes.
				if ( progressForm.m_displayModal ) 
					progressForm.ShowDialog();
				else
					progressForm.Show();
			}
			catch ( ThreadInterruptedException te ) 
			{
				Debug.WriteLine ( "ProgressForm:DisplayForm: " + te.Message );
			}
			catch ( ThreadAbortException the ) 
			{
				Debug.WriteLine ( "ProgressForm:DisplayForm: " + the.Message );
				// ResetAbort stops ThreadAbortException from being raised again, so the finally
				// block runs and the method ends normally.
				Thread.ResetAbort();
			}
			catch ( Exception e ) 
			{
				Debug.WriteLine ( "ProgressForm:DisplayForm: " + e.Message );
			}
			finally 
			{
				if ( progressForm != null ) 
				{
					progressForm.Close();
					progressForm = null;

					UpdateControls = false;					
				}
			}
		}

		public static void CloseForm()
		{	
			if ( progressForm == null ) 
			{
				Cursor.Current = Cursors.Default;

				return;
			}

			try 
			{
				// Invoke needs a window handle, so this polls every 50 ms until the display thread
				// has created one.
				while ( !progressForm.IsHandleCreated )
				{
					Thread.Sleep( 50 );
				}
					
				// Close must run on the thread that owns the form, so the call is marshalled there
				// and waited on.
				progressForm.Invoke ( new System.Windows.Forms.MethodInvoker ( progressForm.Close) );					
			}
			catch ( Exception e ) 
			{
				Debug.WriteLine ( "CloseForm ProgressForm error: " + e.Message );
			}
			finally 
			{
				progressForm = null;

				displayProgressFormThread = null;

				UpdateControls = false;

				Cursor.Current = Cursors.Default;				
			}
		}

		private void ExecuteMethod()
		{
			try 
			{
				this.CallMethod();
			}
			catch ( ThreadInterruptedException )  
			{
				return;
			}
			finally
			{
				// Runs however the try block ends, so the form is closed and RunMethod's
				// DisplayForm can return.
				CloseForm();
			}
		}

		private void CallMethod()
		{
			try 			
			{				
			
				Type type		= m_target.GetType ( );
				// GetMethod with only a name finds public methods. If it finds none, the call is
				// skipped with a debug message and RunMethod sees no error.
				MethodInfo info = type.GetMethod ( m_methodName );

				if ( info != null )
					type.InvokeMember ( m_methodName, BindingFlags.InvokeMethod, null, m_target, m_args );
				else
					Debug.WriteLine ( "ProgressForm:ExecuteMethod: Invalid method name or access level (it has to be public)!" );
			}
			catch ( ThreadInterruptedException te ) 
			{
				// Rethrown so that ExecuteMethod ends the thread quietly instead of storing the
				// exception as an error.
				throw te;
			}
			catch ( Exception e ) 
			{
				Debug.WriteLine ( "ProgressForm:CallMethod: " + e.Message );
				// Any other failure is kept for RunMethod to rethrow. This includes the
				// TargetInvocationException that InvokeMember raises when the invoked method
				// throws.
				m_error = e;
			}			
		}

		public static void UpdateForm ( string[] args )
		{
			Debug.WriteLine ( "UpdateForm" );

			object[] arguments = new object[] { args };

			// Only waits, in 50 ms steps, until the current form has a handle. No control is
			// changed.
			while ( !progressForm.IsHandleCreated ) 
			{
				Thread.Sleep(50);
			}
		}
		
		///<summary>
		///Shows one or two sub-messages on the progress form.
		///</summary>
		public void UpdateProgressForm ( string[] args )
		{			
			// Writes to the static current form rather than to this instance, and returns if no
			// form is shown.
			if ( progressForm == null ) 
				return;

			// A null or empty array, or one with more than two entries, leaves both labels
			// unchanged. For example, {"Copying"} sets only the first label, while {"Copying", "3
			// of 10"} sets both.
			if ( args == null || args.Length == 0 ) 
			{
			}
			else 
			{
				if ( args.Length == 1 )				
				{
					progressForm.lbNotification1.Text = args[0];
				}

				if ( args.Length == 2 ) 
				{
					progressForm.lbNotification1.Text = args[0];                
					progressForm.lbNotification2.Text = args[1];
				}
			}
		}

		private void onCancelClick(object sender, EventArgs e)
		{
		}
	}
}
