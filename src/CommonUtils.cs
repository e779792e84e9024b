/// <summary>
/// Flags travel as "1" and "0", like the protocol's other flags; anything other than "1" reads
/// back as false.
/// </summary>
public class CommonUtils
{
	public static string BoolToString (bool value)
	{
		return value ? "1" : "0";
	}

	public static bool StringToBool (string value)
	{
		return value.Equals ("1");
	}
}
