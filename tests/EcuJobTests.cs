/*
 * Tests the ECU instance tree node and the controller nodes beneath it. Each test builds its own
 * Model, roots an EcuInstanceValueTreeNode through a fresh Navigator, and drives menus, drops,
 * clipboard and move commands on it as the UI would. Each test then checks both the folders' texts
 * and the entity collections behind them, so the tree and the model must agree. The private
 * helpers add compositions and I-PDU groups to the model's system, index folder items, walk a
 * form's controls recursively, and record which message a drop raised.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using torneTec.SystemDesk.Components;
using torneTec.SystemDesk.Core;
using torneTec.SystemDesk.Entities.Communication;
using torneTec.SystemDesk.Entities.EntityFoundation.Core;
using torneTec.SystemDesk.Entities.SoftwareSystems.SoftwareComponent;
using torneTec.SystemDesk.Entities.Topology.TreeNodes.Messages;
using Xunit;
using static torneTec.SystemDesk.Entities.Topology.Tests.Navigator;

namespace torneTec.SystemDesk.Entities.Topology.Tests
{
    /// <summary>
    /// The jobs of the ECU instance node (E1 to E9) and of the controller node (R1).
    /// </summary>
    public class EcuJobTests
    {
        /// <summary>
        /// Expected folder texts, in the order the ECU node lists them. Child is given these
        /// strings to reach each folder, so they must match the node texts exactly.
        /// </summary>
        const string Controllers = "Connected communication controllers";
        const string Connectors = "Connectors";
        const string Mapped = "Mapped Software Components";
        const string Configs = "ECU Configuration Values";
        const string Groups = "I-PDU groups";
        /// <summary>
        /// Menu key for adding an ECU configuration. Both the ECU node and its configurations
        /// folder carry it.
        /// </summary>
        const string AddConfig = "AddEcuConfigurationMenuItem";

        /// <summary>
        /// Fills Ecu1 with two controllers, one wired connector, three mapped components, a
        /// configuration and a group. It then checks the five folders and what each one lists.
        /// </summary>
        [Fact]
        public void E1_ShowsFoldersLeavingOutCompositionsMappedWithTheirOwner()
        {
            Model m = new Model();
            CanCommunicationControllerValue can = m.Ecu1.AddNewCommunicationController<CanCommunicationControllerValue>();
            LinMasterValue lin = m.Ecu1.AddNewCommunicationController<LinMasterValue>();
            CanCommunicationConnectorValue connector = m.Ecu1.AddNewConnector<CanCommunicationConnectorValue>();
            connector.CommunicationController = can;
            connector.Channel = m.Channel;
            // Outer owns Atomic directly and Inner as a nested composition. All three are mapped
            // to Ecu1 next, so Inner's owner sits on the same ECU.
            CompositionValue outer = Composition(m, "Outer", "Atomic"), inner = new CompositionValue { Name = "Inner" };
            outer.CompositionValues.Add(inner);
            foreach (SoftwareComponentValue swc in new SoftwareComponentValue[] { outer, inner, outer.AtomicSoftwareComponentValues[0] })
            {
                m.Ecu1.AddMappedSoftwareComponentValue(swc);
            }
            string config = m.Ecu1.AddNewEcuConfiguration().Name;
            m.Ecu1.AddIPduGroup(Group(m, "Group"));

            EcuInstanceValueTreeNode node = Ecu(new Navigator(), m.Ecu1);
            Assert.Equal(new[] { Controllers, Connectors, Mapped, Configs, Groups }, Texts(node));
            Assert.Equal(new[] { can.Name, lin.Name }, Texts(Child(node, Controllers)));
            // A connector's text joins its own name, its controller's name and its channel's name
            // with " : ". For example, a connector C on controller K and channel P reads "C : K :
            // P".
            Assert.Equal(new[] { connector.Name + " : " + can.Name + " : " + m.Channel.Name }, Texts(Child(node, Connectors)));
            // Inner is mapped to the ECU of its owning composition: left out; an atomic one is not.
            Assert.Equal(new[] { "Outer", "Atomic" }, Texts(Child(node, Mapped)));
            Assert.Equal(new[] { config }, Texts(Child(node, Configs)));
            Assert.Equal(new[] { "Group" }, Texts(Child(node, Groups)));

            // Unmapping the owner shows the inner composition, which is still mapped.
            Click(Child(Child(node, Mapped), "Outer"), "DeleteMenuItem");
            Assert.Equal(new[] { "Inner", "Atomic" }, Texts(Child(node, Mapped)));

            // Ecu2 has nothing added, yet retargeting the node still yields all five folders.
            // Folders are shown even when they are empty.
            node.Entity = m.Ecu2;
            Assert.Equal(new[] { Controllers, Connectors, Mapped, Configs, Groups }, Texts(node));
        }

        /// <summary>
        /// Each add item creates exactly one element of the kind it names. The sequence of elements
        /// follows the click sequence.
        /// </summary>
        [Fact]
        public void E2_AddsControllersAndConnectorsFromTheMenus()
        {
            Model m = new Model();
            Navigator navigator = new Navigator();
            EcuInstanceValueTreeNode node = Ecu(navigator, m.Ecu1);
            // The first five keys add controllers and the last four add connectors. The generic
            // keys create the base types CommunicationControllerValue and
            // CommunicationConnectorValue.
            string[] keys = { "AddControllerMenuItem", "AddCanControllerMenuItem", "AddLinMasterControllerMenuItem", "AddLinSlaveControllerMenuItem", "AddFlexRayControllerMenuItem",
                              "AddConnectorMenuItem", "AddCanConnectorMenuItem", "AddLinConnectorMenuItem", "AddFlexRayConnectorMenuItem" };
            foreach (string key in keys)
            {
                Click(node, key);
            }
            // The folders offer the same add items, and an element added there is appended at the
            // end. This makes LinSlaveValue the sixth controller and CAN the fifth connector.
            Click(Child(node, Controllers), "AddLinSlaveControllerMenuItem");
            Click(Child(node, Connectors), "AddCanConnectorMenuItem");

            Assert.Equal(new[] { typeof(CommunicationControllerValue), typeof(CanCommunicationControllerValue), typeof(LinMasterValue), typeof(LinSlaveValue), typeof(FlexrayCommunicationControllerValue), typeof(LinSlaveValue) },
                         m.Ecu1.CommunicationControllers.Select(c => c.GetType()));
            Assert.Equal(new[] { typeof(CommunicationConnectorValue), typeof(CanCommunicationConnectorValue), typeof(LinCommunicationConnectorValue), typeof(FlexrayCommunicationConnectorValue), typeof(CanCommunicationConnectorValue) },
                         m.Ecu1.Connectors.Select(c => c.GetType()));
            Assert.Equal(m.Ecu1.Connectors.Select(c => c.Name), Texts(Child(node, Connectors)));
            // The controllers folder has no connector items: Menu yields null for a key it lacks.
            Assert.Null(Menu(Child(node, Controllers))["AddConnectorMenuItem"]);

            // On a read-only ECU all nine items are still present, but each one is disabled. The
            // key is passed as the assertion message so a failure names the item.
            m.Ecu2.ReadOnly = true;
            ContextMenuItems items = Menu(Ecu(navigator, m.Ecu2));
            Assert.All(keys, key => Assert.False(items[key].Enabled, key));
        }

        [Fact]
        public void E3_AddsEcuConfigurationsAskingForAPredefinedOneWhenOffered()
        {
            Model m = new Model();
            Navigator navigator = new Navigator();
            EcuInstanceValueTreeNode node = Ecu(navigator, m.Ecu1);
            // With the navigator's default services, the click adds a configuration without
            // showing any dialog, so Answer returns an empty result. This configuration has no
            // DefaultConfigurationName.
            Assert.Empty(Answer(DialogResult.OK, () => Click(node, AddConfig)));

            // The existing registration is removed before the new manager is added in its place.
            // The new manager offers two predefined configurations, Gateway and Body.
            navigator.Services.RemoveService(typeof(IBswPluginManager));
            navigator.Services.AddService(typeof(IBswPluginManager), new Host.BswPluginManager(
                new Host.DefaultConfiguration("Gateway", "A gateway"), new Host.DefaultConfiguration("Body", "A body controller")));
            // With predefined configurations on offer, the click opens the "New ECU Configuration"
            // form. Cancelling it adds nothing.
            Assert.Equal(new[] { "New ECU Configuration" }, Answer(DialogResult.Cancel, () => Click(Child(node, Configs), AddConfig)));
            // Selects the predefined option and combo index 1. From the offered Gateway and Body,
            // that picks Body.
            System.Action<Form> predefined = form =>
                {
                    All(form).OfType<RadioButton>().Single(r => r.Name == "radioButtonPredefinedConfig").Checked = true;
                    All(form).OfType<ComboBox>().Single().SelectedIndex = 1;
                };
            Answer(DialogResult.OK, () => Click(node, AddConfig), predefined);
            // Even when the dialog is answered with OK, a read-only ECU gets no configuration.
            m.Ecu2.ReadOnly = true;
            Answer(DialogResult.OK, () => Click(Ecu(navigator, m.Ecu2), AddConfig), predefined);
            Assert.Empty(m.Ecu2.EcuConfigurations);

            // One entry per successful add, in order: the dialog-free add first (null), then the
            // predefined Body. The cancelled add contributes nothing.
            Assert.Equal(new[] { null, "Body" }, m.Ecu1.EcuConfigurations.Select(c => c.DefaultConfigurationName));
            // Every configuration's working directory is "work" combined with its own name. A
            // configuration named X, for example, works in Path.Combine("work", "X").
            Assert.All(m.Ecu1.EcuConfigurations, c => Assert.Equal(Path.Combine("work", c.Name), c.IdeProjectConfigData.WorkingDirectory));
            Assert.Equal(m.Ecu1.EcuConfigurations.Select(c => c.Name), Texts(Child(node, Configs)));
        }

        [Fact]
        public void E4_DroppedChannelsGetAConnectorOfTheirBusKind()
        {
            Model m = new Model();
            PhysicalChannelValue lin = m.Topology.AddNewCluster<LinClusterValue>().AddNewPhysicalChannel();
            PhysicalChannelValue foreign = new TopologyValue().AddNewCluster<CanClusterValue>().AddNewPhysicalChannel();
            EcuInstanceValueTreeNode node = Ecu(new Navigator(), m.Ecu1);

            // A channel from another topology is refused.
            Assert.Equal(DragDropEffects.None, Drop(node, foreign));
            // The Connectors folder does not take channels; only the ECU node does.
            Assert.Equal(DragDropEffects.None, Drop(Child(node, Connectors), m.Channel));
            Assert.Equal(DragDropEffects.Link, Drop(node, m.Channel));
            Assert.Equal(DragDropEffects.Link, Drop(node, lin));

            // Each accepted channel yields one connector of its bus kind, in drop order: CAN for
            // the model's channel, then LIN. The connector is also bound to the dropped channel.
            Assert.Equal(new[] { typeof(CanCommunicationConnectorValue), typeof(LinCommunicationConnectorValue) }, m.Ecu1.Connectors.Select(c => c.GetType()));
            Assert.Equal(new[] { m.Channel, lin }, m.Ecu1.Connectors.Select(c => c.Channel));
        }

        [Fact]
        public void E5_MapsDroppedComponentsAskingBeforeRemappingAndRefusingImplicitOnes()
        {
            Model m = new Model();
            CompositionValue outer = Composition(m, "Outer", "Atomic"), inner = new CompositionValue { Name = "Inner" };
            outer.CompositionValues.Add(inner);
            // Nesting is Outer, then Inner, then Nested. Atomic sits directly in Outer.
            inner.AtomicSoftwareComponentValues.Add(new AtomicSoftwareComponentValue { Name = "Nested" });
            SoftwareComponentValue atomic = outer.AtomicSoftwareComponentValues[0], nested = inner.AtomicSoftwareComponentValues[0];
            Navigator navigator = new Navigator();
            EcuInstanceValueTreeNode ecu1 = Ecu(navigator, m.Ecu1), ecu2 = Ecu(navigator, m.Ecu2);

            // Atomic becomes explicitly mapped to Ecu1. Inner is then mapped through the Mapped
            // folder.
            Assert.Equal(DragDropEffects.Link, Drop(ecu1, atomic));
            Assert.Equal(DragDropEffects.Link, Drop(Child(ecu1, Mapped), inner));
            // Dropping an already mapped component on the same ECU is refused with no question
            // asked.
            Assert.Equal(DragDropEffects.None, Drop(ecu1, atomic));
            // Dropping onto another ECU asks before remapping. Cancel keeps the mapping on Ecu1,
            // and the OK drop after it moves Atomic to Ecu2.
            Assert.Equal(nameof(SoftwareComponentAlreadyMappedExplicitMessage), Shown(DialogResult.Cancel, ecu2, atomic));
            Assert.Same(m.Ecu1, atomic.Ecu);
            Assert.Equal(nameof(SoftwareComponentAlreadyMappedExplicitMessage), Shown(DialogResult.OK, ecu2, atomic));
            // Nested is mapped only through Inner. The implicit-mapping message is shown, but even
            // after OK the drop maps nothing, so nested.Ecu stays null.
            Assert.Equal(nameof(SoftwareComponentAlreadyMappedImplicitMessage), Shown(DialogResult.OK, ecu2, nested));
            // Outer holds Inner, which is explicitly mapped. The message is shown and Outer stays
            // unmapped even after OK.
            Assert.Equal(nameof(ExplicitInnerMappingExistsMessage), Shown(DialogResult.OK, ecu2, outer));

            Assert.Equal(new[] { "Inner" }, Texts(Child(ecu1, Mapped)));
            Assert.Equal(new[] { "Atomic" }, Texts(Child(ecu2, Mapped)));
            Assert.Null(outer.Ecu);
            Assert.Null(nested.Ecu);
        }

        [Fact]
        public void E6_MovesAndCopiesControllersAndConnectorsBetweenEcus()
        {
            Model m = new Model();
            CanCommunicationControllerValue controller = m.Ecu1.AddNewCommunicationController<CanCommunicationControllerValue>();
            CanCommunicationConnectorValue moved = m.Ecu1.AddNewConnector<CanCommunicationConnectorValue>(), kept = m.Ecu1.AddNewConnector<CanCommunicationConnectorValue>();
            Navigator navigator = new Navigator();
            EcuInstanceValueTreeNode ecu1 = Ecu(navigator, m.Ecu1), ecu2 = Ecu(navigator, m.Ecu2);

            // A connector dropped on its own ECU is refused. Dropped on another ECU, it moves as
            // the same object.
            Assert.Equal(DragDropEffects.None, Drop(ecu1, moved));
            Assert.Equal(DragDropEffects.Move, Drop(ecu2, moved));
            // Passing true to Drop yields a Copy into Ecu2's controllers. The copy keeps
            // controller.Name because Ecu2 has no clash.
            Assert.Equal(DragDropEffects.Copy, Drop(Child(ecu2, Controllers), controller, true));
            // The controller and the connector go to the clipboard together. One paste on the
            // Connectors folder then adds both kinds. The controller clashes with the dropped
            // copy, so it gets the "_1" suffix.
            EntityTreeNodeBase.CopyMultiSelection(new[] { Child(Child(ecu1, Controllers), controller.Name), Child(Child(ecu1, Connectors), kept.Name) });
            Child(ecu2, Connectors).Paste();
            // A cut original stays in Ecu1 until the paste. The paste deletes it and names the new
            // connector kept.Name + "_1", because the earlier copy already holds kept.Name.
            Child(Child(ecu1, Connectors), kept.Name).Cut();
            ecu2.Paste();

            Assert.Equal(new[] { controller }, m.Ecu1.CommunicationControllers);
            Assert.Empty(m.Ecu1.Connectors);
            Assert.True(kept.IsDeleted);
            Assert.Equal(new[] { controller.Name, controller.Name + "_1" }, Texts(Child(ecu2, Controllers)));
            Assert.Equal(new[] { moved.Name, kept.Name, kept.Name + "_1" }, Texts(Child(ecu2, Connectors)));
            Assert.Same(moved, m.Ecu2.Connectors[0]);
        }

        [Fact]
        public void E7_LinksDroppedIPduGroups()
        {
            Model m = new Model();
            IPduGroupValue first = Group(m, "First"), second = Group(m, "Second");
            EcuInstanceValueTreeNode node = Ecu(new Navigator(), m.Ecu1);

            // The Connectors folder refuses I-PDU groups. Both the ECU node and the Groups folder
            // link them.
            Assert.Equal(DragDropEffects.None, Drop(Child(node, Connectors), first));
            Assert.Equal(DragDropEffects.Link, Drop(node, first));
            Assert.Equal(DragDropEffects.Link, Drop(Child(node, Groups), second));

            Assert.Equal(new[] { "First", "Second" }, Texts(Child(node, Groups)));
            // The ECU stores references to the groups, and their Target is the group itself, in
            // drop order.
            Assert.Equal(new BaseElement[] { first, second }, m.Ecu1.IPduGroups.Select(r => r.Target));
        }

        [Fact]
        public void E8_MovesControllersConnectorsAndConfigurationsUpAndDown()
        {
            Model m = new Model();
            // Two of each kind, so each folder holds exactly two items and one move reverses it.
            for (int i = 0; i < 2; i++)
            {
                m.Ecu1.AddNewCommunicationController<CanCommunicationControllerValue>();
                m.Ecu1.AddNewConnector<CanCommunicationConnectorValue>();
                m.Ecu1.AddNewEcuConfiguration();
            }
            EcuInstanceValueTreeNode node = Ecu(new Navigator(), m.Ecu1);
            EntityTreeNodeBase controllers = Child(node, Controllers), connectors = Child(node, Connectors), configs = Child(node, Configs);
            string[][] before = { Texts(controllers), Texts(connectors), Texts(configs) };

            // Moving the first item up is a no-op, which the next assertion confirms.
            node.MoveUp(Item(controllers, 0));
            Assert.Equal(before[0], Texts(controllers));
            // MoveUp and MoveDown belong to the ECU node and take items from any of its three
            // folders. With two items, each of the three calls swaps the pair.
            node.MoveDown(Item(controllers, 0));
            node.MoveUp(Item(connectors, 1));
            node.MoveDown(Item(configs, 0));

            Assert.Equal(before[0].Reverse(), Texts(controllers));
            Assert.Equal(before[1].Reverse(), Texts(connectors));
            Assert.Equal(before[2].Reverse(), Texts(configs));
            // Reordering also changes the model's configuration collection, not just the tree.
            Assert.Equal(before[2].Reverse(), m.Ecu1.EcuConfigurations.Select(c => c.Name));
        }

        [Fact]
        public void E9_DeletingAMappedComponentsNodeUnmapsIt()
        {
            Model m = new Model();
            CompositionValue composition = Composition(m, "Composition", "First", "Second");
            SoftwareComponentValue first = composition.AtomicSoftwareComponentValues[0], second = composition.AtomicSoftwareComponentValues[1];
            m.Ecu1.AddMappedSoftwareComponentValue(first);
            m.Ecu1.AddMappedSoftwareComponentValue(second);
            EntityTreeNodeBase mapped = Child(Ecu(new Navigator(), m.Ecu1), Mapped);

            // Second is read-only, so deleting its mapped node is refused and Second stays mapped
            // to Ecu1.
            second.ReadOnly = true;
            Click(Child(mapped, "Second"), "DeleteMenuItem");
            // Deleting a mapped node only unmaps the component. The component is not deleted and
            // stays in its composition in the same position.
            Click(Child(mapped, "First"), "DeleteMenuItem");

            Assert.Null(first.Ecu);
            Assert.False(first.IsDeleted);
            Assert.Equal(new[] { first, second }, composition.AtomicSoftwareComponentValues);
            Assert.Same(m.Ecu1, second.Ecu);
            Assert.Equal(new[] { "Second" }, Texts(mapped));
        }

        [Fact]
        public void R1_ControllerTakesOnlyFittingConnectorsOfItsEcu()
        {
            Model m = new Model();
            CanCommunicationControllerValue can = m.Ecu1.AddNewCommunicationController<CanCommunicationControllerValue>();
            LinMasterValue lin = m.Ecu1.AddNewCommunicationController<LinMasterValue>();
            CanCommunicationConnectorValue first = m.Ecu1.AddNewConnector<CanCommunicationConnectorValue>(), second = m.Ecu1.AddNewConnector<CanCommunicationConnectorValue>();
            CanCommunicationConnectorValue foreign = m.Ecu2.AddNewConnector<CanCommunicationConnectorValue>();
            EntityTreeNodeBase controllers = Child(Ecu(new Navigator(), m.Ecu1), Controllers);
            EntityTreeNodeBase canNode = Child(controllers, can.Name);

            // A connector of another ECU, a CAN connector on a LIN controller, and a channel are
            // all refused.
            Assert.Equal(DragDropEffects.None, Drop(canNode, foreign));
            Assert.Equal(DragDropEffects.None, Drop(Child(controllers, lin.Name), first));
            Assert.Equal(DragDropEffects.None, Drop(canNode, m.Channel));
            Assert.Equal(DragDropEffects.Link, Drop(canNode, first));
            Assert.Equal(DragDropEffects.Link, Drop(canNode, second));

            // The controller holds references to the connectors in drop order. Each connector's
            // CommunicationController is set to match.
            Assert.Equal(new BaseElement[] { first, second }, can.Connectors.Select(r => r.Target));
            Assert.Same(can, second.CommunicationController);
            Assert.Null(foreign.CommunicationController);
            Assert.Empty(lin.Connectors);
        }

        /// <summary>
        /// Roots a fresh ECU instance node for the entity, using the given navigator's services.
        /// </summary>
        private static EcuInstanceValueTreeNode Ecu(Navigator navigator, EcuInstanceValue ecu)
        {
            return navigator.Root<EcuInstanceValueTreeNode, EcuInstanceValue>(ecu);
        }

        /// <summary>
        /// Adds the composition to the system, with one atomic component per name in order. For
        /// example, ("Composition", "First", "Second") gives two atomics, First at index 0 and
        /// Second at index 1.
        /// </summary>
        private static CompositionValue Composition(Model m, string name, params string[] atomics)
        {
            CompositionValue composition = new CompositionValue { Name = name };
            m.System.Compositions.Add(composition);
            foreach (string atomic in atomics)
            {
                composition.AtomicSoftwareComponentValues.Add(new AtomicSoftwareComponentValue { Name = atomic });
            }
            return composition;
        }

        /// <summary>
        /// Adds a named I-PDU group to the system's network communication, so it belongs to the
        /// model before it is dropped or linked.
        /// </summary>
        private static IPduGroupValue Group(Model m, string name)
        {
            IPduGroupValue group = new IPduGroupValue { Name = name };
            m.System.NetworkCommunication.IPduGroups.Add(group);
            return group;
        }

        /// <summary>
        /// Returns the folder's child at the index, cast to the node base type.
        /// </summary>
        private static EntityTreeNodeBase Item(EntityTreeNodeBase folder, int index)
        {
            return (EntityTreeNodeBase)folder.Nodes[index];
        }

        /// <summary>
        /// Yields every descendant control depth-first, each control before its own children. The
        /// form passed in is not included itself.
        /// </summary>
        private static IEnumerable<Control> All(Control control)
        {
            return control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
        }

        /// <summary>
        /// Drops the entity on the node, answering the message box, and returns the kind of the
        /// message shown (null when none was).
        /// </summary>
        private static string Shown(DialogResult answer, EntityTreeNodeBase node, object entity)
        {
            // Shown stays null unless the form callback runs. When it does, it records the type
            // name of the last forwarded message.
            string shown = null;
            Answer(answer, () => Drop(node, entity), form => shown = MessageForwarder.Messages.Last().GetType().Name);
            return shown;
        }
    }
}
