namespace torneTec.SystemDesk.Entities.EntityFoundation.Core
{
    /// <summary>
    /// An owned element that refers to another element without owning it, e.g. an ECU
    /// instance's reference to a mapped software component.
    /// </summary>
    public class ObjectReference : BaseElement
    {
        /// <summary>
        /// Creates a reference to the target.
        /// </summary>
        /// <param name="target">The referenced element.</param>
        public ObjectReference(BaseElement target)
        {
            this.target = target;
        }

        /// <summary>
        /// Used when a reference is copied.
        /// </summary>
        private ObjectReference()
        {
        }

        /// <summary>
        /// Gets the referenced element. Check <see cref="CheckGetTarget"/> before using it.
        /// </summary>
        public BaseElement Target
        {
            get
            {
                return target;
            }
        }

        /// <summary>
        /// Returns whether the reference resolves: the target is set and not deleted.
        /// </summary>
        public bool CheckGetTarget()
        {
            return target != null && !target.IsDeleted;
        }

        private BaseElement target;
    }
}
