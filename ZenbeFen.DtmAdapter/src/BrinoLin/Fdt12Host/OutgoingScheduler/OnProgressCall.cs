/*
 * Records one progress report (system tag, info text, percent and show flag) stamped with the
 * local time of its creation. A static check decides whether a report belongs to a given final
 * report, and AgeInSeconds measures how old a report is.
 */
#region Using_Directives
using System;

using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.DesignByContract;
#endregion Using_Directives

namespace ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.OutgoingScheduler
{
    internal class OnProgressCall
    {
        public OnProgressCall(string systemTag, string info, short percent, bool show)
        {
            _SystemTag = systemTag;
            _Info = info;
            _Percent = percent;
            _Show = show;
            // Local wall-clock time, read later by AgeInSeconds.
            _TimeStamp = DateTime.Now;
        }

        public string SystemTag
        {
            get
            {
                return _SystemTag;
            }
        }
        public string Info
        {
            get
            {
                return _Info;
            }
        }
        public short Percent
        {
            get
            {
                return _Percent;
            }
        }
        public bool Show
        {
            get
            {
                return _Show;
            }
        }

        /// <summary>
        /// Returns true only when both reports are non-null and have equal Info text, ordinal
        /// string comparison, so two null Info values also match. A matching final report must then
        /// have 100 percent and Show false. Example: final ("Loading", 100, false) and progress
        /// ("Loading", 40, true) give true; progress ("Saving", 40, true) gives false and runs no
        /// checks.
        /// </summary>
        public static bool HasProgressFinished(
            OnProgressCall finishedProgress, 
            OnProgressCall progress)
        {
            bool finished = false;

            if (progress != null && finishedProgress != null && progress.Info == finishedProgress.Info)
            {
                // Validate:
                DbC.Require(
                    finishedProgress,
                    finishedProgress._Percent == 100,
                    "The last progress must have 100%");

                DbC.Require(
                    finishedProgress,
                    finishedProgress._Show == false,
                    "The last progress must have Show==false"); 

                finished = true;
            }
    
            return finished;
        }

        public double AgeInSeconds()
        {
            // Gives fractional seconds since construction, such as 1.5 for one and a half seconds;
            // both times are local, so a clock change can make the result negative.
            TimeSpan timeSpan = DateTime.Now.Subtract(_TimeStamp);
            return timeSpan.TotalSeconds;
        }
        #region Private Fields
        private string _SystemTag;
        private string _Info;
        private short _Percent;
        private bool _Show;
        private DateTime _TimeStamp;
        #endregion Private Fields
    }
}
