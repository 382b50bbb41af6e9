/*
 * Exception for a revert that left some parameters unreverted. It supplies only the localized
 * heading, and the base class builds both message texts from the failed parameters.
 */
using System.Collections.Generic;
using ZenbeFen.FdiDtm.Core;
using ZenbeFen.FdiDtm.Core.Extensions;
using ZenbeFen.FdiDtm.FdiLayer;

namespace ZenbeFen.FdiDtm.UserInterface.FdiLayer
{
    internal sealed class RevertFailedException :EditContextActionFailedException
    {
        private readonly string _Action;
        protected override string Action
        {
            get
            {
                return _Action;
            }
        }


        public RevertFailedException(IEnumerable<FailedParameter> failedParameters, ILocalizer alize)
            : base(failedParameters, alize)
        {
            _Action = alize.Loc("Some parameters could not be reverted");
        }
    }
}
