using System.Collections;

using torneTec.SystemDesk.Entities.Communication;
using torneTec.SystemDesk.Entities.EntityFoundation.Collections;
using torneTec.SystemDesk.Entities.EntityFoundation.Core;

namespace torneTec.SystemDesk.Entities.Topology
{
    /// <summary>
    /// A communication connector of an ECU instance. It connects a communication controller of
    /// its ECU instance to a physical channel of its topology, both of its own bus kind, and holds
    /// the frame, PDU and signal ports, incoming and outgoing.
    /// </summary>
    public class CommunicationConnectorValue : BaseElement
    {
        #region Constructor

        /// <summary>
        /// Creates a connector without controller, channel and ports.
        /// </summary>
        public CommunicationConnectorValue()
        {
            incomingFramePorts = new EntityList<FramePortValue>(this);
            incomingIPduPorts = new EntityList<IPduPortValue>(this);
            incomingSignalPorts = new EntityList<SignalPortValue>(this);
            outgoingFramePorts = new EntityList<FramePortValue>(this);
            outgoingIPduPorts = new EntityList<IPduPortValue>(this);
            outgoingSignalPorts = new EntityList<SignalPortValue>(this);
            inPorts = new UnionListEnumerable<CommConnectorPortValue>(incomingFramePorts, incomingIPduPorts, incomingSignalPorts);
            outPorts = new UnionListEnumerable<CommConnectorPortValue>(outgoingFramePorts, outgoingIPduPorts, outgoingSignalPorts);
        }

        #endregion

        #region Controller and channel

        /// <summary>
        /// Gets or sets the controller the connector uses. Setting it also updates the Connectors
        /// of the previous and the new controller and raises PropertyChanged
        /// ("CommunicationController"). Ask <see cref="CheckSetCommunicationController"/> first.
        /// </summary>
        public CommunicationControllerValue CommunicationController
        {
            get
            {
                return communicationController;
            }

            set
            {
                if (communicationController == value)
                {
                    return;
                }
                CommunicationControllerValue previous = communicationController;
                communicationController = value;
                if (previous != null)
                {
                    previous.RemoveConnectorReference(this);
                }
                if (value != null)
                {
                    value.AddConnectorReference(this);
                }
                OnPropertyChanged("CommunicationController");
            }
        }

        /// <summary>
        /// Gets or sets the channel the connector is connected to. Setting it raises
        /// PropertyChanged ("Channel"). Ask <see cref="CheckSetChannel"/> first.
        /// </summary>
        public PhysicalChannelValue Channel
        {
            get
            {
                return channel;
            }

            set
            {
                if (channel != value)
                {
                    channel = value;
                    OnPropertyChanged("Channel");
                }
            }
        }

        /// <summary>
        /// Answers whether the connector may use the controller: the connector is writeable, and
        /// the controller (unless null) is not deleted, not the current one, of the connector's
        /// ECU instance and of its bus kind.
        /// </summary>
        public bool CheckSetCommunicationController(CommunicationControllerValue controller)
        {
            if (!ElementCheckResultHelper.CanChange(this))
            {
                return false;
            }
            return controller == null || (controller != communicationController && GetControllerMisfit(controller) == null);
        }

        /// <summary>
        /// Answers whether the connector may be connected to the channel: the connector is
        /// writeable, and the channel (unless null) is not deleted, not the current one, of the
        /// connector's topology and of its bus kind.
        /// </summary>
        public bool CheckSetChannel(PhysicalChannelValue channel)
        {
            if (!ElementCheckResultHelper.CanChange(this))
            {
                return false;
            }
            return channel == null || (channel != this.channel && GetChannelMisfit(channel) == null);
        }

        /// <summary>
        /// Gets the bus kind of the connector; its controller and channel are of the same kind.
        /// </summary>
        internal virtual BusKind BusKind
        {
            get { return BusKind.Plain; }
        }

        /// <summary>
        /// Returns why the controller does not fit the connector, or null when it fits.
        /// </summary>
        internal string GetControllerMisfit(CommunicationControllerValue controller)
        {
            if (controller.IsDeleted)
            {
                return ElementCheckResultHelper.Describe(controller) + " is deleted";
            }
            if (controller.BusKind != BusKind)
            {
                return ElementCheckResultHelper.Describe(controller) + " is not of the bus kind " + BusKind;
            }
            if (!ElementCheckResultHelper.AreFirstOwnersOfTypeIdentically<EcuInstanceValue>(this, controller))
            {
                return ElementCheckResultHelper.Describe(controller) + " belongs to another ECU instance";
            }
            return null;
        }

        /// <summary>
        /// Returns why the channel does not fit the connector, or null when it fits.
        /// </summary>
        internal string GetChannelMisfit(PhysicalChannelValue channel)
        {
            if (channel.IsDeleted)
            {
                return ElementCheckResultHelper.Describe(channel) + " is deleted";
            }
            if (channel.BusKind != BusKind)
            {
                return ElementCheckResultHelper.Describe(channel) + " is not of the bus kind " + BusKind;
            }
            if (!ElementCheckResultHelper.AreFirstOwnersOfTypeIdentically<TopologyValue>(this, channel))
            {
                return ElementCheckResultHelper.Describe(channel) + " belongs to another topology";
            }
            return null;
        }

        /// <summary>
        /// Drops the controller when it is deleted or not of the connector's ECU instance (else
        /// makes sure the controller references the connector), and the channel when it is
        /// deleted or not of the connector's topology.
        /// </summary>
        internal void ReconcileLinks()
        {
            if (communicationController != null)
            {
                if (communicationController.IsDeleted ||
                    communicationController.GetFirstOwnerOfType<EcuInstanceValue>() != GetFirstOwnerOfType<EcuInstanceValue>())
                {
                    CommunicationController = null;
                }
                else
                {
                    communicationController.AddConnectorReference(this);
                }
            }
            if (channel != null &&
                (channel.IsDeleted || channel.GetFirstOwnerOfType<TopologyValue>() != GetFirstOwnerOfType<TopologyValue>()))
            {
                Channel = null;
            }
        }

        #endregion

        #region Ports

        /// <summary>
        /// Gets the incoming frame, PDU and signal ports, one list after the other. It is the same
        /// object on every read.
        /// </summary>
        public UnionListEnumerable<CommConnectorPortValue> InPorts
        {
            get { return inPorts; }
        }

        /// <summary>
        /// Gets the outgoing frame, PDU and signal ports, one list after the other. It is the same
        /// object on every read.
        /// </summary>
        public UnionListEnumerable<CommConnectorPortValue> OutPorts
        {
            get { return outPorts; }
        }

        /// <summary>
        /// Gets the incoming frame ports; a port added to them is IN.
        /// </summary>
        public EntityList<FramePortValue> IncomingFramePorts
        {
            get { return incomingFramePorts; }
        }

        /// <summary>
        /// Answers whether an incoming frame port may be added: the connector is writeable and not
        /// deleted.
        /// </summary>
        public bool CheckAddNewIncomingFramePort()
        {
            return ElementCheckResultHelper.CanChange(this);
        }

        /// <summary>
        /// Creates an incoming frame port with a unique default name and adds it; returns null when
        /// <see cref="CheckAddNewIncomingFramePort"/> refuses.
        /// </summary>
        public FramePortValue AddNewIncomingFramePort()
        {
            return ElementCheckResultHelper.AddNew<FramePortValue, FramePortValue>(this, incomingFramePorts);
        }

        /// <summary>
        /// Adds the port (a copy without owner) to the incoming frame ports when the connector is
        /// writeable.
        /// </summary>
        public ElementCheckResult TryAddIncomingFramePort(FramePortValue port)
        {
            return ElementCheckResultHelper.TryAdd<CommunicationConnectorValue, FramePortValue>(this, incomingFramePorts, port, null);
        }

        /// <summary>
        /// Answers whether the port may be moved from the incoming frame ports to the index of the target
        /// list, a port list of this or another connector.
        /// </summary>
        public ElementCheckResult CheckMoveIncomingFramePortTo(FramePortValue port, EntityList<FramePortValue> target, int index)
        {
            return ElementCheckResultHelper.CheckMove<CommunicationConnectorValue, FramePortValue>(this, incomingFramePorts, port, target, index, null);
        }

        /// <summary>
        /// Moves the port when <see cref="CheckMoveIncomingFramePortTo"/> allows it and returns that result; the
        /// port takes the direction of the list it lands in.
        /// </summary>
        public ElementCheckResult MoveIncomingFramePortTo(FramePortValue port, EntityList<FramePortValue> target, int index)
        {
            return ElementCheckResultHelper.MoveTo<CommunicationConnectorValue, FramePortValue>(this, incomingFramePorts, port, target, index, null);
        }

        /// <summary>
        /// Gets the incoming PDU ports; a port added to them is IN.
        /// </summary>
        public EntityList<IPduPortValue> IncomingIPduPorts
        {
            get { return incomingIPduPorts; }
        }

        /// <summary>
        /// Answers whether an incoming PDU port may be added: the connector is writeable and not
        /// deleted.
        /// </summary>
        public bool CheckAddNewIncomingIPduPort()
        {
            return ElementCheckResultHelper.CanChange(this);
        }

        /// <summary>
        /// Creates an incoming PDU port with a unique default name and adds it; returns null when
        /// <see cref="CheckAddNewIncomingIPduPort"/> refuses.
        /// </summary>
        public IPduPortValue AddNewIncomingIPduPort()
        {
            return ElementCheckResultHelper.AddNew<IPduPortValue, IPduPortValue>(this, incomingIPduPorts);
        }

        /// <summary>
        /// Adds the port (a copy without owner) to the incoming PDU ports when the connector is
        /// writeable.
        /// </summary>
        public ElementCheckResult TryAddIncomingIPduPort(IPduPortValue port)
        {
            return ElementCheckResultHelper.TryAdd<CommunicationConnectorValue, IPduPortValue>(this, incomingIPduPorts, port, null);
        }

        /// <summary>
        /// Answers whether the port may be moved from the incoming PDU ports to the index of the target
        /// list, a port list of this or another connector.
        /// </summary>
        public ElementCheckResult CheckMoveIncomingIPduPortTo(IPduPortValue port, EntityList<IPduPortValue> target, int index)
        {
            return ElementCheckResultHelper.CheckMove<CommunicationConnectorValue, IPduPortValue>(this, incomingIPduPorts, port, target, index, null);
        }

        /// <summary>
        /// Moves the port when <see cref="CheckMoveIncomingIPduPortTo"/> allows it and returns that result; the
        /// port takes the direction of the list it lands in.
        /// </summary>
        public ElementCheckResult MoveIncomingIPduPortTo(IPduPortValue port, EntityList<IPduPortValue> target, int index)
        {
            return ElementCheckResultHelper.MoveTo<CommunicationConnectorValue, IPduPortValue>(this, incomingIPduPorts, port, target, index, null);
        }

        /// <summary>
        /// Gets the incoming signal ports; a port added to them is IN.
        /// </summary>
        public EntityList<SignalPortValue> IncomingSignalPorts
        {
            get { return incomingSignalPorts; }
        }

        /// <summary>
        /// Answers whether an incoming signal port may be added: the connector is writeable and not
        /// deleted.
        /// </summary>
        public bool CheckAddNewIncomingSignalPort()
        {
            return ElementCheckResultHelper.CanChange(this);
        }

        /// <summary>
        /// Creates an incoming signal port with a unique default name and adds it; returns null when
        /// <see cref="CheckAddNewIncomingSignalPort"/> refuses.
        /// </summary>
        public SignalPortValue AddNewIncomingSignalPort()
        {
            return ElementCheckResultHelper.AddNew<SignalPortValue, SignalPortValue>(this, incomingSignalPorts);
        }

        /// <summary>
        /// Adds the port (a copy without owner) to the incoming signal ports when the connector is
        /// writeable.
        /// </summary>
        public ElementCheckResult TryAddIncomingSignalPort(SignalPortValue port)
        {
            return ElementCheckResultHelper.TryAdd<CommunicationConnectorValue, SignalPortValue>(this, incomingSignalPorts, port, null);
        }

        /// <summary>
        /// Answers whether the port may be moved from the incoming signal ports to the index of the target
        /// list, a port list of this or another connector.
        /// </summary>
        public ElementCheckResult CheckMoveIncomingSignalPortTo(SignalPortValue port, EntityList<SignalPortValue> target, int index)
        {
            return ElementCheckResultHelper.CheckMove<CommunicationConnectorValue, SignalPortValue>(this, incomingSignalPorts, port, target, index, null);
        }

        /// <summary>
        /// Moves the port when <see cref="CheckMoveIncomingSignalPortTo"/> allows it and returns that result; the
        /// port takes the direction of the list it lands in.
        /// </summary>
        public ElementCheckResult MoveIncomingSignalPortTo(SignalPortValue port, EntityList<SignalPortValue> target, int index)
        {
            return ElementCheckResultHelper.MoveTo<CommunicationConnectorValue, SignalPortValue>(this, incomingSignalPorts, port, target, index, null);
        }

        /// <summary>
        /// Gets the outgoing frame ports; a port added to them is OUT.
        /// </summary>
        public EntityList<FramePortValue> OutgoingFramePorts
        {
            get { return outgoingFramePorts; }
        }

        /// <summary>
        /// Answers whether an outgoing frame port may be added: the connector is writeable and not
        /// deleted.
        /// </summary>
        public bool CheckAddNewOutgoingFramePort()
        {
            return ElementCheckResultHelper.CanChange(this);
        }

        /// <summary>
        /// Creates an outgoing frame port with a unique default name and adds it; returns null when
        /// <see cref="CheckAddNewOutgoingFramePort"/> refuses.
        /// </summary>
        public FramePortValue AddNewOutgoingFramePort()
        {
            return ElementCheckResultHelper.AddNew<FramePortValue, FramePortValue>(this, outgoingFramePorts);
        }

        /// <summary>
        /// Adds the port (a copy without owner) to the outgoing frame ports when the connector is
        /// writeable.
        /// </summary>
        public ElementCheckResult TryAddOutgoingFramePort(FramePortValue port)
        {
            return ElementCheckResultHelper.TryAdd<CommunicationConnectorValue, FramePortValue>(this, outgoingFramePorts, port, null);
        }

        /// <summary>
        /// Answers whether the port may be moved from the outgoing frame ports to the index of the target
        /// list, a port list of this or another connector.
        /// </summary>
        public ElementCheckResult CheckMoveOutgoingFramePortTo(FramePortValue port, EntityList<FramePortValue> target, int index)
        {
            return ElementCheckResultHelper.CheckMove<CommunicationConnectorValue, FramePortValue>(this, outgoingFramePorts, port, target, index, null);
        }

        /// <summary>
        /// Moves the port when <see cref="CheckMoveOutgoingFramePortTo"/> allows it and returns that result; the
        /// port takes the direction of the list it lands in.
        /// </summary>
        public ElementCheckResult MoveOutgoingFramePortTo(FramePortValue port, EntityList<FramePortValue> target, int index)
        {
            return ElementCheckResultHelper.MoveTo<CommunicationConnectorValue, FramePortValue>(this, outgoingFramePorts, port, target, index, null);
        }

        /// <summary>
        /// Gets the outgoing PDU ports; a port added to them is OUT.
        /// </summary>
        public EntityList<IPduPortValue> OutgoingIPduPorts
        {
            get { return outgoingIPduPorts; }
        }

        /// <summary>
        /// Answers whether an outgoing PDU port may be added: the connector is writeable and not
        /// deleted.
        /// </summary>
        public bool CheckAddNewOutgoingIPduPort()
        {
            return ElementCheckResultHelper.CanChange(this);
        }

        /// <summary>
        /// Creates an outgoing PDU port with a unique default name and adds it; returns null when
        /// <see cref="CheckAddNewOutgoingIPduPort"/> refuses.
        /// </summary>
        public IPduPortValue AddNewOutgoingIPduPort()
        {
            return ElementCheckResultHelper.AddNew<IPduPortValue, IPduPortValue>(this, outgoingIPduPorts);
        }

        /// <summary>
        /// Adds the port (a copy without owner) to the outgoing PDU ports when the connector is
        /// writeable.
        /// </summary>
        public ElementCheckResult TryAddOutgoingIPduPort(IPduPortValue port)
        {
            return ElementCheckResultHelper.TryAdd<CommunicationConnectorValue, IPduPortValue>(this, outgoingIPduPorts, port, null);
        }

        /// <summary>
        /// Answers whether the port may be moved from the outgoing PDU ports to the index of the target
        /// list, a port list of this or another connector.
        /// </summary>
        public ElementCheckResult CheckMoveOutgoingIPduPortTo(IPduPortValue port, EntityList<IPduPortValue> target, int index)
        {
            return ElementCheckResultHelper.CheckMove<CommunicationConnectorValue, IPduPortValue>(this, outgoingIPduPorts, port, target, index, null);
        }

        /// <summary>
        /// Moves the port when <see cref="CheckMoveOutgoingIPduPortTo"/> allows it and returns that result; the
        /// port takes the direction of the list it lands in.
        /// </summary>
        public ElementCheckResult MoveOutgoingIPduPortTo(IPduPortValue port, EntityList<IPduPortValue> target, int index)
        {
            return ElementCheckResultHelper.MoveTo<CommunicationConnectorValue, IPduPortValue>(this, outgoingIPduPorts, port, target, index, null);
        }

        /// <summary>
        /// Gets the outgoing signal ports; a port added to them is OUT.
        /// </summary>
        public EntityList<SignalPortValue> OutgoingSignalPorts
        {
            get { return outgoingSignalPorts; }
        }

        /// <summary>
        /// Answers whether an outgoing signal port may be added: the connector is writeable and not
        /// deleted.
        /// </summary>
        public bool CheckAddNewOutgoingSignalPort()
        {
            return ElementCheckResultHelper.CanChange(this);
        }

        /// <summary>
        /// Creates an outgoing signal port with a unique default name and adds it; returns null when
        /// <see cref="CheckAddNewOutgoingSignalPort"/> refuses.
        /// </summary>
        public SignalPortValue AddNewOutgoingSignalPort()
        {
            return ElementCheckResultHelper.AddNew<SignalPortValue, SignalPortValue>(this, outgoingSignalPorts);
        }

        /// <summary>
        /// Adds the port (a copy without owner) to the outgoing signal ports when the connector is
        /// writeable.
        /// </summary>
        public ElementCheckResult TryAddOutgoingSignalPort(SignalPortValue port)
        {
            return ElementCheckResultHelper.TryAdd<CommunicationConnectorValue, SignalPortValue>(this, outgoingSignalPorts, port, null);
        }

        /// <summary>
        /// Answers whether the port may be moved from the outgoing signal ports to the index of the target
        /// list, a port list of this or another connector.
        /// </summary>
        public ElementCheckResult CheckMoveOutgoingSignalPortTo(SignalPortValue port, EntityList<SignalPortValue> target, int index)
        {
            return ElementCheckResultHelper.CheckMove<CommunicationConnectorValue, SignalPortValue>(this, outgoingSignalPorts, port, target, index, null);
        }

        /// <summary>
        /// Moves the port when <see cref="CheckMoveOutgoingSignalPortTo"/> allows it and returns that result; the
        /// port takes the direction of the list it lands in.
        /// </summary>
        public ElementCheckResult MoveOutgoingSignalPortTo(SignalPortValue port, EntityList<SignalPortValue> target, int index)
        {
            return ElementCheckResultHelper.MoveTo<CommunicationConnectorValue, SignalPortValue>(this, outgoingSignalPorts, port, target, index, null);
        }

        /// <summary>
        /// A port takes the direction of the list it is inserted into.
        /// </summary>
        internal override void OnListItemInserted(IList list, BaseElement item)
        {
            CommConnectorPortValue port = item as CommConnectorPortValue;
            if (port != null)
            {
                bool incoming = list == incomingFramePorts || list == incomingIPduPorts || list == incomingSignalPorts;
                port.CommunicationDirection = incoming ? CommunicationDirectionType.IN : CommunicationDirectionType.OUT;
            }
        }

        #endregion

        #region Fields

        private readonly EntityList<FramePortValue> incomingFramePorts;
        private readonly EntityList<IPduPortValue> incomingIPduPorts;
        private readonly EntityList<SignalPortValue> incomingSignalPorts;
        private readonly EntityList<FramePortValue> outgoingFramePorts;
        private readonly EntityList<IPduPortValue> outgoingIPduPorts;
        private readonly EntityList<SignalPortValue> outgoingSignalPorts;
        private readonly UnionListEnumerable<CommConnectorPortValue> inPorts;
        private readonly UnionListEnumerable<CommConnectorPortValue> outPorts;
        private CommunicationControllerValue communicationController;
        private PhysicalChannelValue channel;

        #endregion
    }
}
