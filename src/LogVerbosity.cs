/// <summary>
/// How much CommandProcessor reports while loading; below Moderate its warnings are silenced.
/// </summary>
public enum LogVerbosity
{
	Quiet,
	Moderate,
	Full
}
