// Stands in for: FDT 2 .NET standard, Fdt.FdtList<T> and Fdt.FdtDatatype<T> (the base of FDT data objects).
namespace Fdt
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Runtime.Serialization;

    /// <summary>List of FDT data objects.</summary>
    [CollectionDataContract]
    [Serializable]
    public class FdtList<T> : List<T>
    {
        public FdtList()
        {
        }

        public FdtList(IEnumerable<T> items)
            : base(items)
        {
        }

        public FdtList(params T[] items)
            : base(items)
        {
        }

        /// <summary>A deep copy of the list and its items, made by a serialization round trip.</summary>
        public FdtList<T> Clone()
        {
            var serializer = new DataContractSerializer(GetType());
            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, this);
                stream.Position = 0;
                return (FdtList<T>)serializer.ReadObject(stream);
            }
        }
    }

    /// <summary>Base of FDT data objects: a data contract that can copy itself.</summary>
    [DataContract]
    [Serializable]
    public abstract class FdtDatatype<T> : ICloneable
        where T : FdtDatatype<T>
    {
        /// <summary>A deep copy, made by a serialization round trip of the object's runtime type (members of derived or
        /// generic types included: the round trip names each type by its full name).</summary>
        public virtual T Clone()
        {
            var serializer = new DataContractSerializer(GetType(), new DataContractSerializerSettings { DataContractResolver = new TypeNameResolver() });
            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, this);
                stream.Position = 0;
                return (T)serializer.ReadObject(stream);
            }
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        private sealed class TypeNameResolver : DataContractResolver
        {
            public override bool TryResolveType(Type type, Type declaredType, DataContractResolver knownTypeResolver, out System.Xml.XmlDictionaryString typeName, out System.Xml.XmlDictionaryString typeNamespace)
            {
                if (!knownTypeResolver.TryResolveType(type, declaredType, null, out typeName, out typeNamespace))
                {
                    var dictionary = new System.Xml.XmlDictionary();
                    typeName = dictionary.Add(type.FullName);
                    typeNamespace = dictionary.Add(type.Assembly.FullName);
                }
                return true;
            }

            public override Type ResolveName(string typeName, string typeNamespace, Type declaredType, DataContractResolver knownTypeResolver)
            {
                return knownTypeResolver.ResolveName(typeName, typeNamespace, declaredType, null) ?? Type.GetType(typeName + ", " + typeNamespace);
            }
        }
    }
}
