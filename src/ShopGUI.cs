/*
 * Draws a full-screen shop with Unity's immediate-mode GUI. Crystals, kept in
 * Options.Instance.Gold, buy stat points, keys and chests, and more crystals are bought with money
 * or earned through ads and share links. All state is static: Show, ShowKey or ShowFreeKey open
 * the shop and pick a page, then Draw, called on every GUI pass, reads currentWindow to draw one
 * page and stores the layout sizes the page methods read after it. Crystal-priced goods go through
 * DrawItem, which checks and deducts the balance and closes the shop before its caller grants the
 * goods. A chest stores a generated item in newItem and reopens the shop, so the next Draw shows a
 * reward card over the disabled shop until it is tapped.
 */
using DalriVex.Center;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ShopGUI
{
    /// <summary>
    /// Page to draw on the next Draw call. Being static, it keeps its value between openings of the
    /// shop unless Show or Back sets it.
    /// </summary>
    private static WindowTypeEnum currentWindow = WindowTypeEnum.Main;

    /// <summary>
    /// Base unit for all row, title and button heights: 5% of the height passed to Draw, rewritten
    /// on every call, so the page methods only hold correct values when Draw runs before them.
    /// </summary>
    private static float elementsHeight;
    /// <summary>
    /// Area passed to the last Draw call. Page methods use it for side margins (10% of its width)
    /// and row heights, so they must run inside Draw.
    /// </summary>
    private static Rect windowPosition;
    private static bool isOpened;

    /// <summary>
    /// Set only by ShowFreeKey. While true, Draw pins the Keys page and the stone key row is
    /// offered for free. It is cleared by claiming the key or by Back.
    /// </summary>
    private static bool freeKey;

    /// <summary>
    /// White pixel texture for the pulsing highlight, loaded on first use by DrawKeyButton or
    /// DrawFreeItem and then reused.
    /// </summary>
    private static Texture2D white;
    /// <summary>
    /// Key id whose row pulses on the Keys page. Zero matches none of the ids 6 to 9 used there, so
    /// zero means no highlight.
    /// </summary>
    private static int needShowKeyId;

    /// <summary>
    /// Item from the last opened chest. While it is set, Draw disables the shop controls and shows
    /// a reward card on top, and it is cleared only when that card is tapped.
    /// </summary>
    private static ItemGear newItem;

    public static bool IsShopOpened
    {
        get
        {
            return isOpened;
        }
        // Setting this property drives the game's cinematic flag to the same value and calls
        // StopTime(false) on every set, opening or closing. The GameGUI call is skipped when
        // GameGUI.inst is null, but the flag still changes.
        private set
        {
            if (GameGUI.inst != null)
            {
                GameGUI.inst.IsCinematic = value;
                GameGUI.inst.StopTime(false);
            }

            isOpened = value;
        }
    }

    /// <summary>
    /// Opens the Keys page in free-key mode. Draw keeps forcing the Keys page while freeKey is
    /// true, and DrawKeys replaces the paid stone key with a free one.
    /// </summary>
    public static void ShowFreeKey()
    {
        freeKey = true;
        Show(WindowTypeEnum.Keys);
    }

    /// <summary>
    /// Opens the Keys page with the row of key id pulsing. The id stays set until Back clears it,
    /// so reopening with Show(Keys) after a purchase still highlights it.
    /// </summary>
    public static void ShowKey(int id)
    {
        needShowKeyId = id;
        Show(WindowTypeEnum.Keys);
    }

    /// <summary>
    /// Sets the page before the flag, so the first Draw after opening already shows the requested
    /// page.
    /// </summary>
    public static void Show(WindowTypeEnum window = WindowTypeEnum.Main)
    {
        currentWindow = window;
        IsShopOpened = true;
    }

    /// <summary>
    /// With close, on the main page, or in free-key mode, the shop closes. Otherwise it only
    /// returns to the main page. Closing drops an unclaimed free key, which the chest offers again.
    /// The key highlight is cleared in both cases.
    /// </summary>
    public static void Back(bool close = false)
    {
        if (close || currentWindow == WindowTypeEnum.Main || freeKey)
        {
            IsShopOpened = false;
            freeKey = false;
        }
        else
        {
            currentWindow = WindowTypeEnum.Main;
        }

        needShowKeyId = 0;
    }

    /// <summary>
    /// Draws a compact crystal counter (icon plus balance) inside a horizontal group of the given
    /// size. The whole group is one invisible button that opens the shop on the Gems page.
    /// </summary>
    public static void DrawGemsButton(float height, float width)
    {
        GUILayout.BeginHorizontal(GUILayout.Height(height), GUILayout.Width(width));
        GUI.DrawTexture(GUILayoutUtility.GetRect(height, height, "right"), Loader.GetTexture("icon_crystals"), ScaleMode.ScaleToFit);
        GUILayout.Label(Options.Instance.Gold.ToString());
        GUILayout.EndHorizontal();
        // GetLastRect after EndHorizontal returns the group's rect, so the icon and the number
        // share one click area.
        if (GUIPlus.Button(GUILayoutUtility.GetLastRect(), string.Empty, GUIStyle.none))
        {
            Show(WindowTypeEnum.Gems);
        }
    }

    /// <summary>
    /// Draws the open shop into position for one GUI pass. With onlyGems true, the Gems page is
    /// forced every frame and the back button closes the shop instead of going back to the main
    /// page. freeKey is checked after onlyGems, so free-key mode wins over both.
    /// </summary>
    public static void Draw(Rect position, bool onlyGems)
    {
        if (onlyGems)
        {
            currentWindow = WindowTypeEnum.Gems;
        }

        if (freeKey)
        {
            currentWindow = WindowTypeEnum.Keys;
        }

        // Dims the whole screen behind the shop with the "shadow" style.
        GUI.Label(new Rect(0, 0, Screen.width, Screen.height), string.Empty, "shadow");
        // Disables all shop controls while the plugin manager waits for a purchase result, and
        // also while a reward card is showing. The card is drawn after GUI.enabled is set back to
        // true, so it stays clickable.
        GUI.enabled = !PluginManagerClass.Instance.isWaitResult;
        if (newItem != null)
        {
            GUI.enabled = false;
        }

        // Example: a 600×800 area gives elementsHeight 40, a top bar 80 tall with 20-pixel
        // padding, and a 40-pixel back button.
        elementsHeight = position.height * 0.05f;
        windowPosition = position;

        // Top bar with the crystal balance pushed to the right edge. It is drawn in its own area
        // that overlaps the top of the main area opened next.
        GUILayout.BeginArea(new Rect(position.x, position.y, position.width, elementsHeight * 2));
        int padding = (int)(elementsHeight * 0.5f);
        GUIStyle indent = new GUIStyle();
        indent.padding = new RectOffset(padding, padding, padding, padding);
        GUILayout.BeginHorizontal(indent, GUILayout.Height(elementsHeight * 2));
        GUILayout.FlexibleSpace();
        GUILayout.Label(Options.Instance.Gold.ToString(), "right", GUILayout.Height(elementsHeight));
        GUI.DrawTexture(GUILayoutUtility.GetRect(elementsHeight, elementsHeight), Loader.GetTexture("icon_crystals"), ScaleMode.ScaleToFit);
        GUILayout.EndHorizontal();
        GUILayout.EndArea();
        GUILayout.BeginArea(windowPosition);
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        GUIStyle title = new GUIStyle("center");
        title.alignment = TextAnchor.MiddleCenter;
        title.normal.background = Loader.GetTexture("chest_title");
        // Localization key is "title_" plus the lowercased page name, for example "title_gems".
        // The same keys label the big buttons on the main page.
        GUILayout.Label(L._("title_" + currentWindow.ToString().ToLower()), title, GUILayout.Height(elementsHeight * 2), GUILayout.Width(windowPosition.width * 0.5f));
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        GUILayout.Space(elementsHeight / 2);

        if (currentWindow == WindowTypeEnum.Main)
        {
            DrawMainWindow();
        }
        else if (currentWindow == WindowTypeEnum.Gems)
        {
            DrawGems();
        }
        else if (currentWindow == WindowTypeEnum.Stats)
        {
            DrawStats();
        }
        else if (currentWindow == WindowTypeEnum.Keys)
        {
            DrawKeys();
        }
        else if (currentWindow == WindowTypeEnum.Chests)
        {
            DrawChests();
        }

        GUILayout.FlexibleSpace();
        // Passing onlyGems as close makes the back button close a gems-only shop at once. In
        // free-key mode Back closes the shop whatever is passed.
        if (GUIPlus.Button(L._("back"), GUILayout.Width(windowPosition.width), GUILayout.Height(elementsHeight)))
        {
            Back(onlyGems);
        }

        GUILayout.EndArea();
        GUI.enabled = true;
        // Reward card for a freshly opened chest, centered on screen at half the screen width. Its
        // padding and the icon size scale with 30% of the screen width.
        if (newItem != null)
        {
            float size = Screen.width * 0.3f;
            GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height));
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            GUILayout.BeginVertical();
            GUILayout.FlexibleSpace();
            GUILayout.BeginVertical(string.Empty, "window", GUILayout.Width(Screen.width * 0.5f));
            GUILayout.Space(size * 0.2f);
            GUILayout.Label(newItem.Name, "center.H2");
            GUILayout.Space(size * 0.2f);
            GUI.DrawTexture(GUILayoutUtility.GetRect(size, size), Loader.GetItemIcon(newItem.StuffId), ScaleMode.ScaleToFit);
            // One row per bonus: the localized "bonus_" key for the bonus type on the left and the
            // value rounded to a whole number on the right.
            foreach (KeyValuePair<BonuseType, float> b in newItem.Parametres)
            {
                GUILayout.BeginHorizontal();
                GUILayout.Space(size * 0.2f);
                string bonus = L._("bonus_" + b.Key.ToString().ToLower());
                indent = new GUIStyle("label");
                indent.wordWrap = false;
                GUILayout.Label(bonus, indent);
                GUILayout.FlexibleSpace();
                string value = b.Value.ToString("0");
                indent = new GUIStyle("label");
                indent.wordWrap = false;
                GUILayout.Label(value, indent);
                GUILayout.Space(size * 0.2f);
                GUILayout.EndHorizontal();
            }

            GUILayout.Space(size * 0.2f);
            // The message depends only on whether the character already has unused items: any such
            // items give the stash message, none gives the inventory message.
            if (CharacterManager.Current.UnusedItems.Count > 0)
            {
                GUILayout.Label(L._("placed_in_stash"), "center");
            }
            else
            {
                GUILayout.Label(L._("placed_in_inventory"), "center");
            }

            GUILayout.Space(size * 0.2f);
            GUILayout.EndVertical();
            // GetLastRect here is the card's vertical group, so tapping anywhere on the card
            // closes the shop, opens the full inventory and hands the item to it. Clearing newItem
            // then ends the card and re-enables the shop for later openings.
            if (GUIPlus.Button(GUILayoutUtility.GetLastRect(), string.Empty, GUIStyle.none))
            {
                IsShopOpened = false;
                GameGUI.inst.IsShowFullInventory = true;
                GameGUI.inst.newItemInInventory = newItem;
                newItem = null;
            }

            GUILayout.FlexibleSpace();
            GUILayout.EndVertical();
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();
            GUILayout.EndArea();
        }
    }

    /// <summary>
    /// Lays out the four page buttons as two columns of two, Gems above Stats and Chests above
    /// Keys, centered by flexible space.
    /// </summary>
    private static void DrawMainWindow()
    {
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
            GUILayout.BeginVertical();
            DrawBigButton(WindowTypeEnum.Gems);
            GUILayout.FlexibleSpace();
            DrawBigButton(WindowTypeEnum.Stats);
            GUILayout.FlexibleSpace();
            GUILayout.EndVertical();

        GUILayout.FlexibleSpace();
            GUILayout.BeginVertical();
            DrawBigButton(WindowTypeEnum.Chests);
            GUILayout.FlexibleSpace();
            DrawBigButton(WindowTypeEnum.Keys);
            GUILayout.FlexibleSpace();
            GUILayout.EndVertical();
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
    }

    /// <summary>
    /// Each button is a localized caption box above a tall image button whose style is "shop" plus
    /// the page name, for example "shopGems". Clicking it logs an analytics event and switches the
    /// page.
    /// </summary>
    private static void DrawBigButton(WindowTypeEnum type)
    {
        // The width fits both two columns and four button-plus-caption rows. Example: a 600×800
        // window with elementsHeight 40 gives min(300 − 60, 800 / 4.5 ≈ 177.8) = 177.8 wide and
        // 266.7 tall.
        float width = Mathf.Min(windowPosition.width * 0.5f - elementsHeight * 1.5f, windowPosition.height / 4.5f);
        float height = width * 1.5f;
        GUIStyle title = new GUIStyle("transparentBox");
        title.fontSize = (int)(title.fontSize * 0.8f);
        GUILayout.Box(L._("title_" + type.ToString().ToLower()), title, GUILayout.Height(elementsHeight));
        if (GUIPlus.Button(string.Empty, "shop" + type.ToString(), GUILayout.Width(width), GUILayout.Height(height)))
        {
            SGAnalytics.NewDesignEvent("IAP:Select:" + type.ToString());
            currentWindow = type;
        }
    }

    /// <summary>
    /// Each row takes 80% of a tenth of the window height, with the other 20% as a gap. The social
    /// block takes two row heights.
    /// </summary>
    private static void DrawGems()
    {
        float height = windowPosition.height / 10;
        GUILayout.BeginVertical();
        DrawSocialButtons(height * 0.8f);
        GUILayout.Space(height * 0.2f);

        // Arguments are the crystal count granted and the money price shown in the row.
        DrawGemItem("pile_of_gems", "icon_gems_2", 3, 1, height * 0.8f);
        GUILayout.Space(height * 0.2f);
        DrawGemItem("bag_of_gems", "icon_gems_3", 12, 3, height * 0.8f);
        GUILayout.Space(height * 0.2f);
        DrawGemItem("sack_of_gems", "icon_gems_4", 20, 5, height * 0.8f);
        GUILayout.Space(height * 0.2f);
        DrawGemItem("box_of_gems", "icon_gems_5", 40, 8, height * 0.8f);
        GUILayout.Space(height * 0.2f);
        DrawGemItem("chest_of_gems", "icon_gems_6", 120, 20, height * 0.8f);
        GUILayout.EndVertical();
    }

    /// <summary>
    /// Offers a fixed 2 crystals for watching a rewarded video or for each of three one-time share
    /// links, at SocialsUsed indexes 0 to 2. Each share button is drawn only while its index is
    /// unused.
    /// </summary>
    private static void DrawSocialButtons(float size)
    {
        if (!Options.Instance.SocialsUsed[0]) Options.UseSocial(0);

        int count = 2;

        // If share links 1 and 2 are both used and no video is ready, the whole block, heading
        // included, is left out.
        if (Options.Instance.SocialsUsed[1] && Options.Instance.SocialsUsed[2])
        {
            if (!SGAds.IsVideoReady(true))
            {
                return;
            }
        }

        GUIStyle info = new GUIStyle("label");
        info.wordWrap = true;
        info.padding = new RectOffset();
        info.margin = new RectOffset();
        info.clipping = TextClipping.Overflow;
        info.alignment = TextAnchor.MiddleCenter;

        GUILayout.BeginHorizontal();
        GUILayout.Space(windowPosition.width * 0.1f);
            GUILayout.BeginVertical(string.Empty, "transparentBox", GUILayout.Height(size * 2));
            GUILayout.Space(size * 0.2f);
            GUILayout.BeginHorizontal();
                GUILayout.BeginVertical();
                GUILayout.FlexibleSpace();
                GUILayout.Label(L._("get_free_gems"), info);
                GUILayout.BeginHorizontal();
                GUILayout.FlexibleSpace();
                GUI.DrawTexture(GUILayoutUtility.GetRect(size * 0.3f, size * 0.3f), Loader.GetTexture("icon_crystals"), ScaleMode.ScaleToFit);
                GUILayout.Label(count.ToString(), info, GUILayout.Height(size * 0.3f), GUILayout.Width(size * 0.3f));
                GUILayout.FlexibleSpace();
                GUILayout.EndHorizontal();
                GUILayout.FlexibleSpace();
                GUILayout.EndVertical();
            GUILayout.Space(size * 0.1f);
            GUILayout.EndHorizontal();
            GUILayout.Space(size * 0.2f);
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            if (SGAds.IsVideoReady(true))
            {
                if (GUIPlus.Button(GUILayoutUtility.GetAspectRect(1, GUILayout.Height(size), GUILayout.Width(size)), string.Empty, "buttonP"))
                {
                    SGAnalytics.NewDesignEvent("Ads:Motivation");
                    // Crystals are granted only when the ad reports Finished, so skipped or failed
                    // videos give nothing. The callback runs whenever the ad system reports, not
                    // during this GUI pass.
                    SGAds.ShowVideo(true, (result) =>
                        {
                            if (result == UnityEngine.Advertisements.ShowResult.Finished)
                            {
                                Options.AddGems(count);
                            }
                        });
                }

                GUILayout.FlexibleSpace();
            }

            if (!Options.Instance.SocialsUsed[0])
            {
                if (GUIPlus.Button(GUILayoutUtility.GetAspectRect(1, GUILayout.Height(size), GUILayout.Width(size)), string.Empty, "buttonV"))
                {
                    SGAnalytics.NewDesignEvent("Sharing:VK:Motivation");
                    Application.OpenURL(Options.GetVkShareText());
                    Options.UseSocial(0);
                    Options.AddGems(count);
                }

                GUILayout.FlexibleSpace();
            }

            if (!Options.Instance.SocialsUsed[1])
            {
                if (GUIPlus.Button(GUILayoutUtility.GetAspectRect(1, GUILayout.Height(size), GUILayout.Width(size)), string.Empty, "buttonF"))
                {
                    SGAnalytics.NewDesignEvent("Sharing:Facebook:Motivation");
                    Application.OpenURL(Options.GetFacebookShareText());
                    Options.UseSocial(1);
                    Options.AddGems(count);
                }

                GUILayout.FlexibleSpace();
            }

            if (!Options.Instance.SocialsUsed[2])
            {
                if (GUIPlus.Button(GUILayoutUtility.GetAspectRect(1, GUILayout.Height(size), GUILayout.Width(size)), string.Empty, "buttonT"))
                {
                    SGAnalytics.NewDesignEvent("Sharing:Twitter:Motivation");
                    Application.OpenURL(Options.GetTwitterShareText());
                    Options.UseSocial(2);
                    Options.AddGems(count);
                }

                GUILayout.FlexibleSpace();
            }

            GUILayout.EndHorizontal();
            GUILayout.Space(size * 0.1f);
            GUILayout.EndVertical();
        GUILayout.Space(windowPosition.width * 0.1f);
        GUILayout.EndHorizontal();
    }

    /// <summary>
    /// Draws a restore row with the full-version icon. A click anywhere on the row asks SGIAP to
    /// restore earlier transactions, with no callback.
    /// </summary>
    private static void DrawRestoreFull(float size, int price)
    {
        GUILayout.BeginHorizontal();
            GUILayout.Space(windowPosition.width * 0.1f);
            GUI.DrawTexture(GUILayoutUtility.GetRect(size, size, GUILayout.Width(size)), Loader.GetTexture("full_version"));
            GUILayout.BeginVertical(string.Empty, "transparentBox", GUILayout.Height(size));
                GUILayout.FlexibleSpace();
                GUILayout.BeginHorizontal();
                GUILayout.Space(windowPosition.width * 0.02f);
                GUILayout.Label(L._("restore"));
                GUILayout.EndHorizontal();
                GUILayout.FlexibleSpace();
            GUILayout.EndVertical();
            GUILayout.Space(windowPosition.width * 0.1f);
        GUILayout.EndHorizontal();
        if (GUIPlus.Button(GUILayoutUtility.GetLastRect(), string.Empty, GUIStyle.none))
        {
            SGIAP.RestoreTransactions(null);
        }
    }

    /// <summary>
    /// One row of the crystal pack list: icon, localized name, crystal count and a "$" price box.
    /// Clicking anywhere on the row starts the purchase.
    /// </summary>
    private static void DrawGemItem(string text, string icon, int count, int price, float size)
    {
        GUIStyle info = new GUIStyle("label");
        info.wordWrap = true;
        info.padding = new RectOffset();
        info.margin = new RectOffset();
        info.clipping = TextClipping.Overflow;
        info.alignment = TextAnchor.MiddleLeft;

        GUILayout.BeginHorizontal();
            GUILayout.Space(windowPosition.width * 0.1f);
            GUI.DrawTexture(GUILayoutUtility.GetRect(size, size), Loader.GetTexture(icon));
            GUILayout.BeginHorizontal(string.Empty, "transparentBox", GUILayout.Height(size));
            GUILayout.Space(size * 0.2f);
                GUILayout.BeginVertical();
                GUILayout.FlexibleSpace();
                GUILayout.Label(L._(text), info);
                GUILayout.BeginHorizontal();
                GUI.DrawTexture(GUILayoutUtility.GetRect(size * 0.3f, size * 0.3f), Loader.GetTexture("icon_crystals"), ScaleMode.ScaleToFit);
                GUILayout.Label(count.ToString(), info, GUILayout.Height(size * 0.3f), GUILayout.Width(size));
                GUILayout.FlexibleSpace();
                GUILayout.EndHorizontal();
                GUILayout.FlexibleSpace();
                GUILayout.EndVertical();
            GUILayout.Space(size * 0.1f);
            GUILayout.EndHorizontal();
            GUILayout.Label("$" + price.ToString(), "priceBox", GUILayout.Height(size), GUILayout.Width(size));
            GUILayout.Space(windowPosition.width * 0.1f);
        GUILayout.EndHorizontal();
        if (GUIPlus.Button(GUILayoutUtility.GetLastRect(), string.Empty, GUIStyle.none))
        {
            SGAnalytics.NewDesignEvent("IAP:Buy:Gems." + count);
            // The purchase is handed to the plugin manager and the page goes back to main right
            // away. While the plugin waits for a result, Draw disables the controls through
            // isWaitResult.
            PluginManagerClass.Instance.BuyGems(count);
            currentWindow = WindowTypeEnum.Main;
        }
    }

    /// <summary>
    /// Each row sells stat points for crystals: 1, 3, 7, 15 and 50 points for 3, 5, 10, 20 and 50
    /// crystals. The points are added only when DrawItem reports that the crystals were taken.
    /// </summary>
    private static void DrawStats()
    {
        float height = windowPosition.height / 10;
        GUILayout.BeginVertical();
        // The one-point row uses the singular "stat_point" text key, and the others share
        // "stat_points".
        if (DrawItem("stat_point", "icon_stats_1", 1, 3, height * 0.8f))
        {
            SGAnalytics.NewDesignEvent("IAP:Buy:Stats:1");
            CharacterManager.Current.AddStatPoins(1);
        }

        GUILayout.Space(height * 0.2f);
        if (DrawItem("stat_points", "icon_stats_2", 3, 5, height * 0.8f))
        {
            SGAnalytics.NewDesignEvent("IAP:Buy:Stats:3");
            CharacterManager.Current.AddStatPoins(3);
        }

        GUILayout.Space(height * 0.2f);
        if (DrawItem("stat_points", "icon_stats_3", 7, 10, height * 0.8f))
        {
            SGAnalytics.NewDesignEvent("IAP:Buy:Stats:7");
            CharacterManager.Current.AddStatPoins(7);
        }

        GUILayout.Space(height * 0.2f);
        if (DrawItem("stat_points", "icon_stats_4", 15, 20, height * 0.8f))
        {
            SGAnalytics.NewDesignEvent("IAP:Buy:Stats:15");
            CharacterManager.Current.AddStatPoins(15);
        }

        GUILayout.Space(height * 0.2f);
        if (DrawItem("stat_points", "icon_stats_5", 50, 50, height * 0.8f))
        {
            SGAnalytics.NewDesignEvent("IAP:Buy:Stats:50");
            CharacterManager.Current.AddStatPoins(50);
        }

        GUILayout.EndVertical();
    }

    /// <summary>
    /// Rows are sized from a seventh of the window height. DrawKeyButton scales the size given here
    /// by 0.8 again, so a key row is 64% of that seventh.
    /// </summary>
    private static void DrawKeys()
    {
        float height = windowPosition.height / 7;
        GUILayout.BeginVertical();
        if (freeKey)
        {
            // In free-key mode the stone key (id 9) is given without any crystal check.
            if (DrawFreeItem("stone_key", "icon_keys_1", 0, height * 0.8f))
            {
                freeKey = false;
                DropKey(9);
            }

            GUI.enabled = false;
        }
        else
        {
            DrawKeyButton(9, "stone_key", "icon_keys_1", 1, height * 0.8f);
        }

        GUILayout.Space(height * 0.2f);
        DrawKeyButton(6, "iron_key", "icon_keys_2", 3, height * 0.8f);
        GUILayout.Space(height * 0.2f);
        DrawKeyButton(7, "silver_key", "icon_keys_3", 5, height * 0.8f);
        GUILayout.Space(height * 0.2f);
        DrawKeyButton(8, "golden_key", "icon_keys_4", 10, height * 0.8f);

        GUILayout.EndVertical();
        GUI.enabled = true;
    }

    /// <summary>
    /// Draws a paid key row and grants key id after DrawItem takes the crystals. If id equals
    /// needShowKeyId, a pulsing white overlay is drawn over the row.
    /// </summary>
    private static void DrawKeyButton(int id, string name, string icon, int price, float size)
    {
        if (DrawItem(name, icon, 0, price, size * 0.8f))
        {
            DropKey(id);
        }

        if (needShowKeyId == id)
        {
            if (white == null)
            {
                white = Loader.GetTexture("pixel_w");
            }

            // |sin(3t)| repeats about every 1.05 s, and subtracting 0.5 before clamping keeps the
            // overlay invisible for the lower half of each cycle and at most half opaque at the
            // peak. Real time is used, so it pulses even if game time is stopped.
            float alpha = Mathf.Abs(Mathf.Sin(Time.realtimeSinceStartup * 3));
            GUI.color = new Color(1, 1, 1, Mathf.Clamp01(alpha - 0.5f));
            GUI.DrawTexture(GUILayoutUtility.GetLastRect(), white);
            // The GUI color is reset right away so the tint does not spill into later controls.
            GUI.color = Color.white;
        }
    }

    /// <summary>
    /// Key ids are 9 (stone), 6 (iron), 7 (silver) and 8 (golden), as passed from DrawKeys.
    /// </summary>
    private static void DropKey(int id)
    {
        Database.PremiumKey(id);
    }

    /// <summary>
    /// Chests cost 3, 5, 10 and 15 crystals and map to qualities Simple, Normal, Cool and Best. The
    /// rows use an eighth of the window height.
    /// </summary>
    private static void DrawChests()
    {
        float height = windowPosition.height / 8;
        GUILayout.BeginVertical();
        if (DrawItem("stone_chest", "icon_chest_1", 0, 3, height * 0.8f))
        {
            SGAnalytics.NewDesignEvent("IAP:Buy:Chests:Stone");
            OpenChest(DropQualityEnum.Simple);
        }

        GUILayout.Space(height * 0.2f);
        if (DrawItem("iron_chest", "icon_chest_2", 0, 5, height * 0.8f))
        {
            SGAnalytics.NewDesignEvent("IAP:Buy:Chests:Iron");
            OpenChest(DropQualityEnum.Normal);
        }

        GUILayout.Space(height * 0.2f);
        if (DrawItem("silver_chest", "icon_chest_3", 0, 10, height * 0.8f))
        {
            SGAnalytics.NewDesignEvent("IAP:Buy:Chests:Silver");
            OpenChest(DropQualityEnum.Cool);
        }

        GUILayout.Space(height * 0.2f);
        if (DrawItem("golden_chest", "icon_chest_4", 0, 15, height * 0.8f))
        {
            SGAnalytics.NewDesignEvent("IAP:Buy:Chests:Golden");
            OpenChest(DropQualityEnum.Best);
        }

        GUILayout.EndVertical();
    }
    
    /// <summary>
    /// Must run after DrawItem has closed the shop: it stores the generated item and sets the shop
    /// open again, so the next Draw shows the reward card instead of leaving the shop closed.
    /// </summary>
    private static void OpenChest(DropQualityEnum quality)
    {
        newItem = Database.GenerateOptimalItem(quality);
        IsShopOpened = true;
    }

    /// <summary>
    /// Draws one crystal-priced row and returns true only on the frame it is clicked with enough
    /// crystals. In that case the price has already been deducted through Options.BuyItem and the
    /// shop is closed, and the caller grants the goods. A count of zero or less hides the count
    /// label.
    /// </summary>
    private static bool DrawItem(string text, string icon, int count, int price, float size)
    {
        GUIStyle info = new GUIStyle("center");
        info.wordWrap = true;
        info.clipping = TextClipping.Overflow;
        GUILayout.BeginHorizontal();
            GUILayout.Space(windowPosition.width * 0.1f);
            GUI.DrawTexture(GUILayoutUtility.GetRect(size, size), Loader.GetTexture(icon));
            GUILayout.BeginHorizontal(string.Empty, "transparentBox", GUILayout.Height(size));
            GUILayout.Space(size * 0.2f);
            GUILayout.BeginHorizontal();
            GUILayout.Space(size * 0.1f);
            if (count > 0)
            {
                GUILayout.Label(count.ToString(), "center", GUILayout.Height(size), GUILayout.Width(size * 0.5f));
            }

            GUILayout.Space(size * 0.1f);
            // The name's width is 30% of the screen width, not of the window width.
            GUILayout.Label(L._(text), info, GUILayout.Height(size), GUILayout.Width(Screen.width * 0.3f));
            GUILayout.Space(size * 0.1f);
            GUILayout.EndHorizontal();
            GUILayout.FlexibleSpace();
            GUILayout.Space(size * 0.1f);
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal(string.Empty, "priceBox", GUILayout.Height(size), GUILayout.Width(size));
                GUILayout.Label(price.ToString(), "right", GUILayout.Height(size));
                GUI.DrawTexture(GUILayoutUtility.GetRect(size * 0.3f, size, "center", GUILayout.Height(size)), Loader.GetTexture("icon_crystals"), ScaleMode.ScaleToFit);
            GUILayout.EndHorizontal();
            GUILayout.Space(windowPosition.width * 0.1f);
        GUILayout.EndHorizontal();
        if (GUIPlus.Button(GUILayoutUtility.GetLastRect(), string.Empty, GUIStyle.none))
        {
            // Example: with 4 crystals and a price of 5, the click switches to the Gems page and
            // nothing is deducted or granted.
            if (Options.Instance.Gold < price)
            {
                currentWindow = WindowTypeEnum.Gems;
                return false;
            }

            Options.BuyItem(price);
            IsShopOpened = false;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Free variant of DrawItem with a localized "free" label instead of a price. A click closes
    /// the shop and returns true without touching the balance, and the whole row always pulses to
    /// draw attention.
    /// </summary>
    private static bool DrawFreeItem(string text, string icon, int count, float size)
    {
        GUIStyle info = new GUIStyle("center");
        info.wordWrap = false;
        info.clipping = TextClipping.Overflow;
        GUILayout.BeginHorizontal();
        GUILayout.Space(windowPosition.width * 0.1f);
            GUILayout.BeginHorizontal();
            GUI.DrawTexture(GUILayoutUtility.GetRect(size, size), Loader.GetTexture(icon));
                GUILayout.BeginHorizontal(string.Empty, "transparentBox", GUILayout.Height(size));
                GUILayout.Space(size * 0.2f);
                GUILayout.BeginHorizontal();
                GUILayout.Space(size * 0.1f);
                if (count > 0)
                {
                    GUILayout.Label(count.ToString(), "center", GUILayout.Height(size));
                }

                GUILayout.Space(size * 0.1f);
                GUILayout.Label(L._(text), info, GUILayout.Height(size));
                GUILayout.Space(size * 0.1f);
                GUILayout.EndHorizontal();
                GUILayout.FlexibleSpace();
                GUILayout.Space(size * 0.1f);
                GUILayout.EndHorizontal();
                GUIStyle textStyle = new GUIStyle("priceBox");
                textStyle.fontSize = Mathf.RoundToInt(textStyle.fontSize * 0.7f);
                GUILayout.Label(L._("free"), textStyle, GUILayout.Height(size), GUILayout.Width(size));
            GUILayout.EndHorizontal();

        // The overlay covers the inner group that just ended (icon, name and label), not the side
        // margins.
        if (white == null)
        {
            white = Loader.GetTexture("pixel_w");
        }

        // Same pulse as DrawKeyButton, but driven by time since the level loaded instead of real
        // time.
        float alpha = Mathf.Abs(Mathf.Sin(Time.timeSinceLevelLoad * 3));
        GUI.color = new Color(1, 1, 1, Mathf.Clamp01(alpha - 0.5f));
        GUI.DrawTexture(GUILayoutUtility.GetLastRect(), white);
        GUILayout.Space(windowPosition.width * 0.1f);
        GUILayout.EndHorizontal();
        GUI.color = Color.white;

        // Here GetLastRect is the outer group, margins included, so the click area is larger than
        // the highlighted area.
        if (GUIPlus.Button(GUILayoutUtility.GetLastRect(), string.Empty, GUIStyle.none))
        {
            IsShopOpened = false;
            return true;
        }

        return false;
    }
}
