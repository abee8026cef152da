// Hidden-string accessor of the DWG conversion's lists: its encrypted strings aren't here, so each comes back as its key as text.
internal static class A_0
{
	internal static string B() => "#B";

	internal static string D() => "#D";

	internal static string F() => "#F";

	internal static string H() => "#H";

	internal static string J() => "#J";

	internal static string L() => "#L";

	internal static string N() => "#N";

	internal static string P() => "#P";

	internal static string R() => "#R";

	internal static string S() => "#S";

	internal static string T() => "#T";

	internal static string V() => "#V";

	internal static string X() => "#X";

	internal static string Z() => "#Z";
}
