/*
 * Presents an FDT progress display through the FDI progress interface. UpdateProgress converts
 * each FDI ProgressInfo with ToFdt and forwards it to the wrapped display.
 */
using Fdt.Frame.Ui;

namespace ZenbeFen.FdiDtm.UserInterface.FdiLayer
{
    public class FdiProgressUi : Fdi.Frame.Ui.IProgressUi
    {
        /// <summary>
        /// The FDT progress display that receives every converted update.
        /// </summary>
        private Fdt.Frame.Ui.IProgressUi _FdtProgress;

        public FdiProgressUi(IProgressUi fdtProgress)
        {
            _FdtProgress = fdtProgress;
        }

        public void Dispose()
        {
        }

        public void UpdateProgress(Fdi.ProgressInfo progressInfo)
        {
            _FdtProgress.UpdateProgress(progressInfo.ToFdt());
        }

        public void EndProgress(Fdi.ProgressInfo progressInfo)
        {
        }
    }
}
