using System;

namespace license
{
	// The maker's licence client: no licence server is here, so no user is licensed, signed in or on trial, and every request is refused.
	public static class License
	{
		private static string key;

		public static ExportState GetState()
		{
			return new ExportState();
		}

		public static void Init(string licenseKey)
		{
			key = licenseKey;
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
