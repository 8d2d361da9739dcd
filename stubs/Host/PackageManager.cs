// Stand-in for the host's package manager view, which this library does not hold: it shows
// nothing, it only records the elements it was asked to locate.
using System.Collections.Generic;
using torneTec.SystemDesk.Components;

namespace Host
{
    public class PackageManager : IPackageManager
    {
        public List<object> LocatedElements { get; } = new List<object>();

        public void Locate(object element)
        {
            LocatedElements.Add(element);
        }
    }
}
