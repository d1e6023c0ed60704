/// <summary>
/// Server transport: send bytes per connection, report whether the send succeeded, and resolve
/// player addresses.
/// </summary>
public interface ITransportLayerServer
{
	void Start();
	void Shutdown();
	void CustomUpdate();
	bool SendMessage(byte[] _data, int _connectionID);
	PlayerAddress GetPlayerAddress(int _connectionID);
	void OnClientDisconnected(int _connectionID);
}
