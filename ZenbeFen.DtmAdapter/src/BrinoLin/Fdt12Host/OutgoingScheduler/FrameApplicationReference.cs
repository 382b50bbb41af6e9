/*
 * Holds a frame application together with an info string and exposes that one object as each of
 * the FDT 1.2 frame interfaces. It is stored as IFdtContainer, and every other interface is
 * obtained by casting the same object at the moment the property is read.
 */
#region Using_Directives

using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.DesignByContract;
using Jigfdt.Fdt100;
#endregion Using_Directives

namespace ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.OutgoingScheduler
{
    internal sealed class FrameApplicationReference
    {
        #region Construction
        public FrameApplicationReference(IFdtContainer frameApplication, string frameInfo)
        {
            // A null frame application is rejected; frameInfo is stored as given, null included.
            DbC.RequireParameterNotNull(this, frameApplication);

            _FrameApplication = frameApplication;
            _FrameInfo = frameInfo;
        }          
        #endregion Construction		

        /// <summary>
        /// Returns the same stored object, typed as object, for callers that need no particular
        /// interface.
        /// </summary>
        public object FrameApplication
        {
            get
            {
                return _FrameApplication;
            }
        }

        public string FrameInfo
        {
            get
            {
                return _FrameInfo;
            }
        }
                
        #region FDT1.2 FrameApplication interfaces access methods

        public IDtmEvents DtmEvents
        {
            get
            {
                // Casting through object forces a conversion at run time; if the frame application
                // does not implement this interface, reading the property throws
                // InvalidCastException. The properties below work the same way.
                return (IDtmEvents)(object)_FrameApplication;
            }
        }

        public IFdtActiveX FdtActiveX
        {
            get
            {
                return (IFdtActiveX)(object)_FrameApplication;
            }
        }

        public IFdtContainer FdtContainer
        {
            get
            {
                // Needs no cast because the field already has this type.
                return _FrameApplication;
            }
        }

        public IFdtDialog FdtDialog
        {
            get
            {
                return (IFdtDialog)(object)_FrameApplication;
            }
        }

        public IFdtTopology FdtTopology
        {
            get
            {
                return (IFdtTopology)(object)_FrameApplication;
            }
        }

        public IDtmAuditTrailEvents DtmAuditTrailEvents
        {
            get
            {
                return (IDtmAuditTrailEvents)(object)_FrameApplication;
            }
        }
        #endregion FDT1.2 FrameApplication interfaces access methods
        
        #region Private Fields
        private IFdtContainer _FrameApplication;
        private readonly string _FrameInfo;
        #endregion Private Fields
    }
}
