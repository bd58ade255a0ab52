/// <summary>
/// Also the wall index of MazeCell.Walls: 0 is +Y, 1 is +X, 2 is -Y, 3 is -X.
/// </summary>
public enum Direction
{
    Forward = 0,
    Right = 1,
    Backward = 2,
    Left = 3
}

public enum StatsEnum
{
    Str = 0,
    Agi = 1,
    Int = 2,
    Vit = 3
}

/// <summary>
/// Starts with the four StatsEnum values, so the two cast into each other.
/// </summary>
public enum BonuseType
{
    Str = 0,
    Agi = 1,
    Int = 2,
    Vit = 3,
    Damage,
    Mana,
    Health,
    RegenMana,
    RegenHealth,
    Defence,
    MageDefence,
    Crit,
    Scale
}

public enum DropQualityEnum
{
    None = 0,
    Poor = 1,
    Simple = 2,
    Normal = 3,
    Cool = 4,
    Best = 5
}

/// <summary>
/// A new charge starts as Tap; Charging names that same state. Release parts the states before a
/// charge, whose timer restarts every second, from the charged ones.
/// </summary>
public enum WeaponChargeStatusEnum
{
    Tap = 0,
    Charging = Tap,
    Swipe,
    Release,
    Charge,
    Ready
}

/// <summary>
/// Game, Play and Normal all name the one in-play state a level starts in.
/// </summary>
public enum GameStatusEnum
{
    Game = 0,
    Play = Game,
    Normal = Game,
    Win,
    Defeat
}

public enum HelpOptionsEnum
{
    None = 0,
    none = None,
    rotate,
    Torch,
    EquipHelm,
    EquipArmor,
    EquipBoots,
    EquipWeapon,
    AttackTap,
    AttackSwipe,
    AttackCharge,
    PotionEquip,
    PotionUse
}

public enum TakeDamageEffectEnum
{
    Blood,
    Flinder,
    Minerals = Flinder
}

public enum ObjectActionEnum
{
    Open,
    Close,
    Broken,
    ReadyToUse
}

public enum WallStatuEnum
{
    Open,
    Close,
    Trigger
}

public enum SuppliesTypeEnum
{
    Bag,
    Key
}

public enum DamageTypeEnum
{
    Physical,
    Magic,
    Chaos
}

public enum MagicWeaponElementEnum
{
    Frost,
    Fire,
    Lighting
}

public enum WindowTypeEnum
{
    Main,
    Gems,
    Stats,
    Keys,
    Chests
}

public enum InterfaceTypeEnum
{
    StepOnly,
    InterfaceOnly
}

public enum GameType
{
    NormalGame,
    Survival
}
