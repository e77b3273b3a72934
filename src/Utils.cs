using System.Linq;

public static class Utils
{
	// A user name has at least 3 characters, each a letter or a number
	public static bool ValidateUsername(string name) => name.Length >= 3 && name.All(char.IsLetterOrDigit);
}
