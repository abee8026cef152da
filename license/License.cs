using System;

namespace license
{
	// The maker's licence client: no licence server is here, so no user is licensed, signed in or on trial, and every request is refused.
	public static class License
	{
		private static string key;

		// Refused: -1, no device is activated.
		public static int activateMe(Action done)
		{
			return -1;
		}

		// The multi-seat check: no licence, so the refusal's continuation runs.
		public static void CheckMulti(Action onAllowed, Action onRefused)
		{
			onRefused();
		}

		// The quick check a command makes before it starts: no licence, so it refuses.
		public static void fastCheck(string assemblyPath = null)
		{
			throw new UnauthorizedAccessException("No valid licence.");
		}

		// No licence server: no other device holds a seat.
		public static string getActiveFriends()
		{
			return string.Empty;
		}

		public static ExportState GetState()
		{
			return new ExportState();
		}

		public static void Init(string licenseKey)
		{
			key = licenseKey;
		}

		// Refused: -1, no device is released.
		public static int kickActiveFriend(string friendName, Action done)
		{
			return -1;
		}

		// Refused: -1, the callers' code for a request that did not go through.
		public static int Login(string email, string password)
		{
			return -1;
		}

		// Refused: -1, as for any other request that did not go through; 1 would be a signed-out user.
		public static int Logout()
		{
			return -1;
		}

		public static void sessionExit(Action done)
		{
			done?.Invoke();
		}

		public static int setLicense(string licenseKey)
		{
			return -1;
		}

		public class ExportState
		{
			public bool connect;
			public string email;
			public DateTime endDate;
			public bool isActive;
			public bool isLicense;
			public bool isTrial;
			public string licenseKey;
			public string licenseLabel;
			public bool licenseRenewable;
			public string licenseStatus;
			public string licenseType;
			public bool login;
		}
	}
}
