using System.Data;

using ZenbeFen.DtmManager.DataAccess.Repositories.BaseRepositories;
using static ZenbeFen.DtmManager.Interfaces.DataBaseStructure.Tables;
using ZenbeFen.DtmManager.Interfaces.Repositories;

namespace ZenbeFen.DtmManager.DataAccess.Repositories
{
    public class AssemblyRepository : GenericRepositoryBase<Assembly.Columns>, IAssemblyRepository
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса AssemblyRepository.
        /// </summary>
        /// <param name="connection">Соединение с базой данных.</param>
        /// <param name="transaction">Транзакция с базой данных.</param>
        public AssemblyRepository(IDbConnection connection, IDbTransaction transaction)
            : base(connection, transaction, Assembly.TableName)
        {
        }
    }

    public class CommunicationInterfaceRepository : GenericRepositoryBase<CommunicationInterface.Columns>, ICommunicationInterfaceRepository
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса CommunicationInterfaceRepository.
        /// </summary>
        /// <param name="connection">Соединение с базой данных.</param>
        /// <param name="transaction">Транзакция с базой данных.</param>
        public CommunicationInterfaceRepository(IDbConnection connection, IDbTransaction transaction)
            : base(connection, transaction, CommunicationInterface.TableName)
        {
        }
    }

    public class CommunicationProfileRepository : GenericRepositoryBase<CommunicationProfile.Columns>, ICommunicationProfileRepository
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса CommunicationProfileRepository.
        /// </summary>
        /// <param name="connection">Соединение с базой данных.</param>
        /// <param name="transaction">Транзакция с базой данных.</param>
        public CommunicationProfileRepository(IDbConnection connection, IDbTransaction transaction)
            : base(connection, transaction, CommunicationProfile.TableName)
        {
        }
    }

    public class DeviceClassificationRepository : GenericRepositoryBase<DeviceClassification.Columns>, IDeviceClassificationRepository
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса DeviceClassificationRepository.
        /// </summary>
        /// <param name="connection">Соединение с базой данных.</param>
        /// <param name="transaction">Транзакция с базой данных.</param>
        public DeviceClassificationRepository(IDbConnection connection, IDbTransaction transaction)
            : base(connection, transaction, DeviceClassification.TableName)
        {
        }
    }

    public class DeviceTypeDocumentRepository : GenericRepositoryBase<DeviceTypeDocument.Columns>, IDeviceTypeDocumentRepository
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса DeviceTypeDocumentRepository.
        /// </summary>
        /// <param name="connection">Соединение с базой данных.</param>
        /// <param name="transaction">Транзакция с базой данных.</param>
        public DeviceTypeDocumentRepository(IDbConnection connection, IDbTransaction transaction)
            : base(connection, transaction, DeviceTypeDocument.TableName)
        {
        }
    }

    public class DeviceTypeRevisionRepository : GenericRepositoryBase<DeviceTypeRevision.Columns>, IDeviceTypeRevisionRepository
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса DeviceTypeRevisionRepository.
        /// </summary>
        /// <param name="connection">Соединение с базой данных.</param>
        /// <param name="transaction">Транзакция с базой данных.</param>
        public DeviceTypeRevisionRepository(IDbConnection connection, IDbTransaction transaction)
            : base(connection, transaction, DeviceTypeRevision.TableName)
        {
        }
    }

    public class DocumentRepository : GenericRepositoryBase<Document.Columns>, IDocumentRepository
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса DocumentRepository.
        /// </summary>
        /// <param name="connection">Соединение с базой данных.</param>
        /// <param name="transaction">Транзакция с базой данных.</param>
        public DocumentRepository(IDbConnection connection, IDbTransaction transaction)
            : base(connection, transaction, Document.TableName)
        {
        }
    }

    public class DocumentTypeRepository : GenericRepositoryBase<DocumentType.Columns>, IDocumentTypeRepository
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса DocumentTypeRepository.
        /// </summary>
        /// <param name="connection">Соединение с базой данных.</param>
        /// <param name="transaction">Транзакция с базой данных.</param>
        public DocumentTypeRepository(IDbConnection connection, IDbTransaction transaction)
            : base(connection, transaction, DocumentType.TableName)
        {
        }
    }
}
