using System.Reflection;
using System.Runtime.Serialization;
using ZenbeFen.FdiDtm.DatasetManagement.Persistence;

namespace ZenbeFen.DtmAdapter.Managers.DatasetManagement
{
    /// <summary>
    /// Base of the adapter's persisted objects: each carries the version of the persistence format it was written in.
    /// </summary>
    [DataContract(Namespace = "http://schemas.zenbefen.de/2017/10/idtm-fdi/persistence")]
    [Obfuscation(Exclude = true)]
    internal abstract class PersistenceObject : IPersistenceObject
    {
        /// <summary>The format written now (the version 011's persisted objects write as well).</summary>
        internal const int CurrentPersistenceVersion = 1;

        protected PersistenceObject()
        {
            PersistenceVersion = CurrentPersistenceVersion;
        }

        [DataMember]
        public int PersistenceVersion { get; set; }
    }
}
