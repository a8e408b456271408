/// <summary>
/// Makes content text displayable.
/// </summary>
public static class TextUtils
{
	/// <summary>
	/// Turns the escaped line breaks ("\n" written as two characters) in content data into real
	/// ones; null gives an empty string.
	/// </summary>
	public static string ProcessCharacters(string text)
	{
		if (text == null)
		{
			return string.Empty;
		}
		return text.Replace("\\n", "\n");
	}
}
