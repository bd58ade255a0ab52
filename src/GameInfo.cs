/// <summary>
/// The game the player is starting or playing.
/// </summary>
public class GameInfo
{
    public static GameInfo Current;

    public GameType Type;

    /// <summary>
    /// The world whose keys CharacterManager.Current.Keys[Id] counts: the current character's
    /// level, read when asked, since SetMission runs before the character is picked.
    /// </summary>
    public int Id
    {
        get { return CharacterManager.Current.ProgressLevel; }
    }

    public static void SetMission()
    {
        Current = new GameInfo();
        Current.Type = GameType.NormalGame;
    }
}
