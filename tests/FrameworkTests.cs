using System;
using System.Linq;
using System.Windows.Forms;
using torneTec.SystemDesk.Components;
using torneTec.SystemDesk.Core;
using torneTec.SystemDesk.Entities.Communication;
using torneTec.SystemDesk.Entities.EntityFoundation.Core;
using torneTec.SystemDesk.Entities.Topology.TreeNodes.Messages;
using Xunit;
using static torneTec.SystemDesk.Entities.Topology.Tests.Navigator;

namespace torneTec.SystemDesk.Entities.Topology.Tests
{
    /// <summary>
    /// The rules of the tree-node framework, driven through the topology's nodes.
    /// </summary>
    public class FrameworkTests
    {
        [Fact]
        public void Collections_BuildOnExpandAndKeepTheFilteredSourceOrder()
        {
            Model model = new Model();
            EcuInstanceValue third = model.Topology.AddNewEcu();
            model.Ecu1.AddNewConnector<CanCommunicationConnectorValue>().Channel = model.Channel;
            third.AddNewConnector<CanCommunicationConnectorValue>().Channel = model.Channel;
            TopologyValueTreeNode node = new Navigator().Root<TopologyValueTreeNode, TopologyValue>(model.Topology);
            EntityTreeNodeBase ecus = node.Nodes.Cast<EntityTreeNodeBase>().Single(n => n.Text == "ECU Instances");

            Assert.Empty(Texts(ecus));
            ecus.Expanded = true;
            Assert.Equal(new[] { model.Ecu1.Name, model.Ecu2.Name, third.Name }, Texts(ecus));
            EntityTreeNodeBase filtered = Child(Child(Child(node, "Clusters"), model.Cluster.Name), "ECU Instances");
            Assert.Equal(new[] { model.Ecu1.Name, third.Name }, Texts(filtered));

            model.Topology.Ecus.Move(2, 0);
            model.Topology.Ecus.Move(2, 1);
            Assert.Equal(new[] { third.Name, model.Ecu1.Name }, Texts(filtered));
            model.Topology.Ecus.Remove(third);
            model.Topology.Ecus[0] = new EcuInstanceValue { Name = "Fresh" };
            Assert.Equal(new[] { model.Ecu1.Name }, Texts(filtered));
            Assert.Equal(new[] { "Fresh", model.Ecu1.Name }, Texts(ecus));
        }

        [Fact]
        public void Folders_HandDropsAndPastesToTheirEntityNode()
        {
            Model model = new Model();
            CommunicationConnectorValue connector = model.Ecu1.AddNewConnector<CanCommunicationConnectorValue>();
            CommunicationConnectorValue other = model.Ecu2.AddNewConnector<CanCommunicationConnectorValue>();
            SignalPortValue signal = other.AddNewIncomingSignalPort();
            FramePortValue frame = other.AddNewOutgoingFramePort();
            Navigator navigator = new Navigator();
            CommunicationConnectorValueTreeNode node = navigator.Root<CommunicationConnectorValueTreeNode, CommunicationConnectorValue>(connector);
            EntityTreeNodeBase required = Child(node, "Required Ports");

            Assert.Equal(DragDropEffects.None, Drop(required, signal));
            Assert.Equal(DragDropEffects.Move, Drop(Child(required, "I-Signal Ports"), signal));
            Assert.Same(connector, signal.Owner);

            Assert.False(required.CanPaste);
            EntityTreeNodeBase otherNode = navigator.Root<CommunicationConnectorValueTreeNode, CommunicationConnectorValue>(other);
            Child(Child(Child(otherNode, "Provided Ports"), "I-Frame ports"), frame.Name).Copy();
            Assert.True(required.CanPaste);
            required.Paste();
            Assert.Equal(new[] { frame.Name }, Texts(Child(Child(node, "Provided Ports"), "I-Frame ports")));
        }

        [Fact]
        public void Clipboard_HoldsOneFormatPerTypeOrOneForAMultiSelection()
        {
            Model model = new Model();
            LinClusterValue lin = model.Topology.AddNewCluster<LinClusterValue>();
            TopologyValueTreeNode node = new Navigator().Root<TopologyValueTreeNode, TopologyValue>(model.Topology);
            EntityTreeNodeBase clusters = Child(node, "Clusters");

            Child(clusters, model.Cluster.Name).Copy();
            Assert.Equal(new[] { true, true, true, false }, new[] { typeof(CanClusterValue), typeof(CommunicationClusterValue), typeof(BaseElement), typeof(LinClusterValue) }.Select(InClipboard));
            node.Paste();
            EntityTreeNodeBase.CopyMultiSelection(new[] { Child(clusters, lin.Name), Child(clusters, model.Cluster.Name) });
            Assert.False(InClipboard(typeof(CommunicationClusterValue)));
            node.Paste();
            Assert.Equal(new[] { typeof(CanClusterValue), typeof(LinClusterValue), typeof(CanClusterValue), typeof(LinClusterValue), typeof(CanClusterValue) },
                         model.Topology.Clusters.Select(c => c.GetType()));
            Assert.Equal(5, Texts(clusters).Distinct().Count());
        }

        [Fact]
        public void CutThenPaste_DeletesAnOriginalOnlyOnceItIsPasted()
        {
            Model model = new Model();
            PhysicalChannelValue lin = model.Topology.AddNewCluster<LinClusterValue>().AddNewPhysicalChannel();
            PhysicalChannelValue can = model.Cluster.AddNewPhysicalChannel();
            CanClusterValue target = model.Topology.AddNewCluster<CanClusterValue>();
            TopologyValueTreeNode node = new Navigator().Root<TopologyValueTreeNode, TopologyValue>(model.Topology);
            EntityTreeNodeBase clusters = Child(node, "Clusters");
            EntityTreeNodeBase channels = Child(Child(clusters, model.Cluster.Name), "Channels");

            EntityTreeNodeBase.CutMultiSelection(new[] { Child(channels, can.Name), Child(Child(Child(clusters, lin.Owner.Name), "Channels"), lin.Name) });
            Assert.Single(Answer(DialogResult.OK, () => Child(clusters, target.Name).Paste()));
            Assert.True(can.IsDeleted);
            Assert.False(lin.IsDeleted);
            Assert.NotNull(lin.Owner);

            Child(channels, model.Channel.Name).Cut();
            Assert.Empty(Answer(DialogResult.OK, () => Child(clusters, lin.Owner.Name).Paste()));
            Assert.False(model.Channel.IsDeleted);
            Child(clusters, target.Name).Paste();
            Assert.True(model.Channel.IsDeleted);
            Assert.Empty(Texts(channels));
            Assert.Equal(2, target.PhysicalChannels.Count);
            Assert.False(Child(clusters, target.Name).CanPaste);
        }

        [Fact]
        public void Delete_RunsTheAttachedHandlersOrElseRemovesTheEntityWhenWriteable()
        {
            Model model = new Model();
            TopologyValueTreeNode node = new Navigator().Root<TopologyValueTreeNode, TopologyValue>(model.Topology);
            EntityTreeNodeBase ecus = Child(node, "ECU Instances");
            model.Ecu2.ReadOnly = true;

            Assert.False(Menu(Child(ecus, model.Ecu2.Name))["DeleteMenuItem"].Enabled);
            Child(ecus, model.Ecu2.Name).Delete();
            Click(Child(ecus, model.Ecu1.Name), "DeleteMenuItem");
            Assert.True(model.Ecu1.IsDeleted);
            Assert.False(model.Ecu2.IsDeleted);
            Assert.Equal(new[] { model.Ecu2.Name }, Texts(ecus));

            node.Delete();
            Assert.Null(model.System.HardwareTopology);
            Assert.False(model.Topology.IsDeleted);
        }

        [Fact]
        public void Rename_SetsTheNameUnlessBlockedOrReadOnly()
        {
            Model model = new Model();
            model.Ecu1.AddNewConnector<CanCommunicationConnectorValue>().Channel = model.Channel;
            TopologyValueTreeNode node = new Navigator().Root<TopologyValueTreeNode, TopologyValue>(model.Topology);
            EntityTreeNodeBase ecus = Child(node, "ECU Instances");
            EntityTreeNodeBase ecu = Child(ecus, model.Ecu1.Name);
            EntityTreeNodeBase reference = Child(Child(Child(Child(node, "Clusters"), model.Cluster.Name), "ECU Instances"), model.Ecu1.Name);

            Click(ecu, "RenameMenuItem");
            Assert.Same(ecu, node.TreeList.EditingNode);
            Assert.True(Rename(ecu, "Gateway"));
            Assert.Equal(new[] { "Gateway", "Gateway" }, new[] { model.Ecu1.Name, reference.Text });
            Assert.False(Rename(reference, "Blocked"));
            Assert.False(Rename(ecus, "Folder"));
            model.Ecu2.ReadOnly = true;
            Assert.False(Menu(Child(ecus, model.Ecu2.Name))["RenameMenuItem"].Enabled);
            Assert.False(Rename(Child(ecus, model.Ecu2.Name), "ReadOnly"));
            Assert.Equal(new[] { "Clusters", "ECU Instances" }, Texts(node));
            Assert.Equal(new[] { "Gateway", model.Ecu2.Name }, Texts(ecus));
        }

        [Fact]
        public void DragOver_CopiesWithCtrlElseMovesAsTheSourceAllows()
        {
            Model model = new Model();
            CommunicationClusterValue foreign = new Model().Cluster;
            TopologyValueTreeNode node = new Navigator().Root<TopologyValueTreeNode, TopologyValue>(model.Topology);

            Assert.Equal(DragDropEffects.Move, Effect(node, foreign, 0, DragDropEffects.All));
            Assert.Equal(DragDropEffects.Copy, Effect(node, foreign, 8, DragDropEffects.All));
            Assert.Equal(DragDropEffects.Move, Effect(node, foreign, 8, DragDropEffects.Move));
            Assert.Equal(DragDropEffects.None, Effect(node, foreign, 0, DragDropEffects.Copy));
            Assert.Equal(DragDropEffects.Copy, Effect(node, model.Cluster, 8, DragDropEffects.Copy));
            Assert.Equal(DragDropEffects.None, Effect(node, model.Cluster, 0, DragDropEffects.All));
        }

        [Fact]
        public void ContextMenu_KeepsOneItemPerKeyOrderedUnderItsDropDown()
        {
            Model model = new Model();
            TopologyValueTreeNode node = new Navigator().Root<TopologyValueTreeNode, TopologyValue>(model.Topology);
            EntityTreeNodeBase ecu = Child(Child(node, "ECU Instances"), model.Ecu1.Name);
            EntityTreeNodeBase connectors = Child(ecu, "Connectors");
            ContextMenuItems items = new ContextMenuItems(new ContextMenuStrip());

            ecu.OnModifyContextMenu(ecu, items, null);
            connectors.OnModifyContextMenu(connectors, items, null);
            ecu.OnModifyContextMenu(ecu, items, null);
            Assert.Equal(new[] { "AddMenuItem", "CutMenuItem", "CopyMenuItem", "PasteMenuItem", "DeleteMenuItem", "RenameMenuItem", "LocateMenuItem", "HelpMenuItem" },
                         items.Menu.Items.Cast<ToolStripItem>().Select(item => item.Name));
            Assert.Equal(new[] { "Controller", "CanController", "LinMasterController", "LinSlaveController", "FlexRayController", "Connector", "CanConnector", "LinConnector", "FlexRayConnector", "EcuConfiguration" },
                         items["AddMenuItem"].DropDownItems.Cast<ToolStripItem>().Select(item => item.Name.Substring(3, item.Name.Length - 11)));
            items["AddCanConnectorMenuItem"].PerformClick();
            Assert.Single(Texts(connectors));
        }

        [Fact]
        public void MessageBox_ShowsTheFormatsButtonsAndAnswersOkAsYes()
        {
            MessageForwarder.RemoveContext();
            RawMessage headline = MessageForwarder.SubmitAndReturnMessage(new LicenseNotAvailableErrorMessage("Paste", "AUTOSAR import"));
            RawMessage question = MessageForwarder.SubmitAndReturnMessage(new SoftwareComponentAlreadyMappedExplicitMessage("Swc", "Ecu1", "Ecu2"));
            Assert.Equal(2, MessageForwarder.Messages.Count);

            Assert.Equal("Yes OK / OK", Show(headline, DialogResult.OK));
            Assert.Equal("Yes OK Cancel / OK", Show(question, DialogResult.OK));
            question.DefaultButton = torneTec.Common.MessageHandler.DialogResultCode.No;
            Assert.Equal("Yes OK Cancel / Cancel", Show(question, DialogResult.OK));
            Assert.Equal("No OK Cancel / Cancel", Show(question, DialogResult.Cancel));
            MessageForwarder.RemoveContext();
            Assert.Empty(MessageForwarder.Messages);
        }

        private static bool InClipboard(Type type)
        {
            object format = typeof(EntityTreeNodeBase).GetMethods(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
                .Single(m => m.Name == "CreateClipboardId" && m.IsGenericMethod).MakeGenericMethod(type).Invoke(null, null);
            return Clipboard.ContainsData((string)format);
        }

        private static bool Rename(EntityTreeNodeBase node, string name)
        {
            EntityTreeNodeLabelEditEventArgs before = new EntityTreeNodeLabelEditEventArgs(null);
            node.BeforeLabelEdit(node, before);
            node.AfterLabelEdit(node, new EntityTreeNodeLabelEditEventArgs(name));
            return !before.Cancel && node.Text == name;
        }

        private static DragDropEffects Effect(EntityTreeNodeBase node, object entity, int keyState, DragDropEffects allowed)
        {
            DragEventArgs e = new DragEventArgs(new DataObject("CF_Entity", entity), keyState, 0, 0, allowed, DragDropEffects.None);
            node.DragOver(node, e);
            return e.Effect;
        }

        private static string Show(RawMessage message, DialogResult answer)
        {
            DialogResultCode result = DialogResultCode.No;
            string shown = null;
            Answer(answer, () => result = MessageForwarder.DisplayMessage(message),
                   form => shown = string.Join(" ", form.Controls.OfType<Button>().Select(b => b.Text)) + " / " + form.ActiveControl.Text);
            return result + " " + shown;
        }
    }
}
