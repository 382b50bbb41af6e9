/*
 * Groups named byte constants for HART response codes and a command code; the nested classes are
 * abstract with protected constructors, so they only hold constants and are never instantiated.
 */
namespace ZenbeFen.FdiDtm.ProtocolHart
{
    internal abstract class HartConstants
    {
        protected HartConstants() { }

        internal abstract class ResponseCode
        {
            public const byte Busy = 0x20;
            public const byte DelayedResponseInit = 0x21;
            public const byte DelayedResponseRunning = 0x22;
            public const byte DelayedResponseDead = 0x23;
            public const byte DelayedResponseConflict = 0x24;

            protected ResponseCode() { }
        }

        internal abstract class Command
        {
            public const byte FlushDelayedResponses = 0x6A;

            protected Command() { }
        }
    }
}
