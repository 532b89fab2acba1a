/*
 * Fills tree views with PELTERIAGroup hierarchies and finds or checks nodes in them. Each node's
 * Tag holds its group, and the search methods depend on that: they walk the tree depth-first and
 * compare tag names with the searched group's name. The plain TreeView overload adds only
 * top-level groups, while the TriStateTreeView overloads recurse through SubGroupList via
 * addSubGroups. findGroupNode also checks the whole subtree of a matching node that has children.
 */
using System;
using System.Windows.Forms;
using MelneBex.PELTERIA.DomainModel;

namespace MelneBex.ControlLib
{
    /// <summary>
    /// Helper class to load a treeview with groups
    /// </summary>
    public class GroupHelper
    {
        /// <summary>
        /// The private constructor blocks instances, so the class is used only through its static
        /// members.
        /// </summary>
        private GroupHelper()
        {
        }

        /// <summary>
        /// Adds one node per top-level group with its Tag set. Subgroups are not loaded.
        /// </summary>
        public static void loadTreeView(PELTERIAGroup[] parentGroups, TreeView tv)
        {
            // BeginUpdate and EndUpdate stop the tree from redrawing once for each added node.
            tv.BeginUpdate();
            TreeNode tn = null;
            for (int i = 0; i < parentGroups.Length; i++)
            {
                PELTERIAGroup g = (PELTERIAGroup)parentGroups.GetValue(i);
                tn = tv.Nodes.Add(g.Name);
                tn.Tag = g;
            }
            tv.EndUpdate();
        }

        /// <summary>
        /// Use this one.
        /// </summary>
        public static void loadTreeView(PELTERIAGroup[] parentGroups, TriStateTreeView tv)
        {
            // Each top-level group gets its full subtree, and addSubGroups sets the Tag.
            tv.BeginUpdate();
            TreeNode tn = null;
            for (int i = 0; i < parentGroups.Length; i++)
            {
                PELTERIAGroup g = (PELTERIAGroup)parentGroups.GetValue(i);
                tn = tv.Nodes.Add(g.Name);
                GroupHelper.addSubGroups(g, tn);
            }
            tv.EndUpdate();
        }

        /// <summary>
        /// Loads a single root with its subtree, then expands every node. A wait cursor shows while
        /// it runs.
        /// </summary>
        public static void loadTreeView(PELTERIAGroup parentGroup, TriStateTreeView tv)
        {
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            tv.BeginUpdate();
            TreeNode tn = tv.Nodes.Add(parentGroup.Name);
            GroupHelper.addSubGroups(parentGroup, tn);
            tv.EndUpdate();
            tv.ExpandAll();
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
        }

        /// <summary>
        /// Tags the node with its group, then adds and recurses into one child node per non-null
        /// entry in SubGroupList.
        /// </summary>
        private static void addSubGroups(PELTERIAGroup group, TreeNode tn)
        {
            tn.Tag = group;
            if (group != null)
            {
                if (group.SubGroupList != null)
                {
                    PELTERIAGroup g;
                    for (int i = 0; i < group.SubGroupList.Count; i++)
                    {
                        g = (PELTERIAGroup)group.SubGroupList[i];
                        if (g != null)
                        {
                            TreeNode tn1 = tn.Nodes.Add(g.Name);
                            PELTERIAGroup g1 = new PELTERIAGroup();
                            g1 = g;
                            GroupHelper.addSubGroups(g1, tn1);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Depth-first search by name. The first match in tree order wins, and null is returned
        /// when nothing matches. A node with a null Tag is never matched, but its children are
        /// still searched.
        /// </summary>
        public static TreeNode findGroupNode(PELTERIAGroup searchGroup, TreeNodeCollection nodesToSearch)
        {
            int nodeNum = 0;
            while (nodeNum < nodesToSearch.Count)
            {
                TreeNode node = nodesToSearch[nodeNum++];
                // LastNode is null only for a node with no children.
                if (node.LastNode == null)
                {
                    PELTERIAGroup tempGrp = (PELTERIAGroup)node.Tag;
                    if (tempGrp != null)
                    {
                        if (tempGrp.Name.Equals(searchGroup.Name))
                        {
                            return node;
                        }
                    }
                }
                else
                {
                    PELTERIAGroup tempGrp = (PELTERIAGroup)node.Tag;
                    if (tempGrp != null)
                    {
                        if (tempGrp.Name.Equals(searchGroup.Name))
                        {
                            // A matched parent has itself and all its descendants checked before
                            // it is returned; a matched leaf is returned unchanged.
                            checkAllChildNodes(node, true);
                            return node;
                        }
                    }

                    node = findGroupNode(searchGroup, node.Nodes);
                    if (node != null) return node;
                }
            }
            return null;
        }

        /// <summary>
        /// Same search as findGroupNode, but it changes no check states and returns null at once
        /// for a null group.
        /// </summary>
        public static TreeNode findSelectedGroupNode(PELTERIAGroup searchGroup, TreeNodeCollection nodesToSearch)
        {
            int nodeNum = 0;
            if (searchGroup != null)
            {
                while (nodeNum < nodesToSearch.Count)
                {
                    TreeNode node = nodesToSearch[nodeNum++];
                    if (node.LastNode == null)
                    {
                        PELTERIAGroup tempGrp = (PELTERIAGroup)node.Tag;
                        if (tempGrp != null)
                        {
                            if (tempGrp.Name.Equals(searchGroup.Name))
                            {
                                return node;
                            }
                        }
                    }
                    else
                    {
                        PELTERIAGroup tempGrp = (PELTERIAGroup)node.Tag;
                        if (tempGrp != null)
                        {
                            if (tempGrp.Name.Equals(searchGroup.Name))
                            {
                                return node;
                            }
                        }

                        node = findSelectedGroupNode(searchGroup, node.Nodes);
                        if (node != null) return node;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Sets Checked on the node and, recursively, on every descendant.
        /// </summary>
        public static void checkAllChildNodes(TreeNode treeNode, bool nodeChecked)
        {
            treeNode.Checked = nodeChecked;
            foreach (TreeNode tn in treeNode.Nodes)
            {
                tn.Checked = nodeChecked;

                if (tn.Nodes.Count > 0)
                {
                    // If the current node has child nodes, call the checkAllChildsNodes method recursively.
                    checkAllChildNodes(tn, nodeChecked);
                }
            }
        }
    }
}
