/*
 * Names the two values, Shared and ProjectInternal, that a scope setting takes.
 */
namespace Converters {
	internal enum ProjectScope {
		Shared,
		ProjectInternal
	}
}
