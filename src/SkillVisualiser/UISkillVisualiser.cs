/*
 * Builds and drives a two-level radial skill tree of gestures and their tricks. LoadData turns the
 * gesture and trick databases into a SkillGesture hierarchy; build and spawnSkill then clone a
 * UIGesture for each node from a template, while Reconnect instead rewires UIGesture parts already
 * placed in the scene. Node clicks go through processGestureClick, which hides the old path, shows
 * the new one and then either reveals the children or fills the trick list; backButton walks the
 * home, gesture, trickList and closed states in reverse. The click, hover, buy and back handlers
 * share actualPart, actualTrick, hovered and state, so hoverTrick and buyActualTrick expect
 * processGestureClick to have set actualPart first. Changes to persisted data trigger repaintAll
 * through subscriptions made in Start and removed in OnDestroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using Beldera;
using Beldera.JSONBase;
using Beldera.Persist;
using PridaVia;
using Beldera.Money;
using AdvancedInspector;
using Beldera.InApp;
using Gesturator;
using Beldera.UI;
using UnityEngine.Events;
using Beldera.Gameserver;
using Popup;
using TMPro;
using ValueAnimator;

namespace SkillVisualiser
{
    /// <summary>
    /// Expects LoadData to have filled gestures before build, repaint, repaintAll or any highlight
    /// or navigation method runs.
    /// </summary>
    public class UISkillVisualiser : MonoBehaviour
    {
        /// <summary>
        /// Indexed by each trick's terrainIconIndex when a trick row is built.
        /// </summary>
        public IconList icons;
        /// <summary>
        /// Cleared and refilled by processGestureClick, and searched by trick name in column 0 by
        /// hoverTrick and AutoShowTrick.
        /// </summary>
        public UIListViewer tricksList;
        /// <summary>
        /// Animation names passed to valAnimation.Invoke to show or hide a node's transform.
        /// </summary>
        public string showAnimationName = "show";
        public string hideAnimationName = "hide";
        /// <summary>
        /// Duration of the slides of this transform that bring the selected node toward the centre.
        /// </summary>
        public float animationDuration = 0.3f;
        public ValAnimationSet valAnimation;
        /// <summary>
        /// Parent for the root nodes; when it is null, spawnSkill falls back to this transform.
        /// </summary>
        public Transform leafParent;
        /// <summary>
        /// Kept inactive by build, so only its clones are visible.
        /// </summary>
        public UIGesture template;
        /// <summary>
        /// Invoked when back is pressed in the home state.
        /// </summary>
        public UnityEvent backToMenuAction;

        /// <summary>
        /// Local position when gesture is clicked in viewport.
        /// </summary>
        public Vector3 localPositionInListView;
        public float localPositionScaleInListView = 0.3f;
        /// <summary>
        /// Row colours for owned tricks (userData &gt; 0) and for tricks not yet owned.
        /// </summary>
        public Color purchasedTrickColor;
        public Color trickColor;
        public Color purchasedTrickTextColor;
        public Color trickColorText;
        /// <summary>
        /// Shown in place of the price on rows of owned tricks.
        /// </summary>
        public string purchasedText = "Achieved";

        /// <summary>
        /// When level is locked, u can click on button to buy it. Next to lockImage is gameobject, where in price is displayed.
        /// </summary>
        public Transform buyArea;
        /// <summary>
        /// buyText and lockImage are always toggled opposite to each other by hoverTrick, depending
        /// on whether the open gesture is locked.
        /// </summary>
        public GameObject buyText;
        public GameObject lockImage;
        public TMP_Text actualPrice;
        public TMP_Text percent;
        /// <summary>
        /// Popup content for unlocking a gesture; lockedDialogueConfirm uses its first two
        /// ProductConnector children.
        /// </summary>
        public GameObject inAppList;
        public ProductConnector gestureConnector;
        /// <summary>
        /// The gesture number is appended to this to form the per-gesture product id.
        /// </summary>
        public string inAppPurchasePrefixName = "com.tetrun.gesutre";

        /// <summary>
        /// Set by SetTrickByChallenge; the trick row with this name gets its first SVG image
        /// enabled.
        /// </summary>
        public string trickNameInChallenge;
		[Inspect]
        public UIGesture[] parts;
        [System.NonSerialized]
        [Inspect]
        public SkillGesture[] gestures;

        /// <summary>
        /// Every gesture, roots and children, keyed by its gesture number.
        /// </summary>
        private Dictionary<int, SkillGesture> allSkils;
        private TricksLayoutState state;

        /// <summary>
        /// Node currently opened; showRoot resets it to null.
        /// </summary>
        private UIGesture actualPart;
        private int level;
        public float timeBetweenAutoNavigationClicks = 0.3f;
        public float hideFingerAfer = 1.2f;

        private Vector3 storedLocalPosition;
        public bool loadOnStart = false;
        /// <summary>
        /// Located once in Start and used by the trick row click actions.
        /// </summary>
        private TrickPreview trickPreview;
        /// <summary>
        /// Trick last chosen, either through a row click or through AutoShowTrick.
        /// </summary>
        private TrickInfo actualTrick;

        /// <summary>
        /// Persistence key whose changes trigger a repaint.
        /// </summary>
        public string databaseUid = "trickInfo";
        void Update()
        {
            // Escape is ignored while a popup is open, so closing the popup does not also navigate
            // back.
            if (Input.GetKeyDown(KeyCode.Escape) && !PopupWindow.isActive)
            {
                backButton();
            }
        }

        void OnEnable()
        {
            // Resetting to home on every enable makes back work again after it has closed the
            // view.
            state = TricksLayoutState.home;
        }
        /// <summary>
        /// Trick row currently shown in bold.
        /// </summary>
        UIListItem hovered;
        /// <summary>
        /// Recursively clones the template for a gesture and its children, links data and UI both
        /// ways, and returns null for a gesture without tricks, in which case none of its children
        /// are spawned either. For a root with three children where one has no tricks, childs gets
        /// length three with a null entry, which is why the callers check for null.
        /// </summary>
        UIGesture spawnSkill(SkillGesture skill, Transform leafParent)
        {
            if (skill.getTrickCount() == 0)
            {
                return null;
            }
            // The leafParent parameter hides the field of the same name; a null value places the
            // clone under this transform.
            GameObject skillRoot = GameObject.Instantiate(template.gameObject, leafParent == null ? this.transform : leafParent);
            UIGesture skillPart = skillRoot.GetComponent<UIGesture>();
            skillRoot.name = "skill " + skill.gesture.gesture;
            skillRoot.SetActive(true);

            // Gives the node its angle on the circle as set in LoadData; child clones sit under
            // the parent and so add their angle to the parent's.
            skillRoot.transform.localEulerAngles = new Vector3(0, 0, skill.rotation);
            skillPart.id = skill.gesture.id;
            // Clicking clears the highlight after navigating, so a highlight lasts until the node
            // is used.
            skillPart.rootButton.onClick.AddListener(() => {
                processGestureClick(skillPart);
                skillPart.Highlithed = false;
            });
            // revert rotate
            if (skillPart.@lock != null)
            {
                // A world rotation of identity cancels the angle inherited from skillRoot, so the
                // icon stays upright.
                skillPart.@lock.transform.rotation = Quaternion.identity;
            }
            if (skillPart.challengeIcon != null)
            {
                skillPart.challengeIcon.transform.rotation = Quaternion.identity;
            }
            skillPart.gestureLeaf = skill;
            // The back link lets path, highlight and navigation code reach the UI from the data.
            skill.UI = skillPart;
            if (skill.childrens != null)
            {
                UIGesture[] childs = new UIGesture[skill.childrens.Length];
                for (int i = 0; i < skill.childrens.Length; i++)
                {
                    skill.childrens[i].parent = skill;
                    // Children go under rootForChilds when the template provides one, otherwise
                    // directly under the node.
                    childs[i] = spawnSkill(skill.childrens[i], skillPart.rootForChilds == null ? skillRoot.transform : skillPart.rootForChilds);
                    if (childs[i] != null)
                        valAnimation.Invoke(hideAnimationName, childs[i].transform, 0);
                }
                skillPart.childs = childs;
            }
            return skillPart;
        }

        void Start()
        {
            if(loadOnStart)
                InitAsync();
            // Purchases of premium or of all gestures can also unlock content, so those keys
            // trigger a repaint too.
            PersistData.Instance.Subscribe(RepaintAllAfterDataChange, databaseUid);
            PersistData.Instance.Subscribe(RepaintAllAfterDataChange, "iap_premium");
			PersistData.Instance.Subscribe(RepaintAllAfterDataChange, "iap_gestureall");
            trickPreview = FindObjectOfType<TrickPreview>();
        }

        public void OnDestroy()
        {
            // These mirror the three subscriptions in Start and use the same keys.
            PersistData.Unsubscribe(databaseUid, RepaintAllAfterDataChange);
            PersistData.Unsubscribe("iap_premium", RepaintAllAfterDataChange);
			PersistData.Unsubscribe("iap_gestureall", RepaintAllAfterDataChange);
        }

        /// <summary>
        /// Repaint percent text of complete.
        /// </summary>
        public void repaint()
        {
            // Computes the completion percentage across the root gestures, shows it, and sends it
            // to the game server as "skill". For example, 12 owned of 40 tricks gives 0.3 * 100 =
            // 30, shown as "30%".
            int totalTricks = 0, purchasedTricks = 0;
            for (int i = 0; i < gestures.Length; i++)
            {
                purchasedTricks += gestures[i].getPurchasedTrickCount();
                totalTricks += gestures[i].getTrickCount();
            }
            int percentReal = Mathf.RoundToInt((float)purchasedTricks / totalTricks * 100);
            percent.SetTranslatedText(percentReal + "%");
            GameserverManager.LocalUser.UpdateUserData("skill", percentReal);
        }
        void RepaintAllAfterDataChange(Source source)
        {
            // Re-hovering the selected row first brings the buy area and finger in line with the
            // changed data.
            if (hovered != null&& state== TricksLayoutState.trickList)
            {
                hoverTrick(hovered.name);//save actual selected trick
            }
            repaintAll();
        }
        /// <summary>
        /// Walks only roots and their direct children. Each node's inPath is assigned its own value
        /// so that any work the UIGesture setter does on assignment is rerun without changing the
        /// path state.
        /// </summary>
        public void repaintAll()
        {
            for (int i = 0; i < gestures.Length; i++)
            {
                if (gestures[i].UI != null)
                {
                    gestures[i].UI.inPath = gestures[i].UI.inPath;
                    for (int j = 0; j < gestures[i].childrens.Length; j++)
                    {
                        if (gestures[i].childrens[j].UI != null)
                        {
                            gestures[i].childrens[j].UI.inPath = gestures[i].childrens[j].UI.inPath;
                        }
                    }
                }

            }
        }
        /// <summary>
        /// Inits loading data if they have been not loaded.
        /// </summary>
        public void InitAsync()
        {
            // With no parts in the scene the whole tree is loaded and built; otherwise the
            // existing parts are reconnected.
            if (parts == null || parts.Length == 0)
            {
                Invoker.InvokeDelayed(() =>
                {
                    // The coroutine runs on Invoker's instance rather than on this component.
                    Invoker.Instance.StartCoroutine(AsyncLoad());
                }, 0.5f); // delay -> for android, need to wait
            }
            else
            {
                Reconnect();
            }
        }
        /// <summary>
        /// Yields a frame between loading, building and repainting to spread the work. The order is
        /// needed: build reads gestures from LoadData, and UpdateHighlight needs the UI links that
        /// build creates.
        /// </summary>
        IEnumerator AsyncLoad()
        {
            CLogger.Log("#skillvisualiser#Start loading");
            LoadData();
            yield return null;
            CLogger.Log("#skillvisualiser#Data loaded");
            build();
            yield return null;
            CLogger.Log("#skillvisualiser#Rendered");
            repaint();
            CLogger.Log("#skillvisualiser#Repainted");
            UpdateHighlight();
        }
        void AddActionToButton(UIGesture gesture)
        {
            // Same handler that spawnSkill attaches to freshly cloned nodes.
            gesture.rootButton.onClick.AddListener(() =>
            {
                processGestureClick(gesture);
                gesture.Highlithed = false;
            });

        }
        /// <summary>
        /// Reconnet level to the scene.
        /// </summary>
        private void Reconnect()
        {
            // Pairs parts[i] with gestures[i] and childs[j] with childrens[j] by index, so the
            // scene parts must be in the same order as the gestures that LoadData produces.
            LoadData();
            for (int i = 0; i < parts.Length; i++)
            {
                if (parts[i] != null && gestures[i] != null)
                {
                    parts[i].gestureLeaf = gestures[i];
                    AddActionToButton(parts[i]);
                    for (int j = 0; j < parts[i].childs.Length; j++)
                    {
                        if (gestures[i].childrens[j] != null && parts[i].childs[j] != null)
                        {
                            parts[i].childs[j].gestureLeaf = gestures[i].childrens[j];
                            AddActionToButton(parts[i].childs[j]);
                        }
                    }
                }
            }
            repaint();
            UpdateHighlight();
            CheckMinLevel();
        }
        /// <summary>
        /// Finds the highest levelToUnlock among gestures that were not unlocked through an in-app
        /// purchase and have at least one owned trick. If this is above the player's level, it
        /// reports the event and raises TOTAL_SCORE. For example, an owned trick on a level 5
        /// gesture with the player at level 3 sends from=5, to=3 and sets TOTAL_SCORE to the score
        /// limit of level 5 plus 500.
        /// </summary>
        public void CheckMinLevel()
        {
            int unlockedGestureWithAnyTrick = 0;
            foreach (var g in allSkils)
            {
                if (g.Value.gesture.unlockedWithInApp())
                    continue;
                foreach (var t in g.Value.tricks)
                {
                    if (t.userData > 0)
                    {
                        unlockedGestureWithAnyTrick = Mathf.Max(unlockedGestureWithAnyTrick, g.Value.gesture.levelToUnlock);
                        // A single owned trick is enough to count its gesture.
                        break;
                    }
                }
            }
            if (unlockedGestureWithAnyTrick > Beldera.Tetrun.Info.GetLevel())
            {
                Debug.LogError("Level downgrade detected");
                API.CustomEvent("level_downgrade_detected", new Dictionary<string, object>
                {
                    {"from",unlockedGestureWithAnyTrick},
                    {"to",Beldera.Tetrun.Info.GetLevel()}
                }
                    );

                GameserverManager.LocalUser.UpdateStatistics(new Dictionary<string, int>()
                {
                    {"TOTAL_SCORE", Beldera.Tetrun.Info.GetLevelScoreLimit(unlockedGestureWithAnyTrick)+500 }
                });
                repaintAll();
            }
        }
        [Inspect]
        public void EditorLoadData()
        {
            LoadData();
        }
        /// <summary>
        /// Loads gesture data, and injects gesture to classes.
        /// </summary>
        public void LoadData()
        {
            Database<TrickInfo> data = JSONBaseManager.getDatabase<TrickInfo>();
            Database<Gesturator.Gesture> loadedGestures = JSONBaseManager.getDatabase<Gesturator.Gesture>();
            allSkils = new Dictionary<int, SkillGesture>();
            Dictionary<int, SkillGesture> parents = new Dictionary<int, SkillGesture>();
            foreach (var item in loadedGestures.data)
            {
                int[] digit = CaMath.intToDigits(item.Value.gesture);
                SkillGesture skill = new SkillGesture();
                skill.gesture = item.Value;
                allSkils.Add(item.Value.gesture, skill);
                if (digit.Length > 1)//children
                {
                    List<SkillGesture> children = new List<SkillGesture>(allSkils[digit[0]].childrens);
                    children.Add(skill);
                    allSkils[digit[0]].childrens = children.ToArray();
                    skill.parent = allSkils[digit[0]];
                    // The child angle comes from its second digit: 1 gives 45, 2 gives 0, 3 gives
                    // -45, relative to the parent's angle.
                    skill.rotation = 90 - (digit[1] * 45);
                }
                else // parent
                {
                    // Root angles step by 45 degrees: gesture 1 gives 90, 3 gives 0, 5 gives -90.
                    skill.rotation = 135 - (skill.gesture.gesture * 45);
                    parents.Add(item.Value.gesture, skill);
                }
            }
            foreach (var item in data.data)
            {
                if (allSkils.ContainsKey(item.Value.gesture))
                {
                    // Only tricks that are not variants of another (similarTo == -1) and not
                    // allowed by default are listed.
                    if (item.Value.similarTo == -1 && !item.Value.defaultAllowed)
                    {
                        allSkils[item.Value.gesture].tricks.Add(item.Value);
                    }
                }
                else
                {
                    // A trick whose gesture is unknown is logged and left out.
                    CLogger.LogWarningFormat("#Skill# Gesture {0} for trick {1} doesn't exist.", item.Value.gesture, item.Value.name);
                }
            }
            // Only the roots become gestures; children are reached through their childrens.
            gestures = new SkillGesture[parents.Count];
            parents.Values.CopyTo(gestures, 0);
        }

        [Inspect]
        /// <summary>
        /// Generates all gestures in editor mode.
        /// </summary>
        public void build()
        {
            if (parts != null && parts.Length > 0)
            {
                for (int i = 0; i < parts.Length; i++)
                {
                    if (parts[i] != null)
                    {
                        DestroyImmediate(parts[i].gameObject);
                    }
                }
            }
            template.gameObject.SetActive(false);
            // The entries follow the order of gestures, which Reconnect relies on later.
            parts = new UIGesture[gestures.Length];
            for (int i = 0; i < gestures.Length; i++)
            {
                parts[i] = spawnSkill(gestures[i], leafParent);
            }

        }
        /// <summary>
        /// Callback, after is buying dialogue canceled.
        /// </summary>
        void lockedDialogueCancel()
        {

        }
        /// <summary>
        /// Show confirmation window if gesture is locked.
        /// </summary>
        /// <param name="gestureData">Gesture ID int.</param>
        /// <param name="UI">Gesture UI object.</param>
        void lockedDialogueConfirm(int gestureData, UIGesture UI)
        {
            PopupWindow.instance.ShowPopup(inAppList, "Unlock gesture", false, content =>
            {
                ProductConnector[] connectors = content.GetComponentsInChildren<ProductConnector>();
                connectors[0].productId = inAppPurchasePrefixName + gestureData;
                TMP_Text text = connectors[0].GetComponentInChildren<TMP_Text>();
                text.SetTranslatedText("Unlock gesture {0}|" + gestureData);
                connectors[0].UpdateObject();

                text = connectors[1].GetComponentInChildren<TMP_Text>();
                text.SetTranslatedText("Unlock all gestures");

                for (int i = 0; i < connectors.Length; i++)
                {
                    // On any completed purchase the tree is repainted, the current trick
                    // re-hovered so its buy area updates, and the popup closed.
                    connectors[i].onPurchaseComplete.AddListener(delegate
                    {
                        repaintAll();
                        if (actualTrick != null)
                        {
                            hoverTrick(actualTrick.name);
                        }
                        PopupWindow.instance.Hide();
                    });
                }

            }, false);
        }
        /// <summary>
        /// From home, back leaves to the menu and then stays closed; closed ignores back. From
        /// trickList, back restores the header and gesture animations and then continues in the
        /// same call: it reopens the parent of the current node, or shows the root. For example, a
        /// child's trick list goes back to the parent with its children shown.
        /// </summary>
        public void backButton()
        {
            if (state == TricksLayoutState.closed)
            {
                return;
            }
            if (state == TricksLayoutState.home)
            {
                backToMenuAction.Invoke();
                state = TricksLayoutState.closed;
                return;
            }
            if (state == TricksLayoutState.trickList)
            {
                valAnimation.Invoke("headerShow");
                valAnimation.Invoke("listHide");
                valAnimation.Invoke("gestureCenter");
                state = TricksLayoutState.gesture;
                buyArea.gameObject.SetActive(false);
            }
            if (actualPart != null && actualPart.gestureLeaf.parent != null)
            {
                processGestureClick(actualPart.gestureLeaf.parent.UI);
            }
            else showRoot();
        }


        /// <summary>
        /// Show selected gesture and replace with old.
        /// </summary>
        public void processGestureClick(UIGesture part)
        {
            hidePath(actualPart);
            showPath(part, 0);
            state = TricksLayoutState.gesture;
            actualPart = part;
            level = part.gestureLeaf.GetLevelsToRoot();
            bool issimple = part.gestureLeaf.childrens.Length == 0;
            if (!issimple)
            {
                issimple = true;
                for (int i = 0; i < part.gestureLeaf.childrens.Length; i++)
                {
                    if (part.gestureLeaf.childrens[i].UI != null)
                    {
                        issimple = false;
                        break;
                    }
                }
            }
            if (issimple)//no more levels
            {
                tricksList.Empty();

                foreach (TrickInfo item in part.gestureLeaf.tricks)
                {
                    // Row values in order are name, price text or purchasedText, background
                    // colour, text colour, icon and click action. The price uses the translated
                    // format "^ {0}|price".
                    var connectedItem = tricksList.Add(new object[]{item.name,
                        item.userData<1?"^ {0}|"+ item.price : purchasedText, item.userData > 0 ? purchasedTrickColor : trickColor,item.userData > 0 ? purchasedTrickTextColor : trickColorText,
                        icons.icons[item.terrainIconIndex],(Action)(
                        () =>
                        {
                            actualTrick = TrickInfo.GetByName(item.name);
                            // Uses previewTerrain when setPreviewTerain is set, and the tutorial
                            // pattern otherwise.
                            var terrain =trickPreview.getTerrainFromString(item.setPreviewTerain? item.previewTerrain: item.tutorialTerrainPattern);
                            trickPreview.previewTrick(item.name, terrain);
                        })
                        });
                    if (item.name.Equals(trickNameInChallenge))
                    {
                        connectedItem.svgImages[0].gameObject.SetActive(true);
                    }
                }
                valAnimation.Invoke("headerHide");
                valAnimation.Invoke("listShow");
                valAnimation.Invoke("gestureSmall");
                storedLocalPosition = this.transform.localPosition;
                state = TricksLayoutState.trickList;
                // InverseTransformPoint gives the clicked node's position in this transform's
                // local space; moving to its negative, scaled, pulls the node toward the centre. A
                // node at (100,0) sends this transform to (-42,0) in list mode, against (-75,0)
                // when children are shown.
                valAnimation.animator.addAnimation(this.transform, new ValueAnimator.LocalPostion(-this.transform.InverseTransformPoint(part.rootButton.transform.position) * .42f), animationDuration, null, 0f, ValueAnimator.AnimatorCurve.SmoothestEaseInOut, ValueAnimator.TimeType.RealTime);
            }
            else
            {
                playAnimationOnChilds(part, showAnimationName);
                valAnimation.animator.addAnimation(this.transform, new ValueAnimator.LocalPostion(-this.transform.InverseTransformPoint(part.rootButton.transform.position) * .75f), animationDuration, null, 0f, ValueAnimator.AnimatorCurve.SmoothestEaseInOut, ValueAnimator.TimeType.RealTime);
            }
        }
        /// <summary>
        /// Bolds the row whose column 0 contains name and unbolds the previous one. If actualTrick
        /// is owned or differs from name, the buy area is hidden and the tutorial finger draws its
        /// gesture for hideFingerAfer seconds of real time; otherwise the price and buy area are
        /// shown. Needs actualPart set for the lock indicators.
        /// </summary>
        public void hoverTrick(string name)
        {
            UIListItem item = tricksList.GetItemContains(name, 0);
            if (hovered != null)
            {
                unhoverTrick();
            }
            if (item != null)
            {
                hovered = item;
                hovered.texts[0].fontStyle = FontStyles.Bold;

                if (actualTrick != null)
                {
                    CLogger.LogFormat("Trick to hover: {0} (actual: {1}), user data: {2}", name, actualTrick.name, actualTrick.userData);
                    if (actualTrick.userData != 0 || !actualTrick.name.Equals(name))
                    {
                        buyArea.gameObject.SetActive(false);
                        GuiTutorialFinger.Instance.showGesture(actualTrick.gesture, 0.3f, true);
                        Invoker.InvokeDelayed(() =>
                        {
                            GuiTutorialFinger.Instance.disable();
                        }, hideFingerAfer, TimeType.RealTime);
                    }
                    else
                    {
                        actualPrice.SetTranslatedText("^ "+actualTrick.price);
                        buyArea.gameObject.SetActive(true);
                    }
                }
                else
                {
                   CLogger.LogError("actual trick is null");
                }
            }
            buyText.SetActive(actualPart.gestureLeaf.locked == false);
            lockImage.SetActive(actualPart.gestureLeaf.locked == true);
        }
        public void unhoverTrick()
        {
            if (hovered != null)
            {
                hovered.texts[0].fontStyle = FontStyles.Normal;
                hovered = null;
            }

        }

        /// <summary>
        /// Plays the named animation on every spawned child and skips null ones.
        /// </summary>
        private void playAnimationOnChilds(UIGesture part, string animation)
        {
            for (int i = 0; i < part.childs.Length; i++)
            {
                if (part.childs[i] != null)
                    valAnimation.Invoke(animation, part.childs[i].transform);
            }
        }
        /// <summary>
        /// Shows the node and marks it, then recurses up to its root; at the root, all other roots
        /// are hidden. repaint runs at each level, so twice for a child node.
        /// </summary>
        private void showPath(UIGesture part, int color = 0)
        {
            valAnimation.Invoke(showAnimationName, part.transform);
            part.inPath = true;
            if (part.gestureLeaf.parent != null)
            {
                if (part.gestureLeaf.parent.UI != null)
                {
                    part.gestureLeaf.parent.UI.inPath = true;
                    showPath(part.gestureLeaf.parent.UI, color + 1);
                }
            }
            else
            {
                for (int i = 0; i < parts.Length; i++)
                {
                    if (parts[i] != part && parts[i] != null)
                        valAnimation.Invoke(hideAnimationName, parts[i].transform);
                }
            }
            repaint();
        }
        /// <summary>
        /// Zero or negative means nothing to highlight; it is kept so a highlight requested before
        /// loading is applied later by UpdateHighlight.
        /// </summary>
        public int gestureToHighlight;

        /// <summary>
        /// Highlights gesture including parent. 
        /// </summary>
        /// <param name="gestureInt">-gesture to highlight</param>
        public void HighlightGesture(int gestureInt)
        {
            gestureToHighlight = gestureInt;
            if (gestures != null)
                UpdateHighlight();
        }
        /// <summary>
        /// Highlight gesture as challenge.
        /// </summary>
        public void HighlightGestureForChallenge(int gestureInt)
        {
            gestureToHighlight = gestureInt;
            if (gestures != null)
                UpdateHighlight(true);
        }
        void UpdateHighlight()
        {
            UpdateHighlight(false);
        }
        [Inspect]
        void UpdateChallengeHighlight()
        {
            UpdateHighlight(true);
        }
        /// <summary>
        /// Matches a root whose number equals the target or its first digit, then a child equal to
        /// the target. For 23, root 2 and child 23 are marked. Challenge mode also clears
        /// InChallenge everywhere else; normal mode never clears Highlithed, which only a click
        /// clears.
        /// </summary>
        void UpdateHighlight(bool asChallenge = false)
        {
            if (gestureToHighlight > 0)
            {
                int[] gestureType = CaMath.intToDigits(gestureToHighlight);
                for (int i = 0; i < gestures.Length; i++)
                {
                    if (gestures[i].gesture.gesture == gestureToHighlight || gestures[i].gesture.gesture == gestureType[0])
                    {
                        if (gestures[i].UI != null)
                        {
                            if (asChallenge)
                                gestures[i].UI.InChallenge = true;
                            else
                                gestures[i].UI.Highlithed = true;
                        }
                        for (int j = 0; gestures[i].childrens != null && j < gestures[i].childrens.Length; j++)
                        {
                            if (gestures[i].childrens[j].gesture.gesture == gestureToHighlight && gestures[i].childrens[j] != null && gestures[i].childrens[j].UI != null)
                            {
                                if (asChallenge)
                                    gestures[i].childrens[j].UI.InChallenge = true;
                                else
                                    gestures[i].childrens[j].UI.Highlithed = true;
                            }
                        }
                    }
                    else
                    {
                        if (gestures[i].UI != null && asChallenge)
                            gestures[i].UI.InChallenge = false;
                        for (int j = 0; gestures[i].childrens != null && j < gestures[i].childrens.Length; j++)
                        {
                            if (gestures[i].childrens[j] != null && gestures[i].childrens[j].UI != null && asChallenge)
                                gestures[i].childrens[j].UI.InChallenge = false;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Place gesture and auto click. 
        /// </summary>
        public void AutoShowTrick(string trickName)
        {
            actualTrick = TrickInfo.GetByName(trickName);
            if (actualTrick == null)
                return;
            int[] gestureType = CaMath.intToDigits(actualTrick.gesture);
            Queue<Button> queue = new Queue<Button>();
            for (int i = 0; i < gestures.Length; i++)
            {
                if (gestures[i].gesture.gesture == actualTrick.gesture || gestures[i].gesture.gesture == gestureType[0])
                {
                    if (gestures[i].UI != null)
                    {
                        queue.Enqueue(gestures[i].UI.rootButton);
                        for (int j = 0; gestureType.Length > 1 && gestures[i].childrens != null && j < gestures[i].childrens.Length; j++)
                        {
                            if (gestures[i].childrens[j] != null && gestures[i].childrens[j].gesture.gesture == actualTrick.gesture && gestures[i].childrens[j].UI != null)
                            {
                                queue.Enqueue(gestures[i].childrens[j].UI.rootButton);
                                break;
                            }
                        }
                    }
                    // Only the first matching root is used.
                    break;
                }
            }
            if (queue.Count == 0)
                return;
            float delay = 0;
            while (queue.Count != 0)
            {
                var next = queue.Dequeue();
                Invoker.InvokeDelayed(() =>
                {
                    next.onClick.Invoke();
                }, delay);
                delay += timeBetweenAutoNavigationClicks;
            }
            Invoker.InvokeDelayed(() =>
            {
                UIListItem item = tricksList.GetItemContains(trickName, 0);
                if (item != null)
                    item.buttons[0].onClick.Invoke();
            }, delay);
        }
        /// <summary>
        /// Hides selected path.
        /// </summary>
        /// <param name="part">Selected part to hide.</param>
        public void hidePath(UIGesture part)
        {
            if (part != null)
            {
                part.inPath = false;
                SkillGesture[] childrens = part.gestureLeaf.childrens;
                for (int i = 0; i < childrens.Length; i++)
                {
                    if (childrens[i].UI != null)
                        valAnimation.Invoke(hideAnimationName, childrens[i].UI.transform);

                }
                if (part.gestureLeaf.parent != null)
                {
                    part.gestureLeaf.parent.UI.inPath = false;
                    hidePath(part.gestureLeaf.parent.UI);
                }
                else
                {
                    for (int i = 0; i < parts.Length; i++)
                    {
                        if (parts[i] != null)
                            valAnimation.Invoke(hideAnimationName, parts[i].transform);
                    }
                }
            }
        }

        /// <summary>
        /// User clicked back button (esc or btn back), and show root level.
        /// </summary>
        public void showRoot()
        {

            level = 0;
            valAnimation.animator.addAnimation(this.transform, new ValueAnimator.LocalPostion(Vector3.zero), animationDuration, null, 0f, ValueAnimator.AnimatorCurve.SmoothestEaseInOut, ValueAnimator.TimeType.RealTime);
            hidePath(actualPart);
            for (int i = 0; i < parts.Length; i++)
            {
                if (parts[i] != null)
                    valAnimation.Invoke(showAnimationName, parts[i].transform);
            }
            actualPart = null;
            state = TricksLayoutState.home;
        }
        /// <summary>
        /// A locked gesture gets a dialog with the required level and missing points (limit 1000,
        /// score 700 gives 300) and a way into the unlock popup. Otherwise the trick is bought if
        /// MoneyManager.buy succeeds; the row is then recoloured and re-hovered, which hides the
        /// buy area because userData is no longer 0.
        /// </summary>
        public void buyActualTrick()
        {
            if (actualTrick != null)
            {

                if (actualPart.gestureLeaf.locked == true)
                {
                    Confirmator.ConfirmationManager.instance.Confirm("Gesture is locked.", "You have to reach level {0}.\n Need {1} more points.|" + actualPart.gestureLeaf.gesture.levelToUnlock + "," + (Beldera.Tetrun.Info.GetLevelScoreLimit(actualPart.gestureLeaf.gesture.levelToUnlock) - GameserverManager.LocalUser.GetStatistic("TOTAL_SCORE")), "Ok, I'll play more", "Unlock immediately", () =>
                    {
                        lockedDialogueConfirm(actualPart.gestureLeaf.gesture.gesture, actualPart);
                    }, () =>
                    {
                        lockedDialogueCancel();
                    });
                    return;
                }
                Confirmator.ConfirmationManager.instance.Confirm(actualTrick.name, "Are you sure to buy {0}?|" + actualTrick.name, "Cancel", "Buy", () =>
                 {
                     if (MoneyManager.buy(actualTrick.price))
                     {
                         actualTrick.userData = 1;
                         Gesturator.GestureTrickMapper.UpdateConditionPurchase();
                         if (hovered != null)
                         {
                             hovered.colors[0].color = purchasedTrickColor;
                             hovered.colors[1].color = purchasedTrickTextColor;
                             hovered.texts[1].SetTranslatedText(actualTrick.userData < 1 ? "^ {0}|" + actualTrick.price : purchasedText);
                             hoverTrick(actualTrick.name);
                         }
                     }
                 }, () =>
                 {

                 });
            }
        }
        /// <summary>
        /// Loads data by level, and find first gesture then highlight it
        /// </summary>
        public void SetTrickByChallenge()
        {
            Beldera.Challenges.Challenge actualChallenge = Beldera.Challenges.ChallengeManager.GetActualChallenge();
            if (actualChallenge == null)
                return;
            trickNameInChallenge = actualChallenge.Type.GetTrickPreviewName();
            var trick = TrickInfo.GetByName(trickNameInChallenge);
            HighlightGestureForChallenge(trick != null ? trick.gesture : 0);
        }

        /// <summary>
        /// Navigation states, stepped back through by backButton.
        /// </summary>
        public enum TricksLayoutState
        {
            home,
            gesture,
            trickList,
            closed
        }
    }
}
