/// <summary>
/// Absolute value for the board's int cell distances and float move ranges.
/// </summary>
public class MathCustom
{
	public static int Abs (int value)
	{
		return value < 0 ? -value : value;
	}

	public static float Abs (float value)
	{
		return value < 0 ? -value : value;
	}
}
