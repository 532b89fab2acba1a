/*
 * A fixed-layout pane that summarizes notes and histories: the constructor builds the labels and
 * the history type list, and SetControlsText fills them. Rows start at 0, 22, 44 and 66 pixels,
 * with values at x 120.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MelneBex.PELTERIA.WinUI.UserControlls
{
  /// <summary>
  /// A sync profile's notes and histories: whether they sync, how many of the most recent, and which types.
  /// </summary>
  public class NHSummaryPane : UserControl
  {
    private Label lblSync;
    private Label lblNotes;
    private Label lblHistories;
    private ListBox lbTypes;

    public NHSummaryPane()
    {
      this.SuspendLayout();
      this.lblSync = AddLabel("lblSync", "", 0, 0, 400, 18);
      AddLabel("lblNotesTitle", "Notes:", 0, 22, 120, 18);
      // Notes and Histories take whatever text the caller passes; the pane does not format the
      // counts.
      this.lblNotes = AddLabel("lblNotes", "", 120, 22, 280, 18);
      AddLabel("lblHistoriesTitle", "Histories:", 0, 44, 120, 18);
      this.lblHistories = AddLabel("lblHistories", "", 120, 44, 280, 18);
      AddLabel("lblTypesTitle", "History types:", 0, 66, 120, 18);
      this.lbTypes = new ListBox();
      this.lbTypes.Location = new Point(120, 66);
      this.lbTypes.Name = "lbTypes";
      this.lbTypes.Size = new Size(280, 54);
      this.Controls.Add(this.lbTypes);
      this.Size = new Size(413, 124);
      this.Name = "NHSummaryPane";
      this.ResumeLayout(false);
    }

    /// <summary>
    /// Adds the label to this pane's Controls and returns it for the value labels that are kept in
    /// fields.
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
    /// Shows whether notes/histories sync and, when they do, how many and which history types.
    /// </summary>
    public void SetControlsText(bool syncNH, string notes, string histories, string[] nhTypes)
    {
      lblSync.Text = syncNH ? "Notes and histories are synced." : "Notes and histories are not synced.";
      // Blanking the values when nothing syncs clears text left by an earlier call.
      lblNotes.Text = syncNH ? notes : "";
      lblHistories.Text = syncNH ? histories : "";
      lbTypes.Items.Clear();
      // The list is always cleared first, and it is refilled only when syncing and the array isn't
      // null.
      if (syncNH && nhTypes != null)
        lbTypes.Items.AddRange(nhTypes);
    }
  }
}
