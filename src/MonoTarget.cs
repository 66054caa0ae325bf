/// <summary>
/// Which objects a MonoBehaviour's instance command runs on.
/// </summary>
public enum MonoTarget
{
	Single,
	All,
	Registry
}
