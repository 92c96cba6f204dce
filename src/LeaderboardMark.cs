/*
 * A pooled label that tracks one other player's leaderboard entry at that player's height on the
 * tower. ShowLabel binds an entry, places a follow point at the entry's height and checks it at
 * once, and each MaxFloorIncreased event checks it again. Once the local player's floor passes the
 * entry, the label slides out, reports to InGameLeaderboard and deactivates for reuse.
 */
using Beldera.Gameserver.Model;
using PlayFab.ClientModels;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
[RequireComponent(typeof(GuiSceneObjectFollow))]
public class LeaderboardMark : MonoBehaviour {

    public TMP_Text nameLabel;

    public Image image;
    public PlayerLeaderboardEntry entry;
    public CanvasGroup alpha;
    public Transform followedPoint;
    public GuiSceneObjectFollow follower;
    InGameLeaderboard lb;
    bool initialised;
    
    public void Start()
    {
        Init();
    }
    void Init()
    {
        // Runs only once, whether reached from Start or from ShowLabel, which can come first.
        if(initialised)
        {
            return;
        }

        LevelOperations.Instance.subscribe<MaxFloorIncreased>(PosChanged);
        follower = GetComponent<GuiSceneObjectFollow>();
        lb = InGameLeaderboard.instance;
        rtr = (RectTransform)transform;
        initialised = true;
    }
    bool hitted;
    RectTransform rtr;

    void PosChanged(MaxFloorIncreased data)
    {
        // hitted blocks re-entry while the slide-out animation runs.
        if(hitted)
        {
            return;
        }
        int playerFloor = Level.Instance.Mc.floor + Level.Instance.terrain.fakeFloorCount;

        if(entry == null)
        {
            return;
        }
        // Negative only after passing. For example, stat 12 with player floor 13 gives -1, while
        // an equal floor gives 0 and keeps the label.
        float deltaFloors = entry.StatValue - playerFloor;
        if (deltaFloors < 0)
        {
            hitted = true;
            ValueAnimator.ValAnimator.GetDefault().addAnimation(transform, new ValueAnimator.Anchors(new Vector2(1, 0.5f), new Vector2(2, 0.5f)), 0.3f, () => 
                    {
                        // Anchors return to the centred span, so the next ShowLabel starts from
                        // the normal position.
                        rtr.anchorMin = new Vector2(0, 0.5f);
                        rtr.anchorMax = new Vector2(1, 0.5f);
                        lb.PlayerDefeated(entry);
                        hitted = false;
                        entry = null;
                        gameObject.SetActive(false);
                    }
                                                 );
        }
    }

    public void Update()
    {
        // Fades out as the label moves from fadeStart toward fadeEnd in anchored y.
        alpha.alpha = 1 - Mathf.InverseLerp(lb.fadeStart, lb.fadeEnd, rtr.anchoredPosition.y);
    }
    [AdvancedInspector.Inspect]
    public void test()
    {
        ShowLabel(entry);
    }
    public void ShowLabel(PlayerLeaderboardEntry entry)
    {
        Init();
        this.entry = entry;
        if(followedPoint == null)
        {
            // Created once per label and reused across entries, parented under the leaderboard's
            // root.
            followedPoint = new GameObject("leaderboard point").GetComponent<Transform>();
            followedPoint.SetParent(lb.followedPointRoot);
        }
        alpha.alpha = 0;
        follower.objectToFollow = followedPoint;
        followedPoint.localPosition = Vector3.up * entry.StatValue *  Level.Instance.blockHeight;
        image.sprite = null;
        hitted = false;
        entry.Profile.LoadProfileImage(image);
        // Catches an entry the player has already passed; the event argument is not read.
        PosChanged(null);
        gameObject.SetActive(true);
    }
    public void OnDestroy()
    {
        LevelOperations.Unsubscribe<MaxFloorIncreased>(PosChanged);
    }
}
