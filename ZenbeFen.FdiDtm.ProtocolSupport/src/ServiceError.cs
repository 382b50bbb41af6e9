/*
 * Integer transfer result codes: zero is success and failures are negative; -2 is unassigned.
 * ProtocolSupportExtensions maps responses onto them.
 */
namespace ZenbeFen.FdiDtm.ProtocolSupport
{
    public static class ServiceError
    {
        public static class Transfer
        {
            public const int Success = 0;
            public const int Canceled = -1;
            public const int NoConnection = -3;
            public const int InvalidCommunicationReference = -4;
            public const int InvalidRequest = -5;
            public const int InvalidResponse = -6;
        }
    }
}
