using System;
using System.Windows.Forms; 

using MelneBex.PELTERIA.ConfigurationManager;
using MelneBex.PELTERIA.DomainModel;


namespace MelneBex.PELTERIA.WinUI.Forms
{
	#region PELTERIATreeNode Class

    /// <summary>
    /// Represents tree nodes used to host database settings and their sync profiles.
    /// </summary>
    internal class PELTERIATreeNode : TreeNode, IHHCNode
	{

        /// <overloads>
	    /// Initializes a new instance of the <see cref="PELTERIATreeNode"/> class.
	    /// </overloads>
	    /// 
	    /// <summary>
		/// Initializes a new instance of the <see cref="PELTERIATreeNode"/> class.
		/// </summary>
        /// <param name="oNode">The node which builds the tree structure.</param>
		public PELTERIATreeNode(IHHCNode oNode): base() 
		{
            Tag = oNode; //on PELTERIA profile tab is used Tag to store the PELTERIA node object.
            Text = oNode.NodeText; //on PELTERIA profile tab is used Text to store the PELTERIA Text of the node.
            // Only database nodes get child nodes. Each profile child goes through this same
            // constructor, so it gains children only if it reports the database node type, and the
            // cast relies on that type check.
            if (oNode.NodeType == PELTERIANodeType.PELTERIADatabase) LoadProfileNodes((HHCDBSettings)Tag);
        }

        /// <summary>
	    /// Load profiles from PELTERIA database settings
	    /// </summary>
	    /// <param name="dbSettings">The database settings.</param>
	    private void LoadProfileNodes(HHCDBSettings dbSettings)
        {
            PELTERIATreeNode oNode;
            SyncProfile sProfile;

            // Children are added in the same order as the profiles list; an empty list leaves the
            // database node with no children.
            for (int x = 0; x < dbSettings.SyncProfilesList.Count; x++)
            {
                sProfile = dbSettings.SyncProfilesList[x];
                // This step is mandatory to make a copy of the PELTERIA DB Profile object. So this object can be modified and after that to be saved.
                oNode = new PELTERIATreeNode((SyncProfile)sProfile.Clone());
                Nodes.Add(oNode);
            }
        }

        /// <summary>
        /// Gets the name of the node.
        /// </summary>
        /// <value>The node name.</value>
        /// <returns>Returns a <see cref="String" /> value.</returns>
        public string NodeText
        {
            // This returns the tree label, not the hosted node's text, so editing the label
            // changes the reported name.
            get { return Text; }
        }

        /// <summary>
        /// Gets the node type.
        /// </summary>
        /// <value>The node type.</value>
        /// <returns>Returns a <see cref="PELTERIANodeType" /> object.</returns>
        public PELTERIANodeType NodeType
        {
            // The type is read from Tag on every call, so Tag must keep holding an IHHCNode or
            // this cast throws.
            get { return ((IHHCNode)Tag).NodeType; }
        }

    }

    #endregion
}
