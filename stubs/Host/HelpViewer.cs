// Stand-in for the host's help viewer, which this library does not hold: it shows no help, it
// only records the topics it was asked to show.
using System.Collections.Generic;
using torneTec.SystemDesk.Components;

namespace Host
{
    public class HelpViewer : IHelpViewer
    {
        public List<string> ShownTopics { get; } = new List<string>();

        public void ShowHelp(string topic)
        {
            ShownTopics.Add(topic);
        }
    }
}
