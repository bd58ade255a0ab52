/*
 * Keeps the five hero slots in memory and mirrors each to a save file named save_{id} under
 * Options.DataPath. Init and UpdateCharacter fill slots through LoadChar, which yields null for
 * any missing, unreadable, non-hero or seed-mismatched save; a null slot counts as empty.
 * CreateNew builds and saves a starting hero, and Delete clears a slot along with its save and
 * world files.
 */
using System.IO;
using UnityEngine;
using System.Collections.Generic;

public class CharacterManager {
    public const int HERO_COUNT = 5;
    public static int CurrentCharacterId;
    public static CharacterClass[] Chars;

    #region public methods
    public static void Init() {
        // Инициализация. Подгрузка тех персонажей, которые уже созданы. 
        Chars = new CharacterClass[HERO_COUNT]; 
        for (int i = 0; i < HERO_COUNT; i++) {
			Chars[i] = LoadChar(i);
        }
    }

    public static void UpdateCharacter(int id){
        Chars[id] = LoadChar(id);
    }

    /// <summary>
    /// Hero in slot CurrentCharacterId; null when that slot is empty.
    /// </summary>
    public static CharacterClass Current {
        get {
            return Chars[CurrentCharacterId];
        }
    }

    public static string GetSaveFileName(int id) {
        return Path.Combine(Options.DataPath, "save_" + id);
    }

    static void Serialize(CharacterClass character) {
        Options.Serialize(character, GetSaveFileName(character.Id));
    }

    static CharacterClass Deserialize(int id) {
        var obj = Options.Deserialize(GetSaveFileName(id));
        
        if (obj != null && obj is CharacterClass) {
            return obj as CharacterClass;
        }
        return null;
    }

    /// <summary>
    /// Any exception while reading is swallowed and treated as no character. A save whose seed
    /// differs from Options.Instance.seed is deleted with its world files. Saves that pass get
    /// CalcAll, so their unsaved Bonuses exist before use.
    /// </summary>
    static CharacterClass LoadChar(int id) {
        try {
            CharacterClass character = Deserialize(id);
            if(character == null) return null;

            if (character.seed != Options.Instance.seed) {
                Delete(id);
                return null;
            }

            character.CalcAll();
            return character;
        }
        catch { }
        return null;
    }

    /// <summary>
    /// Cохранение. В случае, если что-то изменилось в процессе
    /// </summary>
    /// <param name="id">Id.</param>
    public static void SavePlayer(int id) {
        // Saving an empty slot only logs an error.
        if (Chars[id] == null) {
            Debug.LogError("Error in CharacterManager.SaveOne wrong id: " + id);
            return;
        }
        Serialize(Chars[id]);
    }

    /// <summary>
    /// Первичное создание персонажа
    /// </summary>
    /// <param name="id">Номер ячейки персонажа (0-4)</param>
    /// <param name="name">Имя. То, что вводит пользователь</param>
    /// <param name="iconId">Картинка. Вид.</param>
    public static void CreateNew(int id, string name, int iconId) {
        Delete(id);

        if (Chars[id] != null)
            Debug.LogWarning("CreateNew Character. Delete old character");
        var character = new CharacterClass();
        character.Id = id;
        character.Name = name;
        character.Icon = iconId;
        // Icon ids above 2 give male heroes. A new hero starts with 5 in each stat, 8 free points
        // and a first threshold of 150 experience.
        character.IsMale = iconId > 2;
        character.Stats = new int[] { 5, 5, 5, 5 };
        character.Level = 1;
        character.StatPoints = 8;
        character.Inventory = Inventory.Init();
        character.UnusedItems = new List<InventoryItem>();
        character.Keys = new Dictionary<int, int>[10];
        character.ExpForNextLevel = 150;
        character.seed = Options.Instance.seed;

        // CalcAll must come before filling health, since Bonuses holds the maximum; mana is left
        // at 0.
        character.CalcAll();
        character.Health = character.Bonuses[BonuseType.Health];
        character.NeedRestartLevelProgress = true;
        Chars[id] = character;
        
        SavePlayer(id);
    }

    /// <summary>
    /// Удаление персонажа.
    /// </summary>
    /// <param name="id">Id.</param>
    public static void Delete(int id) {
        Chars[id] = null;
        // Удалим файл с диска
        System.IO.File.Delete(GetSaveFileName(id));

        // Removes the hero's world saves for indices 0 to 19.
        for(int i = 0; i < 20; i++) {
            File.Delete(WorldLoader.GetSaveFileName(i, id));
        }
    }
    #endregion
}
