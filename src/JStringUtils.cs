/*
 * Formats numbers with comma group separators and no decimals, so 1234567 gives 1,234,567.
 */
using System.Globalization;

public static class JStringUtils
{
	public static string ConvertWithComma(long value)
	{
		return value.ToString("N0", CultureInfo.InvariantCulture);
	}
}
