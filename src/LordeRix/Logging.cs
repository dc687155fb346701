using UnityEngine;

namespace LordeRix
{
    /// <summary>
    /// The framework's log output.
    /// </summary>
    public static class Logging
    {
        /// <summary>
        /// Writes a debug message to the engine log.
        /// </summary>
        public static void LogDebug(string in_message)
        {
            Debug.Log(in_message);
        }
    }
}
