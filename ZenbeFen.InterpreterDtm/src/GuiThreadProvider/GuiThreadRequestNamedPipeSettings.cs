/*
 * Holds the named-pipe constants for GUI-thread requests: a name template with one {0} slot, a
 * buffer size and a connect timeout.
 */
namespace ZenbeFen.InterpreterDtm.GuiThreadProvider
{
    internal class GuiThreadRequestNamedPipeSettings
    {
        /// <summary>
        /// 0 -> iDTM-FDI process identifier
        /// </summary>
        public const string PipeName = @"iDTM-FDI.GuiThreadRequestPipe.{0}";
        public const int BufferSize = 100;
        public const int ConnectTimeout = 1000; 
    }
}
