namespace torneTec.SystemDesk.Components
{
    /// <summary>
    /// The host's help viewer.
    /// </summary>
    public interface IHelpViewer
    {
        /// <summary>
        /// Shows the help topic.
        /// </summary>
        void ShowHelp(string topic);
    }

    /// <summary>
    /// A help topic that can be shown.
    /// </summary>
    public interface IHelpContext
    {
        void Show();
    }

    /// <summary>
    /// Creates help contexts, shown by the help viewer the host sets.
    /// </summary>
    public static class HelpManager
    {
        /// <summary>
        /// Gets or sets the host's help viewer.
        /// </summary>
        public static IHelpViewer HelpViewer { get; set; }

        /// <summary>
        /// Creates the help context of the topic; null when the host has no help viewer.
        /// </summary>
        public static IHelpContext CreateHelpContext(int mainModuleNumber, int subModuleNumber, int topicNumber)
        {
            return HelpViewer == null ? null : new HelpContext(mainModuleNumber + "/" + subModuleNumber + "/" + topicNumber);
        }

        private class HelpContext : IHelpContext
        {
            public HelpContext(string topic)
            {
                this.topic = topic;
            }

            public void Show()
            {
                if (HelpViewer != null)
                {
                    HelpViewer.ShowHelp(topic);
                }
            }

            private readonly string topic;
        }
    }
}
