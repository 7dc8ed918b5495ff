// Stand-in for the shell's tracing and status events (ReflectionStudio.Core.Events): both write
// to standard error.
using System;

namespace ReflectionStudio.Core.Events
{
    public enum StatusEventType { OnStart, OnComplete }

    public static class Tracer
    {
        public static void Error(string message, Exception ex)
        {
            Console.Error.WriteLine("ERROR " + ex.Message + Environment.NewLine + message);
        }
    }

    public class EventDispatcher
    {
        public static readonly EventDispatcher Instance = new EventDispatcher();

        public void RaiseStatus(string message, StatusEventType type)
        {
            Console.Error.WriteLine(type + " " + message);
        }
    }
}
