using System;

namespace velvitra
{
    // None of these derive from SystemException: gsehandler's first catch takes every
    // SystemException, and its later catches must see these.
    public class NoResponseException : Exception
    {
        public NoResponseException(String message) : base(message) { }
    }

    public class InvalidResponseException : Exception
    {
        public InvalidResponseException(String message) : base(message) { }
    }

    public class DeviceStateException : Exception
    {
        public deviceState state;
        public DeviceStateException(deviceState state) : base(state.ToString())
        {
            this.state = state;
        }
    }

    public class CommandException : Exception
    {
        public String error;
        public CommandException(String error) : base(error)
        {
            this.error = error;
        }
    }

    public class abortCommandException : Exception
    {
        public abortCommandException(String message) : base(message) { }
    }
}
