/*
 * Maps a modify type to a fixed set of five flags, all set once in the constructor. Offset and
 * mirror can change only there, while keep-source, duplicate and move also have public setters.
 */
using CurveDrawerNS.Misc;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class ModifyFlags
{
	private bool _offset;
	private bool _mirror;
	private bool _keepSource;
	private bool _duplicate;
	private bool _move;

	public ModifyFlags(ModifyType type)
	{
		switch (type)
		{
			case ModifyType.MirrorByDrawing:
			case ModifyType.MirrorByPicking:
				SetMirrorMode();
				break;
			case ModifyType.Offset:
				SetOffsetMode();
				break;
			case ModifyType.Copy:
				SetCopyMode();
				break;
			case ModifyType.Move:
				SetMoveMode();
				break;
			default:
				SetDefaultMode();
				break;
		}
	}

	#region Interface Method(s)

	public bool GetOffsetFlag() => _offset;

	private void SetOffsetFlag(bool value) => _offset = value;

	public bool GetMirrorFlag() => _mirror;

	private void SetMirrorFlag(bool value) => _mirror = value;

	public bool GetKeepSourceFlag() => _keepSource;

	public void SetKeepSourceFlag(bool value) => _keepSource = value;

	public bool GetDuplicateFlag() => _duplicate;

	public void SetDuplicateFlag(bool value) => _duplicate = value;

	public bool GetMoveFlag() => _move;

	public void SetMoveFlag(bool value) => _move = value;

	#endregion

	private void SetMoveMode()
	{
		SetOffsetFlag(false);
		SetMirrorFlag(false);
		SetKeepSourceFlag(false);
		SetDuplicateFlag(false);
		SetMoveFlag(true);
	}

	/// <summary>
	/// Copy is the only mode that sets keep-source and duplicate.
	/// </summary>
	private void SetCopyMode()
	{
		SetOffsetFlag(false);
		SetMirrorFlag(false);
		SetKeepSourceFlag(true);
		SetDuplicateFlag(true);
		SetMoveFlag(false);
	}

	/// <summary>
	/// Offset mode also sets the mirror flag, so only the offset flag tells it apart from mirror
	/// mode.
	/// </summary>
	private void SetOffsetMode()
	{
		SetOffsetFlag(true);
		SetMirrorFlag(true);
		SetKeepSourceFlag(false);
		SetDuplicateFlag(false);
		SetMoveFlag(false);
	}

	private void SetMirrorMode()
	{
		SetOffsetFlag(false);
		SetMirrorFlag(true);
		SetKeepSourceFlag(false);
		SetDuplicateFlag(false);
		SetMoveFlag(false);
	}

	/// <summary>
	/// Any type without its own case, such as Split or Delete, leaves every flag false.
	/// </summary>
	private void SetDefaultMode()
	{
		SetOffsetFlag(false);
		SetMirrorFlag(false);
		SetKeepSourceFlag(false);
		SetDuplicateFlag(false);
		SetMoveFlag(false);
	}
}
