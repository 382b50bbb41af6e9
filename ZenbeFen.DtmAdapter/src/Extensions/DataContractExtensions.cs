/*
 * Converts adapter messages, message lists, exceptions and data-subset lists to and from byte
 * arrays with DataContractSerializer, building a fresh serializer per call for the declared root
 * type. The message serializers register the adapter's known message types so derived messages
 * round-trip through the base root type. Exceptions carry their own known-type list as a
 * semicolon-separated string of assembly-qualified names, produced on write and resolved back
 * through ToType on read. Each ToBytes pairs with the matching reader, and both sides must use the
 * same root type for the bytes to read back.
 */
using System.Linq;

namespace ZenbeFen.DtmAdapter.Extensions
{
    internal static class DataContractExtensions
    {
        #region [Private]

        /// <summary>
        /// Writes the object into a memory stream and copies the whole stream into an array sized
        /// to its length, so the result is exactly the serialized bytes.
        /// </summary>
        private static byte[] Serialize(this System.Runtime.Serialization.DataContractSerializer serializer, object o)
        {
            byte[] bytes;
            using (System.IO.MemoryStream stream = new System.IO.MemoryStream())
            {
                serializer.WriteObject(stream, o);
                // Writing leaves the position at the end; without rewinding to zero the read would
                // copy nothing.
                stream.Position = 0L;
                bytes = new byte[stream.Length];
                // The length cast to int holds for payloads under 2 GB, and one Read is enough
                // because a MemoryStream returns every requested byte still available.
                stream.Read(bytes, 0, (int)stream.Length);
            }

            return bytes;
        }

        /// <summary>
        /// Copies the bytes into a stream and reads one object back; callers cast the result to the
        /// expected root type, so bytes written under another root type fail either in ReadObject
        /// or at the cast.
        /// </summary>
        private static object Deserialize(this System.Runtime.Serialization.DataContractSerializer serializer, byte[] bytes)
        {
            object o = null;
            using (System.IO.MemoryStream stream = new System.IO.MemoryStream())
            {
                stream.Write(bytes, 0, bytes.Length);
                // Rewinding after the write is required so that ReadObject starts at the first
                // byte instead of at the end.
                stream.Position = 0L;
                o = serializer.ReadObject(stream);
            }
            return o;
        }

        #endregion

        #region [Request]

        /// <summary>
        /// The known types list lets the serializer accept concrete subclasses of DtmRequestMessage
        /// under the base root type.
        /// </summary>
        public static byte[] ToBytes(this Fdt.Dtm.DtmRequestMessage message)
        {
            return Serialize(new System.Runtime.Serialization.DataContractSerializer(
                typeof(Fdt.Dtm.DtmRequestMessage), Managers.FunctionManagement.Messages.KnownAdapterMessages.Types), message);
        }

        /// <summary>
        /// Reads the message as the base request type and then casts, so T must match the actual
        /// message class or an InvalidCastException is thrown.
        /// </summary>
        public static T ToRequestMessage<T>(this byte[] messageBytes) where T : Fdt.Dtm.DtmRequestMessage
        {
            return (T)messageBytes.ToRequestMessage();
        }

        public static Fdt.Dtm.DtmRequestMessage ToRequestMessage(this byte[] messageBytes)
        {
            return (Fdt.Dtm.DtmRequestMessage)Deserialize(new System.Runtime.Serialization.DataContractSerializer(
                typeof(Fdt.Dtm.DtmRequestMessage), Managers.FunctionManagement.Messages.KnownAdapterMessages.Types), messageBytes);
        }

        #endregion

        #region [Response]

        public static byte[] ToBytes(this Fdt.Dtm.DtmResponseMessage message)
        {
            return Serialize(new System.Runtime.Serialization.DataContractSerializer(
                typeof(Fdt.Dtm.DtmResponseMessage), Managers.FunctionManagement.Messages.KnownAdapterMessages.Types), message);
        }

        /// <summary>
        /// As with the request variant, a T that does not match the stored message class fails at
        /// the cast with InvalidCastException.
        /// </summary>
        public static T ToResponseMessage<T>(this byte[] messageBytes) where T : Fdt.Dtm.DtmResponseMessage
        {
            return (T)messageBytes.ToResponseMessage();
        }

        public static Fdt.Dtm.DtmResponseMessage ToResponseMessage(this byte[] messageBytes)
        {
            return (Fdt.Dtm.DtmResponseMessage)Deserialize(new System.Runtime.Serialization.DataContractSerializer(
                typeof(Fdt.Dtm.DtmResponseMessage), Managers.FunctionManagement.Messages.KnownAdapterMessages.Types), messageBytes);
        }

        #endregion

        #region [RequestList]

        /// <summary>
        /// Lists use the list type as the root, with the same known types, so list bytes must be
        /// read back through ToRequestMessageList, not ToRequestMessage.
        /// </summary>
        public static byte[] ToBytes(this Fdt.FdtList<Fdt.Dtm.DtmRequestMessage> messageList)
        {
            return Serialize(new System.Runtime.Serialization.DataContractSerializer(
                typeof(Fdt.FdtList<Fdt.Dtm.DtmRequestMessage>), Managers.FunctionManagement.Messages.KnownAdapterMessages.Types), messageList);
        }

        public static Fdt.FdtList<Fdt.Dtm.DtmRequestMessage> ToRequestMessageList(this byte[] messageBytes)
        {
            return (Fdt.FdtList<Fdt.Dtm.DtmRequestMessage>)
                Deserialize(new System.Runtime.Serialization.DataContractSerializer(
                typeof(Fdt.FdtList<Fdt.Dtm.DtmRequestMessage>), Managers.FunctionManagement.Messages.KnownAdapterMessages.Types), messageBytes);
        }

        #endregion

        #region [ResponeList]

        public static byte[] ToBytes(this Fdt.FdtList<Fdt.Dtm.DtmResponseMessage> messageList)
        {
            return Serialize(new System.Runtime.Serialization.DataContractSerializer(
                typeof(Fdt.FdtList<Fdt.Dtm.DtmResponseMessage>), Managers.FunctionManagement.Messages.KnownAdapterMessages.Types), messageList);
        }

        public static Fdt.FdtList<Fdt.Dtm.DtmResponseMessage> ToResponseMessageList(this byte[] messageBytes)
        {
            return (Fdt.FdtList<Fdt.Dtm.DtmResponseMessage>)
                Deserialize(new System.Runtime.Serialization.DataContractSerializer(
                typeof(Fdt.FdtList<Fdt.Dtm.DtmResponseMessage>), Managers.FunctionManagement.Messages.KnownAdapterMessages.Types), messageBytes);
        }

        #endregion

        #region [EventList]

        public static byte[] ToBytes(this Fdt.FdtList<Fdt.Dtm.DtmEventMessage> messageList)
        {
            return Serialize(new System.Runtime.Serialization.DataContractSerializer(
                typeof(Fdt.FdtList<Fdt.Dtm.DtmEventMessage>), Managers.FunctionManagement.Messages.KnownAdapterMessages.Types), messageList);
        }

        public static Fdt.FdtList<Fdt.Dtm.DtmEventMessage> ToEventMessageList(this byte[] messageBytes)
        {
            return (Fdt.FdtList<Fdt.Dtm.DtmEventMessage>)
                Deserialize(new System.Runtime.Serialization.DataContractSerializer(
                typeof(Fdt.FdtList<Fdt.Dtm.DtmEventMessage>), Managers.FunctionManagement.Messages.KnownAdapterMessages.Types), messageBytes);
        }

        #endregion

        #region [Exception]

        /// <summary>
        /// Walks the exception and its InnerException chain, collecting each exception's runtime
        /// type and the runtime type of its Data dictionary. For an InvalidOperationException
        /// wrapping an IOException, the list holds four entries: the exception type, then its Data
        /// type, for each level. The Data type repeats, and duplicates are kept in both the array
        /// and the string.
        /// </summary>
        private static System.Type[] GetKnownTypes(this System.Exception exception, out string knownTypes)
        {
            // create a list add all Exception Types to it
            var knownTypesList = new System.Collections.Generic.List<System.Type>();
            while (exception != null)
            {
                knownTypesList.Add(exception.GetType());
                knownTypesList.Add(exception.Data.GetType());
                exception = exception.InnerException;
            }

            // convert the knownTypeList to a standardized format
            knownTypes = string.Join(";", knownTypesList.Select((x) => x.AssemblyQualifiedName));

            // convert list to an array of types and return it
            return knownTypesList.ToArray();
        }

        /// <summary>
        /// The out string has to travel with the bytes, because ToException needs it to rebuild the
        /// known-type list. The root is declared as System.Exception, so subclasses in the chain
        /// are accepted through the known types.
        /// </summary>
        public static byte[] ToBytes(this System.Exception exception, out string knownTypes)
        {
            var knowTypes = exception.GetKnownTypes(out knownTypes);
            return Serialize(new System.Runtime.Serialization.DataContractSerializer(
                typeof(System.Exception), knowTypes), exception);
        }

        /// <summary>
        /// Names are resolved through ToType and filtered before use. Names that do not resolve, or
        /// that name neither an exception nor the expected Data dictionary type, are dropped
        /// instead of being passed to the serializer.
        /// </summary>
        public static System.Exception ToException(this byte[] exceptionBytes, string knownTypes)
        {
            // ToType returns null for names it cannot resolve, and IsExceptionKnownType then
            // rejects that null.
            var types = knownTypes.Split(';').Select(ToType).Where(IsExceptionKnownType);
            return Deserialize(new System.Runtime.Serialization.DataContractSerializer(
                typeof(System.Exception), types), exceptionBytes) as System.Exception;
        }

        /// <summary>
        /// Accepts exception types and the exact runtime type of a new Exception's Data dictionary;
        /// any other type is filtered out.
        /// </summary>
        private static bool IsExceptionKnownType(System.Type type)
        {
            return type != null
                && (typeof(System.Exception).IsAssignableFrom(type)
                    || type == new System.Exception().Data.GetType());
        }

        #endregion

        #region [DataSubsetInfoList]

        /// <summary>
        /// Unlike the message helpers, no extra known types are supplied to this serializer.
        /// </summary>
        public static byte[] ToBytes(this Fdt.FdtList<Fdt.Frame.Storage.DataSubsetInfo> subsets)
        {
            return Serialize(new System.Runtime.Serialization.DataContractSerializer(
                typeof(Fdt.FdtList<Fdt.Frame.Storage.DataSubsetInfo>)), subsets);
        }

        public static Fdt.FdtList<Fdt.Frame.Storage.DataSubsetInfo> ToDataSubsetInfoList(this byte[] subsetBytes)
        {
            return (Fdt.FdtList<Fdt.Frame.Storage.DataSubsetInfo>)
                Deserialize(new System.Runtime.Serialization.DataContractSerializer(
                typeof(Fdt.FdtList<Fdt.Frame.Storage.DataSubsetInfo>)), subsetBytes);
        }

        #endregion

        /// <summary>
        /// The fixed assembly-qualified names of the listed exception types map straight to their
        /// compile-time types, without name-based loading; any other name goes to Type.GetType.
        /// </summary>
        public static System.Type ToType(this string typeName)
        {
            switch (typeName)
            {
                // FDI Exceptions
                case "Fdi.FdiException, FdiStandard, Version=1.3.0.0, Culture=neutral, PublicKeyToken=a591af567772af2f": return typeof(Fdi.FdiException);
                case "Fdi.FdiAccessDeniedException, FdiStandard, Version=1.3.0.0, Culture=neutral, PublicKeyToken=a591af567772af2f": return typeof(Fdi.FdiAccessDeniedException);
                case "Fdi.FdiAlreadyLockedException, FdiStandard, Version=1.3.0.0, Culture=neutral, PublicKeyToken=a591af567772af2f": return typeof(Fdi.FdiAlreadyLockedException);
                case "Fdi.FdiAlreadyOpenedModalException, FdiStandard, Version=1.3.0.0, Culture=neutral, PublicKeyToken=a591af567772af2f": return typeof(Fdi.FdiAlreadyOpenedModalException);
                case "Fdi.FdiAlreadyOpenedNonModalException, FdiStandard, Version=1.3.0.0, Culture=neutral, PublicKeyToken=a591af567772af2f": return typeof(Fdi.FdiAlreadyOpenedNonModalException);
                case "Fdi.FdiCannotCloseUiException, FdiStandard, Version=1.3.0.0, Culture=neutral, PublicKeyToken=a591af567772af2f": return typeof(Fdi.FdiCannotCloseUiException);
                case "Fdi.FdiInvalidArgumentsException, FdiStandard, Version=1.3.0.0, Culture=neutral, PublicKeyToken=a591af567772af2f": return typeof(Fdi.FdiInvalidArgumentsException);
                case "Fdi.FdiInvalidNodeException, FdiStandard, Version=1.3.0.0, Culture=neutral, PublicKeyToken=a591af567772af2f": return typeof(Fdi.FdiInvalidNodeException);
                case "Fdi.FdiInvalidSubscriptionIdException, FdiStandard, Version=1.3.0.0, Culture=neutral, PublicKeyToken=a591af567772af2f": return typeof(Fdi.FdiInvalidSubscriptionIdException);
                case "Fdi.FdiIOException, FdiStandard, Version=1.3.0.0, Culture=neutral, PublicKeyToken=a591af567772af2f": return typeof(Fdi.FdiIOException);
                case "Fdi.FdiLockRequiredException, FdiStandard, Version=1.3.0.0, Culture=neutral, PublicKeyToken=a591af567772af2f": return typeof(Fdi.FdiLockRequiredException);
                case "Fdi.FdiMaxAgeInvalidException, FdiStandard, Version=1.3.0.0, Culture=neutral, PublicKeyToken=a591af567772af2f": return typeof(Fdi.FdiMaxAgeInvalidException);
                case "Fdi.FdiNothingToDoException, FdiStandard, Version=1.3.0.0, Culture=neutral, PublicKeyToken=a591af567772af2f": return typeof(Fdi.FdiNothingToDoException);
                case "Fdi.FdiNotSupportedException, FdiStandard, Version=1.3.0.0, Culture=neutral, PublicKeyToken=a591af567772af2f": return typeof(Fdi.FdiNotSupportedException);
                case "Fdi.FdiOutOfMemoryException, FdiStandard, Version=1.3.0.0, Culture=neutral, PublicKeyToken=a591af567772af2f": return typeof(Fdi.FdiOutOfMemoryException);
                case "Fdi.FdiRequestCancelledException, FdiStandard, Version=1.3.0.0, Culture=neutral, PublicKeyToken=a591af567772af2f": return typeof(Fdi.FdiRequestCancelledException);
                case "Fdi.FdiServiceResultException , FdiStandard, Version=1.3.0.0, Culture=neutral, PublicKeyToken=a591af567772af2f": return typeof(Fdi.FdiServiceResultException);
                case "Fdi.FdiTimeoutException, FdiStandard, Version=1.3.0.0, Culture=neutral, PublicKeyToken=a591af567772af2f": return typeof(Fdi.FdiTimeoutException);
                case "Fdi.FdiTooManyOperationsException, FdiStandard, Version=1.3.0.0, Culture=neutral, PublicKeyToken=a591af567772af2f": return typeof(Fdi.FdiTooManyOperationsException);
                case "Fdi.FdiTooManySubscriptionsException , FdiStandard, Version=1.3.0.0, Culture=neutral, PublicKeyToken=a591af567772af2f": return typeof(Fdi.FdiTooManySubscriptionsException);
                case "Fdi.FdiUnexpectedErrorException, FdiStandard, Version=1.3.0.0, Culture=neutral, PublicKeyToken=a591af567772af2f": return typeof(Fdi.FdiUnexpectedErrorException);
                case "Fdi.VerifyException, FdiStandard, Version=1.3.0.0, Culture=neutral, PublicKeyToken=a591af567772af2f": return typeof(Fdi.VerifyException);

                // Type.GetType with a single string argument returns null, rather than throwing,
                // when the type cannot be found.
                default: return System.Type.GetType(typeName);
            }
        }
    }
}
