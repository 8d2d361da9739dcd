using System.Collections.Generic;
using System.ComponentModel;

namespace torneTec.SystemDesk.Entities.EntityFoundation.Collections
{
    /// <summary>
    /// A list of model elements that reports its changes through ListChanged.
    /// </summary>
    /// <typeparam name="T">The type of the elements.</typeparam>
    public interface IEntityList<T> : IList<T>, IBindingList
    {
    }
}
