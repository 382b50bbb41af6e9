// Namespaces of this assembly (and the FdiStandard alias target) that some files import although no type of theirs
// is used: declared here so that the imports resolve.
namespace FdiStandard { }
namespace ZenbeFen.DtmAdapter.BrinoLin.BasicDataTypes.OutputTypes { }
namespace ZenbeFen.DtmAdapter.BrinoLin.Components.ComponentConnection.Contract.Communication.AccessPoint.Interfaces { }
namespace ZenbeFen.DtmAdapter.BrinoLin.Components.ComponentConnection.Contract.Communication.AccessPoint.Tags { }
namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.FDT.Posix { }
namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DtmSemantic { }
namespace ZenbeFen.DtmAdapter.BrinoLin.Components.Types { }
namespace ZenbeFen.DtmAdapter.BrinoLin.Diagnostics { }
namespace ZenbeFen.DtmAdapter.BrinoLin.Common { }
namespace ZenbeFen.DtmAdapter.Infrastructure.Diagnostics { }
namespace ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.AppDomains { }
namespace ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.DesignByContract.Infrastructure { }
namespace ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Diagnostics { }
namespace ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Events { }
namespace ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.GUIThreadProvider.Interfaces { }
namespace ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.TransactionalData.TranscationalTypes { }
namespace ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Utils.Xml { }
namespace ZenbeFen.DtmAdapter.BrinoLin.Services.DtmManagement.GenericTypes { }
namespace ZenbeFen.DtmAdapter.Core.Contracts.Functions { }
namespace ZenbeFen.DtmAdapter.Interfaces.DTM { }
namespace ZenbeFen.DtmAdapter.Types.Exceptions { }
namespace ZenbeFen.DtmAdapter.Wrapper { }
namespace ZenbeFen.DtmAdapter.Managers.CommunicationManagement.Messages { }
namespace ZenbeFen.DtmAdapter.Managers.DatasetManagement.Messages { }
namespace ZenbeFen.DtmAdapter.BrinoLin.Dtm.Fdt100 { }
