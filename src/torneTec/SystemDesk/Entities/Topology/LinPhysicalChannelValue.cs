using torneTec.SystemDesk.Entities.EntityFoundation.Collections;
using torneTec.SystemDesk.Entities.EntityFoundation.Core;

namespace torneTec.SystemDesk.Entities.Topology
{
    /// <summary>
    /// A physical channel of a LIN cluster. Besides the triggerings it holds the schedule tables
    /// of the channel.
    /// </summary>
    public class LinPhysicalChannelValue : PhysicalChannelValue
    {
        /// <summary>
        /// Creates a LIN channel without triggerings and schedule tables.
        /// </summary>
        public LinPhysicalChannelValue()
        {
            scheduleTables = new EntityList<LinScheduleTableValue>(this);
        }

        /// <summary>
        /// Gets the schedule tables of the channel.
        /// </summary>
        public EntityList<LinScheduleTableValue> ScheduleTables
        {
            get { return scheduleTables; }
        }

        /// <summary>
        /// Answers whether a schedule table may be added: the channel is writeable and not
        /// deleted.
        /// </summary>
        public bool CheckAddNewScheduleTable()
        {
            return ElementCheckResultHelper.CanChange(this);
        }

        /// <summary>
        /// Creates a schedule table with a unique default name and adds it; returns null when
        /// <see cref="CheckAddNewScheduleTable"/> refuses.
        /// </summary>
        public LinScheduleTableValue AddNewScheduleTable()
        {
            return ElementCheckResultHelper.AddNew<LinScheduleTableValue, LinScheduleTableValue>(this, scheduleTables);
        }

        internal override BusKind BusKind
        {
            get { return BusKind.Lin; }
        }

        private readonly EntityList<LinScheduleTableValue> scheduleTables;
    }
}
