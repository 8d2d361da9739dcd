using System.Linq;

using torneTec.SystemDesk.Entities.Communication;
using torneTec.SystemDesk.Entities.EntityFoundation.Collections;
using torneTec.SystemDesk.Entities.EntityFoundation.Core;

namespace torneTec.SystemDesk.Entities.Topology
{
    /// <summary>
    /// A physical channel of a communication cluster. It holds the triggerings of the frames,
    /// PDUs and signals sent on it. A plain channel (of exactly this type) has no frame
    /// triggerings; the CAN, LIN and FlexRay kinds derive from it.
    /// </summary>
    public class PhysicalChannelValue : BaseElement
    {
        #region Constructor

        /// <summary>
        /// Creates a channel without triggerings.
        /// </summary>
        public PhysicalChannelValue()
        {
            frameTriggerings = new EntityList<FrameTriggeringValue>(this);
            iPduTriggerings = new EntityList<IPduTriggeringValue>(this);
            iSignalTriggerings = new EntityList<ISignalTriggeringValue>(this);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the frame triggerings of the channel.
        /// </summary>
        public EntityList<FrameTriggeringValue> FrameTriggerings
        {
            get { return frameTriggerings; }
        }

        /// <summary>
        /// Gets the PDU triggerings of the channel.
        /// </summary>
        public EntityList<IPduTriggeringValue> IPduTriggerings
        {
            get { return iPduTriggerings; }
        }

        /// <summary>
        /// Gets the signal triggerings of the channel.
        /// </summary>
        public EntityList<ISignalTriggeringValue> ISignalTriggerings
        {
            get { return iSignalTriggerings; }
        }

        /// <summary>
        /// Gets the bus kind of the channel; clusters, connectors and controllers it is used with
        /// must be of the same kind.
        /// </summary>
        internal virtual BusKind BusKind
        {
            get { return BusKind.Plain; }
        }

        #endregion

        #region Frame triggerings

        /// <summary>
        /// Answers whether a triggering of the frame may be created on the channel: the channel is
        /// writeable and not plain; the frame is a LIN frame exactly when the channel is a LIN
        /// channel, belongs to the channel's system and is not triggered on the channel yet.
        /// </summary>
        public bool CheckAddNewFrameTriggering(FrameValue frame)
        {
            return ElementCheckResultHelper.CanChange(this) && frame != null && !frame.IsDeleted && GetFrameMisfit(frame, null) == null;
        }

        /// <summary>
        /// Creates a triggering of the frame, named after the frame (made unique), and adds it;
        /// returns null when <see cref="CheckAddNewFrameTriggering"/> refuses.
        /// </summary>
        public FrameTriggeringValue AddNewFrameTriggering(FrameValue frame)
        {
            if (!CheckAddNewFrameTriggering(frame))
            {
                return null;
            }
            FrameTriggeringValue triggering = new FrameTriggeringValue();
            triggering.Frame = frame;
            triggering.Name = ElementCheckResultHelper.CreateUniqueName(frameTriggerings, triggering, frame.Name);
            frameTriggerings.Add(triggering);
            return triggering;
        }

        /// <summary>
        /// Adds the triggering (a copy without owner) when the channel accepts its frame, as
        /// for <see cref="CheckAddNewFrameTriggering"/>.
        /// </summary>
        public ElementCheckResult TryAddFrameTriggering(FrameTriggeringValue triggering)
        {
            return ElementCheckResultHelper.TryAdd(this, frameTriggerings, triggering, FrameTriggeringMisfit);
        }

        /// <summary>
        /// Answers whether the triggering may be moved from this channel to the index of the
        /// target list, another channel's frame triggerings.
        /// </summary>
        public ElementCheckResult CheckMoveFrameTriggeringTo(FrameTriggeringValue triggering, EntityList<FrameTriggeringValue> target, int index)
        {
            return ElementCheckResultHelper.CheckMove(this, frameTriggerings, triggering, target, index, FrameTriggeringMisfit);
        }

        /// <summary>
        /// Moves the triggering when <see cref="CheckMoveFrameTriggeringTo"/> allows it and returns
        /// that result.
        /// </summary>
        public ElementCheckResult MoveFrameTriggeringTo(FrameTriggeringValue triggering, EntityList<FrameTriggeringValue> target, int index)
        {
            return ElementCheckResultHelper.MoveTo(this, frameTriggerings, triggering, target, index, FrameTriggeringMisfit);
        }

        #endregion

        #region PDU triggerings

        /// <summary>
        /// Answers whether a triggering of the PDU may be created on the channel: the channel is
        /// writeable, the PDU belongs to the channel's system and is not triggered on it yet.
        /// </summary>
        public bool CheckAddNewIPduTriggering(IPduValue iPdu)
        {
            return ElementCheckResultHelper.CanChange(this) && iPdu != null && !iPdu.IsDeleted && GetIPduMisfit(iPdu, null) == null;
        }

        /// <summary>
        /// Creates a triggering of the PDU, named after the PDU (made unique), and adds it;
        /// returns null when <see cref="CheckAddNewIPduTriggering"/> refuses.
        /// </summary>
        public IPduTriggeringValue AddNewIPduTriggering(IPduValue iPdu)
        {
            if (!CheckAddNewIPduTriggering(iPdu))
            {
                return null;
            }
            IPduTriggeringValue triggering = new IPduTriggeringValue();
            triggering.IPdu = iPdu;
            triggering.Name = ElementCheckResultHelper.CreateUniqueName(iPduTriggerings, triggering, iPdu.Name);
            iPduTriggerings.Add(triggering);
            return triggering;
        }

        /// <summary>
        /// Adds the triggering (a copy without owner) when the channel accepts its PDU.
        /// </summary>
        public ElementCheckResult TryAddIPduTriggering(IPduTriggeringValue triggering)
        {
            return ElementCheckResultHelper.TryAdd(this, iPduTriggerings, triggering, IPduTriggeringMisfit);
        }

        /// <summary>
        /// Answers whether the triggering may be moved from this channel to the index of the
        /// target list.
        /// </summary>
        public ElementCheckResult CheckMoveIPduTriggeringTo(IPduTriggeringValue triggering, EntityList<IPduTriggeringValue> target, int index)
        {
            return ElementCheckResultHelper.CheckMove(this, iPduTriggerings, triggering, target, index, IPduTriggeringMisfit);
        }

        /// <summary>
        /// Moves the triggering when <see cref="CheckMoveIPduTriggeringTo"/> allows it and returns
        /// that result.
        /// </summary>
        public ElementCheckResult MoveIPduTriggeringTo(IPduTriggeringValue triggering, EntityList<IPduTriggeringValue> target, int index)
        {
            return ElementCheckResultHelper.MoveTo(this, iPduTriggerings, triggering, target, index, IPduTriggeringMisfit);
        }

        #endregion

        #region Signal triggerings

        /// <summary>
        /// Answers whether a triggering of the signal may be created on the channel: the channel
        /// is writeable, the signal belongs to the channel's system and is not triggered on it yet.
        /// </summary>
        public bool CheckAddNewISignalTriggering(ISignalValue iSignal)
        {
            return ElementCheckResultHelper.CanChange(this) && iSignal != null && !iSignal.IsDeleted && GetISignalMisfit(iSignal, null) == null;
        }

        /// <summary>
        /// Creates a triggering of the signal, named after the signal (made unique), and adds it;
        /// returns null when <see cref="CheckAddNewISignalTriggering"/> refuses.
        /// </summary>
        public ISignalTriggeringValue AddNewISignalTriggering(ISignalValue iSignal)
        {
            if (!CheckAddNewISignalTriggering(iSignal))
            {
                return null;
            }
            ISignalTriggeringValue triggering = new ISignalTriggeringValue();
            triggering.ISignal = iSignal;
            triggering.Name = ElementCheckResultHelper.CreateUniqueName(iSignalTriggerings, triggering, iSignal.Name);
            iSignalTriggerings.Add(triggering);
            return triggering;
        }

        /// <summary>
        /// Adds the triggering (a copy without owner) when the channel accepts its signal.
        /// </summary>
        public ElementCheckResult TryAddISignalTriggering(ISignalTriggeringValue triggering)
        {
            return ElementCheckResultHelper.TryAdd(this, iSignalTriggerings, triggering, ISignalTriggeringMisfit);
        }

        /// <summary>
        /// Answers whether the triggering may be moved from this channel to the index of the
        /// target list.
        /// </summary>
        public ElementCheckResult CheckMoveISignalTriggeringTo(ISignalTriggeringValue triggering, EntityList<ISignalTriggeringValue> target, int index)
        {
            return ElementCheckResultHelper.CheckMove(this, iSignalTriggerings, triggering, target, index, ISignalTriggeringMisfit);
        }

        /// <summary>
        /// Moves the triggering when <see cref="CheckMoveISignalTriggeringTo"/> allows it and
        /// returns that result.
        /// </summary>
        public ElementCheckResult MoveISignalTriggeringTo(ISignalTriggeringValue triggering, EntityList<ISignalTriggeringValue> target, int index)
        {
            return ElementCheckResultHelper.MoveTo(this, iSignalTriggerings, triggering, target, index, ISignalTriggeringMisfit);
        }

        #endregion

        #region Rules

        private static string FrameTriggeringMisfit(PhysicalChannelValue channel, FrameTriggeringValue triggering)
        {
            return channel.GetFrameMisfit(triggering.Frame, triggering);
        }

        private static string IPduTriggeringMisfit(PhysicalChannelValue channel, IPduTriggeringValue triggering)
        {
            return channel.GetIPduMisfit(triggering.IPdu, triggering);
        }

        private static string ISignalTriggeringMisfit(PhysicalChannelValue channel, ISignalTriggeringValue triggering)
        {
            return channel.GetISignalMisfit(triggering.ISignal, triggering);
        }

        private string GetFrameMisfit(FrameValue frame, FrameTriggeringValue triggering)
        {
            if (BusKind == BusKind.Plain)
            {
                return "a plain physical channel has no frame triggerings";
            }
            if (frame == null)
            {
                return null;
            }
            if (frame.IsLinFrame && BusKind != BusKind.Lin)
            {
                return ElementCheckResultHelper.Describe(frame) + " is a LIN frame and " + ElementCheckResultHelper.Describe(this) + " no LIN channel";
            }
            if (!frame.IsLinFrame && BusKind == BusKind.Lin)
            {
                return ElementCheckResultHelper.Describe(frame) + " is no LIN frame";
            }
            return GetElementMisfit(frame, frameTriggerings.Where(t => t != triggering).Select(t => t.Frame));
        }

        private string GetIPduMisfit(IPduValue iPdu, IPduTriggeringValue triggering)
        {
            return iPdu == null ? null : GetElementMisfit(iPdu, iPduTriggerings.Where(t => t != triggering).Select(t => t.IPdu));
        }

        private string GetISignalMisfit(ISignalValue iSignal, ISignalTriggeringValue triggering)
        {
            return iSignal == null ? null : GetElementMisfit(iSignal, iSignalTriggerings.Where(t => t != triggering).Select(t => t.ISignal));
        }

        /// <summary>
        /// The triggered element must belong to the channel's system and must not be triggered on
        /// the channel already.
        /// </summary>
        private string GetElementMisfit(BaseElement element, System.Collections.Generic.IEnumerable<BaseElement> triggered)
        {
            if (!ElementCheckResultHelper.AreFirstOwnersOfTypeIdentically<Systems.SystemValue>(this, element))
            {
                return ElementCheckResultHelper.Describe(element) + " belongs to another system";
            }
            if (triggered.Contains(element))
            {
                return ElementCheckResultHelper.Describe(element) + " is triggered on it already";
            }
            return null;
        }

        #endregion

        #region Fields

        private readonly EntityList<FrameTriggeringValue> frameTriggerings;
        private readonly EntityList<IPduTriggeringValue> iPduTriggerings;
        private readonly EntityList<ISignalTriggeringValue> iSignalTriggerings;

        #endregion
    }

    /// <summary>
    /// The bus kind of clusters, channels, controllers and connectors. Elements used together
    /// must be of the same kind; Plain is the kind of the base classes themselves.
    /// </summary>
    internal enum BusKind
    {
        Plain,
        Can,
        Lin,
        Flexray
    }
}
