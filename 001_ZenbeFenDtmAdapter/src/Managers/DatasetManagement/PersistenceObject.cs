using System.Reflection;
using System.Runtime.Serialization;
using ZenbeFen.FdiDtm.DatasetManagement.Persistence;

namespace ZenbeFen.DtmAdapter.Managers.DatasetManagement
{
    /// <summary>
    /// Base of the adapter's persisted objects: each carries the version of the persistence format it was written in,
    /// so that older data can be migrated when it is read.
    /// </summary>
    [DataContract(Namespace = "http://schemas.zenbefen.de/2017/10/idtm-fdi/persistence")]
    [Obfuscation(Exclude = true)]
    internal abstract class PersistenceObject : IPersistenceObject
    {
        /// <summary>The format written now; the V1 format is the one the migrations rewrite.</summary>
        internal const int CurrentPersistenceVersion = 2;

        protected PersistenceObject()
        {
            PersistenceVersion = CurrentPersistenceVersion;
        }

        [DataMember]
        public int PersistenceVersion { get; set; }
    }
}
