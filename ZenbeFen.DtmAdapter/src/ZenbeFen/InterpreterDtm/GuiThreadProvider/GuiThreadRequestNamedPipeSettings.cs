namespace ZenbeFen.InterpreterDtm.GuiThreadProvider
{
    /// <summary>
    /// Represents various constants for the GuiThreadRequestNamedPipe-Settings.
    /// </summary>
    internal class GuiThreadRequestNamedPipeSettings
    {
        /// <summary>
        /// Name of the pipe with a placeholder for the creatureId
        /// </summary>
        public const string PipeName = "iDTM-FDI.GuiThreadRequestPipe.{0}";

        /// <summary>
        /// Size of internal Buffer for pipe communication.
        /// </summary>
        public const int BufferSize = 100;

        /// <summary>
        /// Timeout to wait in case of no connection to pipe.
        /// </summary>
        public const int ConnectTimeout = 1000;

    }


}
