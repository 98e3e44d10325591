using System;

namespace TouhouCardEngine
{
    /// <summary>
    /// Thrown when a task is read before it completed.
    /// </summary>
    public class TaskNotCompleteException : Exception
    {
        public TaskNotCompleteException(string message) : base(message)
        {
        }
    }
}
