using System;

namespace torneTec.SystemDesk.Core
{
    /// <summary>
    /// Argument checks.
    /// </summary>
    public static class DoAssert
    {
        /// <summary>
        /// Throws an ArgumentNullException when the argument is null.
        /// </summary>
        public static void IfArgumentNull(object argument, string argumentName)
        {
            if (argument == null)
            {
                throw new ArgumentNullException(argumentName);
            }
        }
    }
}
