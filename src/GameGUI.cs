/*
 * Runs the in-game interface on Unity's immediate-mode GUI. Update advances real-time timers, the
 * trailing stat bars, key shortcuts and the delayed single-tap action. OnGUI then draws mostly one
 * screen per event, in a fixed priority, and returns. Touch events from TouchHelper go to
 * GameBehaviour when they start in the 3D view above the bottom quarter; otherwise they drive
 * inventory drag and drop, which hit-tests the slot Rects the draw methods store on Repaint.
 * Opening inventory, info or pause sets Time.timeScale to 0 through StopTime, so most animations
 * here run on real time, and the help field narrows what a tutorial step lets the player touch.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class GameGUI : MonoBehaviour {
    /// <summary>
    /// Assigned in Start, so it stays null until this component's Start has run; OnGUI also reads
    /// GameStatus through it.
    /// </summary>
    public static GameGUI inst;
    /// <summary>
    /// Update calls its Update once per frame, but only while it is non-null.
    /// </summary>
    public WeaponChargeClass Charge;
    public float TimeToChargeReady;
    /// <summary>
    /// Set true by ShowModalMessage and by opening the map, and cleared when a modal is closed or
    /// the map is set either way. While true, OnTouchDown and OnTouchDrag ignore input and the
    /// gameplay panel is drawn disabled.
    /// </summary>
    public bool IsCinematic;
    /// <summary>
    /// Only Play lets OnTouchDown through; Defeat and Win switch OnGUI to their end screens.
    /// </summary>
    public GameStatusEnum GameStatus;
    /// <summary>
    /// Read by DrawPlayerBlood as a timeSinceLevelLoad stamp: a green overlay fades out over the
    /// half second after it. Start sets it to -999 so nothing shows at load.
    /// </summary>
    public float ExpTime;
    /// <summary>
    /// Messages drawn by DrawInfoText; AddInfoText keeps at most 10 by dropping the oldest.
    /// </summary>
    public List<InfoText> InfoTexts;
    /// <summary>
    /// Tutorial step. Any value other than None narrows which slots a touch may pick, dims the
    /// other slots, disables the back and stash buttons and blocks Escape, drag-out dropping and
    /// the single-tap action.
    /// </summary>
    public HelpOptionsEnum help = HelpOptionsEnum.None;
    public bool IsShowStatHelp;
    public bool LockMainButtons;
    public bool IsShowComix;
    /// <summary>
    /// DrawItemSlot pulses a dark copy of this item's icon; every set of IsShowFullInventory clears
    /// it.
    /// </summary>
    public ItemGear newItemInInventory;
    /// <summary>
    /// Recomputed each Update: true when no bag slot is empty or unused items wait to be claimed,
    /// which makes the inventory button blink.
    /// </summary>
    private bool blinkInventory;
    public bool IsShowMap {
        get {
            return isShowMap;
        }
        // Centers the map before storing the flag, and copies the value into IsCinematic, so
        // closing the map also clears a cinematic flag set by a modal.
        set {
            MapGUI.inst.Center();
            isShowMap = value;
            IsCinematic = value;
        }
    }
    /// <summary>
    /// Read fresh on every access, so the interface always follows whichever character
    /// CharacterManager currently holds.
    /// </summary>
    CharacterClass player {
        get { return CharacterManager.Current; }
    }
    #region show windows
    private bool isShowMap = false;
    private bool isFullInventory = false, isShowInfo = false, isPause = false;
    /// <summary>
    /// Non-null while a modal is shown or fading out; Update drops it 0.25 s after HideTime once
    /// NeedClose is set. While it is set, touch-down and touch-up events are swallowed.
    /// </summary>
    private ModalMessage modalMessage;

    /// <summary>
    /// touchSlot is the slot picked at touch-down and dragged until touch-up. prevTouchSlot
    /// outlives the touch so Update can run the delayed single-tap action on it. dropSlot is the
    /// discard target whose Position DrawEquip writes.
    /// </summary>
    private InventorySlot touchSlot = null, prevTouchSlot = null, dropSlot;
    /// <summary>
    /// Where the dragged icon is drawn, in GUI space (y grows downward).
    /// </summary>
    private Rect DragPos;
    /// <summary>
    /// Offset from the finger to the slot's top-left corner at touch-down, so the icon keeps its
    /// place under the finger instead of jumping to it.
    /// </summary>
    private Vector2 TouchShift;
    /// <summary>
    /// Raw input position of the touch-down (y grows upward); used for the tap-distance test and
    /// the drag threshold.
    /// </summary>
    private Vector2 startTouch;
    /// <summary>
    /// Whether the current touch began on the interface; OnTouchDrag and OnTouchUp use it to choose
    /// between inventory handling and GameBehaviour.
    /// </summary>
    private bool startInInventory;
    private ItemComparsion itemComparsion = null;
    public bool IsShowFullInventory {
        get {
            return isFullInventory;
        }
        // Every set pauses or resumes time. Closing an open inventory also drops the comparison
        // and zeroes the Rect of every slot and the drop target, so touches cannot hit slots that
        // are no longer drawn; the draw methods rebuild the Rects on their next Repaint.
        set {
            StopTime(value);
            newItemInInventory = null;
            if (!value && isFullInventory) {
                Debug.Log("Clear Cells");
                itemComparsion = null;
                needCloseComparsion = false;
                dropSlot = new InventorySlot();
                touchSlot = null;
                player.Inventory.equip.ForEach(o => o.Position = new Rect());
                player.Inventory.items.ForEach(o => o.Position = new Rect());
            } 
            isFullInventory = value;
        }
    }
    public bool IsShowInfo {
        get {
            return isShowInfo;
        }
        // Like the other overlay setters, it only switches timeScale and does not look at the
        // other flags.
        set {
            StopTime(value);
            isShowInfo = value;
        }
    }
    public bool Pause {
        get {
            return isPause;
        }
        set {
            StopTime(value);
            isPause = value;
        }
    }
    /// <summary>
    /// True while any overlay blocks play: inventory, pause, info, or a cinematic (which includes
    /// the open map and modal messages).
    /// </summary>
    public bool IsBusy {
        get {
            return IsShowFullInventory || isPause || IsCinematic || IsShowInfo;
        }
    }
    #endregion
    private float Padding {
        get {
            return Screen.width * 0.03f;
        }
    }
    private bool isShowLang = false;
    /// <summary>
    /// Real time of the last interface touch-down; Update cancels a pending single tap once this is
    /// more than 1 s old, so a long press never becomes a tap.
    /// </summary>
    private float prewTouchDown = 0;
    /// <summary>
    /// Real time of the last short tap on a slot; a second short tap within doubleTapPeriod of it
    /// counts as a double tap.
    /// </summary>
    private float prewTouchUpTime = 0;
    /// <summary>
    /// Set by a first short tap on a slot; Update turns it into the single-tap action once
    /// doubleTapPeriod passes without a second tap.
    /// </summary>
    private bool singleTap = false;
    /// <summary>
    /// Frame time measured with realtimeSinceStartup, so the comparison panel still slides while
    /// timeScale is 0.
    /// </summary>
    private float realDeltaTime;
    private float prevRealTime = 0;
    /// <summary>
    /// Top offset added to every overlay area and to every stored slot Rect, keeping hit tests in
    /// the same space as drawing.
    /// </summary>
    private float bannerHeight;
    /// <summary>
    /// Slide-in amount of the comparison panel, kept in 0..1 by Update.
    /// </summary>
    private float showComparsionProgress;
    /// <summary>
    /// When true, Update runs the comparison slide back toward 0 and discards the panel once it
    /// passes below 0.
    /// </summary>
    private bool needCloseComparsion;
    /// <summary>
    /// Level number shown by DrawLvlUp; 0 means no badge.
    /// </summary>
    private int LvlUpShowMessage;
    private float startShowLvlUp;
    private bool torch;
    /// <summary>
    /// timeSinceLevelLoad of the last hit on the player; Start sets it to -900 so the corner
    /// overlays start hidden.
    /// </summary>
    private float gotDamageTime;
    /// <summary>
    /// Window, in real seconds, in which a second short tap counts as a double tap.
    /// </summary>
    private float doubleTapPeriod = 0.5f;
    private Vector2 scrollStatsHelp = new Vector2();
    /// <summary>
    /// Per mob: the damage numbers still floating and the time of the last hit, kept by
    /// SetNewHealthBar and pruned by DrawMobHealth.
    /// </summary>
    Dictionary<MobClass, MobHealthInfo> mobsInfo;
    /// <summary>
    /// One-pixel textures stretched over rects for fills; whitePixel takes its color from
    /// GUI.color.
    /// </summary>
    private Texture2D blackPixel;
    private Texture2D whitePixel;
    private Texture2D armorBg;
    private Texture2D mechaBg;
    private Texture2D potionBg;

    /// <summary>
    /// Trailing values drawn behind the stat bars; Update eases them toward the current values so a
    /// change shows as a shrinking colored segment.
    /// </summary>
    private float lerpHealth;
    private float lerpMana;
    private float lerpExp;


    void Awake() {
        // Slot background textures used by DrawItemSlot for quality gear, supplies and potions.
        armorBg = Loader.GetTexture("glow_armor_white");
        mechaBg = Loader.GetTexture("mechanism_fon");
        potionBg = Loader.GetTexture("potion_fon");
    }
    private void Start() {
        // Resets timeScale in case the previous scene left it at 0 through StopTime.
        Time.timeScale = 1;
        inst = this;
        // These subscriptions are removed in OnDestroy; without that, TouchHelper would keep
        // calling into a destroyed component.
        TouchHelper.Instance.OnTouchDownEvent += OnTouchDown;
        TouchHelper.Instance.OnDragEvent += OnTouchDrag;
        TouchHelper.Instance.OnTouchUpEvent += OnTouchUp;
        dropSlot = new InventorySlot();
        blackPixel = Loader.GetTexture("pixel_b");
        whitePixel = Loader.GetTexture("pixel_w");
        // Large negative stamps keep the damage and experience overlays faded out when the level
        // starts.
        gotDamageTime = -900;
        ExpTime = -999;
        mobsInfo = new Dictionary<MobClass, MobHealthInfo>();
        InfoTexts = new List<InfoText>();
        // Seeding the trailing values with current stats keeps the bars from animating up from
        // zero on load; CharacterManager.Current must already exist here.
        lerpHealth = player.Health;
        lerpMana = player.Mana;
        lerpExp = player.Exp;
    }

    private void OnDestroy() {
        Time.timeScale = 1;
        Resources.UnloadUnusedAssets();
        TouchHelper.Instance.OnTouchDownEvent -= OnTouchDown;
        TouchHelper.Instance.OnDragEvent -= OnTouchDrag;
        TouchHelper.Instance.OnTouchUpEvent -= OnTouchUp;
    }

    #region button functions

    /// <summary>
    /// Freezing time also closes the language list. Because each setter calls this on its own,
    /// setting any overlay flag false sets timeScale back to 1 even if another overlay is still
    /// open.
    /// </summary>
    public void StopTime(bool val) {
        if (val) {
            isShowLang = false;
            Time.timeScale = 0;
        } else {
            Time.timeScale = 1;
        }
    }

    #endregion


    #region touches
    /// <summary>
    /// Guards run in order: a shown comic advances on any touch; a modal swallows the touch; pause,
    /// cinematic, a status other than Play and an open shop block everything. A touch in the 3D
    /// view goes to GameBehaviour; any other touch picks the slot under it, filtered by the
    /// tutorial step.
    /// </summary>
    private void OnTouchDown(Vector2 pos,int id) {
        if (IsShowComix) {
           ComixGUI.inst.Next();
            return;
        }
        if (modalMessage != null) {
            return;
        }
        if (Pause || IsCinematic || GameStatus != GameStatusEnum.Play || ShopGUI.IsShopOpened) {
            return;
        }
        if (IsOutInterface(pos)) {
            startInInventory = false;
            GameBehaviour.inst.OnTouchDown(pos);
            return;
        }
        if (IsShowInfo) {
            return;
        }
        startInInventory = true;
        startTouch = pos;
        // Slot Rects are stored in GUI space, so the touch y is flipped first: on a 1000 px tall
        // screen a touch at y = 100 becomes y = 900.
        pos = ConvertPosition(pos);
        // Hidden slots have zeroed Rects that contain no point, so with the inventory closed only
        // the hand slots drawn in the control panel can be hit. If two Rects overlapped, the last
        // match would win.
        foreach (var item in player.Inventory.items.Union(player.Inventory.equip)) {
            if (item.Position.Contains(pos) && item.Item != null) {
                touchSlot = item;
                prevTouchSlot = item;
                DragPos = item.Position;
                // Example: slot at x = 100, touch at x = 130 gives a shift of -30, so while
                // dragging the icon stays 30 px left of the finger.
                TouchShift = new Vector2(DragPos.x - pos.x, DragPos.y - pos.y);
            }
        }
        ItemGear helpItem = null;
        if (touchSlot != null && touchSlot.Item != null) {
            // With the inventory closed, touching a potion drinks it at once and ends the touch,
            // so potions in the hand slots act as quick-use buttons.
            if (!IsShowFullInventory && touchSlot.Item is ItemPotions) {
                player.Inventory.UseItem(touchSlot);
                touchSlot = null;
                return;
            }
            if (touchSlot.Item is ItemGear) {
                helpItem = (ItemGear)touchSlot.Item;
            } else if (help == HelpOptionsEnum.EquipHelm || help == HelpOptionsEnum.EquipArmor || help == HelpOptionsEnum.EquipWeapon || help == HelpOptionsEnum.EquipBoots) {
                touchSlot = null;
            }
        }
        if (helpItem != null) {
            // Each equip step accepts only gear for its own slot; the weapon step accepts gear for
            // either hand.
            if (help == HelpOptionsEnum.EquipHelm && helpItem.SlotType != InventorySlot.Helm) {
                touchSlot = null;
            }
            if (help == HelpOptionsEnum.EquipArmor && helpItem.SlotType != InventorySlot.Armor) {
                touchSlot = null;
            }
            if (help == HelpOptionsEnum.EquipBoots && helpItem.SlotType != InventorySlot.Shoes) {
                touchSlot = null;
            }
            if (help == HelpOptionsEnum.EquipWeapon && helpItem.SlotType != InventorySlot.Weapon && helpItem.SlotType != InventorySlot.ShodWeapon) {
                touchSlot = null;
            }
        }
        if (touchSlot != null && touchSlot.Item != null && help == HelpOptionsEnum.PotionEquip) {
            // The potion step accepts only health potions.
            if (!(touchSlot.Item is ItemPotions) || ((ItemPotions)touchSlot.Item).Bonuse != BonuseType.Health) {
                touchSlot = null;
            }
        }
        prewTouchDown = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// Drags that began outside the interface steer GameBehaviour. Inventory drags only move
    /// DragPos, keeping the finger offset; nothing changes until touch-up.
    /// </summary>
    private void OnTouchDrag(Vector2 pos, int id) {
        if (Pause || IsCinematic || ShopGUI.IsShopOpened) {
            return;
        } 
        if (!startInInventory) {
            GameBehaviour.inst.OnDrag(pos);
            return;
        }
        if (IsShowInfo) {
            return;
        }
        pos = ConvertPosition(pos);
        if (touchSlot != null) {
            DragPos = new Rect(pos.x + TouchShift.x, pos.y + TouchShift.y, touchSlot.Position.width, touchSlot.Position.height);
        }
    }

    /// <summary>
    /// Resolves the end of a touch. A short tap on a slot becomes a single or double tap; then the
    /// dragged icon's center is hit-tested against the visible slots and the drop target, and the
    /// matching move, swap or discard runs.
    /// </summary>
    private void OnTouchUp(Vector2 pos, int id) {
        if (modalMessage != null) {
            return;
        }
        if ( IsShowInfo  || ShopGUI.IsShopOpened) {
            return;
        }
        // Only touches that both began and ended in the 3D view go to GameBehaviour; a drag from a
        // slot into the view stays here.
        if (!startInInventory && IsOutInterface(pos)) {
            GameBehaviour.inst.OnTouchUp(pos);
            return;
        }
        // A tap must end within 1% of screen width of where it started: 10.8 px on a 1080 px wide
        // screen.
        if (touchSlot != null && Vector2.Distance(startTouch, pos) < Screen.width*0.01f) {
            // Second short tap within 0.5 s: an equipped item moves to the first free bag slot, a
            // bag potion is drunk (except during the potion step), and anything else goes to
            // TryEquipItem.
            if (Time.realtimeSinceStartup - prewTouchUpTime < doubleTapPeriod) {
                singleTap = false;
                if (player.Inventory.IsSlotInEquip(touchSlot)) {
                    var slot = player.Inventory.GetFreeSlot();
                    // With no free bag slot the item stays equipped, but the touch still ends.
                    if (slot != null) {
                        slot.Item = touchSlot.Item;
                        touchSlot.Item = null;
                        player.CalcAll();
                        SoundManager.Instance.Play("dress_down", Camera.main.transform.position, 1f);
                    }
                    touchSlot = null;
                } else if (touchSlot.Item is ItemPotions && help != HelpOptionsEnum.PotionEquip) {
                    player.Inventory.UseItem(touchSlot);
                    touchSlot = null;
                } else {
                    player.TryEquipItem(touchSlot);
                }
            } else {
                // First tap only arms the flag; Update acts on it later if no second tap arrives.
                singleTap = true;
            }
            // Updated only for short taps on a slot, so a drag in between does not count toward a
            // double tap.
            prewTouchUpTime = Time.realtimeSinceStartup;
        }
        // Dragging an item onto the 3D view drops it into the world when no tutorial step runs.
        // IsOutInterface already needs the inventory closed and the point above the bottom
        // quarter; pos is still in raw y-up input space here.
        if (help == HelpOptionsEnum.None && touchSlot != null && IsOutInterface(pos) && pos.y > Screen.height * 0.25f) {
            player.DropItem(touchSlot.Item, false);
        }
        pos = ConvertPosition(pos);
        if (touchSlot != null) {
            // The drop point is the dragged icon's center, not the finger. Example: finger at
            // (200, 300), shift (-30, -20), 80 px slot gives (170, 280) plus (40, 40) = (210,
            // 320).
            var iconCenter = pos + TouchShift + new Vector2(touchSlot.Position.width * 0.5f, touchSlot.Position.height * 0.5f);
            List<InventorySlot> targerInv = new List<InventorySlot>();
            // With the inventory closed only the two hand slots are drawn, so only they can take a
            // drop.
            if (IsShowFullInventory) {
                targerInv.AddRange(player.Inventory.items);
                targerInv.AddRange(player.Inventory.equip);
            } else {
                targerInv.Add(player.Inventory.equip[InventorySlot.Weapon]);
                targerInv.Add(player.Inventory.equip[InventorySlot.ShodWeapon]);
            }
            foreach (var inv in targerInv) {
                if (inv.Position.Contains(iconCenter)) {
                    // A weapon dropped on either hand slot is passed to TryEquipItem instead of
                    // being placed in that exact slot, and the touch ends there.
                    if (touchSlot != null && touchSlot.Item != null && touchSlot.Item.IsWeapon && player.Inventory.IsSlotInEquip(inv)) {
                        if (inv.SlotType == InventorySlot.Weapon || inv.SlotType == InventorySlot.ShodWeapon) {
                            player.TryEquipItem(touchSlot);
                            touchSlot = null;
                            return;
                        }
                    }
                    // Three cases when the target accepts the item: an empty target takes it; an
                    // occupied target swaps when the source slot accepts the target's item;
                    // otherwise the target's item goes to a free bag slot, and nothing moves if
                    // the bag is full. CalcAll runs after every change so stats follow equipment.
                    if (player.Inventory.IsCanPlace(inv, touchSlot.Item)) {
                        if (inv.Item == null) {
                            inv.Item = touchSlot.Item;
                            touchSlot.Item = null;
                            player.CalcAll();
                            if (player.Inventory.IsSlotInEquip(inv)) {
                                SoundManager.Instance.Play("dress_up", 1);
                            } else {
                                SoundManager.Instance.Play("dress_down", 1);
                            }
                        } else {
                            if (player.Inventory.IsCanPlace(touchSlot, inv.Item)) {
                                // Dropping an item back onto its own slot finds the same item and
                                // does nothing.
                                if (inv.Item != touchSlot.Item) {
                                    var old = inv.Item;
                                    inv.Item = touchSlot.Item;
                                    touchSlot.Item = old;
                                    player.CalcAll();
                                    if (player.Inventory.IsSlotInEquip(inv)) {
                                        SoundManager.Instance.Play("dress_up", 1);
                                    } else {
                                        SoundManager.Instance.Play("dress_down", 1);
                                    }
                                }
                            } else {
                                var slot = player.Inventory.GetFreeSlot();
                                if (slot != null) {
                                    slot.Item = inv.Item;
                                    inv.Item = touchSlot.Item;
                                    touchSlot.Item = null;
                                    player.CalcAll();
                                    if (player.Inventory.IsSlotInEquip(inv)) {
                                        SoundManager.Instance.Play("dress_up", 1);
                                    } else {
                                        SoundManager.Instance.Play("dress_down", 1);
                                    }
                                }
                            }
                        }
                    } else {
                        AddInfoText(L._("cant_place"));
                    }
                }
            }
            // The drop target discards the item with DropItem's second argument true, unless
            // Database forbids it. Its Rect exists only while DrawEquip draws it, so it cannot be
            // hit with the comparison shown or the inventory closed.
            if (help == HelpOptionsEnum.None && dropSlot.Position.Contains(iconCenter)) {
                if (!Database.CanDropItem(touchSlot.Item)) {
                    AddInfoText(L._("cant_destroy"));
                } else {
                    player.DropItem(touchSlot.Item, true);
                }
            } 
            // The touch always ends here, whether anything moved or not.
            touchSlot = null;
        }
    }

    /// <summary>
    /// True when a raw input point lies in the 3D view: no full-screen overlay is open and the
    /// point is above the bottom quarter. Example on a 1000 px tall screen: raw y = 200 becomes 800
    /// after the flip, which is over 750, so it is on the panel.
    /// </summary>
    private bool IsOutInterface(Vector2 pos)
    {
        float height = Screen.height * 0.75f;        
        if ( IsShowInfo || IsShowFullInventory || ShopGUI.IsShopOpened)
        {
            return false;
        }
        if (ConvertPosition(pos).y > height)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Flips y between input space (origin bottom-left) and GUI space (origin top-left); applying
    /// it twice gives back the input.
    /// </summary>
    private Vector2 ConvertPosition(Vector2 pos) {
        return new Vector2(pos.x, Screen.height - pos.y);
    }
    #endregion

    /// <summary>
    /// Finds the equipped item to compare with: the one in the gear's slot type, or for weapons the
    /// first weapon in the main hand, then the off hand. A non-gear item there, such as a potion,
    /// counts as nothing equipped. The panel is tied to prevTouchSlot, and Update discards it once
    /// that slot empties.
    /// </summary>
    public void AddItemComparsion(ItemGear gear) {
        var equippedItem = player.Inventory.equip[gear.SlotType].Item;
        if (gear.IsWeapon) {
            if (player.Inventory.equip[InventorySlot.Weapon].Item != null && player.Inventory.equip[InventorySlot.Weapon].Item.IsWeapon) {
                equippedItem = player.Inventory.equip[InventorySlot.Weapon].Item;
            } else if (player.Inventory.equip[InventorySlot.ShodWeapon].Item != null && player.Inventory.equip[InventorySlot.ShodWeapon].Item.IsWeapon) {
                equippedItem = player.Inventory.equip[InventorySlot.ShodWeapon].Item;
            } else {
                equippedItem = null;
            }
        }
        // The setter only clears the comparison when closing, so opening here keeps the panel
        // built on the next line.
        IsShowFullInventory = true;
        if (!(equippedItem is ItemGear)) {
            equippedItem = null;
        }        
        itemComparsion = new ItemComparsion(prevTouchSlot,gear, (ItemGear)equippedItem);
        needCloseComparsion = false;
    }

    private void OnPause(bool val) {
        Resources.UnloadUnusedAssets();
    }

    void Update() {
        // Measured on real time because most overlays stop timeScale.
        realDeltaTime = Time.realtimeSinceStartup - prevRealTime;
        prevRealTime = Time.realtimeSinceStartup;
        // Arrow sizes follow the current screen: side arrows are 30% of half the width by a
        // quarter of the height, up and down arrows 40% of half the width by half that height.
        optsLR = new GUILayoutOption[] { GUILayout.Height(Screen.height * 0.25f), GUILayout.Width(Screen.width * 0.5f * 0.3f) };
        optsUD = new GUILayoutOption[] { GUILayout.Height(Screen.height * 0.25f * 0.5f), GUILayout.Width(Screen.width * 0.5f * 0.4f) };
        // A comparison whose slot emptied (item moved, used or dropped) is discarded.
        if (itemComparsion == null || itemComparsion.Slot == null || itemComparsion.Slot.Item == null) {
            itemComparsion = null;
        }
        // The panel slides at 3 units per second of real time, so opening or closing takes about a
        // third of a second; the below-zero test runs before clamping so the panel is removed on
        // the frame it finishes closing.
        if (itemComparsion != null) {
            if (needCloseComparsion) {
                showComparsionProgress -= realDeltaTime * 3;
                if (showComparsionProgress < 0) {
                    itemComparsion = null;
                }
            } else {
                showComparsionProgress += realDeltaTime * 3;
            }
            showComparsionProgress = Mathf.Clamp01(showComparsionProgress);
        } else {
            showComparsionProgress = 0;
            needCloseComparsion = false;
        }
        blinkInventory = !player.Inventory.IsHaveEmptySlot() || player.UnusedItems.Count > 0;
        // Mirrors the sound option into the audio listener every frame, so the pause-menu toggle
        // takes effect at once.
        AudioListener.pause = !SoundManager.Instance.Enabled;

        // The 0.25 s matches the fade in DrawModalMessage, so the message is removed just as its
        // alpha reaches 0.
        if (modalMessage != null && modalMessage.NeedClose && Time.timeSinceLevelLoad > modalMessage.HideTime + 0.25f) {
            modalMessage = null;
        }
        if (Charge != null) {
            Charge.Update();
        }
        // The character's per-frame logic is driven from here.
        player.Update();

        // The easing factor scales with the stat's maximum: t = 0.01 × deltaTime × max. With max
        // health 100 at 60 fps, t ≈ 0.0167, so the trailing bar closes about 1.7% of the gap per
        // frame. Scaled deltaTime freezes the trail while time is stopped.
        lerpHealth = Mathf.Lerp(lerpHealth, player.Health, 0.01f * Time.deltaTime * player.Bonuses[BonuseType.Health]);
        lerpMana = Mathf.Lerp(lerpMana, player.Mana, 0.01f * Time.deltaTime * player.Bonuses[BonuseType.Mana]);
        lerpExp = Mathf.Lerp(lerpExp, player.Exp, 0.01f * Time.deltaTime * player.ExpForNextLevel);
        var pressDelta = Time.realtimeSinceStartup - prewTouchDown;
        var upDelta = Time.realtimeSinceStartup - prewTouchUpTime;
        // Cancels a pending tap once its touch-down is over 1 s old, or when no slot is
        // remembered.
        if (pressDelta > 1 || prevTouchSlot == null) {
            singleTap = false;
        }
        // Fires once doubleTapPeriod has passed since the tap with no second tap. Gear opens the
        // comparison against what is equipped; a potion in a hand is drunk; anything else opens
        // the inventory with a panel for that item alone.
        if (singleTap && upDelta > doubleTapPeriod && help == HelpOptionsEnum.None) {
            if (prevTouchSlot.Item is ItemGear) {
                AddItemComparsion(prevTouchSlot.Item as ItemGear);
            } else if (prevTouchSlot.Item is ItemPotions && player.Inventory.IsSlotInEquip(prevTouchSlot)) {
                player.Inventory.UseItem(prevTouchSlot);
                prevTouchSlot = null;
            } else {
                IsShowFullInventory = true;
                itemComparsion = new ItemComparsion(prevTouchSlot);
                needCloseComparsion = false;
            }
            singleTap = false;
        }
        // Escape closes the topmost layer first, in the order shop, map, comparison, inventory,
        // info. Only when nothing is open does it toggle pause. The shop and the map set
        // IsCinematic themselves, so they let it through.
        if (Input.GetKeyDown(KeyCode.Escape) && (!IsCinematic || ShopGUI.IsShopOpened || IsShowMap) && help == HelpOptionsEnum.None) {
            if (ShopGUI.IsShopOpened) {
                ShopGUI.Back(false);
            } else if (IsShowMap) {
                IsShowMap = false;
            } else if (itemComparsion != null) {
                needCloseComparsion = true;
            } else if (IsShowFullInventory) {
                IsShowFullInventory = false;
            } else if (IsShowInfo) {
                IsShowInfo = false;
            } else {
                Pause = !Pause;
            }
        }
        // These shortcuts skip the checks Escape makes, and toggling one does not close the
        // others.
        if (Input.GetKeyDown(KeyCode.Tab)) {
            IsShowMap = !IsShowMap;
        }
        if (Input.GetKeyDown(KeyCode.C)) {
            IsShowInfo = !IsShowInfo;
        }
        if (Input.GetKeyDown(KeyCode.I)) {
            IsShowFullInventory = !IsShowFullInventory;
        }
    }
    /// <summary>
    /// Rebuilt in Update each frame and used by DrawArrows.
    /// </summary>
    private GUILayoutOption[] optsLR;
    private GUILayoutOption[] optsUD;
    /// <summary>
    /// Checks run in priority order, and each overlay returns after drawing: promo banner, loading,
    /// map, comic, shop, mob health, defeat, win, pause, modal, inventory, info, then the gameplay
    /// screen.
    /// </summary>
    void OnGUI() {
        if (DalriVex.Center.SGPromo.IsShowingBanner) {
            return;
        }
        // Fills the bottom quarter where the control panel sits, before anything else is drawn.
        GUI.DrawTexture(new Rect(0, Screen.height * 0.75f, Screen.width, Screen.height * 0.25f), blackPixel);
        // Until the maze exists only the loading progress bar is shown.
        if (GameBehaviour.inst.maze == null) {
            LoadSceneManager.Progressbar();
            return;
        }
        GUIStyle stl = new GUIStyle();
        float buttonHeight = Screen.height * 0.05f;
        GUIPlus.CheckFonts();
        #region IsShowMap
        if (IsShowMap) {
            MapGUI.inst.OnGUICustom();
            return;
        }
        #endregion
        #region In comix show
        if (IsShowComix) {
            ComixGUI.inst.OnGUICustom();
            return;
        }
        #endregion
        #region Shop
        if (ShopGUI.IsShopOpened) {
            ShopGUI.Draw(new Rect(buttonHeight * 0.3f, bannerHeight, Screen.width - buttonHeight * 0.6f, Screen.height - bannerHeight - buttonHeight * 0.3f), false);
            return;
        }
        #endregion
        #region Mob health info
        DrawMobHealth();
        #endregion
        #region If Gameover
        // The control panel is drawn with GUI.enabled false so it stays visible behind the end
        // window but takes no clicks.
        if (inst.GameStatus == GameStatusEnum.Defeat) {
            DrawDefeat();
            GUI.enabled = false;
            DrawControlPanel();
            GUI.enabled = true;
            LoadSceneManager.Progressbar();
            return;
        }
        if (inst.GameStatus == GameStatusEnum.Win) {
            // One-time win work: the gift flag is decided before LevelPass records the level, so
            // it is set only when this level had not been passed before.
            if (!alreadyWin) {
                if(!Options.Instance.LevelsPassed[player.ProgressLevel])
                {
                    needShowGiftGem = true;
                }
                alreadyWin = true;
                SoundManager.Play(Loader.GetObject<AudioClip>("level_complete_sound"), Camera.main.transform.position, 1);
                Options.LevelPass(player.ProgressLevel);
            }
            DrawWin();
            GUI.enabled = false;
            DrawControlPanel();
            GUI.enabled = true;
            LoadSceneManager.Progressbar();
            return;
        }
        #endregion
        #region Pause
        if (isPause) {
            GUI.enabled = false;
            DrawControlPanel();
            GUI.enabled = true;
            DrawPauseWindow();
            LoadSceneManager.Progressbar();
            DrawDebug();
            return;
        }
        #endregion
        #region Dialog message
        if (modalMessage != null) {
            GUI.enabled = false;
            DrawControlPanel();
            GUI.enabled = true;
            DrawModalMessage();
            return;
        }
        #endregion
        #region FullInventory
        if (IsShowFullInventory) {
            GUI.Label(new Rect(0, bannerHeight, Screen.width, Screen.height), string.Empty, "shadow");
            GUILayout.BeginArea(new Rect(0, bannerHeight, Screen.width, Screen.height - bannerHeight), string.Empty, stl);
            #region Draw equip
            // The comparison panel takes the place of the equip layout.
            if (itemComparsion != null) {
                // The equip and drop slots hidden under the panel take no touch.
                dropSlot = new InventorySlot();
                player.Inventory.equip.ForEach(o => o.Position = new Rect());
                DrawComparsion(buttonHeight);
            } else {
                DrawEquip(Screen.height * 0.35f, Screen.width * 0.8f);
            }
            #endregion
            #region Draw Inventory
            // The bag occupies 20% of the screen height.
            DrawInventory(Screen.height * 0.2f, Screen.width);
            if (help != HelpOptionsEnum.None) {
                GUI.enabled = false;
            }
            if (GUIPlus.Button(L._("back"), new GUILayoutOption[] { GUILayout.Height(buttonHeight) })) {
                // The setter below also clears the comparison and the slot Rects; closing through
                // it resumes time.
                itemComparsion = null;
                needCloseComparsion = true;
                IsShowFullInventory = false;
            }
            GUI.enabled = true;
            #endregion
            GUILayout.EndArea();
            // The dragged icon is drawn after EndArea so it sits on top, and DragPos is already in
            // screen GUI space.
            DrawDragItem();
            DrawInfoText();
            LoadSceneManager.Progressbar();
            DrawDebug();
            if (GameBehaviour.LevelClassInstance != null) {
                GameBehaviour.LevelClassInstance.OnGUIControlled();
            }
            return;
        }
        #endregion
        #region If Enter info
        if (IsShowInfo) {
            GUILayout.BeginArea(new Rect(0, bannerHeight, Screen.width, Screen.height - bannerHeight), string.Empty, "shadow");
            DrawPlayerInfo();
            GUILayout.EndArea();
            DrawDragItem();
            LoadSceneManager.Progressbar();
            DrawDebug();
            return;
        }
        #endregion
        #region GamePlay
        // Gameplay controls are disabled during cinematics and the rotate and torch steps;
        // DrawArrows re-enables the left arrow for the rotate step.
        GUI.enabled = !IsCinematic;
        if (help == HelpOptionsEnum.rotate || help == HelpOptionsEnum.Torch) {
            GUI.enabled = false;
        }
        DrawControlPanel();
        DrawDragItem();
        LoadSceneManager.Progressbar();
        DrawDebug();
        DrawPlayerBlood();
        DrawInfoText();
        DrawLvlUp();
        if (GameBehaviour.LevelClassInstance != null) {
            GameBehaviour.LevelClassInstance.OnGUIControlled();
        }
        #endregion
    }
    private bool needShowGiftGem;
    private bool alreadyWin;

    /// <summary>
    /// The panel's Draw returns true when it asks to be closed; Update then slides it out.
    /// </summary>
    private void DrawComparsion(float buttonsHeight) {
        var progress = Mathf.Clamp01(showComparsionProgress);
        if (itemComparsion.Draw(Screen.height*0.05f, Screen.width, progress)) {
            needCloseComparsion = true;
        }
    }

    /// <summary>
    /// Stacks messages downward from bannerHeight, one 5%-high row each. Alpha = clamp01(start -
    /// now + 5): full for the first 4 s, fading over the fifth, e.g. 0.5 at 4.5 s. Iterating a copy
    /// allows removal mid-loop, and real time keeps the fade going while paused.
    /// </summary>
    private void DrawInfoText() {
        float height = Screen.height * 0.05f;
        float pos = bannerHeight;
        foreach (var s in InfoTexts.ToArray()) {
            var perc = Mathf.Clamp01(s.StartTime - Time.realtimeSinceStartup + 5 );
            GUI.color = new Color(1,1,1,perc);
            GUIPlus.GUILabel(new Rect(0, pos, Screen.width, height), s.Text, "center");
            GUI.color = Color.white;
            pos+= height;
            if (perc == 0) {
                InfoTexts.Remove(s);
            }
        }
    }

    /// <summary>
    /// A second call restarts the timer with the new level.
    /// </summary>
    public void ShowLvlUp(int lvl) {
        LvlUpShowMessage = lvl;
        startShowLvlUp = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// Timeline: for 0.3 s the badge grows from 20% to full size while its alpha rises; it stays
    /// full until 2 s, fades out over 1 s, and at 3 s the level is reset to 0. Example at 0.15 s:
    /// alpha 0.5, scale 0.6. Width is 30% of the screen and height keeps a 7:6 ratio.
    /// </summary>
    private void DrawLvlUp() {
        if (LvlUpShowMessage == 0) {
            return;
        }
        float appearTime = 0.3f;
        float showTime = 2f;
        float fadeTime = 1f;
        float width = Screen.width * 0.3f;
        float height = width * 600f / 700f;
        float elapsed = Time.realtimeSinceStartup - startShowLvlUp;
        if (elapsed > showTime + fadeTime) {
            LvlUpShowMessage = 0;
            return;
        }
        float alpha = 1;
        if (elapsed < appearTime) {
            alpha = Mathf.Clamp01(elapsed / appearTime);
            float scale = alpha * 0.8f + 0.2f;
            width *= scale;
            height *= scale;
        }
        if (elapsed - showTime > 0) {
            alpha = Mathf.Clamp01(1 - (elapsed - showTime) / fadeTime);
        }
        Rect rect = new Rect(Screen.width / 2 - width / 2, bannerHeight, width, height);
        GUI.color = new Color(1, 1, 1, alpha);
        GUI.DrawTexture(rect, Loader.GetTexture("level_up_image"), ScaleMode.StretchToFill);
        GUILayout.BeginArea(rect);
        GUILayout.BeginVertical();
        GUILayout.FlexibleSpace();
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        // Each decimal digit of the level is drawn with its own number texture, each a narrow
        // 0.72-aspect cell.
        foreach (char digit in LvlUpShowMessage.ToString()) {
            GUI.DrawTexture(GUILayoutUtility.GetAspectRect(0.72f, GUILayout.Width(width / 8)), Loader.GetTexture("number_" + digit));
        }
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        GUILayout.FlexibleSpace();
        GUILayout.EndVertical();
        GUILayout.EndArea();
        // Blink alpha is 0.5 × (1 - |1 - (3t - 0.3)|), clamped: it shows between t = 0.1 s and
        // about 0.77 s and peaks at about 0.43 s.
        float blink = elapsed * 3 - appearTime;
        blink = 1 - blink;
        blink = Mathf.Abs(blink);
        blink = 1 - Mathf.Clamp01(blink);
        GUI.color = new Color(1, 1, 1, 0.5f * blink);
        GUI.DrawTexture(rect, Loader.GetTexture("level_up_imageBlink"), ScaleMode.StretchToFill);
        GUI.color = Color.white;
    }

    /// <summary>
    /// Two layouts: a scroll-style sheet closed by tapping anywhere on it, or a framed box with a
    /// close button. In both, Rects are reserved first, the background is drawn over the finished
    /// group with GetLastRect, then the text is drawn on top, so it stays behind the text.
    /// </summary>
    private void DrawModalMessage() {
        GUIStyle style = new GUIStyle();
        int padding = (int)(Screen.width * 0.07f);
        int bottomPadding = (int)(Screen.height * 0.02f); 
        style.padding = new RectOffset(padding, padding, padding, bottomPadding);

        if (modalMessage.NeedClose) {
            // Alpha = clamp01(HideTime - now + 0.25) reaches 0 at HideTime + 0.25, the moment
            // Update discards the message.
            float perc = Mathf.Clamp01(modalMessage.HideTime - Time.timeSinceLevelLoad + 0.25f);
            GUI.color = new Color(1, 1, 1, perc);
        }
        var width = Screen.width * 0.7f;
        if (modalMessage.ScrollInterface) {
            GUIStyle txtStyle = new GUIStyle("label");
            txtStyle.normal.textColor = Color.black;
            txtStyle.alignment = TextAnchor.MiddleLeft;
            Rect rect = new Rect(Screen.width /2 - width / 2, bannerHeight, width, Screen.height - bannerHeight);
            GUILayout.BeginArea(rect);
            GUILayout.FlexibleSpace();
            GUILayout.BeginVertical(string.Empty, style);
            var txtRect = GUILayoutUtility.GetRect(new GUIContent(modalMessage.Text), txtStyle);
            GUILayout.FlexibleSpace();
            GUILayout.EndVertical();
            GUI.DrawTexture(GUILayoutUtility.GetLastRect(), Loader.GetTexture("fon_chronicles"));
            GUI.Label(txtRect, new GUIContent(modalMessage.Text), txtStyle);            
            GUILayout.FlexibleSpace();
            // The trailing space of a quarter screen height keeps the box above the control panel.
            GUILayout.Space(Screen.height * 0.25f);
            GUILayout.EndArea();
            // The whole area acts as an invisible button; taps after closing has started are
            // ignored, so Hide runs once. Clearing IsCinematic re-enables the gameplay panel.
            if (GUIPlus.Button(rect,string.Empty, GUIStyle.none) && !modalMessage.NeedClose) {
                modalMessage.Hide();
                IsCinematic = false;
            }
        } else {
            GUILayout.BeginArea(new Rect(Screen.width / 2 - width / 2, bannerHeight, width, Screen.height - bannerHeight));
            GUILayout.FlexibleSpace();
            GUILayout.BeginVertical(string.Empty, style);
            GUILayout.FlexibleSpace();
            var textRect = GUILayoutUtility.GetRect(new GUIContent(modalMessage.Text), "center.H2");
            GUILayout.FlexibleSpace();
            var buttonRect = GUILayoutUtility.GetRect(new GUIContent(L._("close")), "button", GUILayout.Height(Screen.height * 0.05f), GUILayout.ExpandWidth(true));
            GUILayout.EndVertical();
            GUI.DrawTexture(GUILayoutUtility.GetLastRect(), Loader.GetTexture("message_frame_filled"));
            GUI.Label(textRect, new GUIContent(modalMessage.Text), "center.H2");
            if (GUIPlus.Button(buttonRect, L._("close")) && !modalMessage.NeedClose) {
                modalMessage.Hide();
                IsCinematic = false;
            }
            GUILayout.FlexibleSpace();
            GUILayout.Space(Screen.height * 0.25f);
            GUILayout.EndArea();
        }
        GUI.color = Color.white;
    }

    /// <summary>
    /// Pushed to the bottom by FlexibleSpace: the stat bars, then a stone strip with the arrows on
    /// the left and the main and hand buttons on the right.
    /// </summary>
    void DrawControlPanel() {
        float width = Screen.width;
        GUILayout.BeginArea(new Rect(0, bannerHeight, Screen.width, Screen.height - bannerHeight));
        GUILayout.FlexibleSpace();
        DrawBars(width);
        GUILayout.BeginHorizontal(string.Empty, "stoneBg");
        DrawArrows();
        GUILayout.FlexibleSpace();
        GUILayout.BeginVertical();
        var handsHeight = Screen.height * 0.2f;
        DrawMainButtons(Screen.height * 0.25f * 0.25f);
        DrawHandsButtons(handsHeight, Screen.width * 0.5f);
        GUILayout.EndVertical();
        GUILayout.EndHorizontal();
        GUILayout.EndArea();
    }

    void DrawDebug() {
    }


    /// <summary>
    /// The icon follows the finger only after it has moved far enough, so a plain tap does not
    /// flash a floating copy.
    /// </summary>
    private void DrawDragItem() {
        if (IsDragItemNeedShow()) {
            GUI.DrawTexture(DragPos, Loader.GetItemIcon(touchSlot.Item.StuffId));
        }
    }

    /// <summary>
    /// Compares in input space: DragPos y is flipped back, and TouchShift's y is subtracted because
    /// it was measured in GUI space. The threshold is 5% of screen width, 50 px on a 1000 px
    /// screen; DrawEquipItem also uses this to hold back slot highlights.
    /// </summary>
    private bool IsDragItemNeedShow() {
        if (touchSlot != null) {
            Vector2 startIconPos = new Vector2(startTouch.x + TouchShift.x, startTouch.y - TouchShift.y);
            Vector2 dragPos = new Vector2(DragPos.x, Screen.height - DragPos.y);
            return Vector2.Distance(dragPos, startIconPos) > Screen.width * 0.05f;
        }
        return false;
    }

    /// <summary>
    /// RepeatButton returns true on every event while held, so movement continues as long as the
    /// finger stays down. Each arrow sets GUI.enabled for itself, and the caller's value is
    /// restored at the end.
    /// </summary>
    private void DrawArrows() {
        var canRotate = GUI.enabled && GameBehaviour.inst.player.CanRotate;
        var canMove = GUI.enabled && GameBehaviour.inst.player.CanMove;
        GUILayout.BeginHorizontal();
        var prevEnabled = GUI.enabled;
        GUI.enabled = canRotate || help == HelpOptionsEnum.rotate;
        if (GUILayout.RepeatButton(string.Empty, "arrowLeft", optsLR) && GUI.enabled) {
            PlayerController.inst.RoratePlayer(-1);
        }
        GUILayout.BeginVertical();
        GUI.enabled = canMove;

        if (GUILayout.RepeatButton(string.Empty, "arrowUp", optsUD)) {
            PlayerController.inst.MovePlayer(true);
        }
        if (GUILayout.RepeatButton(string.Empty, "arrowDown", optsUD)) {
            PlayerController.inst.MovePlayer(false);
        }
        GUILayout.EndVertical();
        GUI.enabled = canRotate;
        if (GUILayout.RepeatButton(string.Empty, "arrowRight", optsLR)) {
            PlayerController.inst.RoratePlayer(1);
        }
        GUI.enabled = prevEnabled;
        GUILayout.EndHorizontal();
    }

    /// <summary>
    /// Both hand slots use min(0.9 × height, half the width). In the potion-use step the hand
    /// holding a potion pulses; if both hold one, the off hand wins. The divider is drawn over the
    /// whole row afterward.
    /// </summary>
    void DrawHandsButtons(float height, float width)    {
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        int highlightHand = -1;
        if (help == HelpOptionsEnum.PotionUse) {
            if (player.Inventory.equip[InventorySlot.Weapon].Item != null && player.Inventory.equip[InventorySlot.Weapon].Item is ItemPotions) {
                highlightHand = InventorySlot.Weapon;
            }
            if (player.Inventory.equip[InventorySlot.ShodWeapon].Item != null && player.Inventory.equip[InventorySlot.ShodWeapon].Item is ItemPotions) {
                highlightHand = InventorySlot.ShodWeapon;
            }
        }
        DrawEquipItem(InventorySlot.Weapon, Mathf.Min(height * 0.9f, width * 0.5f));
        if (highlightHand == InventorySlot.Weapon) {
            LightCell();
        }
        DrawEquipItem(InventorySlot.ShodWeapon, Mathf.Min(height * 0.9f, width * 0.5f));
        if (highlightHand == InventorySlot.ShodWeapon) {
            LightCell();
        }
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        var rect = GUILayoutUtility.GetLastRect();
        GUI.DrawTexture(rect, Loader.GetTexture("hands_divider"), ScaleMode.ScaleToFit);
    }

    /// <summary>
    /// Alpha runs sin²(2t) × 0.5, pulsing 0 to 0.5 about every 1.57 s, over the last layout Rect,
    /// which is the slot just drawn.
    /// </summary>
    private void LightCell() {
        Color prev = GUI.color;
        float a = Mathf.Sin(Time.realtimeSinceStartup * 2f);
        GUI.color = Color.white * (a * a * 0.5f);
        GUI.DrawTexture(GUILayoutUtility.GetLastRect(), whitePixel);
        GUI.color = prev;
    }

    /// <summary>
    /// An 8%-high strip holds three bars starting at 15%, 45% and 75% of its height; health and
    /// mana are 30% tall, experience 20%. Values and trailing values are divided by the same
    /// maximum.
    /// </summary>
    void DrawBars(float width) {
        Rect all = GUILayoutUtility.GetRect(width, Screen.height * 0.08f);
        GUI.DrawTexture(new Rect(all.x, all.yMax - (all.height * 0.1f), all.width, all.height * 0.2f), blackPixel, ScaleMode.StretchToFill);
        DrawPlayerBar(all, all.height * 0.15f, 0.3f, "flask_red", player.Health / player.Bonuses[BonuseType.Health],lerpHealth/player.Bonuses[BonuseType.Health], new Color(0.7f,0.2f,0.2f,1f));
        DrawPlayerBar(all, all.height * 0.45f, 0.3f, "flask_blue", player.Mana / player.Bonuses[BonuseType.Mana], lerpMana / player.Bonuses[BonuseType.Mana], new Color(0.2f, 0.2f, 0.7f, 1f));
        DrawPlayerBar(all, all.height * 0.75f, 0.2f, "flask_green", player.Exp / player.ExpForNextLevel, lerpExp / player.ExpForNextLevel, new Color(0.7f, 0.7f, 0.2f, 1f));
        GUI.DrawTexture(all, Loader.GetTexture("player_bars_frame"), ScaleMode.StretchToFill);
    }

    /// <summary>
    /// Black background, a fill clamped to 0..1, then a colored segment from the fill's end to the
    /// trailing value when they differ by more than 2%. Example: health drops from 80 to 50 of 100,
    /// fill 0.5, trailing 0.8, so a 0.3-wide segment starts at the fill's end.
    /// </summary>
    void DrawPlayerBar(Rect pos,float top, float height, string texture, float perc,float lerpPerc, Color lerpColor) {
        GUI.DrawTexture(new Rect(pos.x, pos.y + top, pos.width, pos.height * height), blackPixel, ScaleMode.StretchToFill);
        float val = Mathf.Clamp01(perc);
        GUI.DrawTexture(new Rect(pos.x, pos.y + top, val * pos.width, pos.height * height), Loader.GetTexture(texture), ScaleMode.StretchToFill);
        GUI.color = lerpColor ;
        if(Mathf.Abs(lerpPerc - perc) > 0.02f)
        {
            GUI.DrawTexture(new Rect(pos.x + val*pos.width, pos.y + top, (lerpPerc - val) * pos.width, pos.height * height), whitePixel, ScaleMode.StretchToFill);
        }
        GUI.color = Color.white;
    }

    /// <summary>
    /// Square buttons; if five would not fit in half the screen width, the size becomes a fifth of
    /// it. Example: 1000 px wide, height 125 gives 625 &gt; 500, so 100. The method ends with
    /// GUI.enabled true whatever it was on entry.
    /// </summary>
    void DrawMainButtons(float height) {
        if (LockMainButtons) {
            GUI.enabled = false;
        }
        if (height * 5 > Screen.width * 0.5f) {
            height = (Screen.width * 0.5f) * 0.2f;
        }
        var opts = new GUILayoutOption[] { GUILayout.Width(height), GUILayout.Height(height) };
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();

        if (GUIPlus.ButtonBlink("buttonCharacter",player.StatPoints>0, opts)) {
            IsShowInfo = true;
        }
        GUILayout.FlexibleSpace();
        if (GUIPlus.ButtonBlink("buttonInventory", blinkInventory, opts)) {
            IsShowFullInventory = true;
        }
        GUILayout.FlexibleSpace();
        if(GUIPlus.ButtonBlink("buttonMap", false, opts)) {
            MapGUI.inst.CenterPlayer();
            IsShowMap = true;
        }
        GUILayout.FlexibleSpace();
        if (GUIPlus.ButtonBlink("buttonShop", false, opts)) {
            DalriVex.Center.SGAnalytics.NewDesignEvent("IAP:Open:InGame");
            ShopGUI.Show(WindowTypeEnum.Main);
        }
        GUILayout.FlexibleSpace();
        if(GUIPlus.ButtonBlink("buttonPause", false, opts)){
            Pause = true;
        }
        GUILayout.FlexibleSpace();
        
        GUILayout.EndHorizontal();
        GUI.enabled = true;
    }

    /// <summary>
    /// Four rows of five, so items must hold at least 20 slots. Cell size = clamp(0.5 × height, 0,
    /// 20% of width). Positions are stored on Repaint only, and bannerHeight is added because the
    /// area starts there.
    /// </summary>
    void DrawInventory(float height, float width) {
        float size = Mathf.Clamp(height * 0.5f, 0, width * 0.5f * 0.4f);
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        GUILayout.BeginVertical(string.Empty, "shadow");

        for (int i = 0; i < 4; i++) {
            GUILayout.BeginHorizontal();
            var items = player.Inventory.items;
            for (int j = 0; j < 5; j++) {
                var item = items[i * 5 + j];
                var rect = GUILayoutUtility.GetAspectRect(1, "label", GUILayout.Width(size));
                if(Event.current.type == EventType.Repaint)
                {
                    item.Position = new Rect(rect.x, rect.y + bannerHeight, rect.width, rect.height);
                }
                DrawItemSlot(rect, item);
            }
            GUILayout.EndHorizontal();
        }

        GUILayout.EndVertical();
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
    }

    /// <summary>
    /// Dimming: the dragged slot, gear not matching an equip step, and any non-gear during a step
    /// are half opacity; in potion steps only health potions stay full. Quality 1 and 2 get a green
    /// or blue glow, and the icon turns red when the required stat is too low. Ends with
    /// GUI.enabled true.
    /// </summary>
    private void DrawItemSlot(Rect itemRect, InventorySlot itemSlot) {
        bool canEquip = true;
        GUI.Box(itemRect, string.Empty,"itemBG");
        if (itemSlot.Item != null) {
            float opacy = 1;
            if (touchSlot == itemSlot) {
                opacy = 0.5f;
            }
            if (itemSlot.Item is ItemGear) {
                var gear = itemSlot.Item as ItemGear;
                if (help == HelpOptionsEnum.EquipHelm && gear.SlotType != InventorySlot.Helm ||
                    help == HelpOptionsEnum.EquipArmor && gear.SlotType != InventorySlot.Armor ||
                    help == HelpOptionsEnum.EquipBoots && gear.SlotType != InventorySlot.Shoes ||
                    help == HelpOptionsEnum.EquipWeapon  && gear.SlotType != InventorySlot.Weapon && gear.SlotType != InventorySlot.ShodWeapon) {
                    opacy = 0.5f;
                }
            } else {
                if (help != HelpOptionsEnum.None) {
                    opacy = 0.5f;
                }
            }
            if (help == HelpOptionsEnum.PotionEquip || help == HelpOptionsEnum.PotionUse) {
                if (itemSlot.Item is ItemPotions && ((ItemPotions)itemSlot.Item).Bonuse == BonuseType.Health) {
                    opacy = 1f;
                } else {
                    opacy = 0.5f;
                }
            }
            if (itemSlot.Item is ItemGear) {
                var gear = itemSlot.Item as ItemGear;
                if (gear.Quality == 1) {
                    GUI.color = Color.green;
                }
                if (gear.Quality == 2) {
                    GUI.color = new Color(0.1f, 0.1f, 1, 1);
                }
                if (gear.Quality != 0) {
                    GUI.DrawTexture(itemRect, armorBg);
                }
            }

            GUI.color = Color.white * opacy;
            if (itemSlot.Item is ItemSupplies) {                
                GUI.DrawTexture(itemRect, mechaBg);                
            }
            if (itemSlot.Item is ItemPotions) {
                GUI.DrawTexture(itemRect, potionBg);
            }            
            if (itemSlot.Item is ItemGear) {
                var gear = itemSlot.Item as ItemGear;
                // gear.Stat indexes the bonus table as a BonuseType; the item can be equipped when
                // that bonus reaches ReqStat.
                canEquip = CharacterManager.Current.Bonuses[(BonuseType)gear.Stat] >= gear.ReqStat;
            }
            if (!canEquip) {
                GUI.color = Color.red * opacy;
            } else {
                GUI.color = Color.white * opacy;
            }

            GUI.DrawTexture(itemRect, Loader.GetItemIcon(itemSlot.Item.StuffId));
            GUI.color = Color.white;
            // The newest item pulses with a dark copy of its icon at alpha |sin(3t)| / 2.
            if (newItemInInventory != null && newItemInInventory == itemSlot.Item ) {
                GUI.color = Color.black * Mathf.Abs(Mathf.Sin(Time.realtimeSinceStartup * 3)) / 2;
                GUI.DrawTexture(itemRect, Loader.GetItemIcon(itemSlot.Item.StuffId));
            }
            GUI.color = Color.white;
        }
        GUI.enabled = true;
        GUI.DrawTexture(itemRect, Loader.GetTexture("item_frame_transparent"));
    }

    /// <summary>
    /// Three columns: main hand below a gap, then the stash or shop button and gems; helm, armor
    /// and shoes; off hand and the drop target. Size = min(width / 4, height / 3). The background
    /// uses the Rect measured on the previous Repaint, because the group's size is known only after
    /// it ends.
    /// </summary>
    void DrawEquip(float height, float width) {
        float size = Mathf.Min(width / 4, height/3);
        float space = size * 0.2f;
        GUILayout.FlexibleSpace();
        GUI.DrawTexture(EquipBackgroundRect ,Loader.GetTexture("fon_top"), ScaleMode.ScaleToFit);   
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        GUILayout.BeginVertical();
        GUILayout.Space(space + size);
        DrawEquipItem(InventorySlot.Weapon, size);
        GUILayout.Space(space);
        if (help != HelpOptionsEnum.None) {
            GUI.enabled = false;
        }
        // With unused items waiting, the button pulses between 0.7 and 1.0 alpha and claims them;
        // otherwise it opens the shop.
        if (player.UnusedItems.Count > 0) {
            GUI.color = Color.white * (Mathf.Abs(Mathf.Sin(Time.realtimeSinceStartup) * 0.3f) + 0.7f);
            if (GUIPlus.Button(string.Empty, "shopEnterItems", new GUILayoutOption[]{GUILayout.Height(size*0.75f),GUILayout.Width(size)})) {
              TryOpenStash();
            }
            GUI.color = Color.white;
        } else if (GUIPlus.Button(string.Empty, "shopEnter", new GUILayoutOption[] { GUILayout.Height(size * 0.75f), GUILayout.Width(size) })) {
            DalriVex.Center.SGAnalytics.NewDesignEvent("IAP:Open:FromInv");
            ShopGUI.Show(WindowTypeEnum.Main);
        }
        ShopGUI.DrawGemsButton(size * 0.25f, size);
        GUI.enabled = true;
        GUILayout.EndVertical();
        GUILayout.Space(space);
        GUILayout.BeginVertical();
        DrawEquipItem(InventorySlot.Helm, size);
        GUILayout.Space(space);
        DrawEquipItem(InventorySlot.Armor, size);
        GUILayout.Space(space);
        DrawEquipItem(InventorySlot.Shoes, size);
        GUILayout.EndVertical();
        GUILayout.Space(space);
        GUILayout.BeginVertical();
        GUILayout.Space(space + size);
        DrawEquipItem(InventorySlot.ShodWeapon, size);
        GUILayout.Space(space);
        Rect rect = GUILayoutUtility.GetAspectRect(1, "label", GUILayout.Width(size));
        // The drop target turns red while the held item cannot be discarded.
        if (touchSlot != null && touchSlot.Item != null && !Database.CanDropItem(touchSlot.Item)) {
            GUI.color = Color.red;
        }
        if (Event.current.type == EventType.Repaint) {
            dropSlot.Position = new Rect(rect.x, rect.y + bannerHeight, rect.width, rect.height);            
        }
        GUI.Box(rect, string.Empty, "equipDrop");
        GUI.color = Color.white;
        GUILayout.EndVertical();

        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        if (Event.current.type == EventType.Repaint) {
            EquipBackgroundRect = GUILayoutUtility.GetLastRect();
        }
        GUILayout.FlexibleSpace();
    }

    Rect EquipBackgroundRect = new Rect();

    /// <summary>
    /// Iterates a copy so placed items can be removed; anything that does not fit stays waiting and
    /// a full-inventory message is shown.
    /// </summary>
    void TryOpenStash() {
        foreach (var item in player.UnusedItems.ToArray()) {
            if (CharacterManager.Current.Inventory.PlaceNewItem(item)) {
                player.UnusedItems.Remove(item);
            }
        }
        if (player.UnusedItems.Count > 0) {
            AddInfoText(L._("full_inventory"));
        }
    }

    /// <summary>
    /// Highlight rules: in normal play a slot lights when it can take the dragged item, once the
    /// drag is visible; equip steps light their target slots and the potion step lights empty
    /// hands. Empty slots always draw the toggle, shown on or off. Its Rect is stored on Repaint
    /// for hit tests.
    /// </summary>
    void DrawEquipItem(int id, float size) {
        Rect rect = GUILayoutUtility.GetAspectRect(1, "label", GUILayout.Width(size));
        bool needDrawToggle = false;
        if (help == HelpOptionsEnum.None &&  touchSlot != null && touchSlot.Item != null) {
            needDrawToggle =  player.Inventory.IsCanPlace(player.Inventory.equip[id], touchSlot.Item);
        }
        if (help == HelpOptionsEnum.EquipHelm  && id == InventorySlot.Helm) {
            needDrawToggle = true;
        }
        if (help == HelpOptionsEnum.EquipArmor && id ==  InventorySlot.Armor) {
            needDrawToggle = true;
        }
        if (help == HelpOptionsEnum.EquipBoots && id == InventorySlot.Shoes) {
            needDrawToggle = true;
        }
        if (help == HelpOptionsEnum.EquipWeapon ) {
            if (id == InventorySlot.Weapon || id == InventorySlot.ShodWeapon) {
                needDrawToggle = true;
            }
        }
        if (help == HelpOptionsEnum.PotionEquip) {
            if (id == InventorySlot.Weapon && player.Inventory.equip[InventorySlot.Weapon].Item == null || id == InventorySlot.ShodWeapon && player.Inventory.equip[InventorySlot.ShodWeapon].Item == null) {
                needDrawToggle = true;
            }
        }
        bool canEquip = true;
        if (needDrawToggle && touchSlot != null && touchSlot.Item != null && touchSlot.Item is ItemGear) {
            var gear = touchSlot.Item as ItemGear;
            canEquip = CharacterManager.Current.Bonuses[(BonuseType)gear.Stat] >= gear.ReqStat;
        }
        if (help == HelpOptionsEnum.None && !IsDragItemNeedShow()) {
            needDrawToggle = false;
        }
        DrawItemSlot(rect, player.Inventory.equip[id]);
        if (needDrawToggle || player.Inventory.equip[id].Item == null) {
            if (!canEquip) {
                GUI.color = new Color(1, 0.2f, 0.2f, GUI.color.a);
            }
            // The toggle is only a styled indicator with one style per slot id; its return value
            // is ignored.
            GUI.Toggle(rect, needDrawToggle, string.Empty,"equip" + id);
            GUI.color = new Color(1, 1, 1, GUI.color.a);
        }
        if (Event.current.type == EventType.Repaint) {
            player.Inventory.equip[id].Position = new Rect(rect.x, rect.y + bannerHeight, rect.width, rect.height);            
        }
    }

    /// <summary>
    /// Closes the inventory and opens the info window. For 1 s the points shown are StatPoints
    /// minus count, with a "+count" label shrinking from 4× to 1×; then the row flashes white for 1
    /// s.
    /// </summary>
    public void AddStatsAnimation(int count) {
        startStatAnimate = Time.realtimeSinceStartup;
        addingStatCount = count;
        IsShowFullInventory = false;
        IsShowInfo = true;
    }
    float startStatAnimate = 0;
    int addingStatCount = 0;
    /// <summary>
    /// Portrait size is min(30% of width, 20% of height) and fontSize, min(10% of width, 5% of
    /// height), sets row heights. The help button swaps the stat list for help texts, one per stat
    /// index.
    /// </summary>
    void DrawPlayerInfo() {
        float playerImgSize = Mathf.Min(Screen.width * 0.3f, Screen.height * 0.2f);
        float fontSize = Mathf.Min(Screen.width * 0.1f, Screen.height * 0.05f);
        GUILayout.BeginHorizontal(FormatStyle(true, false));
        GUILayout.BeginVertical(GUILayout.Width(playerImgSize));
        var r = GUILayoutUtility.GetAspectRect(1, "label", GUILayout.Width(playerImgSize));
        
        GUI.DrawTexture(r, Loader.GetPortraitIcon(player.Icon), ScaleMode.StretchToFill);
        GUI.DrawTexture(r, Loader.GetTexture("item_frame_transparent"));
        ShopGUI.DrawGemsButton(fontSize * 0.7f, playerImgSize);
        GUILayout.EndVertical();
        GUILayout.BeginVertical(FormatStyle(true, true, "transparentBox"), GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true));
        GUILayout.Label(player.Name, FormatStyle(true,false,"center.H2"), GUILayout.ExpandWidth(true));
        DrawBar("flask_red", L._("health"), player.Health, player.Bonuses[BonuseType.Health]);
        DrawBar("flask_blue",L._("mana"), player.Mana, player.Bonuses[BonuseType.Mana]);
        DrawBar("flask_green", L._("exp"), player.Exp, player.ExpForNextLevel);

        GUILayout.EndVertical();
        GUILayout.EndHorizontal();

        GUIStyle style = new GUIStyle();
        style.normal.background =  Loader.GetTexture("message_frame_filled");
        int padd = Mathf.RoundToInt(Screen.width * 0.05f) ;
        style.padding = new RectOffset(padd * 2, padd * 2, padd , padd) ;
        GUILayout.BeginVertical(style);
        GUILayout.BeginHorizontal();
        GUILayout.Label(string.Format("{0} {1}", L._("level"), player.Level));
        if (GUIPlus.Button(string.Empty, "buttonQuestion", GUILayout.Width(fontSize), GUILayout.Height(fontSize))) {
            IsShowStatHelp = !IsShowStatHelp;
        }
        GUILayout.EndHorizontal();
        GUILayout.Space(fontSize * 0.2f);
        GUILayout.Label(string.Empty, "horizontalDivider", GUILayout.Height(fontSize*0.2f));

        if (IsShowStatHelp) {
            scrollStatsHelp = GUILayout.BeginScrollView(scrollStatsHelp);
            GUILayout.BeginVertical();
            GUILayout.Label(L._("free_stat_points_help"));
            GUILayout.Space(fontSize*0.5f);
            for (int i = 0; i < player.Stats.Length; i++) {
                GUILayout.Label(L._("stat_" + i + "_help"));
                GUILayout.Space(fontSize * 0.5f);
            }
            GUILayout.FlexibleSpace();
            GUILayout.EndVertical();
            GUILayout.EndScrollView();
        } else {
            GUILayout.BeginHorizontal();
            GUILayout.Label(L._("free_stat_points"), GUILayout.Height(fontSize));
            float freeTime = 1;
            if (Time.realtimeSinceStartup < startStatAnimate + freeTime) {
                GUILayout.Label((player.StatPoints - addingStatCount).ToString(), "right", GUILayout.Height(fontSize));
                var lastRect = GUILayoutUtility.GetLastRect();
                // The "+count" label scales around its bottom-right corner as 1 + 3 × remaining
                // fraction, and the previous matrix is restored right after.
                float perc = Mathf.Clamp01((freeTime + startStatAnimate - Time.realtimeSinceStartup) / freeTime);
                float scale = 1 +  perc* 3f;
                var pivotPoint = new Vector2(lastRect.xMax, lastRect.yMax);
                var oldMatrix = GUI.matrix;
                GUIUtility.ScaleAroundPivot(Vector2.one * scale, pivotPoint);
                GUI.Label(lastRect, addingStatCount.ToString("+0"), "right");
                GUI.matrix = oldMatrix;
            } else {
                GUILayout.Label(player.StatPoints.ToString(), "right", GUILayout.Height(fontSize));
            }
            GUILayout.Space(fontSize * 0.5f);
            if (GUIPlus.Button(string.Empty, "buttonPlus", GUILayout.Width(fontSize), GUILayout.Height(fontSize))) {
                DalriVex.Center.SGAnalytics.NewDesignEvent("IAP:Open:FromStats");
                ShopGUI.Show(WindowTypeEnum.Stats);
            }
            GUILayout.EndHorizontal();

            var deltaTime = Time.realtimeSinceStartup - startStatAnimate;
            var showLength = 1.0f;
            if (deltaTime < freeTime + showLength && deltaTime > freeTime) {
                // Flash alpha = 1 - |d - 1.5|, clamped to 0..1, for d between 1 and 2 s: 0.5 at
                // the start, 1 at 1.5 s, 0.5 again at the end.
                var a = 1 - Mathf.Clamp01(Mathf.Abs(deltaTime - freeTime - showLength*0.5f)/showLength);
                GUI.color = Color.white * a;
                GUI.DrawTexture(GUILayoutUtility.GetLastRect(), whitePixel);
                GUI.color = Color.white;
            }
            GUILayout.Space(fontSize*0.5f);
            for (int i = 0; i < player.Stats.Length; i++) {
                string txt = string.Format("{0}", player.Stats[i]);
                // The stat index is cast to BonuseType, so Stats entries line up with the first
                // bonus types. Example: stat 10 and bonus 14 shows "10 (+4)".
                if (player.Bonuses[(BonuseType)i] != player.Stats[i]) {
                    txt = string.Format("{0} (+{1:0})", player.Stats[i], player.Bonuses[(BonuseType)i] - player.Stats[i]);
                }
                if (DrawStatRow(L._("stat_" + i), txt, Screen.width, fontSize)) {
                    player.RaiseStat(i);
                }
                GUILayout.Space(fontSize*0.2f);
            }
            GUILayout.Label(string.Empty, "horizontalDivider", GUILayout.Height(fontSize * 0.2f));
            GUILayout.BeginHorizontal();
            DrawRowValue(L._("defence"), player.Bonuses[BonuseType.Defence].ToString("0"), fontSize);
            GUILayout.Space(fontSize);
            DrawRowValue(L._("damage"), player.Bonuses[BonuseType.Damage].ToString("0"), fontSize);
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal();
            DrawRowValue(L._("m_defence"), player.Bonuses[BonuseType.MageDefence].ToString("0"), fontSize);
            GUILayout.Space(fontSize);
            DrawRowValue(L._("crit_chance"), player.Bonuses[BonuseType.Crit].ToString("0")+"%", fontSize);
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal();
            DrawRowValue(L._("health_regen"), player.Bonuses[BonuseType.RegenHealth].ToString("0") + "%", fontSize);
            GUILayout.Space(fontSize);
            DrawRowValue(L._("mana_regen"), player.Bonuses[BonuseType.RegenMana].ToString("0") + "%", fontSize);
            GUILayout.EndHorizontal();
            GUILayout.FlexibleSpace();
        }
        if (GUIPlus.Button(L._("back"), new GUILayoutOption[] { GUILayout.Height(fontSize) })) {
            // Back closes the stat help first; only a second press closes the window.
            if (IsShowStatHelp) {
                IsShowStatHelp = false;
            } else {
                IsShowInfo = false;
            }
        }
        GUILayout.EndVertical();
    }
    /// <summary>
    /// The row keeps a 10:1 aspect. The fill is a full-size texture clipped by a group perc wide,
    /// so it is cut instead of squashed. Example: 30 of 120 gives a quarter-width fill and the
    /// label "30/120".
    /// </summary>
    void DrawBar(string barName, string name, float val, float max) {
        var r = GUILayoutUtility.GetAspectRect(10, GUILayout.ExpandWidth(true));
        GUI.DrawTexture(r, Loader.GetTexture("flask_background"),ScaleMode.StretchToFill);
        float perc = Mathf.Clamp01(val / max);
        GUI.BeginGroup(new Rect(r.x, r.y, perc * r.width, r.height));
        GUI.DrawTexture(new Rect(0, 0, r.width, r.height), Loader.GetTexture(barName), ScaleMode.StretchToFill);
        GUI.EndGroup();
        GUI.Label(r, string.Format("{0:0}/{1:0}", val, max, name),"center");
        GUI.Label(r, " " + name, new GUIStyle("label") { alignment = TextAnchor.MiddleLeft});
    }

    /// <summary>
    /// A fresh copy is built, so skin styles are never changed in place.
    /// </summary>
    GUIStyle FormatStyle(bool padding, bool margin, string style = null) {
        GUIStyle baseStyle;
        if (style == null) {
            baseStyle = new GUIStyle();
        } else {
            baseStyle = new GUIStyle(style);
        }
        return FormatStyle(padding, margin, baseStyle);
    }

    GUIStyle FormatStyle(bool padding, bool margin, GUIStyle style) {
        // Offset = round(min(30% of width, 10% of height) × 0.1); on 1080 × 1920 that is min(324,
        // 192) × 0.1 = 19.2, rounded to 19.
        int offset = Mathf.RoundToInt(Mathf.Min(Screen.width * 0.3f, Screen.height * 0.1f) * 0.1f);
        GUIStyle result = new GUIStyle(style);
        if (padding) {
            result.padding = new RectOffset(offset, offset, offset, offset);
        }
        if (margin) {
            result.margin = new RectOffset(offset, offset, offset, offset);
        }
        return result;
    }

    /// <summary>
    /// Returns true when "+" is pressed; the button is disabled with no stat points left.
    /// </summary>
    bool DrawStatRow(string text, string value, float width, float height) {
        GUILayout.BeginHorizontal();
        GUILayout.Label(text, GUILayout.Height(height));
        GUILayout.Label(value, "right", GUILayout.Width(width * 0.3f), GUILayout.Height(height));
        GUILayout.Space(height * 0.5f);
        GUI.enabled = player.StatPoints > 0;
        bool result = GUIPlus.Button("+", "buttonPlus", GUILayout.Width(height), GUILayout.Height(height));
        GUI.enabled = true;
        GUILayout.EndHorizontal();
        return result;
    }
    void DrawRowValue(string text, float value, float height) {
        DrawRowValue(text, value.ToString(), height);
    }
    /// <summary>
    /// Labels are 3 font points smaller than the skin's label, with fixed widths of 25% and 10% of
    /// the screen.
    /// </summary>
    void DrawRowValue(string text, string value, float height) {
        GUIStyle smallLabel = new GUIStyle("label");
        smallLabel.fontSize = smallLabel.fontSize - 3;
        GUILayout.BeginHorizontal();
        GUILayout.Label(text, new GUIStyle(smallLabel) { alignment = TextAnchor.MiddleLeft}, GUILayout.Width(Screen.width  * 0.25f));
        GUILayout.Label(value, new GUIStyle(smallLabel) { alignment = TextAnchor.MiddleRight }, GUILayout.Width(Screen.width * 0.1f));
        GUILayout.EndHorizontal();
    }
    /// <summary>
    /// Restart appears only past the first progress level. The language list hides the current
    /// locale, needs more than one locale, and stores the choice under "lang". Main menu saves the
    /// world and the player before loading the scene.
    /// </summary>
    void DrawPauseWindow() {
        float pad = Screen.width * 0.1f;
        float width = Screen.height * 0.4f;
        GUILayout.BeginArea(new Rect(Screen.width / 2 - width / 2, bannerHeight, width, Screen.height - bannerHeight));
        GUILayout.FlexibleSpace();
        GUILayout.BeginVertical(string.Empty, "window");
        GUILayout.Label(L._("pause"), "center");
        if (GUIPlus.Button(L._("return"), "greenButton", GUILayout.Height(pad))) {
            Pause = false;
        }
        GUILayout.Space(pad * 0.5f);
        if (player.ProgressLevel > 0) {
            if (GUIPlus.Button(L._("restart_level"), "greenButton", GUILayout.Height(pad))) {
                CharacterManager.Current.RestartLevelProgress();
                WorldLoader.RestoreStartLevel(player);
                LoadSceneManager.LoadScene("game");
            }
            GUILayout.Space(pad * 0.5f);
        }
        // Writes straight to the sound setting; Update mirrors it into AudioListener.pause.
        SoundManager.Instance.Enabled = GUILayout.Toggle(SoundManager.Instance.Enabled, L._("sound"), "yellowButton", GUILayout.Height(pad));
        GUILayout.Space(pad * 0.5f);
        if (GUIPlus.Button(L._("language"), "yellowButton", GUILayout.Height(pad))) {
            isShowLang = !isShowLang;
        }
        if (isShowLang && L.Localization.Locales.Count > 1) {
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            GUILayout.BeginVertical(GUILayout.Width(width));
            foreach (var it in L.Localization.Locales) {
                if (L.Localization.CurrentLanguage == it) {
                    continue;
                }
                if (GUIPlus.Button(it.ToUpper(), "window", GUILayout.Height(pad * 0.7f))) {
                    L.Init(it);
                    PlayerPrefsFile.SetString("lang", it);
                    PlayerPrefsFile.Save();
                    isShowLang = false;
                }
            }
            GUILayout.EndVertical();
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();
        }
        GUILayout.Space(pad * 0.5f);
        if (GUIPlus.Button(L._("main_menu"), "yellowButton", GUILayout.Height(pad))) {            
            WorldLoader.SaveWorld(WorldBehaviour.instance, player.ProgressLevel, player.Id);
            CharacterManager.SavePlayer(player.Id);
            LoadSceneManager.LoadScene("mainMenu");
        }
        GUILayout.EndVertical();
        GUILayout.FlexibleSpace();
        GUILayout.Space(Screen.height * 0.27f);
        GUILayout.EndArea();
    }


    /// <summary>
    /// Replaces any shown modal and sets IsCinematic, which stays set until the modal is closed.
    /// </summary>
    public void ShowModalMessage(string text, bool scrollInterface = false) {
        IsCinematic = true;
        modalMessage = new ModalMessage(text, scrollInterface);
        SoundManager.Instance.Play("mesageboxSound",1);
    }

    /// <summary>
    /// The revive row is a whole layout group made clickable through GetLastRect. With Gold above
    /// zero it calls BuyItem(1), raises the player and sets Play; otherwise it opens the gems shop.
    /// Load save raises the player and reloads the scene; restart resets level progress first.
    /// </summary>
    void DrawDefeat() {
        float pad = Screen.width * 0.1f;
        float width = Screen.height * 0.4f;
        GUILayout.BeginArea(new Rect(Screen.width / 2 - width / 2, bannerHeight, width, Screen.height - bannerHeight));
        GUILayout.FlexibleSpace();
        GUILayout.BeginVertical(string.Empty, "window");
        GUILayout.Label(L._("defeat"), "center");
        GUILayout.BeginVertical(string.Empty,"greenButton", GUILayout.Height(pad));
        GUILayout.FlexibleSpace();
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        GUILayout.Label(L._("ressurection")  +"1",  "right", GUILayout.Height(pad));
        var rect = GUILayoutUtility.GetRect(pad * 0.3f,pad,GUIStyle.none);
        float size = rect.height * 0.6f;
        
        GUI.DrawTexture(new Rect(rect.x, rect.center.y - size/2, rect.width, size), Loader.GetTexture("icon_crystals_slim"), ScaleMode.ScaleToFit);
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        GUILayout.FlexibleSpace();

        GUILayout.EndVertical();
        if (GUIPlus.Button(GUILayoutUtility.GetLastRect(), string.Empty, GUIStyle.none)) {
            if (Options.Instance.Gold > 0) {
                DalriVex.Center.SGAnalytics.NewDesignEvent(string.Format("Location:Respawn:{0}:IAP", player.ProgressLevel));
                Options.BuyItem(1);
                CharacterManager.Current.RaisePlayer();
                GameStatus = GameStatusEnum.Play;
            } else {
                ShopGUI.Show(WindowTypeEnum.Gems);
            }
        } 
        if (GUIPlus.Button(L._("load_save"), "greenButton", GUILayout.Height(pad))) {
            DalriVex.Center.SGAnalytics.NewDesignEvent(string.Format("Location:Respawn:{0}", player.ProgressLevel));
            CharacterManager.Current.RaisePlayer();
            LoadSceneManager.LoadScene("game");
        }
        if (GUIPlus.Button(L._("restart_level"), "greenButton", GUILayout.Height(pad))) {
            DalriVex.Center.SGAnalytics.NewDesignEvent(string.Format("Location:RestartLevel:{0}", player.ProgressLevel));
            CharacterManager.Current.RestartLevelProgress();
            WorldLoader.RestoreStartLevel(player);
            LoadSceneManager.LoadScene("game");
        }
        GUILayout.Space(pad * 0.5f);
        if (GUIPlus.Button(L._("main_menu"), "yellowButton", GUILayout.Height(pad))) {
            LoadSceneManager.LoadScene("mainMenu");
        }
        GUILayout.EndVertical();
        GUILayout.FlexibleSpace();
        GUILayout.Space(Screen.height * 0.27f);
        GUILayout.EndArea();
    }

    /// <summary>
    /// Next appears only while ProgressLevel is below 9: it increments the level, saves, flags a
    /// progress restart and reloads the game scene. From level 9 on, a ComixGUI is added once
    /// instead. The share buttons open links built by Options.
    /// </summary>
    void DrawWin() {
        string levelName = L._("level_name_" + (player.ProgressLevel));
        float pad = Screen.width * 0.1f;
        float width = Screen.height * 0.4f;
        GUILayout.BeginArea(new Rect(Screen.width / 2 - width / 2, bannerHeight, width, Screen.height - bannerHeight));
        GUILayout.FlexibleSpace();
        GUILayout.BeginVertical(string.Empty, "window");
        GUILayout.Space(pad * 0.25f);
        GUILayout.Label(levelName,"center.H2");
        GUILayout.Space(pad * 0.15f);
        GUILayout.Label(L._("level_passed"), "center");
        if (needShowGiftGem) {
            GUILayout.Space(pad * 0.15f);
            GUILayout.Label(L._("gift_one_gem"), "center");
        }
        GUILayout.Space(pad * 0.5f);
        if (player.ProgressLevel < 9) {
            GUILayout.BeginHorizontal();
            GUILayout.Space(pad*0.5f);
            if (GUIPlus.Button(L._("next"), "greenButton", GUILayout.Height(pad))) {
                DalriVex.Center.SGAnalytics.NewDesignEvent(string.Format("Location:Done:{0}", player.ProgressLevel));
                DalriVex.Center.SGAnalytics.NewProgressionEvent(GameAnalyticsSDK.GA_Progression.GAProgressionStatus.GAProgressionStatusComplete, string.Format("Level{0}", player.ProgressLevel));
                player.ProgressLevel++;
                CharacterManager.SavePlayer(player.Id);
                player.NeedRestartLevelProgress = true;
                LoadSceneManager.LoadScene("game");
            }
            GUILayout.Space(pad * 0.5f);
            GUILayout.EndHorizontal();
        } else {
            if (ComixGUI.inst == null) {
                gameObject.AddComponent<ComixGUI>();
            }
        }
        GUILayout.Space(pad*0.5f);
        GUILayoutOption[] opts = new GUILayoutOption[] { GUILayout.Width(pad), GUILayout.Height(pad) };
        GUILayout.Label(L._("share_end_level"),"center");
        GUILayout.Space(pad * 0.25f);
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        if (GUIPlus.Button(string.Empty, "buttonF", opts)) {
            Application.OpenURL(Options.GetWinTextFB(player.Name, levelName, player.Icon));
            DalriVex.Center.SGAnalytics.NewDesignEvent(string.Format("Sharing:Facebook:Location:{0}", player.ProgressLevel));
        }
        GUILayout.FlexibleSpace();
        if (GUIPlus.Button(string.Empty, "buttonT", opts)) {
            Application.OpenURL(Options.GetWinTextTw(player.Name, levelName));
            DalriVex.Center.SGAnalytics.NewDesignEvent(string.Format("Sharing:Twitter:Location:{0}", player.ProgressLevel));
        }
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        GUILayout.Space(pad * 0.5f);
        GUILayout.EndVertical();
        GUILayout.FlexibleSpace();
        GUILayout.Space(Screen.height * 0.27f);
        GUILayout.EndArea();
    }
    /// <summary>
    /// Creates the mob's entry on its first hit. A zero position means screen center with up to 10%
    /// of width of jitter; any other position gets up to 5%. Positions are y-up screen points;
    /// DrawMobHealth flips them.
    /// </summary>
    public void SetNewHealthBar(MobClass mob,float damage, Vector2 pos) {
        if (!mobsInfo.ContainsKey(mob)) {
            mobsInfo.Add(mob, new MobHealthInfo());
        }
        if (pos == Vector2.zero) {
            pos = new Vector2(Screen.width / 2, Screen.height / 2);
            pos += UnityEngine.Random.insideUnitCircle * Screen.width * 0.1f;
        } else {
            pos += UnityEngine.Random.insideUnitCircle * Screen.width * 0.05f;
        }
        mobsInfo[mob].Damage.Add(new MobDamageInfo(damage,Time.timeSinceLevelLoad,pos));
        mobsInfo[mob].PrewTime = Time.timeSinceLevelLoad;
    }

    /// <summary>
    /// Each entry holds the attacker's world x, y, z and the hit time.
    /// </summary>
    private List<float[]> attacherPositions;
    public void PlayerTakeDamage(Vector3 pos) {
        gotDamageTime = Time.timeSinceLevelLoad;
        if (attacherPositions == null) {
            attacherPositions = new List<float[]>();
        }
        attacherPositions.Add(new float[] { pos.x, pos.y, pos.z, Time.timeSinceLevelLoad });
    }

    /// <summary>
    /// Red frame: factor = clamp01(hp / max × 2), so it appears below half health with alpha 1 -
    /// factor; 30 of 100 gives 0.6, alpha 0.4. Corner overlays use the smaller of that factor and
    /// the time since the last hit over 3 s, so they fade out in 3 s.
    /// </summary>
    void DrawPlayerBlood() {
        float size = Mathf.Min(Screen.width * 0.5f, Loader.GetTexture("Pgd_LT").width);
        float health = Mathf.Clamp01(CharacterManager.Current.Health / CharacterManager.Current.Bonuses[BonuseType.Health] * 2);
        if (health < 1) {
            GUI.color  = new Color(1,0.1f,0.1f,1-health);
            GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height * 0.75f), Loader.GetTexture("blood_frame"));
        }
        health = Mathf.Min(health, Mathf.Clamp01(Mathf.Clamp(Time.timeSinceLevelLoad - gotDamageTime, 0, 3) / 3));
        if (health < 1) {
            GUI.color = new Color(1, 1, 1, 1 - health);
            GUI.DrawTexture(new Rect(0,0, size,size), Loader.GetTexture("Pgd_LT"));
            GUI.DrawTexture(new Rect(0, Screen.height * 0.75f - size, size, size), Loader.GetTexture("Pgd_LB"));
            GUI.DrawTexture(new Rect(Screen.width-size, 0, size, size), Loader.GetTexture("Pgd_RT"));
            GUI.DrawTexture(new Rect(Screen.width - size, Screen.height * 0.75f - size, size, size), Loader.GetTexture("Pgd_RB"));
        }
        var forRemove = new List<float[]>();
        if (attacherPositions != null) {
            foreach (var pos in attacherPositions.Select(o => o)) {
                var arrowThickness = Screen.height * 0.1f;
                var arrowLength = Screen.height * 0.3f;
                Vector3 attackerPos = new Vector3(pos[0], pos[1], pos[2]);
                Vector3 pixPos = Camera.mainCamera.WorldToScreenPoint(attackerPos);
                // Behind the camera (z below -1) shows a down arrow. Otherwise x is flipped when z
                // is not positive, and beyond 30% or 70% of the width a left or right arrow is
                // shown; centered attackers get none.
                if (pixPos.z < -1) {                    
                    Rect arrowRect = new Rect(Screen.width / 2 - arrowLength / 2, Screen.height * 0.5f, arrowLength, arrowThickness);
                    GUI.DrawTexture(arrowRect, Loader.GetTexture("damage_arrow_down"), ScaleMode.StretchToFill);
                } else if ((pixPos.z > 0 ? 1 : -1) * pixPos.x < Screen.width * 0.3f) {
                    Rect arrowRect = new Rect(Screen.width * 0.25f, Screen.height * 0.4f - arrowLength / 2, arrowThickness, arrowLength);
                    GUI.DrawTexture(arrowRect, Loader.GetTexture("damage_arrow_left"), ScaleMode.StretchToFill);
                } else if ((pixPos.z > 0 ? 1 : -1) * pixPos.x > Screen.width * 0.7f) {
                    Rect arrowRect = new Rect(Screen.width*0.75f - arrowThickness, Screen.height * 0.4f - arrowLength / 2, arrowThickness, arrowLength);
                    GUI.DrawTexture(arrowRect, Loader.GetTexture("damage_arrow_right"), ScaleMode.StretchToFill);
                }
                // Arrows stay for 2 s after each hit; removal runs after the loop over a separate
                // list.
                if (Time.timeSinceLevelLoad > pos[3] + 2) {
                    forRemove.Add(pos);
                }
            }
            foreach (var pos in forRemove) {
                attacherPositions.Remove(pos);
            }
        }
        // Opacity = 1 - 2 × clamp(now - ExpTime, 0, 0.5); 0.25 s after gaining experience it is
        // 0.5, drawn at alpha 0.15.
        float expOpasity = 1 - Mathf.Clamp(Time.timeSinceLevelLoad - ExpTime, 0, 0.5f) * 2;
        if (expOpasity > 0) {
            GUI.color = new Color(0.1f, 1, 0.2f, expOpasity * 0.3f);
            GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height * 0.75f), Loader.GetTexture("blood_frame"));
        }
        GUI.color = Color.white;
    }

    /// <summary>
    /// Entries are dropped when the mob is destroyed or 10 s after its last hit. A bar shows only
    /// for mobs within 6 units and less than 60 degrees off the player's facing (dot above 0.5).
    /// Bar alpha holds for 3 s after a hit, then loses 0.1 per second.
    /// </summary>
    void DrawMobHealth() {
        float width = Screen.width * 0.7f;
        float height = width * 0.05f;        
        float top = Screen.height * 0.05f;
        List<MobClass> forDelete = new List<MobClass>();
        foreach (var entry in mobsInfo) {
            if (entry.Key == null) {
                forDelete.Add(entry.Key);
                continue;
            }
            if (Time.timeSinceLevelLoad > entry.Value.PrewTime + 10) {
                forDelete.Add(entry.Key);
            }
            var midPoint = entry.Key.collider.bounds.center;
            var deltaPoint = midPoint - GameBehaviour.inst.player.transform.position;
            if(entry.Key.Controller != null)
            {
               deltaPoint = entry.Key.Controller.AbstarctPosition - GameBehaviour.inst.player.transform.position;
            }
            if (deltaPoint.magnitude < 6 && Vector3.Dot(GameBehaviour.inst.player.transform.forward,deltaPoint.normalized) > 0.5f)
            {
                float perc = 1 - Mathf.Clamp(Time.timeSinceLevelLoad - entry.Value.PrewTime - 3, 0, 10) / 10;
                float hpPerc = entry.Key.Health / entry.Key.MaxHealth;
                GUI.color = new Color(1,1,1,perc);
                GUI.DrawTexture(new Rect(Screen.width / 2 - width / 2, bannerHeight + top, width, height), Loader.GetTexture("mobinfo_fon"));
                GUI.BeginGroup(new Rect(Screen.width / 2 - width / 2, bannerHeight + top, width * hpPerc, height));
                GUI.DrawTexture(new Rect(0, 0, width, height), Loader.GetTexture("mobinfo_progressbar"));
                GUI.EndGroup();
                GUI.color = Color.white;
                GUIStyle style = new GUIStyle("center");
                style.fontSize *= 2;
                foreach (var damage in entry.Value.Damage.ToArray()) {
                    Vector2 pos = damage.ScreenPos;
                    float diameter = Screen.width * 0.1f;
                    // Each damage number rises by one diameter and fades out over 2 s, then is
                    // removed; y is flipped into GUI space.
                    float dPerc = 1 - Mathf.Clamp(Time.timeSinceLevelLoad - damage.Time, 0, 2) / 2;
                    GUI.color = new Color(1, 1, 1, dPerc);
                    GUIPlus.GUILabel(new Rect(pos.x - diameter / 2, Screen.height - pos.y - diameter / 2 - diameter * (1 - dPerc), diameter * 2, diameter), damage.Damage.ToString("0"),style);
                    GUI.color = Color.white;
                    if (dPerc == 0) {
                        entry.Value.Damage.Remove(damage);
                    }
                }
            }
        }
        foreach (var del in forDelete) {
            mobsInfo.Remove(del);
        }
    }
    /// <summary>
    /// Past 10 entries the oldest message is dropped.
    /// </summary>
    public void AddInfoText(string text) {
        InfoTexts.Add(new InfoText(text));
        if (InfoTexts.Count > 10) {
            InfoTexts.RemoveAt(0);
        }
    }
    /// <summary>
    /// Gear shows its own name and other items their localized base name; action is a localization
    /// key.
    /// </summary>
    public void AddInfoText(InventoryItem item, string action) {        
        string itemText = string.Empty;        
        if (item is ItemGear) {
            itemText = ((ItemGear)item).Name;
        } else {
            itemText = L._(item.BaseName);
        }
        string txt = string.Format("{0} {1}", itemText, L._(action));
        AddInfoText(txt);
    }
}
/// <summary>
/// Stamped with real time so the fade in DrawInfoText continues while time is stopped.
/// </summary>
public class InfoText {
    public string Text;
    public float StartTime;

    public InfoText(string s) {
        Text = s;
        StartTime = Time.realtimeSinceStartup;
    }
}
