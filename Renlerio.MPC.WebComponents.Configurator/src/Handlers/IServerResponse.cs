namespace Renlerio.MPC.WebComponents.Configurator.Handlers
{
    /// <summary>
    /// The result part of a client-update response, serialized as its "result" member.
    /// </summary>
    public interface IServerResponse
    {
    }
}
