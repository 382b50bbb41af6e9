using System.Collections.Generic;
using ZenbeFen.FdiDtm.Core;
using ZenbeFen.FdiDtm.Core.Extensions;
using ZenbeFen.FdiDtm.FdiLayer;

namespace ZenbeFen.FdiDtm.UserInterface.FdiLayer
{
    /// <summary>
    /// Commit (Apply) failure: the parameters the device model could not take over; its heading is localized once at
    /// construction.
    /// </summary>
    internal sealed class CommitFailedException : EditContextActionFailedException
    {
        private readonly string _Action;

        protected override string Action
        {
            get
            {
                return _Action;
            }
        }

        public CommitFailedException(IEnumerable<FailedParameter> failedParameters, ILocalizer alize)
            : base(failedParameters, alize)
        {
            _Action = alize.Loc("Some parameters could not be applied");
        }
    }
}
