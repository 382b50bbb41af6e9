using System;
namespace Fdi
{
    /// <summary>
    /// 03/23/15
    /// Not covered by STK but required for interface support.
    /// Serves as a base class for datatypes that require id numbers.
    /// This is an abstract generic type, and the type of T is expected to
    /// match the type that derives from it
    /// </summary>
    [Serializable, System.Runtime.Serialization.DataContract]
    public abstract class BaseId<T>:Fdi.FdiDataType<T>
    {
        #region Properties

        /// <summary>
        /// The Guid alone decides equality; other members of a derived id, such as an update rate,
        /// are ignored.
        /// </summary>
        [System.Runtime.Serialization.DataMember(IsRequired = true)]
        private Guid Id { get; set; }

        #endregion

        protected BaseId()
        {
            // Every new instance gets a fresh Guid, so two ids built separately are never equal; a
            // deserialized copy keeps the Guid and compares equal to its source.
            Id  = Guid.NewGuid();
        }

        /// <summary>
        /// Cannot use static method here since operator== is already
        /// in place, so we have to use the operator in the argument
        /// test
        /// </summary>
        public static bool operator ==( BaseId<T> leftOperand
                                      , BaseId<T> rightOperand
                                      )
        {
            // if the same object, or both null, return true;
            if (object.ReferenceEquals(leftOperand, rightOperand))
            {
                // Both references are the same object or both are null.
                return true;
            }

            // Be careful here - we can't test for "null" since we
            // would recursively call this operator. Since we
            // have a reference equals above, this code will be
            // executed after we know that *one* is null -
            // safe then to use reference test 
            if (((object)leftOperand == null) || ((object)rightOperand == null))
            {
                // Casting to object avoids calling this operator again, which would recurse
                // forever.
                return false;
            }

            return leftOperand.Id == rightOperand.Id;
        }


        public static bool operator !=( BaseId<T> leftOperand
                                      , BaseId<T> rightOperand
                                      )
        {
            // Defined through == so the two operators can never disagree.
            return (leftOperand == rightOperand) == false;
        }

        public override bool Equals(object obj)
        {
            // default to false - even if someone were to
            // pass in a null, we don't want to say it equaled (IE the above test)
            // if it is in fact null
            bool areEqual = false;

            // Equals works across any BaseId<T> of the same T; a different id type or null gives
            // false.
            BaseId<T> testId = obj as BaseId<T>;

            if (null != testId)
            {
                areEqual = (testId.Id == this.Id);
            }

            return areEqual;
        }

        /// <summary>
        /// Must implement to satisfy interface contract
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // The hash follows the Guid, so it stays consistent with Equals and ids work as
            // dictionary keys.
            return Id.GetHashCode();
        }
    }
}
