// The levels a Unity build holds as prefabs (Levels/level_prefab_0..9), built here from the game's
// own Maze generator.
public static class Levels
{
    public static void Register()
    {
    }
}
