/*
 * Runs the game's start screen with Unity's immediate-mode GUI. Awake and Start set up shared
 * subsystems, Update sizes the buttons and handles the Escape key, and OnGUI draws whichever
 * panels are visible. A Sliders object holds the animated show and hide values for the
 * character-select, create-character, options and language panels. Their Value and UnValue decide
 * both where each panel slides and whether it is drawn at all. Picking an empty slot stores
 * selectedSlot and opens character creation, which passes that slot, the chosen portrait and the
 * typed name to CharacterManager, while picking a filled slot makes it current and loads the game
 * scene.
 */
using UnityEngine;
using DalriVex.Center;
using System;

#pragma warning disable 0168    // variable declared but not used
#pragma warning disable 0219    // variable assigned but not used
#pragma warning disable 0414    // private field assigned but not used

public class MainMenu : MonoBehaviour
{
    /// <summary>
    /// Animated panel states, created in Start before Unity's first Update or OnGUI call reads
    /// them.
    /// </summary>
    private Sliders sli;
    /// <summary>
    /// Recomputed every Update: x is the width of the main button column, y is the height of a
    /// standard button and the unit for most spacing.
    /// </summary>
    private Vector2 buttonSize;
    /// <summary>
    /// Slot picked in the character list, kept until the create button hands it to
    /// CharacterManager.CreateNew.
    /// </summary>
    private int selectedSlot = 0;
    /// <summary>
    /// Portrait index from 0 to 5 chosen in DrawCreateCharacter; it is not reset after a character
    /// is created.
    /// </summary>
    private int selectedPortrait = 0;
    /// <summary>
    /// Name being typed, capped at 16 characters by the text field and passed through
    /// GUIPlus.VerifyName every frame; cleared after a successful create.
    /// </summary>
    private string newCharecterName = string.Empty;

    /// <summary>
    /// Runs before Start, so the loader is initialised before anything asks it for textures; the
    /// ToString calls only touch the singletons and their text is discarded.
    /// </summary>
    void Awake()
    {
        LoadSceneManager.DoneLoading();
        Loader.Init();
        Options.Instance.ToString();
        // Built here so that its handler adds the gems of promotion rewards from the first start.
        PluginManagerClass.Instance.ToString();
    }

    /// <summary>
    /// Asks Unity to free assets that nothing references any more once the menu object is
    /// destroyed.
    /// </summary>
    void OnDestroy()
    {
        Resources.UnloadUnusedAssets();
    }

    void Start()
    {
        Debug.Log("datapath: " + Options.DataPath);
        // Localization starts from the saved "lang" key, defaulting to English; DrawOptions writes
        // the same key when the user picks another language.
        L.Init(PlayerPrefsFile.GetString("lang", "English"));

        // Panels, characters and database are set up here, so DrawCharacterPanel can rely on
        // CharacterManager.Chars once frames start.
        sli = new Sliders();
        CharacterManager.Init();
        Database.Init();
    }

    void Update()
    {
        // Copies the sound toggle from the options panel onto Unity's global listener every frame.
        AudioListener.pause = !SoundManager.Instance.Enabled;

        // Column width is half the screen width but never more than half its height, and button
        // height is a tenth of the screen height capped at half the width. For example, 1920x1080
        // gives x = min(960, 540) = 540 and y = min(108, 960) = 108.
        buttonSize.x = Mathf.Clamp(Screen.width * 0.5f, 0, Screen.height * 0.5f);
        buttonSize.y = Mathf.Clamp(Screen.height * 0.1f, 0, Screen.width * 0.5f);

        // Advances the slide animations before OnGUI reads their values this frame.
        sli.Update();

                
        // Escape closes only the topmost layer, tested in the order message window, shop, create
        // character, character select, options. Create character is checked before character
        // select because it slides in over it. Only when none of these is open does Escape quit.
        if (Input.GetKeyDown(KeyCode.Escape))
        {            
            if (MessageWindow.isShow)
            {
                SoundManager.Instance.Click();
                MessageWindow.isShow = false;
            }
            else if (ShopGUI.IsShopOpened)
            {
                SoundManager.Instance.Click();
                ShopGUI.Back(true);
            }
            else if (sli.CreateCharacter.Show)
            {
                SoundManager.Instance.Click();
                sli.CreateCharacter.Show = false;
            }
            else if (sli.CharacterSelect.Show)
            {
                SoundManager.Instance.Click();
                sli.CharacterSelect.Show = false;
            }
            else if (sli.Options.Show)
            {
                SoundManager.Instance.Click();
                sli.Options.Show = false;
            }
            else
            {
                Application.Quit();
            }
        }
    }

    void OnGUI()
    {
        // Margin of 5% of the screen width kept around every full-size panel.
        float offset = Screen.width * 0.05f;

        GUIPlus.CheckFonts();
        
        // While the shop is open it fills the screen and nothing else is drawn, not even the
        // backgrounds.
        if (ShopGUI.IsShopOpened)
        {
            ShopGUI.Draw(new Rect(offset, offset, Screen.width - offset * 2, Screen.height - offset * 2), true);
            return;
        }
        
        // The main buttons shift left by one screen width per unit of CharacterSelect.Value plus
        // CreateCharacter.Value. With character select at 1 and creation at 0, xPos1 is 1 and the
        // buttons sit at x = -Screen.width, just off screen.
        float xPos1 = sli.CharacterSelect.Value + sli.CreateCharacter.Value;
        Rect mainButtonsField = new Rect(-Screen.width * xPos1, offset, Screen.width, Screen.height - offset * 2);
        Rect optionsField = new Rect(Screen.width / 2 - buttonSize.x / 2, 0, buttonSize.x, Screen.height);
        float csWidth = Screen.width * 0.8f;
        
        // Character select is offset by its UnValue and is pushed further left as
        // CreateCharacter.Value grows; create character itself sits at Screen.width times its own
        // UnValue.
        float charaSelectXpos = sli.CharacterSelect.UnValue - sli.CreateCharacter.Value;
        Rect charSelectField = new Rect(Screen.width / 2 - csWidth / 2 + Screen.width * charaSelectXpos, offset, csWidth, Screen.height - offset * 2);
        Rect createCharacterField = new Rect(Screen.width * sli.CreateCharacter.UnValue, offset, Screen.width, Screen.height - offset * 2);

        // draw bg
        GUI.DrawTexture(new Rect(Screen.width * charaSelectXpos, 0, Screen.width, Screen.height), Loader.GetTexture("screen_2"), ScaleMode.ScaleAndCrop);
        // Each background follows its panel's offset; screen_1 is drawn last, so the main menu
        // background covers the others where they overlap.
        GUI.DrawTexture(new Rect(Screen.width * sli.CreateCharacter.UnValue, 0, Screen.width, Screen.height), Loader.GetTexture("screen_3"), ScaleMode.ScaleAndCrop);
        GUI.DrawTexture(new Rect(-Screen.width * xPos1, 0, Screen.width, Screen.height), Loader.GetTexture("screen_1"), ScaleMode.ScaleAndCrop);

        // if show message window
        if (MessageWindow.isShow)
        {
            // A pending message is modal: it is drawn over the backgrounds and every panel and
            // button below is skipped this frame.
            MessageWindow.OnGUI();
            return;
        }

        // draw CharacterSelect
        if (sli.CharacterSelect.Value > 0)
        {            
            DrawCharSelect(charSelectField);
        }
        
        // draw CreateCharacter
        if (sli.CreateCharacter.Value > 0)
        {
            DrawCreateCharacter(createCharacterField);
        }

        if (sli.Options.Value > 0)
        {
            // Options fades in only over the second half of its slide. A Value of 0.75 gives alpha
            // (0.75 - 0.5) * 2 = 0.5, and anything up to 0.5 stays fully transparent.
            float alpha = Mathf.Clamp01(sli.Options.Value - 0.5f) * 2;
            GUI.color = new Color(1, 1, 1, alpha);
            DrawOptions(optionsField);
            GUI.color = Color.white;
        }

        if (sli.Options.Value < 1)
        {
            // The main buttons use the same half-slide fade driven by UnValue and are skipped only
            // once Options.Value reaches 1.
            float alpha = Mathf.Clamp01(sli.Options.UnValue - 0.5f) * 2;
            GUI.color = new Color(1, 1, 1, alpha);
            DrawMainButtons(mainButtonsField);
            GUI.color = Color.white;
        }

        // Drawn last so the loading bar sits over the menu after a slot has started loading the
        // game scene.
        LoadSceneManager.Progressbar();
    }


    /// <summary>
    /// Lays out the logo, a column of social-link buttons and the main game buttons inside one area
    /// that OnGUI slides horizontally.
    /// </summary>
    void DrawMainButtons(Rect position)
    {
        GUILayout.BeginArea(position);
        GUILayout.FlexibleSpace();
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        // Logo width is half the screen height capped at 80% of the width; the 1.85 aspect rect
        // derives its height, so a width of 540 gives about 292.
        float logoSize = Mathf.Clamp(Screen.height * 0.5f, 0, Screen.width * 0.8f);
        GUI.DrawTexture(GUILayoutUtility.GetAspectRect(1.85f, GUILayout.Width(logoSize)), Loader.GetTexture("gameLogo"));
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        GUILayout.FlexibleSpace();

        GUILayout.BeginHorizontal();
        // Square icon buttons whose side equals the standard button height.
        GUILayoutOption[] smallButtons = new GUILayoutOption[] { GUILayout.Width(buttonSize.y), GUILayout.Height(buttonSize.y) };

        GUILayout.FlexibleSpace();

        //  social icons
        GUILayout.BeginVertical();
        GUILayout.Space(buttonSize.y * 0.6f);
        // Each social button opens its page in the browser and logs a design event naming the
        // network and this screen.
        if (GUILayout.Button(string.Empty, "buttonF", smallButtons))
        {
            Application.OpenURL("https://www.facebook.com/examplestudio");
            SGAnalytics.NewDesignEvent("Sharing:Facebook:MainMenu");
        }
        GUILayout.Space(buttonSize.y * 0.2f);
        if (GUILayout.Button(string.Empty, "buttonT", smallButtons))
        {
            Application.OpenURL("https://twitter.com/examplestudio");
            SGAnalytics.NewDesignEvent("Sharing:Twitter:MainMenu");
        }
        GUILayout.Space(buttonSize.y * 0.2f);
        if (GUILayout.Button(string.Empty, "buttonV", smallButtons))
        {            
            Application.OpenURL("https://vk.com/examplestudio");
            SGAnalytics.NewDesignEvent("Sharing:VK:MainMenu");
        }

        GUILayout.FlexibleSpace();
        GUILayout.EndVertical();

        GUILayout.FlexibleSpace();

        // game buttuns
        GUILayout.BeginVertical(GUILayout.Width(buttonSize.x));

        // Play only opens character select; the game scene itself is loaded from a filled slot in
        // DrawCharacterPanel.
        if (GUIPlus.Button(L._("play"), "greenButton", GUILayout.Height(buttonSize.y)))
        {
            sli.CharacterSelect.Show = true;
        }

        GUILayout.Space(buttonSize.y * 0.2f);
        if (GUIPlus.Button(L._("options"), "yellowButton", GUILayout.Height(buttonSize.y)))
        {
            sli.Options.Show = true;
        }

        GUILayout.Space(buttonSize.y * 0.2f);
        if (GUILayout.Button(L._("shop"), "yellowButton", GUILayout.Height(buttonSize.y)))
        {
            SGAnalytics.NewDesignEvent("IAP:Open:MainMenu");
            // The shop opens on its gems page, and OnGUI draws nothing but the shop until
            // IsShopOpened turns false.
            ShopGUI.Show(WindowTypeEnum.Gems);
        }

        GUILayout.Space(buttonSize.y * 0.2f);
        if (GUILayout.Button(L._("achievments"), "yellowButton", GUILayout.Height(buttonSize.y)))
        {
            // Shows achievements when connected; otherwise it starts authentication with no
            // callback, so this press does not open the achievements list.
            if (SGStoreGameServices.IsConnected)
            {
                SGStoreGameServices.ShowAchievements();
            }
            else
            {
                SGStoreGameServices.Authenticate(null);
            }
        }

        GUILayout.Space(buttonSize.y * 0.2f);

        GUILayout.Space(buttonSize.y * 0.7f);
        if (GUIPlus.Button(L._("quit"), "yellowButton", GUILayout.Height(buttonSize.y)))
        {
            Application.Quit();
        }

        GUILayout.EndVertical();

        GUILayout.FlexibleSpace();

        // An empty space as wide as a small button balances the social column on the left, so the
        // main column stays centred.
        GUILayout.Space(buttonSize.y);

        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();

        GUILayout.FlexibleSpace();
        GUILayout.EndArea();
    }

    void DrawCreateCharacter(Rect position)
    {
        // Portraits are twice the button height but at most a third of the screen width, so three
        // fit in a row.
        float portraitSize = Mathf.Clamp(buttonSize.y * 2, 0, Screen.width / 3);

        GUILayout.BeginArea(position);
        GUILayout.Label(L._("character_face"), "center");
        GUILayout.FlexibleSpace();
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();

        // Six portraits are laid out in two rows of three: at i == 3 the first row is closed with
        // trailing flexible space and a second centred row begins.
        for (int i = 0; i < 6; ++i)
        {
            if (i == 3)
            {
                GUILayout.FlexibleSpace();
                GUILayout.EndHorizontal();
                GUILayout.BeginHorizontal();
                GUILayout.FlexibleSpace();
            }

            Rect prw = GUILayoutUtility.GetAspectRect(1, GUILayout.Width(portraitSize));
            // GUI.Toggle returns true both for the box already selected and for one just clicked.
            // Clicking the selected box again returns false and leaves selectedPortrait unchanged,
            // so one portrait always stays chosen.
            if (GUI.Toggle(prw, selectedPortrait == i, string.Empty, "box"))
            {
                selectedPortrait = i;
            }

            // Unselected portraits are drawn with colour and alpha halved; GUI.color is reset
            // right after so later controls are unaffected.
            if (selectedPortrait != i)
            {
                GUI.color = Color.white * 0.5f;
            }
            // The image is inset 6 pixels on each side so the box border shows around it.
            GUI.DrawTexture(new Rect(prw.x + 6, prw.y + 6, prw.width - 12, prw.height - 12), Loader.GetPortraitIcon(i));
            GUI.color = Color.white;
        }

        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        GUILayout.FlexibleSpace();
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        GUILayout.BeginVertical(GUILayout.Width(buttonSize.x));
        GUILayout.Label(L._("character_name"), "center");
        newCharecterName = GUILayout.TextField(newCharecterName, 16, GUILayout.Height(buttonSize.y));
        GUILayout.Space(buttonSize.y * 0.2f);

        // The name is verified on every frame before the length check below uses it.
        newCharecterName = GUIPlus.VerifyName(newCharecterName);

        // Create stays disabled until the verified name has at least two characters; GUI.enabled
        // is restored right after so Back remains clickable.
        GUI.enabled = newCharecterName.Length > 1;
        if (GUILayout.Button(L._("create"), "greenButton", GUILayout.Height(buttonSize.y)))
        {
            SGAnalytics.NewDesignEvent("Character:New");
            // Builds the character in the slot picked in DrawCharacterPanel, then clears the name
            // and closes this panel, which slides the character list back in.
            CharacterManager.CreateNew(selectedSlot, newCharecterName, selectedPortrait);
            newCharecterName = string.Empty;
            sli.CreateCharacter.Show = false;
        }
        GUI.enabled = true;

        GUILayout.Space(buttonSize.y * 0.5f);
        if (GUIPlus.Button(L._("back"), "yellowButton", GUILayout.Height(buttonSize.y)))
        {
            sli.CreateCharacter.Show = false;
        }
        GUILayout.EndVertical();
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        GUILayout.FlexibleSpace();
        GUILayout.EndArea();
    }

    /// <summary>
    /// Draws five fixed slots, so DrawCharacterPanel reads CharacterManager.Chars at indexes 0 to 4
    /// and that collection needs at least five entries.
    /// </summary>
    void DrawCharSelect(Rect position)
    {
        GUILayout.BeginArea(position);
        GUILayout.FlexibleSpace();

        for (int i = 0; i < 5; ++i)
        {
            DrawCharacterPanel(i);
            GUILayout.Space(buttonSize.y * 0.2f);
        }

        GUILayout.Space(buttonSize.y * 0.5f);
        if (GUIPlus.Button(L._("back"), "yellowButton", GUILayout.Height(buttonSize.y)))
        {
            sli.CharacterSelect.Show = false;
        }
        
        GUILayout.FlexibleSpace();
        GUILayout.EndArea();
    }

    void DrawCharacterPanel(int index)
    {
        // Screen.height / 5 is integer division done before the 2 is added, so 1080 gives 218; the
        // result is then clamped between 12% of the width and 12% of the height.
        float slotCharaImageSize = Mathf.Clamp(Screen.height / 5 + 2, Screen.width * 0.12f, Screen.height * 0.12f);
        GUILayout.BeginHorizontal();

        // A null entry is an empty slot: clicking it stores the index and opens character creation
        // for that slot.
        if (CharacterManager.Chars[index] == null)
        {
            GUILayout.BeginHorizontal();
            Rect prw = GUILayoutUtility.GetAspectRect(1.0f, GUILayout.Width(slotCharaImageSize));
            GUI.Box(prw, string.Empty);

            if (GUILayout.Button(L._("create_new"), "emptySlot", GUILayout.Height(slotCharaImageSize)))
            {
                selectedSlot = index;
                sli.CreateCharacter.Show = true;
            }
            GUILayout.EndHorizontal();
        }
        else
        {
            Rect prw = GUILayoutUtility.GetAspectRect(1.0f, GUILayout.Width(slotCharaImageSize));
            GUI.Box(prw, string.Empty);
            GUI.DrawTexture(new Rect(prw.x + 6, prw.y + 6, prw.width - 12, prw.height - 12), Loader.GetPortraitIcon(CharacterManager.Chars[index].Icon));

            // The playerSlot strip starts with an invisible spacer about half the image width,
            // followed by the name and the level and experience labels.
            GUILayout.BeginHorizontal("playerSlot");
            GUILayoutUtility.GetAspectRect(1.0f, GUILayout.Width(slotCharaImageSize * 0.54f));
            GUILayout.BeginVertical(GUILayout.ExpandHeight(true), GUILayout.Height(slotCharaImageSize));

            GUILayout.FlexibleSpace();
            GUILayout.Label(CharacterManager.Chars[index].Name, "center");
            // The {1:0} and {3:0} formats round level and experience to whole numbers with no
            // decimals.
            string levelExp = string.Format("{0}: {1:0}, {2}: {3:0}", L._("level"), CharacterManager.Chars[index].Level, L._("exp"), CharacterManager.Chars[index].Exp);
            GUILayout.Label(levelExp, "center");
            GUILayout.FlexibleSpace();

            GUILayout.EndVertical();
            // An invisible button over the label column that was just closed makes the whole name
            // area clickable. It calls GameInfo.SetMission, makes this slot current and loads the
            // game scene.
            if (GUI.Button(GUILayoutUtility.GetLastRect(), string.Empty, GUIStyle.none))
            {
                GameInfo.SetMission();
                CharacterManager.CurrentCharacterId = index;
                LoadSceneManager.LoadScene("game");
            }

            // Deleting asks for confirmation first; the delegate captures the index parameter, so
            // it still deletes this slot when it runs later.
            if (GUI.Button(GUILayoutUtility.GetAspectRect(0.54f, GUILayout.Width(slotCharaImageSize * 0.54f)), string.Empty, "deleteSlot"))
            {
                MessageWindow.AddMessage(L._("delete_char_question"), delegate {
                    SGAnalytics.NewDesignEvent("Character:Delete");
                    CharacterManager.Delete(index);
                });
            }

            GUILayout.EndHorizontal();
        }

        GUILayout.EndHorizontal();
    }

    void DrawOptions(Rect position)
    {
        GUILayout.BeginArea(position);
        GUILayout.FlexibleSpace();
        // The toggle writes straight back to SoundManager, and Update copies the setting to
        // AudioListener.pause.
        SoundManager.Instance.Enabled = GUILayout.Toggle(SoundManager.Instance.Enabled, L._("sound"), "yellowButton", GUILayout.Height(buttonSize.y));
        GUILayout.Space(buttonSize.y * 0.3f);

        if (GUIPlus.Button(L._("language"), "yellowButton", GUILayout.Height(buttonSize.y)))
        {
            sli.LanguageSelect.Show = !sli.LanguageSelect.Show;
        }
        // Language buttons appear only while the language slider is open and more than one locale
        // exists, and the current language is left out. Their height scales with the slider's
        // Value, so the list unfolds as it opens.
        if (sli.LanguageSelect.Value > 0 && L.Localization.Locales.Count > 1)
        {
            foreach (string item in L.Localization.Locales)
            {
                if (L.Localization.CurrentLanguage == item)
                    continue;
                
                if (GUILayout.Button(item.ToUpper(), "window", GUILayout.Height(buttonSize.y * 0.7f * sli.LanguageSelect.Value)))
                {
                    // A chosen language is applied at once, saved under the key Start reads, and
                    // the list is closed.
                    L.Init(item);
                    PlayerPrefsFile.SetString("lang", item);
                    PlayerPrefsFile.Save();
                    sli.LanguageSelect.Show = false;
                }
            }
        }

                
        GUILayout.Space(buttonSize.y * 0.7f);
        if (GUIPlus.Button(L._("back"), "yellowButton", GUILayout.Height(buttonSize.y)))
        {
            sli.Options.Show = false;
        }
        GUILayout.FlexibleSpace();
        GUILayout.EndArea();
    }
}
