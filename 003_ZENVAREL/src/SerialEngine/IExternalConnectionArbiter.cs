namespace ZENVAREL.SerialEngine
{
    /// <summary>
    /// The service that lets other programs ask this one to release and restore its ports.
    /// </summary>
    public interface IExternalConnectionArbiter
    {
    }
}
