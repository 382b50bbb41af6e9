namespace ZenbeFen.FdiDtm.UserInterface
{
    /// <summary>
    /// The About page of the DTM; it shows what <see cref="DtmAboutFunctionViewModel"/> provides.
    /// </summary>
    public partial class DtmAboutFunctionView
    {
        public DtmAboutFunctionView()
        {
            InitializeComponent();
        }
    }
}
