using System;
using System.Collections;
using System.Windows.Forms;

namespace MelneBex.ControlLib
{
    /// <summary>
    /// State of a node of a TriStateTreeView: ticked, not ticked, or some of its sub-nodes ticked.
    /// </summary>
    public enum CheckState
    {
        Unchecked,
        Checked,
        Indeterminate
    }

    /// <summary>
    /// Tree view with check boxes where ticking a node ticks all its sub-nodes, and a node whose sub-nodes
    /// are partly ticked is Indeterminate. IsCheckedEventRaised is false while the view itself passes a
    /// change on to other nodes, so check handlers can tell the user's change from those.
    /// </summary>
    public class TriStateTreeView : TreeView
    {
        private Hashtable m_states = new Hashtable();
        private bool m_isCheckedEventRaised = true;

        public TriStateTreeView()
        {
            this.CheckBoxes = true;
        }

        public bool IsCheckedEventRaised
        {
            get { return m_isCheckedEventRaised; }
        }

        public CheckState GetChecked(TreeNode node)
        {
            object state = m_states[node];
            if (state != null) return (CheckState)state;
            return node.Checked ? CheckState.Checked : CheckState.Unchecked;
        }

        public void SetChecked(TreeNode node, CheckState state)
        {
            bool wasRaised = m_isCheckedEventRaised;
            m_isCheckedEventRaised = false;
            try
            {
                SetState(node, state);
                if (state != CheckState.Indeterminate)
                    SetSubNodes(node, state);
                UpdateParents(node.Parent);
            }
            finally
            {
                m_isCheckedEventRaised = wasRaised;
            }
        }

        protected override void OnAfterCheck(TreeViewEventArgs e)
        {
            if (m_isCheckedEventRaised)
            {
                // a change from outside the view: pass it on to the sub-nodes and parents
                SetChecked(e.Node, e.Node.Checked ? CheckState.Checked : CheckState.Unchecked);
            }
            base.OnAfterCheck(e);
        }

        private void SetState(TreeNode node, CheckState state)
        {
            m_states[node] = state;
            bool isChecked = state == CheckState.Checked;
            if (node.Checked != isChecked)
                node.Checked = isChecked;
        }

        private void SetSubNodes(TreeNode node, CheckState state)
        {
            foreach (TreeNode subNode in node.Nodes)
            {
                SetState(subNode, state);
                SetSubNodes(subNode, state);
            }
        }

        private void UpdateParents(TreeNode parent)
        {
            while (parent != null)
            {
                bool anyTicked = false;
                bool allTicked = true;
                foreach (TreeNode subNode in parent.Nodes)
                {
                    CheckState subState = GetChecked(subNode);
                    if (subState != CheckState.Unchecked) anyTicked = true;
                    if (subState != CheckState.Checked) allTicked = false;
                }
                SetState(parent, allTicked ? CheckState.Checked : (anyTicked ? CheckState.Indeterminate : CheckState.Unchecked));
                parent = parent.Parent;
            }
        }
    }
}
