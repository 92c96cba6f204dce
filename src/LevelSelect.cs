/*
 * Drives a level picker and a bonus picker. Once, it builds one card per LevelInfo side by side,
 * one row per BonusProduct in the bonus category, and buttonCount slots that hold chosen bonuses.
 * Update slides the card strip toward the selected card and tints MenuBackground with that level's
 * colours, blending between neighbouring levels while a drag is in progress. The state field
 * switches between the level view and the bonus view through Animation clips. Clicking a bonus row
 * puts its id into the hovered slot; bonuses maps ids back to rows so slots can highlight them.
 * init must run before buttons or bonuses are used, and show calls it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Levels;
using AdvancedInspector;

public class LevelSelect : MonoBehaviour {
    [SerializeField]
    public LevelInfo[] levels;

    public bool isActive;

    public GameObject levelPrefab;
    public GameObject bonusPrefab;
    public RectTransform levelContainer;
    public RectTransform bonusContainer;
    public int selected = 0;
    public int bonusCategory = 1;
    public bool dragging;
    public ScrollRect levelScroll;
    MenuBackground mb;
    MenuOperations mo;

    public Button prev;
    public Button next;

    public Transform buttonsRoot;
    public GameObject buttonPrefab;
    public int buttonCount = 3;
    public int buttonOffset = 119;
    public Transform buttonAdd;

    public LevelSelectState state;

    private BonusButtonMenu[] buttons;
    public int buttonHovered = 0;
    /// <summary>
    /// Keyed by product id. Slot ids are looked up here with the indexer, so a slot may only ever
    /// hold an id that has a row.
    /// </summary>
    private Dictionary<int, LevelSelectBonus> bonuses;

    /// <summary>
    /// Anchored x that the card strip eases toward: minus the selected index times the card width.
    /// </summary>
    private float containerTargetPosition;

    private bool initalized = false;

    // Use this for initialization
    void Start() {
        show();
        // show runs first so that init has created the slots before the first one is marked
        // hovered.
        buttons[0].hovered = true;
    }

    private void OnDestroy() {
        
    }

    // Update is called once per frame
    void Update() {
        if (isActive) {
            // The position is rounded before comparing because each step writes whole pixels.
            // Easing is skipped during a drag so it does not fight the ScrollRect.
            if (Mathf.Round(levelContainer.anchoredPosition.x) != containerTargetPosition && !dragging) {
                // Each frame covers about deltaTime*5 of the remaining distance, e.g. at 60 fps
                // roughly 8% of the gap, but at least a pixel, so the rounding cannot hold it short.
                levelContainer.anchoredPosition = new Vector3(Mathf.RoundToInt(Mathf.MoveTowards(levelContainer.anchoredPosition.x, containerTargetPosition, Mathf.Max(1, Mathf.Abs(containerTargetPosition - levelContainer.anchoredPosition.x) * Time.deltaTime * 5))), 0, 0);
                mb.setColor1(levels[selected].background1);
                mb.setColor2(levels[selected].background2);
            }

            if (dragging) {
                // The normalized scroll position times the last level index gives a fractional level
                // index; the colours blend between the two nearest levels by its fraction.
                float selF = levelScroll.horizontalNormalizedPosition * (levels.Length - 1);
                // Example: with 5 levels and a normalized position of 0.6, selF is 2.4, so selL is
                // 2, selH is 3, and the colours sit 40% of the way from level 2 to level 3.
                int selL = Mathf.Clamp((int)selF, 0, levels.Length - 1);
                int selH = Mathf.Clamp(Mathf.CeilToInt(selF), 0, levels.Length - 1);
                mb.setColor1(Color.Lerp(levels[selL].background1, levels[selH].background1, selF % 1));
                mb.setColor2(Color.Lerp(levels[selL].background2, levels[selH].background2, selF % 1));
            }
        }
    }
    
    private void init() {
        if (!initalized) {
            mb   = FindObjectOfType<MenuBackground>();
            mo   = FindObjectOfType<MenuOperations>();

            // Each card sits one prefab width right of the previous, the same step showLevel uses
            // for the target. Every card's button calls select, whichever card is clicked.
            for (int i = 0; i < levels.Length; i++) {
                GameObject levelContainer = Instantiate(levelPrefab);
                levelContainer.GetComponentInChildren<Text>().text = levels[i].name;
                levelContainer.GetComponentInChildren<Image>().sprite = levels[i].image;
                Button btn = levelContainer.GetComponentInChildren<Image>().GetComponent<Button>();
                btn.onClick.AddListener(() => {
                    select();
                });
                levelContainer.transform.SetParent(this.levelContainer);
                levelContainer.transform.localPosition = new Vector3(i * levelPrefab.transform.GetComponent<RectTransform>().sizeDelta.x, 0, 0);
                levelContainer.transform.localScale = Vector3.one;
            }

            //spawnovanie bonusu
            initalized = true;

            Store.StoreManager sm = Store.StoreManager.Instance;

            // Only Product children with productType "BonusProduct" get rows. Skipped items do not
            // advance bonusCounter, so rows stack without gaps, each prefab height plus 20 below
            // the last.
            var bonusList = sm.getCatergory(bonusCategory).childrens;

            int bonusCounter = 0;

            bonuses = new Dictionary<int, LevelSelectBonus>();

            foreach(var bonusItem in bonusList) {
                if (bonusItem is Store.Product) {
                    if (((Store.Product) bonusItem).productType.Equals("BonusProduct")) {
                        GameObject bonus = Instantiate(bonusPrefab);
                        LevelSelectBonus lsb = bonus.GetComponent<LevelSelectBonus>();
                        lsb.levelName.text = bonusItem.name;
                        bonus.transform.Find("Image").GetComponent<Image>().sprite = ((Store.Product) bonusItem).icon;
                        bonus.transform.SetParent(this.bonusContainer);
                        bonus.transform.localPosition = new Vector3(0, -bonusCounter * (20 + bonusPrefab.transform.GetComponent<RectTransform>().sizeDelta.y), 0);
                        bonus.transform.localScale = Vector3.one;
                        lsb.id = bonusItem.id;
                        // Dictionary.Add throws if two products share an id.
                        bonuses.Add(bonusItem.id, lsb);
                        Button btn = bonus.GetComponent<Button>();
                        // lsb is declared inside the loop, so each listener captures its own row.
                        btn.onClick.AddListener(() => {
                            bonusClick(lsb);
                        });
                        bonusCounter++;
                    }
                }
            }

            // Slots stack downward buttonOffset apart, and buttonAdd takes the next position. For
            // example, 3 slots at offset 119 sit at 0, -119 and -238, with buttonAdd at -357.
            buttons = new BonusButtonMenu[buttonCount];

            for (int i = 0; i < buttonCount; i++) {
                GameObject buttonMenu = Instantiate(buttonPrefab);
                buttonMenu.transform.SetParent(buttonsRoot);
                buttonMenu.transform.localPosition = new Vector3(0, -i * buttonOffset, 0);
                buttonMenu.transform.localScale = Vector3.one;
                BonusButtonMenu bbm = buttonMenu.GetComponent<BonusButtonMenu>();
                buttons[i] = bbm;
                Button button = buttonMenu.GetComponent<Button>();
                button.onClick.AddListener(() => {
                    activateButton(bbm);
                });
            }

            buttonAdd.localPosition = new Vector3(0, -buttonCount * buttonOffset, 0);
            restoreSelected();
            // Runs after the slots exist because hoverSelected reads buttons.
            hoverSelected();
        }
    }

    public void show() {
        init();
        mb.setColor1(levels[selected].background1);
        mb.setColor2(levels[selected].background2);
        isActive = true;
        showLevel(selected);
        
    }

    public void hide() {
        isActive = false;
        mb.resetBackground();
    }

    public void showNext() {
        showLevel(selected + 1);
    }

    public void showPrev() {
        showLevel(selected - 1);
    }

    /// <summary>
    /// The index is clamped, so showNext on the last level stays put. For example, with 4 levels
    /// and a 300-wide card, showLevel(7) selects 3 and targets -900; prev and next are disabled at
    /// the ends.
    /// </summary>
    public void showLevel(int id) {
        selected = Mathf.Clamp(id, 0, levels.Length - 1);
        containerTargetPosition = -selected * levelPrefab.transform.GetComponent<RectTransform>().sizeDelta.x;
        prev.interactable = selected > 0;
        next.interactable = selected < levels.Length - 1;
        mb.setColor1(levels[selected].background1);
        mb.setColor2(levels[selected].background2);
    }

    public void back() {
        // From the level view: jumps the bonus clip to its end, queues the show clip played
        // backward from its end, and hides, which resets the background.
        if (state == LevelSelectState.level) {
            Animation anim = GetComponent<Animation>();
            anim["menuLevelSelectBonus"].speed = 1;
            anim["menuLevelSelectBonus"].time = anim["menuLevelSelectBonus"].length;
            anim.Play("menuLevelSelectBonus");
            AnimationState tempState = anim.PlayQueued("menuLevelSelectShow");
            tempState.speed = -1;
            tempState.time = anim["menuLevelSelectShow"].length;
            hide();
        } else if (state == LevelSelectState.bonuses) {
            mo.playAnim(GetComponent<Animation>(), "menuLevelSelectBonus", 1);
            state = LevelSelectState.level;
        }
    }

    public void select() {
        if (state == LevelSelectState.level) {
            mo.playAnim(GetComponent<Animation>(), "menuLevelSelectBonus", -1);
            state = LevelSelectState.bonuses;
        }
    }

    /// <summary>
    /// Clears all row highlights and plus sizes, marks only the given slot as hovered, and enlarges
    /// the plus of that slot's bonus row to 1.5 if the slot holds one.
    /// </summary>
    public void activateButton(BonusButtonMenu button) {
        hoverSelected();
        for (int i = 0; i < buttons.Length; i++) {
            if (button == buttons[i]) {
                buttonHovered = i;
                buttons[i].hovered = true;
                if (buttons[i].id != -1) {
                    bonuses[buttons[i].id].plusSize = 1.5f;
                }
            } else {
                buttons[i].hovered = false;
            }
        }
    }

    /// <summary>
    /// Removes the bonus from any slot already holding it, so an id sits in at most one slot, and
    /// writes it into the hovered slot. Hover then moves to the next slot, wrapping, only if that
    /// slot is empty. For example, with 3 slots, hover on 2 and slot 0 empty, the bonus lands in 2
    /// and hover moves to 0; if slot 0 is filled, hover stays on 2 and the next click replaces it.
    /// </summary>
    public void bonusClick(LevelSelectBonus bonus) {
        for (int i = 0; i < buttons.Length; i++) {
            if (buttons[i].id == bonus.id) {
                buttons[i].empty();
            }
        }
        buttons[buttonHovered].id = bonus.id;
        buttonHovered = buttons[(buttonHovered + 1) % buttonCount].id == -1 ? (buttonHovered + 1) % buttonCount : buttonHovered;
        activateButton(buttons[buttonHovered]);
    }

    public void addBonus(LevelSelectBonus bonus) {
        
    }

    /// <summary>
    /// Resets every row, then highlights each row whose id is held by a slot.
    /// </summary>
    public void hoverSelected() {
        foreach(LevelSelectBonus b in bonuses.Values) {
            b.hovered = false;
            b.plusSize = 1;
        }
        for(int i = 0; i < buttons.Length; i++) {
            if (buttons[i].id != -1) {
                bonuses[buttons[i].id].hovered = true;
            }
        }
    }

    /// <summary>
    /// Slot ids in slot order, with -1 marking an empty slot.
    /// </summary>
    private int[] parseSelected() {
        int[] selectedT = new int[buttonCount];
        for (int i = 0; i < buttons.Length; i++) {
            selectedT[i] = buttons[i].id;
        }
        return selectedT;
    }
    
    private void restoreSelected() {
        
    }

    /// <summary>
    /// Hands LevelLoader the selected level's first background colour and its levelName.
    /// </summary>
    public void play() {
        LevelLoader.Instance.setColor(levels[selected].background1);
        LevelLoader.Instance.loadLevel(levels[selected].levelName);
    }
}
