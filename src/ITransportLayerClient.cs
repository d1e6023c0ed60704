/// <summary>
/// Client transport: start from a lobby id string, pump updates, send bytes, shut down.
/// </summary>
public interface ITransportLayerClient
{
	void Start(string lobbyIdStr);
	void Shutdown();
	void CustomUpdate();
	void SendMessage(byte[] _data);
}
