namespace PluginLib.FileHelpers
{
	/// <summary>
	/// A file that a worker reads, known by its path.
	/// </summary>
	public interface IFileWorker
	{
		string Path { get; }
	}
}
