/*
 * Converts between FDT and FDI progress types. ToFdi wraps an FDT progress display in
 * FdiProgressUi, and ToFdt copies the percentage and message into a new FDT ProgressInfo.
 */
namespace ZenbeFen.FdiDtm.UserInterface.FdiLayer
{
    static class FdtToFdiAdapter
    {
        public static Fdi.Frame.Ui.IProgressUi ToFdi(this Fdt.Frame.Ui.IProgressUi fdtProgress)
        {
            return new FdiProgressUi(fdtProgress);
        }


        public static Fdt.ProgressInfo ToFdt(this Fdi.ProgressInfo fdiProgress)
        {
            return new Fdt.ProgressInfo(fdiProgress.PercentComplete)
            {
                Message = fdiProgress.Message
            };
        }
    }
}
