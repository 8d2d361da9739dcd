/*
 * xUnit tests for the communication connector node and the New ECU Configuration dialog. The
 * connector tests root a Navigator tree at a connector and check several things: the incoming
 * ports go under Required Ports and the outgoing ones under Provided Ports, the node text follows
 * the controller and channel, and menu, paste, drop and move actions change the connector's six
 * port lists. The dialog test drives its radio buttons and combo box, and clicks Help while a
 * static help viewer is set. Counts and AddPorts list the port kinds in the same order, so their
 * positions line up.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using torneTec.SystemDesk.Components;
using torneTec.SystemDesk.Entities.Communication;
using torneTec.SystemDesk.Entities.EcuConfigurations;
using torneTec.SystemDesk.Entities.EntityFoundation.Core;
using Xunit;
using static torneTec.SystemDesk.Entities.Topology.Tests.Navigator;

namespace torneTec.SystemDesk.Entities.Topology.Tests
{
    /// <summary>
    /// The jobs of the connector node (N1 to N4) and of the New ECU Configuration dialog (D1).
    /// </summary>
    public class ConnectorDialogJobTests
    {
        /// <summary>
        /// Menu keys in the order Counts uses: incoming frame, I-PDU and signal first, then
        /// outgoing.
        /// </summary>
        private static readonly string[] AddPorts = { "AddInFramePort", "AddInPduPort", "AddInSignalPort", "AddOutFramePort", "AddOutPduPort", "AddOutSignalPort" };

        [Fact]
        public void N1_ShowsPortFoldersAndATextFollowingControllerAndChannel()
        {
            Model model = new Model();
            CanCommunicationControllerValue controller = model.Ecu1.AddNewCommunicationController<CanCommunicationControllerValue>();
            CommunicationConnectorValue connector = model.Ecu1.AddNewConnector<CanCommunicationConnectorValue>();
            connector.CommunicationController = controller;
            connector.Channel = model.Channel;
            // An incoming port is listed under Required Ports and an outgoing one under Provided
            // Ports.
            FramePortValue frame = connector.AddNewIncomingFramePort();
            SignalPortValue signal = connector.AddNewOutgoingSignalPort();
            CommunicationConnectorValueTreeNode node = new Navigator().Root<CommunicationConnectorValueTreeNode, CommunicationConnectorValue>(connector);

            Assert.Equal(new[] { "Required Ports", "Provided Ports" }, Texts(node));
            Assert.Equal(new[] { "I-Frame ports", "I-PDU ports", "I-Signal Ports" }, Texts(Child(node, "Provided Ports")));
            Assert.Equal(new[] { frame.Name }, Texts(Child(Child(node, "Required Ports"), "I-Frame ports")));
            Assert.Equal(new[] { signal.Name }, Texts(Child(Child(node, "Provided Ports"), "I-Signal Ports")));
            // The text is the connector, controller and channel names joined by " : ".
            Assert.Equal(connector.Name + " : " + controller.Name + " : " + model.Channel.Name, node.Text);

            // The text must follow the controller's rename and the new channel, and ignore a
            // rename of the channel no longer bound. Deleting the controller drops its part,
            // leaving "connector : channel".
            controller.Name = "Ctl";
            PhysicalChannelValue second = model.Cluster.AddNewPhysicalChannel();
            connector.Channel = second;
            model.Channel.Name = "Old";
            Assert.Equal(connector.Name + " : Ctl : " + second.Name, node.Text);
            controller.Delete();
            Assert.Equal(connector.Name + " : " + second.Name, node.Text);

            // While the label is being edited the node shows the bare connector name; the edited
            // text "Con" then renames the connector and the full text comes back.
            node.BeforeLabelEdit(node, new EntityTreeNodeLabelEditEventArgs(null));
            Assert.Equal(connector.Name, node.Text);
            node.AfterLabelEdit(node, new EntityTreeNodeLabelEditEventArgs("Con"));
            Assert.Equal("Con : " + second.Name, node.Text);

            // A channel replaced before the node lost its connector may still be renamed.
            connector.Channel = model.Cluster.AddNewPhysicalChannel();
            node.Entity = null;
            second.Name = "Gone";
        }

        [Fact]
        public void N2_AddsPortsFromTheNodeAndItsFoldersAsTheConnectorAllows()
        {
            CommunicationConnectorValue connector = new Model().Ecu1.AddNewConnector<CanCommunicationConnectorValue>();
            CommunicationConnectorValueTreeNode node = new Navigator().Root<CommunicationConnectorValueTreeNode, CommunicationConnectorValue>(connector);
            EntityTreeNodeBase required = Child(node, "Required Ports");
            EntityTreeNodeBase signals = Child(Child(node, "Provided Ports"), "I-Signal Ports");

            // The connector node offers all six port kinds, Required Ports offers the three
            // incoming ones, and a single port folder offers only its own kind.
            Assert.Equal(AddPorts, Offered(node));
            Assert.Equal(AddPorts.Take(3), Offered(required));
            Assert.Equal(new[] { "AddOutSignalPort" }, Offered(signals));
            Click(node, "AddInFramePort");
            Click(required, "AddInPduPort");
            Click(signals, "AddOutSignalPort");
            // Each click adds exactly one port, in the list its key names.
            Assert.Equal(new[] { 1, 1, 0, 0, 0, 1 }, Counts(connector));
            // The port just added is put into label editing.
            Assert.Equal(Texts(signals).Single(), ((EntityTreeNodeBase)node.TreeList.EditingNode).Text);

            connector.ReadOnly = true;
            // On a read-only connector the items are still built but disabled; the indexer must
            // find each key here or the Enabled read would fail.
            Assert.DoesNotContain(AddPorts.Take(3), key => Menu(required)[key].Enabled);
            Assert.False(Menu(signals)["AddOutSignalPort"].Enabled);
            Assert.DoesNotContain(AddPorts, key => Menu(node)[key].Enabled);
        }

        [Fact]
        public void N3_PastesAndDropsPortsByDirectionAndLinksChannelAndController()
        {
            Model model = new Model();
            CommunicationConnectorValue source = model.Ecu2.AddNewConnector<CanCommunicationConnectorValue>();
            FramePortValue frame = source.AddNewOutgoingFramePort();
            IPduPortValue pdu = source.AddNewIncomingIPduPort();
            SignalPortValue signal = source.AddNewIncomingSignalPort();
            CommunicationConnectorValue connector = model.Ecu1.AddNewConnector<CanCommunicationConnectorValue>();
            Navigator navigator = new Navigator();
            CommunicationConnectorValueTreeNode sourceNode = navigator.Root<CommunicationConnectorValueTreeNode, CommunicationConnectorValue>(source);
            CommunicationConnectorValueTreeNode node = navigator.Root<CommunicationConnectorValueTreeNode, CommunicationConnectorValue>(connector);

            // An outgoing frame port pasted on Required Ports still becomes an outgoing frame
            // port: the port's own direction decides, not the folder.
            Child(Child(Child(sourceNode, "Provided Ports"), "I-Frame ports"), frame.Name).Copy();
            Child(node, "Required Ports").Paste();
            EntityTreeNodeBase required = Child(sourceNode, "Required Ports");
            EntityTreeNodeBase.CopyMultiSelection(new[] { Child(Child(required, "I-PDU ports"), pdu.Name), Child(Child(required, "I-Signal Ports"), signal.Name) });
            node.Paste();
            // Counts: in I-PDU 1 and in signal 1 from the multi-selection pasted on the node, and
            // out frame 1.
            Assert.Equal(new[] { 0, 1, 1, 1, 0, 0 }, Counts(connector));
            // On a port folder the port lands by its direction too; a cut one pasted back keeps its name.
            IPduPortValue own = connector.IncomingIPduPorts.Single();
            string name = own.Name;
            Child(Child(Child(node, "Required Ports"), "I-PDU ports"), name).Cut();
            Child(Child(node, "Provided Ports"), "I-Frame ports").Paste();
            Assert.True(own.IsDeleted);
            Assert.Equal(name, connector.IncomingIPduPorts.Single().Name);

            // Dropping moves the signal port out of the source and refuses it when repeated; a
            // drop with the copy flag adds a second outgoing frame port and leaves the source's
            // port in place.
            Assert.Equal(DragDropEffects.Move, Drop(node, signal));
            Assert.Equal(DragDropEffects.None, Drop(node, signal));
            Assert.Equal(DragDropEffects.Copy, Drop(node, frame, true));
            Assert.Equal(new[] { 0, 1, 2, 2, 0, 0 }, Counts(connector));
            Assert.Equal(new[] { 0, 1, 0, 1, 0, 0 }, Counts(source));

            CommunicationControllerValue other = model.Ecu2.AddNewCommunicationController<CanCommunicationControllerValue>();
            CommunicationControllerValue controller = model.Ecu1.AddNewCommunicationController<CanCommunicationControllerValue>();
            // A controller of another ECU is refused. The connector's own ECU controller and the
            // channel are linked, and the text then shows both.
            Assert.Equal(DragDropEffects.None, Drop(node, other));
            Assert.Equal(DragDropEffects.Link, Drop(node, controller));
            Assert.Equal(DragDropEffects.Link, Drop(node, model.Channel));
            Assert.Equal(connector.Name + " : " + controller.Name + " : " + model.Channel.Name, node.Text);
        }

        [Fact]
        public void N4_MovesPortsUpAndDownWithinTheirFolder()
        {
            CommunicationConnectorValue connector = new Model().Ecu1.AddNewConnector<CanCommunicationConnectorValue>();
            FramePortValue first = connector.AddNewIncomingFramePort(), second = connector.AddNewIncomingFramePort();
            IPduPortValue third = connector.AddNewOutgoingIPduPort(), fourth = connector.AddNewOutgoingIPduPort();
            CommunicationConnectorValueTreeNode node = new Navigator().Root<CommunicationConnectorValueTreeNode, CommunicationConnectorValue>(connector);
            EntityTreeNodeBase frames = Child(Child(node, "Required Ports"), "I-Frame ports");
            EntityTreeNodeBase pdus = Child(Child(node, "Provided Ports"), "I-PDU ports");

            // Second moves up and then stays at the top; third moves down and then stays at the
            // bottom, so each pair ends up swapped.
            node.MoveUp(Child(frames, second.Name));
            node.MoveUp(Child(frames, second.Name));
            node.MoveDown(Child(pdus, third.Name));
            node.MoveDown(Child(pdus, third.Name));
            Assert.Equal(new[] { second, first }, connector.IncomingFramePorts);
            Assert.Equal(new[] { fourth, third }, connector.OutgoingIPduPorts);
            Assert.Equal(new[] { second.Name, first.Name }, Texts(frames));
            Assert.Equal(new[] { fourth.Name, third.Name }, Texts(pdus));
        }

        [Fact]
        public void D1_DialogFollowsTheChoiceAndShowsItsHelpTopic()
        {
            // The dialog reads only the name and description of each configuration.
            Host.DefaultConfiguration[] configurations = { new Host.DefaultConfiguration("Basic", "Basic modules"), new Host.DefaultConfiguration("Full", "All modules") };
            Host.HelpViewer viewer = new Host.HelpViewer();
            using (NewEcuConfigurationDialog dialog = new NewEcuConfigurationDialog(configurations))
            {
                RadioButton empty = Controls<RadioButton>(dialog).Single(r => r.Text.Contains("empty"));
                RadioButton predefined = Controls<RadioButton>(dialog).Single(r => r.Text.Contains("predefined"));
                ComboBox combo = Controls<ComboBox>(dialog).Single();
                TextBox description = Controls<TextBox>(dialog).Single();
                // The dialog opens with the empty choice selected and the combo and description
                // disabled, yet the description already shows the first entry's text.
                Assert.True(empty.Checked && !combo.Enabled && !description.Enabled);
                Assert.Null(dialog.SelectedConfiguration);
                Assert.Equal("Basic modules", description.Text);

                predefined.Checked = true;
                combo.SelectedIndex = 1;
                Assert.True(!empty.Checked && combo.Enabled && description.Enabled);
                Assert.Equal("All modules", description.Text);
                Assert.Same(configurations[1], dialog.SelectedConfiguration);

                // The viewer is static and shared, so it is set only around ShowDialog and cleared
                // in finally even if the assert fails.
                HelpManager.HelpViewer = viewer;
                try
                {
                    Button help = Controls<Button>(dialog).Single(b => b.Text == "Help");
                    // The callback clicks Help on the open dialog before Answer closes it with
                    // Cancel.
                    Answer(DialogResult.Cancel, () => Assert.Equal(DialogResult.Cancel, dialog.ShowDialog()), form => help.PerformClick());
                }
                finally
                {
                    HelpManager.HelpViewer = null;
                }
                empty.Checked = true;
                Assert.True(!predefined.Checked && !combo.Enabled);
                Assert.Null(dialog.SelectedConfiguration);
            }
            // The topic is checked after the dialog is disposed; the viewer keeps every topic it
            // was shown.
            Assert.Contains("101/1030/122", viewer.ShownTopics);

            using (NewEcuConfigurationDialog none = new NewEcuConfigurationDialog(new IEcuDefaultConfiguration[0]))
            {
                // With no configurations, choosing predefined still gives no selection.
                Controls<RadioButton>(none).Single(r => r.Text.Contains("predefined")).Checked = true;
                Assert.Null(none.SelectedConfiguration);
            }
        }

        private static IEnumerable<string> Offered(EntityTreeNodeBase node)
        {
            ContextMenuItems menu = Menu(node);
            // Keeps the keys the node added to its menu; the indexer yields null for keys it
            // lacks.
            return AddPorts.Where(key => menu[key] != null);
        }

        private static int[] Counts(CommunicationConnectorValue c)
        {
            return new[] { c.IncomingFramePorts.Count, c.IncomingIPduPorts.Count, c.IncomingSignalPorts.Count, c.OutgoingFramePorts.Count, c.OutgoingIPduPorts.Count, c.OutgoingSignalPorts.Count };
        }

        private static IEnumerable<T> Controls<T>(Control parent)
        {
            // Returns matching direct children first, then searches each child's subtree
            // recursively, so nested controls are found at any depth.
            return parent.Controls.OfType<T>().Concat(parent.Controls.Cast<Control>().SelectMany(Controls<T>));
        }
    }
}
