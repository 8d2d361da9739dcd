namespace torneTec.SystemDesk.Entities.EntityFoundation.Core
{
    /// <summary>
    /// The answer to whether a change of the model is allowed, or the outcome of a change that was
    /// only made when it was allowed. A refusal carries a message that names what was refused.
    /// </summary>
    public sealed class ElementCheckResult
    {
        private ElementCheckResult(bool isSuccessful, string message)
        {
            this.isSuccessful = isSuccessful;
            this.message = message;
        }

        /// <summary>
        /// Gets the unsuccessful result without a message: nothing was done, and the caller shows
        /// a general error.
        /// </summary>
        public static ElementCheckResult Empty
        {
            get { return empty; }
        }

        /// <summary>
        /// Gets the successful result.
        /// </summary>
        public static ElementCheckResult Success
        {
            get { return success; }
        }

        /// <summary>
        /// Returns an unsuccessful result with the message.
        /// </summary>
        /// <param name="message">What was refused, and why.</param>
        public static ElementCheckResult Failure(string message)
        {
            return new ElementCheckResult(false, message);
        }

        /// <summary>
        /// Gets whether the change is (or was) allowed.
        /// </summary>
        public bool IsSuccessful
        {
            get { return isSuccessful; }
        }

        /// <summary>
        /// Gets the message of a refusal; null for a success and for <see cref="Empty"/>.
        /// </summary>
        public string Message
        {
            get { return message; }
        }

        /// <summary>
        /// A result converts to its <see cref="IsSuccessful"/>; null converts to false.
        /// </summary>
        public static implicit operator bool(ElementCheckResult result)
        {
            return result != null && result.isSuccessful;
        }

        private static readonly ElementCheckResult empty = new ElementCheckResult(false, null);
        private static readonly ElementCheckResult success = new ElementCheckResult(true, null);
        private readonly bool isSuccessful;
        private readonly string message;
    }
}
