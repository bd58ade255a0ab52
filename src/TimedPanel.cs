/// <summary>
/// The trap plate the first level waits on.
/// </summary>
public class TimedPanel : ControlledByPlayer
{
}
