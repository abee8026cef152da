/*
 * A CommandRunner that keeps an IRegistryManager from its constructor and one stored string value.
 */
using CurveDrawerNS.Entities.RegistryManagerNS;

internal sealed class RegistryStorageHandler : CommandRunner
{
	private readonly IRegistryManager registryManager;

	private string storedValue;

	public RegistryStorageHandler(IRegistryManager manager)
	{
		registryManager = manager;
	}
}
