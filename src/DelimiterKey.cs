/// <summary>
/// Groups separator constants for building and splitting delimited strings; Comma and CommaDeli
/// hold the same character.
/// </summary>
public class DelimiterKey
{
	public const char HashDeli=        '#';
	public const char DollarDeli=      '$';
	public const char CommaDeli=       ',';
	public const char LineDeli=        '_';
	public const char Comma=           ',';
	public const char SemicolonDeli=   ';';
	public const char Slashdeli=       '|';
	public const char DoublePoint =    ':';
	public const string MessageInfoDeli = "1==belsaRa";
	public const string MessageDeli = "!1==!belsaRa";
	
	public DelimiterKey ()
	{}
}
