using System;

namespace CheckMulti
{
	// The maker's multi-seat check, handed to license.License.CheckMulti: Onn lets the command go on, Off refuses it.
	public class ClCheckMulti
	{
		public void Off()
		{
			throw new UnauthorizedAccessException("No free licence seat.");
		}

		public void Onn()
		{
		}
	}
}
