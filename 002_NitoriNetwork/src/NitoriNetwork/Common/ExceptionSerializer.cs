/*
 * Holds an exception's full type name, message and source under MessagePack keys 0 to 2 so it can
 * be serialized, then rebuilds it later as a plain Exception. The stack trace and inner exceptions
 * are not carried over.
 */
using LiteNetLib;
using LiteNetLib.Utils;
using MessagePack;
using System;

namespace NitoriNetwork.Common
{
    [MessagePack.MessagePackObject]
    public class ExceptionSerializer
    {
        [MessagePack.Key(0)]
        public string ExceptionType { get; set; }

        [MessagePack.Key(1)]
        public string Message { get; set; }

        [MessagePack.Key(2)]
        public string Source { get; set; }

        public ExceptionSerializer(Exception e)
        {
            ExceptionType = e.GetType().FullName;
            Message = e.Message;
            Source = e.Source;
        }

        public ExceptionSerializer(string type, string message, string source)
        {
            ExceptionType = type;
            Message = message;
            Source = source;
        }

        public Exception ToException()
        {
            // The result is always the base Exception type, with the old type name folded into the
            // message: for example "System.InvalidOperationException" and "bad" give
            // "System.InvalidOperationException: bad".
            return new Exception(ExceptionType + ": " + Message) { Source = this.Source };
        }
    }
}
