namespace torneTec.SystemDesk.Core
{
    /// <summary>
    /// The severity of a message.
    /// </summary>
    public enum Severity
    {
        Error,
        Warning
    }

    /// <summary>
    /// How a message is shown to the user.
    /// </summary>
    public enum DialogFormat
    {
        /// <summary>The headline only, with an OK button.</summary>
        HeadlineOnly,
        /// <summary>A dialog box with OK and Cancel buttons.</summary>
        DialogBoxCancelOk
    }

    /// <summary>
    /// The answer the user gave to a displayed message.
    /// </summary>
    public enum DialogResultCode
    {
        Yes,
        No
    }
}
