/*
 * Builds element names from a clNumberArrayInfo in one of three modes picked by GetEnTextDisplay.
 * setAdditionalAndStringAdditional seeds an unset running value from StartValue, so calling it
 * before GetElName makes the first name use the start value. GetElName then joins Prefix, the
 * value and Suffix.
 */
using System;

using System.Runtime.CompilerServices;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace prjNumberArray
{
	[StandardModule]
	public sealed class mdlTextDisplay
	{
		/// <summary>
		/// A null Increment gives strings whatever Format holds; only a non-null Increment lets
		/// Format choose between formatNumber and number.
		/// </summary>
		public static mdlTextDisplay.EnTextDisplay GetEnTextDisplay(clNumberArrayInfo cl)
		{
			bool flag = Information.IsNothing(cl.Increment);
			mdlTextDisplay.EnTextDisplay result;
			if (flag)
			{
				result = mdlTextDisplay.EnTextDisplay.strings;
			}
			else
			{
				bool format = cl.Format;
				if (format)
				{
					result = mdlTextDisplay.EnTextDisplay.formatNumber;
				}
				else
				{
					result = mdlTextDisplay.EnTextDisplay.number;
				}
			}
			return result;
		}

		public static void setAdditionalAndStringAdditional(clNumberArrayInfo cl, ref double additional, ref string stringadditional)
		{
			switch (mdlTextDisplay.GetEnTextDisplay(cl))
			{
			case mdlTextDisplay.EnTextDisplay.number:
				{
					// Zero counts as unset, so a running value that reaches 0.0 is reseeded from
					// StartValue.
					bool flag = additional == 0.0;
					if (flag)
					{
						additional = Convert.ToDouble(cl.StartValue);
					}
				}
				break;
			case mdlTextDisplay.EnTextDisplay.strings:
				// Only an empty string counts as unset, and the seed already contains
				// PreStartValue.
				bool flag2 = Operators.CompareString(stringadditional, string.Empty, false) == 0;
				if (flag2)
				{
					stringadditional = cl.PreStartValue + cl.StartValue;
				}
				break;
			case mdlTextDisplay.EnTextDisplay.formatNumber:
			{
				// Here only null counts as unset, unlike the empty-string test in strings mode.
				bool flag3 = Information.IsNothing(stringadditional);
				if (flag3)
				{
					stringadditional = cl.StartValue;
				}
				break;
			}
			}
		}

		public static string GetElName(clNumberArrayInfo cl, double additional, string stringadditional)
		{
			string result = string.Empty;
			switch (mdlTextDisplay.GetEnTextDisplay(cl))
			{
			case mdlTextDisplay.EnTextDisplay.number:
			{
				// Prefix "A-", PreStartValue "0", additional 5 and Suffix "" give "A-05".
				result = cl.Prefix + cl.PreStartValue + additional.ToString() + cl.Suffix;
				break;
			}
			case mdlTextDisplay.EnTextDisplay.strings:
				result = cl.Prefix + stringadditional.ToString() + cl.Suffix;
				break;
			case mdlTextDisplay.EnTextDisplay.formatNumber:
				result = cl.Prefix + cl.PreStartValue + stringadditional.ToString() + cl.Suffix;
				break;
			}
			return result;
		}

		public enum EnTextDisplay
		{
			strings,
			number,
			formatNumber
		}
	}
}
