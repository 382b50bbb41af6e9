/*
 * Thread a call runs on: default, GUI thread or thread pool.
 */
namespace ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Types
{
    internal enum ThreadModes
    {
        Default = 0,
        GUIThread = 1,
        ThreadPool = 2

    }
}
