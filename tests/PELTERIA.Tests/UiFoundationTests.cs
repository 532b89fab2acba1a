/*
 * Exercises the UI building blocks the console's forms rest on: commands that switch their buttons
 * and menu items, the base dialog's validate-then-save OK path, the user picker, the event
 * channel, the field validators and the three-state tree. Dialog tests show a real modal form and
 * let RunModal feed it one step per timer tick. Each step therefore runs on the form's own message
 * loop, after the previous step's effects have settled.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using MelneBex.CommandManagement;
using MelneBex.ControlLib;
using MelneBex.PELTERIA.DomainModel;
using MelneBex.PELTERIA.Shared.Publisher;
using MelneBex.PELTERIA.WinUI.BaseForms;
using MelneBex.PELTERIA.WinUI.Forms;
using Xunit;

namespace MelneBex.PELTERIA.Tests
{
    public class UiFoundationTests
    {
        // Shows the dialog modally and runs one step per timer tick (the application goes idle in between).
        static DialogResult RunModal(Form form, params Func<bool>[] steps)
        {
            // step is the index of the next step to try; ticks counts every tick so that a step
            // which never succeeds cannot hang the run.
            int step = 0, ticks = 0;
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // After 100 ticks, about five seconds at 50 ms, the timer stops and the form is
                // closed, so ShowDialog returns and the assertions report what was not reached.
                if (++ticks > 100) { timer.Stop(); form.Close(); return; }
                // A step returning false is retried on the next tick and only true moves on, so a
                // step can wait for a state such as OK becoming enabled.
                if (step < steps.Length && steps[step]()) step++;
            };
            // Starting on Shown means the first step runs only once the dialog is visible and its
            // message loop is pumping.
            form.Shown += (s, e) => timer.Start();
            // ShowDialog blocks until the form closes, and the ticks arrive on its loop; timer and
            // form are disposed whether it returns or throws.
            try { return form.ShowDialog(); } finally { timer.Dispose(); form.Dispose(); }
        }

        [Fact]
        public void CommandEnablesItsInstancesAndRunsOnClick()
        {
            int runs = 0;
            var button = new Button();
            var menuItem = new MenuItem();
            var cmd = new Command("Add", c => runs++, null);
            // One command drives both controls, and its Enabled setting is expected to reach each
            // of them.
            cmd.CommandInstances.Add(new object[] { button, menuItem });

            cmd.Enabled = false;
            Assert.False(button.Enabled);
            Assert.False(menuItem.Enabled);
            menuItem.PerformClick();
            Assert.Equal(0, runs);

            cmd.Enabled = true;
            Assert.True(button.Enabled && menuItem.Enabled);
            menuItem.PerformClick();
            Assert.Equal(1, runs);
        }

        class NameDialog : BaseDialogForm
        {
            public TextBox Name = new TextBox();
            public string Saved;
            public NameDialog() { Controls.Add(Name); }
            public Button OK { get { return btnOKNext; } }
            public string Error { get { return epDialogErrorProvider.GetError(Name); } }
            protected override bool ValidateFormData()
            {
                return FormValidator.FieldIsValid(epDialogErrorProvider, Name, "name?", FormValidator.HasTextValidator);
            }
            protected override void SaveFormData() { Saved = Name.Text; }
        }

        [Fact]
        public void DialogOkRefusesInvalidInputThenValidatesSavesAndCloses()
        {
            var form = new NameDialog();
            bool openAfterBadOK = false;
            string error = null;
            // Steps: OK starts disabled, the box gets only blanks, OK is clicked once the edit
            // enables it, then visibility and error are recorded and a valid name is submitted.
            var result = RunModal(form,
                () => !form.OK.Enabled,             // nothing edited yet: OK waits for a change
                () => { form.Name.Text = "  "; return true; },
                () => { if (!form.OK.Enabled) return false; form.OK.PerformClick(); return true; },
                () => { openAfterBadOK = form.Visible; error = form.Error; form.Name.Text = "Ann"; form.OK.PerformClick(); return true; });

            Assert.True(openAfterBadOK);
            // Blanks count as no text, so the first OK failed with the validator's message and
            // left the dialog open.
            Assert.Equal("name?", error);
            Assert.Equal(DialogResult.OK, result);
            Assert.Equal("Ann", form.Saved);
            Assert.Equal("", form.Error);
        }

        [Fact]
        public void SelectUserDialogReturnsTheUserAdded()
        {
            var ann = new PELTERIAUser { DBUserName = "Ann" };
            var form = new SelectUserForm(new[] { ann, new PELTERIAUser { DBUserName = "Bob" } });
            // Controls are looked up by their designer names; btnOKNext sits inside the pnlButtons
            // panel rather than directly on the form.
            var available = (ListBox)form.Controls["lbAvailableUsers"];
            var add = (Button)form.Controls["btnAdd"];
            var ok = (Button)form.Controls["pnlButtons"].Controls["btnOKNext"];
            // Add stays disabled until an available user is selected, and OK stays disabled until
            // a user has been added.
            var result = RunModal(form,
                () => !ok.Enabled && !add.Enabled,  // no user picked: neither Add nor OK
                () => { available.SelectedItem = ann; return true; },
                () => { if (!add.Enabled) return false; add.PerformClick(); return true; },
                () => { if (!ok.Enabled) return false; ok.PerformClick(); return true; });

            Assert.Equal(DialogResult.OK, result);
            Assert.Same(ann, form.SelectedUser);
        }

        class Listener : ISubscriber
        {
            public List<PublisherEvent> Got = new List<PublisherEvent>();
            public void EventRaise(PublisherEvent e) { Got.Add(e); }
        }

        [Fact]
        public void EventChannelDeliversToAttachedSubscribersOnly()
        {
            var channel = new EventChannel();
            var a = new Listener();
            var b = new Listener();
            channel.AttachSubscriber(a);
            channel.AttachSubscriber(b);
            var progress = new ProgressEvent(ProgressFormState.InProgress) { Data = "db", Name = "Logging on" };
            channel.PublishEvent(progress);
            // b is detached after the first publish, so b sees one event while a sees two.
            channel.DetachSubscriber(b);
            channel.PublishEvent(new LoginEvent());

            Assert.Equal(2, a.Got.Count);
            Assert.Same(progress, b.Got[0]);
            Assert.Single(b.Got);
            // After Dispose a further publish reaches no one, and a's count stays at 2.
            channel.Dispose();
            channel.PublishEvent(new LoginEvent());
            Assert.Equal(2, a.Got.Count);
        }

        [Fact]
        public void FormValidatorRules()
        {
            var errors = new ErrorProvider();
            var box = new TextBox { Text = "12a" };
            Assert.False(FormValidator.FieldIsValid(errors, box, "number", FormValidator.IsNumericValidator));
            Assert.Equal("number", errors.GetError(box));
            // Surrounding blanks are accepted: " 42 " passes where "12a" failed, and the error
            // text is cleared.
            box.Text = " 42 ";
            Assert.True(FormValidator.FieldIsValid(errors, box, "number", FormValidator.IsNumericValidator));
            Assert.Equal("", errors.GetError(box));

            // IsDataValid reads a stored verdict from Tag, and with Tag unset it reports false.
            Assert.False(FormValidator.IsDataValid(box));          // no verdict in Tag
            box.Tag = true;
            Assert.True(FormValidator.IsDataValid(box));

            var list = new CheckedListBox();
            list.Items.Add("Ann");
            Assert.False(FormValidator.HasCheckedItemsValidator(list));
            list.SetItemChecked(0, true);
            Assert.True(FormValidator.HasCheckedItemsValidator(list));
        }

        [Fact]
        public void TriStateTreeTicksSubGroupsAndMarksPartlyTickedParents()
        {
            var tree = new TriStateTreeView();
            var all = tree.Nodes.Add("All");
            var east = all.Nodes.Add("East");
            var west = all.Nodes.Add("West");
            var north = east.Nodes.Add("North");

            // Checking the root cascades down two levels, reaching West and also North under East.
            tree.SetChecked(all, MelneBex.ControlLib.CheckState.Checked);
            Assert.True(north.Checked && west.Checked);

            tree.SetChecked(west, MelneBex.ControlLib.CheckState.Unchecked);
            // With West off and East still on, the root reports Indeterminate, while East keeps
            // Checked because its only child is still checked.
            Assert.Equal(MelneBex.ControlLib.CheckState.Indeterminate, tree.GetChecked(all));
            Assert.Equal(MelneBex.ControlLib.CheckState.Checked, tree.GetChecked(east));
        }
    }
}
