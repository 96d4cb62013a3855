// Stand-in for the Evernote SDK's service types (see ENSession.cs and README.md).
using System;

namespace Evernote.EDAM.Error
{
    public class EDAMUserException : Exception
    {
        public string ErrorCode { get; private set; }

        public EDAMUserException(string errorCode, string message) : base(message)
        {
            ErrorCode = errorCode;
        }
    }

    public class EDAMSystemException : Exception
    {
        public string ErrorCode { get; private set; }
        public int RateLimitDuration { get; private set; }

        public EDAMSystemException(string errorCode, int rateLimitDuration, string message) : base(message)
        {
            ErrorCode = errorCode;
            RateLimitDuration = rateLimitDuration;
        }
    }
}

namespace Evernote.EDAM.NoteStore
{
    public class NoteStore
    {
        /// <summary>
        /// In this stub Client has no members, while the SDK's note store client carries the
        /// service calls.
        /// </summary>
        public class Client
        {
        }
    }
}

namespace Evernote.EDAM.Type
{
    public class User
    {
    }
}
