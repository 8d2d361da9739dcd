using System;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;

namespace torneTec.SystemDesk.Entities.EntityFoundation.Core
{
    /// <summary>
    /// The tree list of the navigator. It creates the nodes through the factories the tree nodes
    /// hand to AppendNode, synchronizes a node's children when it is expanded and answers the
    /// nodes' service requests from the services the caller gives it.
    /// </summary>
    public class EntityTreeList : TreeList
    {
        /// <summary>
        /// Constructs an EntityTreeList with the services of the host.
        /// </summary>
        public EntityTreeList(IServiceProvider services)
        {
            Services = services;
            AfterExpand += (sender, e) =>
                {
                    EntityTreeNodeBase node = e.Node as EntityTreeNodeBase;
                    if (node != null)
                    {
                        node.OnExpanded();
                    }
                };
        }

        /// <summary>
        /// Gets the services of the host.
        /// </summary>
        public IServiceProvider Services { get; private set; }

        /// <summary>
        /// Appends a node created by the factory under the parent node (a root node for null).
        /// </summary>
        /// <param name="nodeData">The column values of the new node.</param>
        /// <param name="parentNode">The parent node.</param>
        /// <param name="factory">Creates the node from its id and its owning node collection.</param>
        public T AppendNode<T>(object nodeData, TreeListNode parentNode, Func<int, TreeListNodes, T> factory)
            where T : TreeListNode
        {
            nodeFactory = (id, owner) => factory(id, owner);
            try
            {
                return (T)AppendNode(nodeData, parentNode);
            }
            finally
            {
                nodeFactory = null;
            }
        }

        protected override TreeListNode CreateNode(int nodeID, TreeListNodes owner, object tag)
        {
            if (nodeFactory == null)
            {
                return base.CreateNode(nodeID, owner, tag);
            }
            TreeListNode node = nodeFactory(nodeID, owner);
            node.Tag = tag;
            return node;
        }

        private Func<int, TreeListNodes, TreeListNode> nodeFactory;
    }
}
