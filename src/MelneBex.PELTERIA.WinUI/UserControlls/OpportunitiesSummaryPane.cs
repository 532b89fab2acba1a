/*
 * A pane that summarizes opportunity sync: one label for whether opportunities sync, and two
 * side-by-side lists for statuses and processes. Both lists are filled by SetControlsText.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MelneBex.PELTERIA.WinUI.UserControlls
{
  /// <summary>
  /// A sync profile's opportunities: whether they sync, which statuses and which processes.
  /// </summary>
  public class OpportunitiesSummaryPane : UserControl
  {
    private Label lblSync;
    private ListBox lbStatuses;
    private ListBox lbProcesses;

    public OpportunitiesSummaryPane()
    {
      this.SuspendLayout();
      this.lblSync = AddLabel("lblSync", "", 0, 0, 400, 18);
      // The status column spans x 0 to 190 and the process column starts at x 200, leaving a
      // 10-pixel gap between the two lists.
      AddLabel("lblStatusesTitle", "Statuses:", 0, 22, 190, 18);
      AddLabel("lblProcessesTitle", "Processes:", 200, 22, 200, 18);
      this.lbStatuses = new ListBox();
      this.lbStatuses.Location = new Point(0, 42);
      this.lbStatuses.Name = "lbStatuses";
      this.lbStatuses.Size = new Size(190, 80);
      this.Controls.Add(this.lbStatuses);
      this.lbProcesses = new ListBox();
      this.lbProcesses.Location = new Point(200, 42);
      this.lbProcesses.Name = "lbProcesses";
      this.lbProcesses.Size = new Size(200, 80);
      this.Controls.Add(this.lbProcesses);
      this.Size = new Size(413, 124);
      this.Name = "OpportunitiesSummaryPane";
      this.ResumeLayout(false);
    }

    /// <summary>
    /// Adds the label to this pane's Controls and returns it; only lblSync keeps its reference.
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
    /// Shows whether opportunities sync and, when they do, their statuses and processes.
    /// </summary>
    public void SetControlsText(bool syncOpportunities, string[] statusNames, string[] processNames)
    {
      lblSync.Text = syncOpportunities ? "Opportunities are synced." : "Opportunities are not synced.";
      // Both lists are cleared before the early return, so turning sync off also removes the names
      // from an earlier call.
      lbStatuses.Items.Clear();
      lbProcesses.Items.Clear();
      if (!syncOpportunities) return;
      // Each array is checked for null separately, so one list can be filled while the other stays
      // empty.
      if (statusNames != null) lbStatuses.Items.AddRange(statusNames);
      if (processNames != null) lbProcesses.Items.AddRange(processNames);
    }
  }
}
