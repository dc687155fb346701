// Stand-in for UnityEngine (Unity engine): Debug, writing to the console.
using System;

namespace UnityEngine
{
    /// <summary>Logging: messages go to the console, warnings and errors with a prefix.</summary>
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(ToText(message));
        }

        public static void LogFormat(string format, params object[] args)
        {
            Console.WriteLine(string.Format(format, args));
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + ToText(message));
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + ToText(message));
        }

        /// <summary>Prints the exception and keeps it in Engine.LoggedExceptions. Like the
        /// console's collapse, the same exception thrown again frame after frame is printed
        /// once.</summary>
        public static void LogException(Exception exception)
        {
            Engine.LoggedExceptions.Add(exception);
            string l_text = "Exception: " + exception;
            if (l_text != s_lastException || Engine.FrameOfLastLog < Time.frameCount - 1)
            {
                Console.WriteLine(l_text);
            }
            s_lastException = l_text;
            Engine.FrameOfLastLog = Time.frameCount;
        }

        private static string s_lastException;

        private static string ToText(object in_message)
        {
            return in_message != null ? in_message.ToString() : "Null";
        }
    }
}
