/*
 * Collects one e-mail address in a dialog and checks it before the dialog accepts it.
 * ValidateFormData stores the result of GlobalUtils.IsEmailAddress in the text box's Tag, and
 * FormValidator.IsDataValid then reads that Tag, so the error provider shows or clears the message
 * beside the box.
 */
using System;
using System.Windows.Forms;

using MelneBex.PELTERIA.Shared;
using MelneBex.PELTERIA.WinUI.BaseForms;

namespace MelneBex.PELTERIA.WinUI.Forms
{
    /// <summary>
    /// Asks for one e-mail address (an alert recipient). After OK, EmailAddress holds it; OK refuses an address
    /// that is not valid.
    /// </summary>
    public class MUPAddEmailForm : BaseDialogForm
    {
        private Label lblEmailAddress;
        private TextBox tbEmailAddress;

        public MUPAddEmailForm()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.lblEmailAddress = new Label();
            this.tbEmailAddress = new TextBox();
            this.pnlButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlButtons
            // 
            this.pnlButtons.Size = new System.Drawing.Size(306, 40);
            // 
            // btnOKNext
            // 
            this.btnOKNext.Location = new System.Drawing.Point(136, 8);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(221, 8);
            // 
            // lblEmailAddress
            // 
            this.lblEmailAddress.FlatStyle = FlatStyle.System;
            this.lblEmailAddress.Location = new System.Drawing.Point(8, 12);
            this.lblEmailAddress.Name = "lblEmailAddress";
            this.lblEmailAddress.Size = new System.Drawing.Size(90, 20);
            this.lblEmailAddress.Text = "E-mail address:";
            // 
            // tbEmailAddress
            // 
            this.tbEmailAddress.Location = new System.Drawing.Point(100, 10);
            this.tbEmailAddress.Name = "tbEmailAddress";
            this.tbEmailAddress.Size = new System.Drawing.Size(190, 20);
            this.tbEmailAddress.TabIndex = 1;
            // 
            // MUPAddEmailForm
            // 
            this.ClientSize = new System.Drawing.Size(306, 82);
            this.Controls.Add(this.lblEmailAddress);
            this.Controls.Add(this.tbEmailAddress);
            this.Name = "MUPAddEmailForm";
            this.Text = "Add E-mail Address";
            this.Controls.SetChildIndex(this.pnlButtons, 0);
            this.pnlButtons.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// The address entered.
        /// </summary>
        public string EmailAddress
        {
            // Leading and trailing blanks are dropped, and validation checks this same trimmed
            // text.
            get { return tbEmailAddress.Text.Trim(); }
        }

        protected override void OnForm_Load(object sender, EventArgs e)
        {
            base.OnForm_Load(sender, e);
            SetFormTitle();
        }

        protected override bool ValidateFormData()
        {
            // The Tag must be written before the call below, because IsDataValid only reads it; a
            // Tag that is not a bool counts as invalid.
            tbEmailAddress.Tag = GlobalUtils.IsEmailAddress(EmailAddress);
            return FormValidator.FieldIsValid(epDialogErrorProvider, tbEmailAddress,
                WinUIUtils.getResourceString("msg.emailaddress.notvalid"), new FormValidator.ControlValidator(FormValidator.IsDataValid));
        }
    }
}
