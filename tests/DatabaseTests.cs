/*
 * Checks that Database.GenerateItem returns gear with the level and stat it was asked for, a fixed
 * weapon damage for each level, and level-1 chest armour whose two defences add up to 5.
 */
using UnityEngine;
using Xunit;

public class DatabaseTests
{
    [Fact]
    public void GeneratedGearHasTheLevelStatAndRangeAsked()
    {
        using (new GameRun())
        {
            Database.Init();
            for (int level = 1; level <= 5; level++)
            {
                var weapon = Database.GenerateItem(level, StatsEnum.Agi, 0, 1f, 0);
                Assert.Equal(level, weapon.Level);
                Assert.Equal(StatsEnum.Agi, weapon.Stat);
                Assert.True(weapon.IsWeapon);
                // Index 0 is padding so that damage[level] gives the expected damage for levels 1
                // to 5; for example, level 3 expects 50.
                float[] damage = { 0, 20, 35, 50, 70, 100 };
                Assert.Equal(damage[level], weapon.Parametres[BonuseType.Damage]);
            }

            // Slot 3 is the chest armour.
            var chest = Database.GenerateItem(1, StatsEnum.Str, 3, 0f, 0);
            float defence = chest.Parametres[BonuseType.Defence] + chest.Parametres[BonuseType.MageDefence];
            Assert.InRange(defence, 4.99f, 5.01f);
            // Physical defence must be at least twice the magic defence; the 0.01 margin absorbs
            // float rounding.
            Assert.True(chest.Parametres[BonuseType.Defence] >= chest.Parametres[BonuseType.MageDefence] * 2 - 0.01f);
        }
    }
}
