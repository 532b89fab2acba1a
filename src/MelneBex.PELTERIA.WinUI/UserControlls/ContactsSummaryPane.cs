using System;
using System.Drawing;
using System.Windows.Forms;

namespace MelneBex.PELTERIA.WinUI.UserControlls
{
  /// <summary>
  /// A sync profile's contacts: the groups it syncs and the group of contacts created on the handheld.
  /// </summary>
  public class ContactsSummaryPane : UserControl
  {
    private Label lblGroups;
    private ListBox lbGroups;
    private Label lblNewContactsGroup;

    public ContactsSummaryPane()
    {
      this.SuspendLayout();
      this.lblGroups = AddLabel("lblGroups", "Groups to sync:", 0, 0, 140, 18);
      this.lbGroups = new ListBox();
      // The list starts at x = 140, beside the 140-wide title. 140 + 240 = 380 fits the 385-wide
      // pane.
      this.lbGroups.Location = new Point(140, 0);
      this.lbGroups.Name = "lbGroups";
      this.lbGroups.Size = new Size(240, 60);
      this.Controls.Add(this.lbGroups);
      // y = 66 puts this label just below the 60-high list.
      AddLabel("lblNewContacts", "New contacts go to:", 0, 66, 140, 18);
      this.lblNewContactsGroup = AddLabel("lblNewContactsGroup", "", 140, 66, 240, 18);
      this.Size = new Size(385, 96);
      this.Name = "ContactsSummaryPane";
      this.ResumeLayout(false);
    }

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
    /// Shows the names of the groups to sync and of the group for new contacts.
    /// </summary>
    public void SetControlsText(string[] groupNames, string groupForNewContacts)
    {
      // Cleared first, so repeated calls replace the names instead of appending. A null array
      // leaves the list empty.
      lbGroups.Items.Clear();
      if (groupNames != null)
        lbGroups.Items.AddRange(groupNames);
      lblNewContactsGroup.Text = groupForNewContacts;
    }
  }
}
