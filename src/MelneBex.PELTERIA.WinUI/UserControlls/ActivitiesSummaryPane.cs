/*
 * A fixed-layout pane that summarizes activity sync: the constructor builds labels and a list, and
 * the owner fills them through SetControlsText. Each row sits 22 pixels below the last, with a
 * 120-pixel title column and a 280-pixel value column.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MelneBex.PELTERIA.WinUI.UserControlls
{
  /// <summary>
  /// A sync profile's activities: whether they sync, which dates (scheduled for, starting, ending) and which types.
  /// </summary>
  public class ActivitiesSummaryPane : UserControl
  {
    private Label lblSync;
    private Label lblScheduledFor;
    private Label lblStarting;
    private Label lblEnding;
    private ListBox lbTypes;

    public ActivitiesSummaryPane()
    {
      this.SuspendLayout();
      // Only the value labels are kept in fields. The title labels are created once and never
      // changed afterwards.
      this.lblSync = AddLabel("lblSync", "", 0, 0, 400, 18);
      AddLabel("lblScheduledForTitle", "Scheduled for:", 0, 22, 120, 18);
      this.lblScheduledFor = AddLabel("lblScheduledFor", "", 120, 22, 280, 18);
      AddLabel("lblStartingTitle", "Starting:", 0, 44, 120, 18);
      this.lblStarting = AddLabel("lblStarting", "", 120, 44, 280, 18);
      AddLabel("lblEndingTitle", "Ending:", 0, 66, 120, 18);
      this.lblEnding = AddLabel("lblEnding", "", 120, 66, 280, 18);
      AddLabel("lblTypesTitle", "Activity types:", 0, 88, 120, 18);
      this.lbTypes = new ListBox();
      this.lbTypes.Location = new Point(120, 88);
      this.lbTypes.Name = "lbTypes";
      this.lbTypes.Size = new Size(280, 54);
      this.Controls.Add(this.lbTypes);
      this.Size = new Size(413, 144);
      this.Name = "ActivitiesSummaryPane";
      this.ResumeLayout(false);
    }

    /// <summary>
    /// Adds the label to this pane's Controls and returns it, so the caller can keep a reference to
    /// labels whose text changes later.
    /// </summary>
    private Label AddLabel(string name, string text, int x, int y, int width, int height)
    {
      Label label = new Label();
      label.FlatStyle = FlatStyle.System;
      label.Location = new Point(x, y);
      label.Name = name;
      label.Size = new Size(width, height);
      label.Text = text;
      this.Controls.Add(label);
      return label;
    }

    /// <summary>
    /// Shows whether activities sync and, when they do, their dates and types.
    /// </summary>
    public void SetControlsText(bool syncActivities, string scheduledFor, string starting, string ending, string[] activityTypes)
    {
      // When activities don't sync, the dates are blanked and the list is cleared. Otherwise text
      // from an earlier call would still show.
      lblSync.Text = syncActivities ? "Activities are synced." : "Activities are not synced.";
      lblScheduledFor.Text = syncActivities ? scheduledFor : "";
      lblStarting.Text = syncActivities ? starting : "";
      lblEnding.Text = syncActivities ? ending : "";
      lbTypes.Items.Clear();
      // A null activity type array leaves the list empty and does not throw.
      if (syncActivities && activityTypes != null)
        lbTypes.Items.AddRange(activityTypes);
    }
  }
}
