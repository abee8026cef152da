/*
 * Holds one number array's settings; the constructor leaves Increment null, which the display
 * routines read as plain string mode.
 */
namespace prjNumberArray
{
	public class clNumberArrayInfo
	{
		public string SelectElementType;

		public string EditableParameter;

		public string PreStartValue;

		public string StartValue;

		public object Increment;

		public string Prefix;

		public string Suffix;

		public string SelectionType;

		public bool Format;

		public clNumberArrayInfo()
		{
			this.Increment = null;
			this.Format = false;
		}
	}
}
