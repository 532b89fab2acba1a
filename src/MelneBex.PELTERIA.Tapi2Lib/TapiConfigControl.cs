/*
 * A Windows Forms control that lets the user pick a TAPI voice line and a dialing location, and
 * opens the line's setup and location-properties dialogs. Assigning the Tapi property calls
 * LoadControl, which fills the line list (filtered by LineFilter when UseFilter is set), then the
 * location list, and enables or disables the buttons. The chosen line is kept as a device ID in
 * defaultLine. Setting DefaultLine reselects that line in the list, while a user choice updates
 * the field and raises LineChangeEvent. The button handlers find the enclosing form's handle to
 * parent the TAPI dialogs.
 */
namespace MelneBex.PELTERIA.Tapi2Lib
{
	using System;
	using System.Drawing;
	using System.Collections;
	using System.ComponentModel;
	using System.Windows.Forms;

	public class TapiConfigControl : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Read only by FillPhoneLines, and only when UseFilter is true.
		/// </summary>
		private string m_LineFilter;
		private System.Windows.Forms.Label modemLineLabel;
		private System.Windows.Forms.ComboBox phoneLines;
		private System.Windows.Forms.Button setup;
		private System.Windows.Forms.Label locationLabel;
		private System.Windows.Forms.ComboBox locations;
		private System.Windows.Forms.Button properties;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;


		
		private CTapi tapi = null;
		private bool useFilter = false;
		/// <summary>
		/// Holds a line DeviceID rather than a list index; -1 means no line chosen.
		/// </summary>
		private int defaultLine = -1;

		/// <summary>
		/// Both counts are set only when a fill finds items, so an empty result keeps the previous
		/// value.
		/// </summary>
		private int locationsCount = 0;
		private int linesCount = 0;

		public event EventHandler LineChangeEvent = null;



		
		public TapiConfigControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

		}

		public string LineFilter
		{
			get
			{
				return m_LineFilter;
			}
			set
			{
				m_LineFilter = value;
			}

		}

		
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.modemLineLabel = new System.Windows.Forms.Label();
			this.phoneLines = new System.Windows.Forms.ComboBox();
			this.setup = new System.Windows.Forms.Button();
			this.locationLabel = new System.Windows.Forms.Label();
			this.locations = new System.Windows.Forms.ComboBox();
			this.properties = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// modemLineLabel
			// 
			this.modemLineLabel.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.modemLineLabel.Location = new System.Drawing.Point(8, 8);
			this.modemLineLabel.Name = "modemLineLabel";
			this.modemLineLabel.Size = new System.Drawing.Size(124, 16);
			this.modemLineLabel.TabIndex = 0;
			this.modemLineLabel.Text = "Modem or lin&e";
			// 
			// phoneLines
			// 
			this.phoneLines.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.phoneLines.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.phoneLines.DropDownWidth = 224;
			this.phoneLines.Location = new System.Drawing.Point(8, 32);
			this.phoneLines.Name = "phoneLines";
			this.phoneLines.Size = new System.Drawing.Size(224, 21);
			this.phoneLines.TabIndex = 1;
			this.phoneLines.SelectionChangeCommitted += new System.EventHandler(this.phoneLines_SelectedIndexChanged);
			// 
			// setup
			// 
			this.setup.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.setup.Enabled = false;
			this.setup.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.setup.Location = new System.Drawing.Point(240, 32);
			this.setup.Name = "setup";
			this.setup.TabIndex = 2;
			this.setup.Text = "&Setup...";
			this.setup.Click += new System.EventHandler(this.setup_Click);
			// 
			// locationLabel
			// 
			this.locationLabel.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.locationLabel.Location = new System.Drawing.Point(8, 61);
			this.locationLabel.Name = "locationLabel";
			this.locationLabel.Size = new System.Drawing.Size(224, 19);
			this.locationLabel.TabIndex = 3;
			this.locationLabel.Text = "&Location:";
			// 
			// locations
			// 
			this.locations.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.locations.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.locations.Location = new System.Drawing.Point(8, 83);
			this.locations.Name = "locations";
			this.locations.Size = new System.Drawing.Size(224, 21);
			this.locations.TabIndex = 3;
			// 
			// properties
			// 
			this.properties.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.properties.Enabled = false;
			this.properties.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.properties.Location = new System.Drawing.Point(240, 83);
			this.properties.Name = "properties";
			this.properties.TabIndex = 4;
			this.properties.Text = "&Properties";
			this.properties.Click += new System.EventHandler(this.properties_Click);
			// 
			// TapiConfigControl
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.properties,
																		  this.locations,
																		  this.locationLabel,
																		  this.setup,
																		  this.phoneLines,
																		  this.modemLineLabel});
			this.Name = "TapiConfigControl";
			this.Size = new System.Drawing.Size(328, 112);
			this.ResumeLayout(false);

		}
		#endregion

		[Category("Behavior"), Description("Use the filter when retieving lines")]
		public bool UseFilter
		{
			get
			{
				return this.useFilter;
			}
			set
			{
				this.useFilter = value;
			}
		}

		[Category("Data"), Description("Default Line")]
		public int DefaultLine
		{
			get
			{
				return this.defaultLine;
			}
			set
			{
				// Reselecting happens only on a real change; if no listed line has this ID, the
				// current selection stays as it is.
				if( this.defaultLine != value )
				{
					this.defaultLine = value;
					SelectLine();
				}
			}
		}

		/// <summary>
		/// Reference to the TAPI object.  Assign the value to load the control with the
		/// information from the TAPI classes
		/// </summary>
		public CTapi Tapi
		{
			set
			{
				this.tapi = value;
				// UseFilter and LineFilter are read during this load, so set them before assigning
				// Tapi or call LoadControl again afterwards.
				this.LoadControl();
			}
		}

		public int LocationsCount
		{
			get
			{
				return this.locationsCount;
			}
		}

		public int LinesCount
		{
			get
			{
				return this.linesCount;
			}
		}

		public void LoadControl()
		{
			if( this.tapi != null )
			{
				// This runs before the lists are refilled, so it reflects the old selections;
				// FillLocations calls it again once a location is selected.
				SetButtonState();
				FillPhoneLines();
				FillLocations();
			}
		}



		#region Privates
		private void SelectLine()
		{
			CLine line = null;
			int i = 0;

			if( this.phoneLines.Items.Count > 0 ) 
			{
				IEnumerator myEnumerator = this.phoneLines.Items.GetEnumerator();
				if( myEnumerator.MoveNext() )
				{
					do 
					{
						line = (CLine)myEnumerator.Current;
						// The enumerator yields no position, so i counts items to turn the match
						// into a SelectedIndex.
						if( this.DefaultLine == line.DeviceID )
						{
							// found it!
							this.phoneLines.SelectedIndex = i;
							break;
						}
						i ++;

					} while( myEnumerator.MoveNext() );
				}
			
			}
		}


		private void FillPhoneLines()
		{
			CLine line;
			LineCollection Lines;
			int SelIndex = -1;
			int i = 0;

			if( this.UseFilter )
				Lines = this.tapi.GetVoiceLinesByFilter(LineFilter) ;
			else
				Lines = this.tapi.GetVoiceLines();

			// The list is cleared before the count check, so an empty result leaves the combo box
			// empty.
			this.phoneLines.Items.Clear();

			if( Lines.Count > 0)
			{
				if( Lines.Count > 0 ) 
				{
					this.linesCount = Lines.Count;
					IEnumerator myEnumerator = Lines.GetEnumerator();
					if( myEnumerator.MoveNext() )
					{
						this.phoneLines.Items.Clear();
						do 
						{
							line = (CLine)myEnumerator.Current;
							this.phoneLines.Items.Add( line );
							if( this.DefaultLine == line.DeviceID )
								SelIndex = i;
							i ++;
						} while( myEnumerator.MoveNext() );

						// if he didn't set the line, set it to the first line
						// and send an event
						if( SelIndex == -1 && Lines.Count > 0 )
						{
							// send an event that the selection has changed
							SelIndex = 0;
							// Falls back to the first line. Setting the property also runs
							// SelectLine, which selects the item already added. For example, with
							// lines whose DeviceIDs are 3 and 5 and DefaultLine -1, SelIndex
							// becomes 0, DefaultLine becomes 3, and the event is raised.
							this.DefaultLine = (int)(Lines.Item(SelIndex).DeviceID);
							this.OnLineChangeEvent( new EventArgs() );
						}

						// Select it first.  That's why I index it
						// against a separate item in the if statment below
						this.phoneLines.SelectedIndex = SelIndex;

						// at this point, we've set an invalid setting, so clear it
						// and send the user an event
						if( SelIndex == -1 && this.DefaultLine != -1 )
							this.OnLineChangeEvent( new EventArgs() );
					}
				}
			}
		}

		private void FillLocations()
		{
			CLocations myLocation = new CLocations( this.tapi );
			Location location;
			LocationCollection locColl = myLocation.LocationList;
			int SelIndex = -1;
			int i = 0;


			if( locColl.Count > 0)
			{
				this.locationsCount = locColl.Count;
				IEnumerator myEnumerator = locColl.GetEnumerator();
				if( myEnumerator.MoveNext() )
				{
					this.locations.Items.Clear();
					do 
					{
						location = (Location)myEnumerator.Current;
						Console.WriteLine( location.Name + ":" + location.PermanentID );
						this.locations.Items.Add( location );
						// The location whose PermanentID matches the current location is
						// preselected; with no match SelectedIndex stays -1, which disables
						// Properties.
						if( myLocation.CurrentLocation == location.PermanentID )
							SelIndex = i;
						i ++;
					} while( myEnumerator.MoveNext() );

					// Select it first.
					this.locations.SelectedIndex = SelIndex;
					this.SetButtonState();
				}
			}
		}

		private void SetButtonState()
		{	
		// Setup needs only a selected line, while Properties needs both a line and a location.
		if( this.locations.SelectedIndex > -1 &&
			this.phoneLines.SelectedIndex > -1 )
			{
				this.setup.Enabled = true;
				this.properties.Enabled = true;
			}
			else if( this.phoneLines.SelectedIndex > -1 )
			{
				this.properties.Enabled = false;
				this.setup.Enabled = true;
			}
			else
			{
				this.properties.Enabled = false;
				this.setup.Enabled = false;
			}
		}

		private void setup_Click(object sender, System.EventArgs e)
		{
			CLine line = this.phoneLines.SelectedItem as CLine;
			if( line != null )
			{
				// Handle gets the parent's handle 
				line.Configure( this.GetParentFormHandle() );
			}

		}

		private void properties_Click(object sender, System.EventArgs e)
		{
			CLine line = this.phoneLines.SelectedItem as CLine;
			if( line != null )
			{
				// Handle gets the parent's handle 
				if( line.ConfigureLocation( this.GetParentFormHandle() ) == CTapi.LineErrReturn.LINEERR_OK )
					this.FillLocations();
			}
		}

		/// <summary>
		/// Walks up the Parent chain to the nearest Form; the control must sit inside a Form, or p
		/// becomes null and the loop throws.
		/// </summary>
		private IntPtr GetParentFormHandle()
		{
			// handle really should be a IWin32Window
			// to get rid of upcasting warnings
			Control p = this.Parent;
			Form Handle = null;

			// cycle through the tree
			do 
			{
				Handle = p as Form;
				if( Handle == null )
					p = p.Parent;
			} while( Handle == null ) ;

			return Handle.Handle;
		}


		#endregion

		private void phoneLines_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			CLine line = this.phoneLines.SelectedItem as CLine;
			if( line != null )
			{
				// Writes the field rather than DefaultLine, so SelectLine does not run again for a
				// selection the user just made.
				this.defaultLine = (int)line.DeviceID;
				OnLineChangeEvent( new EventArgs() );
			}

			// Runs even when nothing is selected, so the buttons are disabled in that case.
			this.SetButtonState();
		}

		#region Event override

		public virtual void OnLineChangeEvent( EventArgs e )
		{
			// Raising the event with no subscribers would throw, hence the null check.
			if( this.LineChangeEvent != null )
				LineChangeEvent( this, e ); 
		}

		#endregion
	}
}
