namespace ZenbeFen.FdiDtm.ProtocolSupport
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;
    using Fdt;

    /// <summary>
    /// A tree of UI parameters. SelectedId names one entry of Items.
    /// </summary>
    [DataContract]
    public class UiParameterData : FdtDatatype<UiParameterData>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UiParameterData"/> class.
        /// </summary>
        /// <param name="id"> The id. </param>
        /// <param name="name"> The name. </param>
        /// <param name="selectedId"> The selectedId. </param>
        /// <param name="items"> The container </param>
        /// <param name="isLocked"> The isLocked value. </param>
        public UiParameterData(string id, string name, string selectedId, List<UiParameterData> items, bool isLocked)
        {
            Id = id;
            Name = name;
            SelectedId = selectedId;
            Items = new FdtList<UiParameterData>();
            // A null items argument throws here.
            items.ForEach(item => Items.Add(item));
            IsLocked = isLocked;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UiParameterData"/> class.
        /// </summary>
        /// <param name="id"> The id. </param>
        /// <param name="name"> The name. </param>
        public UiParameterData(string id, string name)
        {
            // This overload leaves Items null, so SelectedIdReference returns null.
            Id = id;
            Name = name;
        }

        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string SelectedId { get; set; }

        public UiParameterData SelectedIdReference
        {
            // Single throws when no item, or more than one, has the SelectedId.
            get => Items?.Single(itm => itm.Id == SelectedId);
            set => SelectedId = value?.Id;
        }

        [DataMember]
        public FdtList<UiParameterData> Items { get; set; }

        [DataMember]
        public bool IsLocked { get; set; }

        public override UiParameterData Clone()
        {
            // SelectedId and IsLocked are copied only when Items is non-null, so a clone of a leaf
            // resets them.
            var result = new UiParameterData(Id, Name);

            if (Items != null)
            {
                result.Items = Items.Clone();
                result.SelectedId = SelectedId;
                result.IsLocked = IsLocked;
            }

            return result;
        }
    }
}
