/*
 * Checks for a hint after a game ends, or once at menu start in the first ten seconds since
 * launch, on a background coroutine. It shows at most one message. A gesture whose unlock level
 * was crossed by this run comes first. Otherwise it shows an unowned trick the player can now
 * afford. Unity calls, such as logging, messages and end-game variants, happen after
 * Ninja.JumpToUnity moves execution to the Unity thread.
 */
using System.Collections.Generic;
using PridaVia;
using CielaSpike;
using Levels;
using Beldera;
using Beldera.InApp;
using Beldera.JSONBase;
using Beldera.Money;
using Beldera.Terrain;
using Beldera.Tetrun;
using UnityEngine;
using UnityEngine.Assertions;

namespace Gesturator
{
  public class ResolveNewUnlockedGestures: MonoBehaviour
  {
    public bool menuMode;
    
    public void Awake()
    {
      if (!menuMode)
      {
        LevelOperations.Instance.subscribe<EndGame>(ResolveNewGestures);
      }
    }

    public void Start()
    {
      // Gives menu hints only shortly after launch, not on later menu visits.
      if (menuMode && Time.realtimeSinceStartup < 10)
      {
        ResolveNewGestures();
      }
    }

    private void ResolveNewGestures()
    {
      Task task;
      // The total is read here, on the main thread, before EndGameController.End adds this run to it.
      this.StartCoroutineAsync(ResolveNewGesturesAsync(Info.GetTotalScore()), out task);
    }

    private System.Collections.IEnumerator ResolveNewGesturesAsync(int totalScore)
    {

      // In menu mode both levels stay 0, and the check below also requires !menuMode, so only
      // in-game runs report gesture unlocks.
      int levelBefore = 0;
      int levelAfter = 0;
      if (!menuMode)
      {
        levelBefore = Info.CalculateLevel(totalScore);
        levelAfter = Info.CalculateLevel(totalScore + LevelStats.Instance.GetTotal());
      }
      Dictionary<int, Gesture> gestureMapper = new Dictionary<int, Gesture>();
      var gestureList = JSONBaseManager.getDatabase<Gesture>();
      foreach (var gesture in gestureList.data)
      {
        gestureMapper.Add(gesture.Value.gesture, gesture.Value);
        // Unlocked by this run if levelBefore < levelToUnlock <= levelAfter; with level 4 before
        // and 5 after, a gesture needing level 5 qualifies. Owning unlock-all or premium
        // suppresses the hint.
        if (!IAPStoreManager.Instance.IsPurchased(Info.UNLOCK_ALL_GESTURES_ID) && !IAPStoreManager.Instance.IsPurchased(Info.UNLOCK_PREMIUM) && !menuMode &&
            gesture.Value.levelToUnlock <= levelAfter && gesture.Value.levelToUnlock > levelBefore)
        {
          yield return Ninja.JumpToUnity;
          CLogger.LogFormat("#guide# Add variant unlocked gesture for {0}.", gesture.Value.gesture);
          LevelLoader.Instance.AddMessage("menu", "GESTURE_UNLOCKED", gesture.Value.gesture,
            "hint", 5);
          if (menuMode)
          {
            LevelLoader.Instance.ProccessAllMesagges();
          }
          else
          {
            EndGameController.instance.SetVariant("GESTURE_UNLOCKED");
          }

          yield break;
        }
      }

      yield return Ninja.JumpBack;
      

      Database<TrickInfo> trickList = JSONBaseManager.getDatabase<TrickInfo>();
      // In game, money includes the trick money earned this run.
      var money = menuMode ? MoneyManager.GetMoneyAmount() : MoneyManager.GetMoneyAmount() + LevelStats.Instance.CountTrickMoney();
      yield return Ninja.JumpToUnity;
      foreach (var trick in trickList.data)
      {
        // A trick qualifies only if it is unowned, priced above zero and affordable, not an alias,
        // not default, and its gesture is known and unlocked.
        if (trick.Value.userData == 0 && trick.Value.price > 0 && trick.Value.price <= money &&
            trick.Value.similarTo == -1
            && !trick.Value.defaultAllowed && gestureMapper.ContainsKey(trick.Value.gesture) &&
            !gestureMapper[trick.Value.gesture].resolveLocked())
        {
          yield return Ninja.JumpToUnity;
          LevelLoader.Instance.AddMessage("menu", "TRICK_AVAILABLE", trick.Value.gesture, "hint", 3);
          if (menuMode)
          {
            LevelLoader.Instance.ProccessAllMesagges();
          }
          else
          {
            EndGameController.instance.SetVariant("TRICK_AVAILABLE");
          }

          yield break;
        }

      }
      
      yield break;
    }
  }
}
