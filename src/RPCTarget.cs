/// <summary>
/// Selects who receives a call: the server, all clients, all but one, a single client, or lockstep.
/// </summary>
public enum RPCTarget {
	Server,
	AllClients,
	AllClientsExcept,
	SingleClient,
	Lockstep,
}
