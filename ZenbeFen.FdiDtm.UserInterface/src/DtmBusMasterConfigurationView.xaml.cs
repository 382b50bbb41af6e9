namespace ZenbeFen.FdiDtm.UserInterface
{
    /// <summary>
    /// The bus-master configuration page: the slot parameters of <see cref="DtmBusMasterConfigurationViewModel"/> and Save.
    /// </summary>
    public partial class DtmBusMasterConfigurationView
    {
        public DtmBusMasterConfigurationView()
        {
            InitializeComponent();
        }
    }
}
