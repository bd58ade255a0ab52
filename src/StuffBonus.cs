/// <summary>
/// Plain data record: id, range, level, base name and bonus type.
/// </summary>
public class StuffBonus
{
    public int Id;
    public CustomVector Range;
    public int Level;
    public string BaseName;
    public BonuseType BonuseType;
}
