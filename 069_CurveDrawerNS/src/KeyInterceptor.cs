/// <summary>
/// Implements IEditModeController and keeps a single KeyInterception instance.
/// </summary>
internal sealed class KeyInterceptor: IEditModeController
{
	private KeyInterception.KeyInterception _keyInterception;
}
