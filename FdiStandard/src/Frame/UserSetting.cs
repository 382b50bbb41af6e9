namespace Fdi.Frame
{
    /// <summary>
    /// Part of Req: 2.5        
    /// Part of Stk: CR0765.2, CR0815.2,CR0817,CR0817.1
    /// </summary>
    [System.Serializable]
    [System.Runtime.Serialization.DataContract]
    public class UserSetting : FdiDataType<UserSetting>
    {
        /// <summary>
        /// This parameter takes the setting's fully qualified key
        /// </summary>
        [System.Runtime.Serialization.DataMember(IsRequired = true)]
        public string Name { get; set; }

        /// <summary>
        /// This parameter takes the setting's fully qualified value
        /// </summary>
        [System.Runtime.Serialization.DataMember(IsRequired = true)]
        public string Value { get; set; }

        #region Constructors

        /// <summary>
        /// Class's constructor, here the values of properties are set.
        /// </summary>
        /// <param name="name">This parameter sets the setting's fully qualified key</param>
        /// <param name="value">This parameter sets the setting's fully qualified value</param>
        public UserSetting(string name, string value)
        {
            // A null name or value is stored as given and rejected later by Verify.
            this.Name = name;
            this.Value = value;
        }

        #endregion        
    }
}
