using System;
using System.Text;

namespace ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Text
{
    /// <summary>
    /// Provides a possibility to specify string parts, which are possible that they can be changed during string lifetime. 
    /// This mean that the proccess of string concatenation is moved to the time of string use not to contruct time. 
    /// </summary>
    internal class LazyString
    {
        /// <summary>
        /// Parts of the string.
        /// </summary>
        private object[] _Parts;
        /// <summary>
        /// Contructor of the <see cref="LazyString"/>
        /// </summary>
        /// <param name="Parts">Parts of the string. All parts of the string can be objects of any type.</param>
        public LazyString(params object[] Parts)
        {
            // The parts array is kept by reference, so changes to its elements or to the objects
            // it holds show up in later ToString calls; that late binding is what makes the string
            // lazy.
            _Parts = Parts;
        }
        /// <summary>
        /// Contructor of the <see cref="LazyString"/>
        /// </summary>
        /// <param name="Parts">Parts of the string. All parts of the string must be <see cref="String"/> type.</param>
        public LazyString(string[] Parts)
        {
            // The cast keeps the same array, so later changes to the string array are still seen,
            // and storing a non-string into it throws ArrayTypeMismatchException.
            this._Parts = (object[])Parts;
        }
        /// <summary>
        /// Converts LazySting to a <see cref="String"/>.
        /// </summary>
        /// <returns>Returns concatenated string, which consist of all parts of the LazyString.</returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder(255);
            for (int i = 0; i < _Parts.Length; i++)
            {
                try
                {
                    // A null part becomes "<null>" and a part whose ToString throws becomes
                    // "<Exception: message>", so building log text never throws for a bad part.
                    if (_Parts[i] != null)
                        sb.Append(_Parts[i].ToString());
                    else
                        sb.Append("<null>");
                }
                catch (Exception ex)
                {
                    sb.Append("<Exception: ");
                    sb.Append(ex.Message);
                    sb.Append(">");
                }
            }
            return sb.ToString();
        }

    }
}
