using Fdt.Dtm.CommonComponent.Contract.DtmOperations;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;

namespace ZenbeFen.FdiDtm.Core
{
    /// <summary>
    /// Named group in which DTM operations are executed.
    /// </summary>
    public class DtmOperationExecutionGroup
    {
        /// <summary>
        /// <inheritdoc cref="DtmOperationExecutionGroup"/>
        /// </summary>
        /// <param name="name">Name of the thread group, it should be unique and not equal to any existing group.</param>
        /// <param name="executionType">Execution mode; by default <see cref="DtmOperationExecutionType.Synchronous"/>.</param>
        /// <param name="threadType">Asynchronous operation capabilities.</param>
        public DtmOperationExecutionGroup(string name, DtmOperationExecutionType executionType = default(DtmOperationExecutionType), DtmOperationThreadType threadType = default(DtmOperationThreadType))
        {
            // Name must be unique, since the controller looks groups up by name alone.
            Name = name;
            ExecutionType = executionType;
            // When no thread type is passed, the enum's default value is used.
            ThreadType = threadType;
        }

        /// <summary>
        /// Execution group name set during instantiation.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Execution mode set during instantiation.
        /// </summary>
        public DtmOperationExecutionType ExecutionType { get; private set; }

        /// <summary>
        /// Asynchronous operation capabilities set during instantiation.
        /// </summary>
        public DtmOperationThreadType ThreadType { get; private set; }
    }
}
