namespace Renlerio.Common.Threading
{
    /// <summary>
    /// A callback for the results from executing a foreach operation using multiple threads.
    /// </summary>
    /// <param name="threadIndex">The thread index.</param>
    public delegate void ExecuteParallelCallback(int threadIndex);
}
