/*
 * Rate-limits progress: IsInRange returns true while less than 50 ms have passed since the last
 * call that returned false.
 */
using System;

namespace ZenbeFen.DtmAdapter.Managers.CommunicationManagement
{
    public class CommunicationProgressFilter
    {
        private const int MinProgressSpan = 50;

        private DateTime _LastProgressTime = DateTime.MinValue;

        public bool IsInRange()
        {
            var isInRange = (DateTime.Now - _LastProgressTime).TotalMilliseconds < MinProgressSpan;

            if (!isInRange)
            {
                // Only a call that passes resets the clock: with calls at 0, 30 and 60 ms, the
                // call at 30 is in range and the call at 60 passes again.
                _LastProgressTime = DateTime.Now; 
            }

            return isInRange;
        }
    }
}
