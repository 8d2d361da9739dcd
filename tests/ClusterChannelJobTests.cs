/*
 * xUnit tests for the cluster and physical channel tree nodes. Each test builds its own Model,
 * roots a fresh Navigator tree at a topology or channel node, and reaches nodes by their text. It
 * acts through menu keys, cut, copy and paste, drops, and move up and down. It checks both the
 * child texts and the model lists. Drop returns the drag effect, and a third argument of true asks
 * for a copy; Answer runs a block while answering any dialog it opens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using torneTec.SystemDesk.Entities.Communication;
using torneTec.SystemDesk.Entities.Communication.Presentation;
using torneTec.SystemDesk.Entities.EntityFoundation.Core;
using Xunit;
using static torneTec.SystemDesk.Entities.Topology.Tests.Navigator;

namespace torneTec.SystemDesk.Entities.Topology.Tests
{
    /// <summary>
    /// The jobs of the cluster node (C1 to C5) and of the physical channel node (P1 to P4).
    /// </summary>
    public class ClusterChannelJobTests
    {
        /// <summary>
        /// The folder texts of a CAN channel in display order. A LIN channel adds "Schedule Tables"
        /// after them, and a channel of a plain cluster lacks the first one (P1).
        /// </summary>
        private static readonly string[] CanFolders = { "I-Frame Triggerings", "I-PDU Triggerings", "I-SIGNAL-I-PDUs" };

        [Fact]
        public void C1_ShowsChannelsAndConnectedEcusDownToTheirTriggerings()
        {
            Model model = new Model();
            // The LIN master on the same ECU must not appear under the ECU node, which only lists
            // the CAN controller.
            CanCommunicationControllerValue controller = model.Ecu1.AddNewCommunicationController<CanCommunicationControllerValue>();
            model.Ecu1.AddNewCommunicationController<LinMasterValue>();
            CommunicationConnectorValue mine = Connect(model.Ecu1, model.Channel, controller);
            // Ecu2's connector has no channel, so Ecu2 is missing from the cluster's ECU folder,
            // and the F2 triggering that uses its port doesn't show under Ecu1.
            CommunicationConnectorValue unbound = model.Ecu2.AddNewConnector<CanCommunicationConnectorValue>();
            CommunicationValue com = model.System.NetworkCommunication;
            FrameTriggeringValue shown = model.Channel.AddNewFrameTriggering(Add(com.Frames, "F1"));
            shown.FramePorts.Add(new ObjectReference(mine.AddNewOutgoingFramePort()));
            model.Channel.AddNewFrameTriggering(Add(com.Frames, "F2")).FramePorts.Add(new ObjectReference(unbound.AddNewOutgoingFramePort()));
            model.Channel.AddNewIPduTriggering(Add(com.IPdus, "P1")).IPduPorts.Add(new ObjectReference(mine.AddNewIncomingIPduPort()));
            model.Channel.AddNewISignalTriggering(Add(com.ISignals, "S1")).SignalPorts.Add(new ObjectReference(mine.AddNewIncomingSignalPort()));

            EntityTreeNodeBase cluster = Child(Clusters(model), model.Cluster.Name);
            Assert.Equal(new[] { "Channels", "ECU Instances" }, Texts(cluster));
            Assert.Equal(new[] { model.Channel.Name }, Texts(Child(cluster, "Channels")));
            EntityTreeNodeBase ecu = Child(Child(cluster, "ECU Instances"), model.Ecu1.Name);
            // ecu.Parent is the ECU Instances folder; only Ecu1 is listed because only its
            // connector is bound to the channel.
            Assert.Equal(new[] { model.Ecu1.Name }, Texts(ecu.Parent));
            Assert.Equal(new[] { controller.Name }, Texts(ecu));
            EntityTreeNodeBase channel = Child(Child(ecu, controller.Name), model.Channel.Name);
            Assert.Equal(CanFolders, Texts(channel));
            // Under Ecu1's controller and channel, each folder lists only the triggerings with a
            // port on Ecu1's connector: F1, P1 and S1, never F2.
            Assert.Equal(new[] { "F1", "P1", "S1" }, CanFolders.SelectMany(folder => Texts(Child(channel, folder))));

            // A node given another entity shows only the folders of that entity.
            ((PhysicalChannelReferenceTreeNode)channel).Entity = new Model().Channel;
            Assert.Equal(CanFolders, Texts(channel));
            ((CommunicationClusterValueTreeNode)cluster).Entity = new Model().Cluster;
            Assert.Equal(new[] { "Channels", "ECU Instances" }, Texts(cluster));
        }

        [Fact]
        public void C2_AddsChannelsFromTheMenusButTheEcuFolderOffersNone()
        {
            Model model = new Model();
            EntityTreeNodeBase cluster = Child(Clusters(model), model.Cluster.Name);
            EntityTreeNodeBase channels = Child(cluster, "Channels");

            // The model starts with one channel, so the clicks on the cluster node and on its
            // folder give three, all of the CAN kind.
            Click(cluster, "AddChannelMenuItem");
            Click(channels, "AddChannelMenuItem");
            Assert.Equal(3, model.Cluster.PhysicalChannels.OfType<CanPhysicalChannelValue>().Count());
            Assert.Equal(model.Cluster.PhysicalChannels.Select(channel => channel.Name), Texts(channels));
            // The channel added last is the one put into label editing.
            Assert.Same(channels.Nodes[2], cluster.TreeList.EditingNode);
            // The ECU folder builds an empty menu.
            Assert.Equal(0, Menu(Child(cluster, "ECU Instances")).Menu.Items.Count);

            // When the cluster is read-only the item is still present but disabled.
            model.Cluster.ReadOnly = true;
            Assert.False(Menu(cluster)["AddChannelMenuItem"].Enabled);
        }

        [Fact]
        public void C3_PastesAndDropsOnlyChannelsOfTheClustersBusKindAndTopology()
        {
            Model model = new Model();
            CanClusterValue second = model.Topology.AddNewCluster<CanClusterValue>();
            LinClusterValue lin = model.Topology.AddNewCluster<LinClusterValue>();
            lin.AddNewPhysicalChannel();
            EntityTreeNodeBase clusters = Clusters(model);
            EntityTreeNodeBase first = Child(clusters, model.Cluster.Name);
            EntityTreeNodeBase target = Child(clusters, second.Name);

            // Both drops must be refused (a LIN channel, and a channel from another model's
            // topology), and the empty result shows the block raised nothing through Answer.
            Assert.Empty(Answer(DialogResult.OK, () =>
                {
                    Assert.Equal(DragDropEffects.None, Drop(target, lin.PhysicalChannels[0]));
                    Assert.Equal(DragDropEffects.None, Drop(target, new Model().Channel));
                }));
            // The first drop moves the channel. Dropping it again on the cluster that now owns it
            // is refused, while a copy is still allowed, so the second cluster holds two channels
            // and the first holds none.
            Assert.Equal(DragDropEffects.Move, Drop(target, model.Channel));
            Assert.Equal(DragDropEffects.None, Drop(target, model.Channel));
            Assert.Equal(DragDropEffects.Copy, Drop(target, model.Channel, true));
            Assert.Empty(model.Cluster.PhysicalChannels);

            // Cutting both channels of the second cluster and pasting them on the first cluster's
            // folder gives two; copying one and pasting it on the cluster node itself gives the
            // third.
            EntityTreeNodeBase.CutMultiSelection(Child(target, "Channels").Nodes.Cast<EntityTreeNodeBase>().ToList());
            Child(first, "Channels").Paste();
            Child(first, "Channels").Nodes.Cast<EntityTreeNodeBase>().First().Copy();
            first.Paste();
            Assert.Empty(second.PhysicalChannels);
            Assert.Equal(3, model.Cluster.PhysicalChannels.Count);
            // A cut channel pasted back keeps its name.
            string name = model.Cluster.PhysicalChannels[0].Name;
            Child(Child(first, "Channels"), name).Cut();
            first.Paste();
            Assert.Equal(name, model.Cluster.PhysicalChannels.Last().Name);

            // With only a LIN channel on the clipboard, the CAN cluster can't paste.
            Child(Child(clusters, lin.Name), "Channels").Nodes.Cast<EntityTreeNodeBase>().Single().Copy();
            Assert.False(first.CanPaste);

            // Of a mixed multi-selection only the channels of the cluster's bus kind are pasted.
            EntityTreeNodeBase.CopyMultiSelection(new[] { Child(Child(first, "Channels"), name), Child(Child(clusters, lin.Name), "Channels").Nodes.Cast<EntityTreeNodeBase>().Single() });
            // The CAN channel is pasted without any dialog and the LIN one is skipped, so the
            // count goes from 3 to 4.
            Assert.Empty(Answer(DialogResult.OK, () => first.Paste()));
            Assert.Equal(4, model.Cluster.PhysicalChannels.Count);
        }

        [Fact]
        public void C4_MovesChannelsUpAndDown()
        {
            Model model = new Model();
            PhysicalChannelValue second = model.Cluster.AddNewPhysicalChannel();
            PhysicalChannelValue third = model.Cluster.AddNewPhysicalChannel();
            EntityTreeNodeBase cluster = Child(Clusters(model), model.Cluster.Name);
            EntityTreeNodeBase channels = Child(cluster, "Channels");

            // The moves are made on the cluster node but name nodes two levels down. Starting from
            // [C, S, T] (model.Channel, second, third): up T gives [C, T, S]; down C gives [T, C,
            // S]. Moving T up at the top and S down at the bottom changes nothing.
            cluster.MoveUp(Child(channels, third.Name));
            cluster.MoveDown(Child(channels, model.Channel.Name));
            cluster.MoveUp(Child(channels, third.Name));
            cluster.MoveDown(Child(channels, second.Name));
            string[] expected = { third.Name, model.Channel.Name, second.Name };
            Assert.Equal(expected, model.Cluster.PhysicalChannels.Select(channel => channel.Name));
            Assert.Equal(expected, Texts(channels));
        }

        [Fact]
        public void C5_EcuFolderFollowsBoundConnectorsAndAddedOrRemovedChannels()
        {
            Model model = new Model();
            // The second cluster's channel already carries Ecu2's connector, so dropping that
            // channel later should bring Ecu2 along.
            PhysicalChannelValue moved = model.Topology.AddNewCluster<CanClusterValue>().AddNewPhysicalChannel();
            Connect(model.Ecu2, moved);
            CommunicationConnectorValue connector = model.Ecu1.AddNewConnector<CanCommunicationConnectorValue>();
            TopologyValueTreeNode topology = new Navigator().Root<TopologyValueTreeNode, TopologyValue>(model.Topology);
            // The result is discarded; only the walk down to Ecu1's Connectors folder is wanted
            // before the cluster's folders are read.
            Child(Child(Child(topology, "ECU Instances"), model.Ecu1.Name), "Connectors");
            EntityTreeNodeBase cluster = Child(Child(topology, "Clusters"), model.Cluster.Name);
            EntityTreeNodeBase ecus = Child(cluster, "ECU Instances");
            Assert.Empty(Texts(ecus));

            // Binding the connector to the cluster's channel must add Ecu1 to the folder of an
            // existing node, with no rebuild.
            connector.Channel = model.Channel;
            Assert.Equal(new[] { model.Ecu1.Name }, Texts(ecus));
            Drop(cluster, moved);
            Assert.Equal(new[] { model.Ecu1.Name, model.Ecu2.Name }, Texts(ecus));
            // Once the channel is gone, Ecu1's connector no longer reaches this cluster, while
            // Ecu2 stays through the channel that was dropped.
            model.Cluster.PhysicalChannels.Remove(model.Channel);
            Assert.Equal(new[] { model.Ecu2.Name }, Texts(ecus));
        }

        [Fact]
        public void P1_ShowsTheFoldersOfTheChannelsKind()
        {
            Model model = new Model();
            CommunicationValue com = model.System.NetworkCommunication;
            model.Channel.AddNewFrameTriggering(Add(com.Frames, "F1"));
            model.Channel.AddNewIPduTriggering(Add(com.IPdus, "P1"));
            model.Channel.AddNewISignalTriggering(Add(com.ISignals, "S1"));
            // Only a LIN cluster yields a LinPhysicalChannelValue; the cast fails otherwise.
            LinPhysicalChannelValue lin = (LinPhysicalChannelValue)model.Topology.AddNewCluster<LinClusterValue>().AddNewPhysicalChannel();
            LinScheduleTableValue table = lin.AddNewScheduleTable();
            PhysicalChannelValue plain = model.Topology.AddNewCluster<CommunicationClusterValue>().AddNewPhysicalChannel();

            EntityTreeNodeBase can = ChannelNode(model.Channel);
            Assert.Equal(CanFolders, Texts(can));
            Assert.Equal(new[] { "F1", "P1", "S1" }, CanFolders.SelectMany(folder => Texts(Child(can, folder))));
            EntityTreeNodeBase linNode = ChannelNode(lin);
            Assert.Equal(CanFolders.Concat(new[] { "Schedule Tables" }), Texts(linNode));
            Assert.Equal(new[] { table.Name }, Texts(Child(linNode, "Schedule Tables")));
            // A channel of a plain CommunicationClusterValue shows every folder except I-Frame
            // Triggerings.
            Assert.Equal(CanFolders.Skip(1), Texts(ChannelNode(plain)));

            ((PhysicalChannelValueTreeNode)linNode).Entity = model.Channel;
            Assert.Equal(CanFolders, Texts(linNode));
        }

        [Fact]
        public void P2_AddsTriggeringsThroughTheirSelectionDialogsAndScheduleTables()
        {
            Model model = new Model();
            CommunicationValue com = model.System.NetworkCommunication;
            FrameValue frame = Add(com.Frames, "L1");
            // Only L1 is marked as a LIN frame, so the LIN channel's frame dialog must list L1 and
            // not C1.
            frame.IsLinFrame = true;
            Add(com.Frames, "C1");
            IPduValue pdu = Add(com.IPdus, "P1");
            ISignalValue signal = Add(com.ISignals, "S1");
            LinPhysicalChannelValue lin = (LinPhysicalChannelValue)model.Topology.AddNewCluster<LinClusterValue>().AddNewPhysicalChannel();
            EntityTreeNodeBase node = ChannelNode(lin);

            // Each call returns what the opened dialog listed and picks the given element. The PDU
            // dialog is first cancelled, which adds nothing, and then confirmed from the folder
            // node, so exactly one P1 triggering exists.
            Assert.Equal(new object[] { frame }, Choose(() => Click(node, "AddFrameTriggering"), frame));
            Assert.Equal(new object[] { pdu }, Choose(() => Click(node, "AddPduTriggering"), pdu, DialogResult.Cancel));
            Assert.Equal(new object[] { pdu }, Choose(() => Click(Child(node, "I-PDU Triggerings"), "AddPduTriggering"), pdu));
            Assert.Equal(new object[] { signal }, Choose(() => Click(node, "AddSignalTriggering"), signal));
            // The schedule table is added from its folder's menu, and only once (checked by the
            // count of one below).
            Click(Child(node, "Schedule Tables"), "AddLinScheduleTable");

            Assert.Equal(new[] { "L1", "P1", "S1" }, CanFolders.SelectMany(folder => Texts(Child(node, folder))));
            Assert.Equal(new[] { "P1" }, lin.IPduTriggerings.Select(triggering => triggering.Name));
            Assert.Equal(Texts(Child(node, "Schedule Tables")), lin.ScheduleTables.Select(table => table.Name));
            Assert.Single(lin.ScheduleTables);
        }

        [Fact]
        public void P3_DropsLinkElementsAndConnectorsAndMoveOrCopyTriggerings()
        {
            Model model = new Model();
            CommunicationValue com = model.System.NetworkCommunication;
            PhysicalChannelValue other = model.Cluster.AddNewPhysicalChannel();
            FrameValue linFrame = Add(com.Frames, "L1");
            linFrame.IsLinFrame = true;
            CommunicationConnectorValue connector = model.Ecu1.AddNewConnector<CanCommunicationConnectorValue>();
            EntityTreeNodeBase node = ChannelNode(model.Channel);
            EntityTreeNodeBase target = ChannelNode(other);

            // A LIN frame and a LIN connector are refused on a CAN channel.
            Assert.Equal(DragDropEffects.None, Drop(node, linFrame));
            Assert.Equal(DragDropEffects.None, Drop(node, model.Ecu1.AddNewConnector<LinCommunicationConnectorValue>()));
            foreach (BaseElement element in new BaseElement[] { Add(com.Frames, "F1"), Add(com.IPdus, "P1"), Add(com.ISignals, "S1"), connector })
            {
                // A frame, an I-PDU and an I-signal each create a triggering in their folder, and
                // the CAN connector is bound to the channel; all four report Link.
                Assert.Equal(DragDropEffects.Link, Drop(node, element));
            }
            Assert.Equal(new[] { "F1", "P1", "S1" }, CanFolders.SelectMany(folder => Texts(Child(node, folder))));
            Assert.Same(model.Channel, connector.Channel);

            // The frame triggering moves, the I-PDU triggering is copied, and the signal
            // triggering is cut and pasted. Only P1 stays on the first channel, and the target
            // ends with all three.
            Assert.Equal(DragDropEffects.Move, Drop(target, model.Channel.FrameTriggerings[0]));
            Assert.Equal(DragDropEffects.Copy, Drop(target, model.Channel.IPduTriggerings[0], true));
            Child(Child(node, CanFolders[2]), "S1").Cut();
            Child(target, CanFolders[2]).Paste();
            Assert.Equal(new[] { "P1" }, CanFolders.SelectMany(folder => Texts(Child(node, folder))));
            Assert.Equal(new[] { "F1", "P1", "S1" }, CanFolders.SelectMany(folder => Texts(Child(target, folder))));
        }

        [Fact]
        public void P4_MovesTriggeringsUpAndDown()
        {
            Model model = new Model();
            CommunicationValue com = model.System.NetworkCommunication;
            foreach (string name in new[] { "F1", "F2", "F3" })
            {
                model.Channel.AddNewFrameTriggering(Add(com.Frames, name));
                model.Channel.AddNewISignalTriggering(Add(com.ISignals, name.Replace('F', 'S')));
            }
            EntityTreeNodeBase node = ChannelNode(model.Channel);
            EntityTreeNodeBase frames = Child(node, CanFolders[0]);
            EntityTreeNodeBase signals = Child(node, CanFolders[2]);

            // Frames start as [F1, F2, F3]: up F3 gives [F1, F3, F2], down F1 gives [F3, F1, F2],
            // and up F3 at the top changes nothing. Signals start as [S1, S2, S3]: down S1 gives
            // [S2, S1, S3], and down S3 at the bottom changes nothing.
            node.MoveUp(Child(frames, "F3"));
            node.MoveDown(Child(frames, "F1"));
            node.MoveUp(Child(frames, "F3"));
            node.MoveDown(Child(signals, "S1"));
            node.MoveDown(Child(signals, "S3"));
            Assert.Equal(new[] { "F3", "F1", "F2" }, Texts(frames));
            Assert.Equal(new[] { "S2", "S1", "S3" }, Texts(signals));
            Assert.Equal(new[] { "F3", "F1", "F2" }, model.Channel.FrameTriggerings.Select(triggering => triggering.Name));
        }

        /// <summary>
        /// Creates a named element, appends it to the model list and returns it, so the tests can
        /// refer to it by name.
        /// </summary>
        private static T Add<T>(IList<T> list, string name) where T : BaseElement, new()
        {
            T element = new T { Name = name };
            list.Add(element);
            return element;
        }

        /// <summary>
        /// The controller is optional; without one the connector is bound to the channel only.
        /// </summary>
        private static CommunicationConnectorValue Connect(EcuInstanceValue ecu, PhysicalChannelValue channel, CommunicationControllerValue controller = null)
        {
            CommunicationConnectorValue connector = ecu.AddNewConnector<CanCommunicationConnectorValue>();
            connector.CommunicationController = controller;
            connector.Channel = channel;
            return connector;
        }

        /// <summary>
        /// The Clusters folder of a new topology node; the ECU folders of its clusters take the
        /// topology's ECUs.
        /// </summary>
        private static EntityTreeNodeBase Clusters(Model model)
        {
            // A new Navigator is used on each call, so every call builds a separate tree over the
            // same model.
            return Child(new Navigator().Root<TopologyValueTreeNode, TopologyValue>(model.Topology), "Clusters");
        }

        private static EntityTreeNodeBase ChannelNode(PhysicalChannelValue channel)
        {
            // Roots a tree at the channel itself, with no topology or cluster node above it.
            return new Navigator().Root<PhysicalChannelValueTreeNode, PhysicalChannelValue>(channel);
        }

        /// <summary>
        /// Runs the action, choosing the element in the selection dialog it opens.
        /// </summary>
        /// <returns>The elements the dialog listed.</returns>
        private static object[] Choose(Action action, object chosen, DialogResult answer = DialogResult.OK)
        {
            // Stays null if the action opens no dialog, because the callback never runs. The
            // callback fills it and sets the choice on the form before Answer gives its result.
            object[] listed = null;
            Answer(answer, action, form =>
                {
                    ElementSelectionDialog dialog = (ElementSelectionDialog)form;
                    listed = dialog.Elements.Cast<object>().ToArray();
                    dialog.SelectedObject = chosen;
                });
            return listed;
        }
    }
}
