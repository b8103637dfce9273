using System.Linq;

public static class StringUtility
{
	/// <summary>
	/// Joins the parts that are not null or empty.
	/// </summary>
	public static string Join(string separator, params string[] parts)
	{
		return string.Join(separator, parts.Where(p => !string.IsNullOrEmpty(p)));
	}

	/// <summary>
	/// The number with its sign, e.g. "+5", "+0", "-3".
	/// </summary>
	public static string NumberBonus(int value)
	{
		return value.ToString("+0;-0;+0");
	}
}
