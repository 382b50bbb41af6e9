/*
 * DTM lifecycle states numbered 1 to 13. There is no zero member, so an unset field matches no
 * named state.
 */
namespace ZenbeFen.DtmAdapter.StateMaschine
{
    internal enum DtmState
    {
        Up = 1,
        NewCreated = 2,
        NewEnabled = 3,
        Running = 4,
        Configured = 5,
        ExistingCreated = 6,
        CommunicationSet = 7,
        GoingOnline = 8,
        GoingOffline = 9,
        Online = 10,
        Destroyed = 11,
        Zombie = 12,
        Released = 13
    }
}
