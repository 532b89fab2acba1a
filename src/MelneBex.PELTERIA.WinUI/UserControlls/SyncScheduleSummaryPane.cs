/*
 * Shows three fixed captions at x=0 and three value labels at x=140, in rows 24 pixels apart; the
 * owning code fills the values through SetControlsText, which shows the texts as given.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MelneBex.PELTERIA.WinUI.UserControlls
{
  /// <summary>
  /// Shows a sync schedule in three lines: how often it syncs on weekdays, weekday evenings and weekends.
  /// </summary>
  public class SyncScheduleSummaryPane : UserControl
  {
    private Label lblWeekday;
    private Label lblEvening;
    private Label lblWeekend;
    private Label lblWeekdayValue;
    private Label lblEveningValue;
    private Label lblWeekendValue;

    public SyncScheduleSummaryPane()
    {
      InitializeComponent();
    }

    private void InitializeComponent()
    {
      this.lblWeekday = new Label();
      this.lblEvening = new Label();
      this.lblWeekend = new Label();
      this.lblWeekdayValue = new Label();
      this.lblEveningValue = new Label();
      this.lblWeekendValue = new Label();
      this.SuspendLayout();
      InitLabel(lblWeekday, "lblWeekday", "Weekdays:", 0, 0);
      InitLabel(lblEvening, "lblEvening", "Weekday evenings:", 0, 24);
      InitLabel(lblWeekend, "lblWeekend", "Weekends:", 0, 48);
      InitLabel(lblWeekdayValue, "lblWeekdayValue", "", 140, 0);
      InitLabel(lblEveningValue, "lblEveningValue", "", 140, 24);
      InitLabel(lblWeekendValue, "lblWeekendValue", "", 140, 48);
      this.Name = "SyncScheduleSummaryPane";
      this.Size = new Size(480, 72);
      this.ResumeLayout(false);
    }

    private void InitLabel(Label label, string name, string text, int x, int y)
    {
      label.FlatStyle = FlatStyle.System;
      label.Location = new Point(x, y);
      label.Name = name;
      // Captions at x=0 get width 136, so they end before the value column at x=140; value labels
      // get 300 and end at x=440, inside the 480-wide control.
      label.Size = new Size(x == 0 ? 136 : 300, 20);
      label.Text = text;
      this.Controls.Add(label);
    }

    /// <summary>
    /// Shows the schedule's intervals, already as text.
    /// </summary>
    public void SetControlsText(string weekday, string evening, string weekend)
    {
      lblWeekdayValue.Text = weekday;
      lblEveningValue.Text = evening;
      lblWeekendValue.Text = weekend;
    }
  }
}
