/*
 * Maps a version string to the path of the resulting start project.
 */
namespace ResultingSurfaceIoC.Entities.ResourceFactoryNS;

public interface IResourceFactory
{
  string GetPathForResultingStartProject(string version);
}
