using System.IO;
using System.Reflection;
using System.Runtime.Serialization;

namespace Fdi
{
    /// <summary>
    /// Stk: Requirements Collection
    /// Part of Stk: CR0765,CR0815,CR0816,CR0817
    /// Class that all datatype(both of fdt container and dtm datatypes) should inherit from
    /// </summary>
    [System.Serializable]
    [System.Runtime.Serialization.DataContract]
    public abstract class FdiDataType<T> : IVerifiable
    {
        /// <summary>
        /// Walks every public property and throws VerifyException for the first required data
        /// member found null; nested IVerifiable values are verified recursively instead of being
        /// null-checked.
        /// </summary>
        public void Verify()
        {
            foreach (var property in GetType().GetProperties())
            {
                var value = property.GetValue(this, null);

                object[] attributes = property.GetCustomAttributes(false);
                // The DataMemberAttribute is looked up among all attributes; a property without
                // one leaves member null and is not required.
                if (attributes.Length > 0)   // if any attributes exist for this property..
                {
                    var member = (DataMemberAttribute)System.Attribute.GetCustomAttribute(property, typeof(DataMemberAttribute), false);
                    // A non-null verifiable value is checked deeply, so one missing required
                    // member anywhere in the graph fails the whole object.
                    var verifiable = value as IVerifiable;
                    if (verifiable != null)
                    {
                        verifiable.Verify();
                    }
                    else if(value == null && member != null && member.IsRequired)  // if property is null but IsRequired is true..
                    {
                        throw new VerifyException(property.Name + " property is required, but null!");
                    }
                }
            }
        }

        /// <summary>
        /// Performs a deep copy of the data using serialization. This method is 
        /// used when passing data accross AppDomain boundaries to emulate FDT.
        /// </summary>
        /// <returns></returns>
        public virtual T Clone()
        {
            // Serializes with the runtime type rather than T, so members of the derived class are
            // copied too.
            var serializer = new DataContractSerializer(GetType());

            var ms = new MemoryStream();
            T data = default(T);
            try
            {
                serializer.WriteObject(ms, this);
                // The stream must be rewound after writing, or ReadObject would start at the end
                // and find nothing to read.
                ms.Seek(0, SeekOrigin.Begin);

                data = (T)serializer.ReadObject(ms);
            }
            finally
            {
                // The finally block disposes the stream whether or not serialization throws; a
                // failure propagates and no partial copy is returned.
                ms.Dispose();
            }

            return data;
        }
    }
}
