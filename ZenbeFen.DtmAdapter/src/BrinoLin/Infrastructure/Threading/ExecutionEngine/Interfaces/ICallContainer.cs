/*
 * Base contract shared by sync and async call containers. It exposes the nested handle, a default
 * value, the call mode flags, a numeric identifier and a formatted description.
 */
namespace ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Interfaces
{
    using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Types;

    internal interface ICallContainer
    {
        /// <summary>
        /// NestedHandle is the only member here with a setter; every other property is read-only.
        /// </summary>
        ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Types.NestedHandleObject NestedHandle
        {
            get;
            set;
        }

        object DefaultVaule
        {
            get;
        }

        /// <summary>
        /// CallMode holds CallModes flags, so one container can carry several flags at once.
        /// </summary>
        ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Types.CallModes CallMode
        {
            get;
        }

        int CallIdentifier
        {
            get;
        }

        /// <summary>
        /// Text form of the call's information.
        /// </summary>
        string FormattedCallInformation
        {
            get;
        }
        
    }
}
