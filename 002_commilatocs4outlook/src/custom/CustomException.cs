using System;
using System.Runtime.Serialization;

namespace com.milato.cs4outlook.custom
{
    /// <summary>
    /// An error of the add-in itself whose message is meant for the user: the exception window
    /// shows it as it is, with no translated text in its place.
    /// </summary>
    [Serializable]
    public class CustomException : Exception
    {
        public CustomException()
        {
        }

        public CustomException(string message) : base(message)
        {
        }

        public CustomException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected CustomException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
