/// <summary>
/// Holds only the version string, as a compile-time constant.
/// </summary>
public class Bundle
{
    public const string version = "1.0";
}
