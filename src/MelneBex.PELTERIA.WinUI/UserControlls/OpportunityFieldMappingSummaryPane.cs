using System;
using System.Drawing;
using System.Windows.Forms;

namespace MelneBex.PELTERIA.WinUI.UserControlls
{
  /// <summary>
  /// A sync profile's opportunity field mapping, as the summary text the profile editor makes of it.
  /// </summary>
  public class OpportunityFieldMappingSummaryPane : UserControl
  {
    /// <summary>
    /// Same layout as FieldMappingSummaryPane, but for the opportunity field mapping summary.
    /// </summary>
    private TextBox tbSummary;

    public OpportunityFieldMappingSummaryPane()
    {
      this.SuspendLayout();
      this.tbSummary = new TextBox();
      this.tbSummary.Dock = DockStyle.Fill;
      this.tbSummary.Multiline = true;
      this.tbSummary.Name = "tbSummary";
      this.tbSummary.ReadOnly = true;
      // The summary can be taller than the pane's 144 pixels, so it scrolls.
      this.tbSummary.ScrollBars = ScrollBars.Vertical;
      this.Controls.Add(this.tbSummary);
      this.Size = new Size(413, 144);
      this.Name = "OpportunityFieldMappingSummaryPane";
      this.ResumeLayout(false);
    }

    /// <summary>
    /// Shows the field mapping summary.
    /// </summary>
    public void SetControlsText(string fieldMappingData)
    {
      // Setting null shows an empty box.
      tbSummary.Text = fieldMappingData;
    }
  }
}
