/*
 * A serializable exception derived from CustomException that adds no members of its own; each
 * constructor that takes arguments only forwards its message, inner exception or serialization
 * data to the matching base constructor.
 */
using System;
using System.Runtime.Serialization;

namespace com.milato.cs4outlook.custom.main
{
    [Serializable]
    public class MailboxException : CustomException
    {
        public MailboxException()
        {
        }

        public MailboxException(string message) : base(message)
        {
        }

        public MailboxException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected MailboxException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
