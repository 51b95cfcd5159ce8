// Stand-in for Unity's Debug (engine not available here): one line each on standard output.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        static void Write(string prefix, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.Out.WriteLine(prefix + text.Replace("\r\n", " ").Replace('\n', ' '));
        }

        public static void Log(object message) { Write("", message); }
        public static void LogWarning(object message) { Write("WARNING: ", message); }
        public static void LogError(object message) { Write("ERROR: ", message); }

        // The exception's type and message on standard output, its stack on standard error.
        public static void LogException(Exception exception)
        {
            while (exception is System.Reflection.TargetInvocationException && exception.InnerException != null)
                exception = exception.InnerException;
            Write("ERROR: ", exception.GetType().Name + ": " + exception.Message);
            Console.Error.WriteLine(exception);
        }
    }
}
