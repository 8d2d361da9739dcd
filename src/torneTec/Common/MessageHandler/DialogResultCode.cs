namespace torneTec.Common.MessageHandler
{
    /// <summary>
    /// A button of a message dialog, used to choose its default button.
    /// </summary>
    public enum DialogResultCode
    {
        Yes,
        No
    }
}
