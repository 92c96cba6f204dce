/*
 * Drives the whole game through its scenes and checks the bonus features. It covers points spawned
 * and picked up in a run, HUD buttons that spend stock, the end-of-run upgrade hint, menu
 * upgrades, the tower carousel and a level select built in code. StartTower and StartMenu start a
 * fresh game and bring it to the tutorial tower or to the carousel that Play opens. GoTo waits for
 * the loader's black overlay to clear both before and after a scene change. BonusNamed finds a
 * bonus by name, and PickUp places one of its points on the runner's own column so it is taken at
 * once. Every test advances time only through Engine and then asserts on live scene objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Beldera.Money;
using Beldera.Persist;
using Bonusator;
using Levels;
using Player;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>Area G: bonuses in a run, bonus upgrades in the menu, the tower choice.</summary>
public class AreaGTests : GameTest
{
    /// <summary>A run on the tower as the player's start joins it; on a flat tower no pieces fall.</summary>
    Level StartTower(bool tutorialDone = true, bool flat = true)
    {
        StartGame();
        // Without this key the spawner never places a point; the spawner test runs 9 s without it
        // and finds none.
        if (tutorialDone) PersistData.Instance.Set(TutorialManager.tutorialDoneKey, 1);
        // Waits until the tutorial scene is active and a spawner exists, so the run is live before
        // any test looks for points.
        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == Scenes.Tutorial && BonusSpawner.Exists));
        Engine.Step(2);
        // Turning generation off means only pieces a test drops with generatePart reach the tower;
        // HudButtons passes flat: false to get falling pieces.
        Level.Instance.terrain.generate = !flat;
        return Level.Instance;
    }

    /// <summary>The menu as the player's start joins it, after the tutorial, with the carousel that Play opens.</summary>
    TowerSelect StartMenu()
    {
        StartGame();
        PersistData.Instance.Set(TutorialManager.tutorialDoneKey, 1);
        Assert.True(GoTo(Scenes.Menu));
        // The carousel must not exist before Play; FindObjectOfType afterwards returns the one
        // that the click created.
        Assert.Null(GameObject.Find("Menu/Towers"));
        Commands.Click("Menu/Play");
        return UnityEngine.Object.FindObjectOfType<TowerSelect>();
    }

    static bool GoTo(string scene)
    {
        // Lets the boot scene pass and any fade finish, so loadLevel is never issued on top of a
        // running transition.
        Engine.RunUntil(() => SceneManager.GetActiveScene().name != Scenes.Boot && !LevelLoader.Instance.black.IsActive());
        // When the scene is already active no reload is issued, and GoTo only waits.
        if (SceneManager.GetActiveScene().name != scene) LevelLoader.Instance.loadLevel(scene);
        // Returns false if RunUntil gives up before the target scene is active with the overlay
        // gone.
        return Engine.RunUntil(() => SceneManager.GetActiveScene().name == scene && !LevelLoader.Instance.black.IsActive());
    }

    /// <summary>
    /// LINQ First throws InvalidOperationException when no bonus has that name, so a misspelled
    /// name fails the test here.
    /// </summary>
    static Bonus BonusNamed(string name) { return BonusManager.Instance.bonuses.First(b => b.name == name); }

    /// <summary>A point of the bonus put where the runner stands, as the spawner puts one; the runner picks it up.</summary>
    static void PickUp(string name)
    {
        var bonus = BonusNamed(name);
        var point = UnityEngine.Object.Instantiate(bonus.inGameSpawnObject);
        // The point runs whatever bonus it is given in info, so this must be set before Spawn.
        point.info = bonus;
        // Step is the runner's current column and 0.5 is the height, the same height the spawner's
        // own points have (see Job13).
        var at = new RoundVector(Level.Instance.Mc.stepCorrected, 0.5f);
        point.transform.position = at.GetVector();
        point.Spawn(at);
        Engine.Step(1);
        // A point placed on the runner must already be Used one frame later, so every caller can
        // rely on the effect having started.
        Assert.Equal(BonusState.Used, point.state);
    }

    [Fact]
    public void Job13_APointAppearsOnAFreeHighColumn_IsPickedUp_AndAButtonSpendsItsStock()
    {
        var level = StartTower();
        var mc = level.Mc;
        AbstractBonusPoint point = null;
        // Waits up to 12 s for the spawner's first point; the lambda keeps the point it found for
        // the checks below.
        Assert.True(Engine.RunUntil(() => (point = UnityEngine.Object.FindObjectOfType<AbstractBonusPoint>()) != null, 12));
        // The point sits half a circle from the runner, circleSteps / 2 columns on, with
        // normalizeStep wrapping the sum back onto the circle.
        Assert.Equal(CollisionResolver.normalizeStep(mc.stepCorrected + level.circleSteps / 2), CollisionResolver.getStep(point.transform.position));
        Assert.Equal(0.5f, point.transform.position.y, 3);
        Assert.True(BonusSpawner.Instance.IsSpawned<BonusHandler>());

        Swipe.Run("3");
        // The swipe sequence "3" must carry the runner onto the point within 10 s; once taken, the
        // point is hidden and no longer counts as spawned.
        Assert.True(Engine.RunUntil(() => point.state == BonusState.Used, 10));
        Assert.False(point.gameObject.activeSelf);
        Assert.False(BonusSpawner.Instance.IsSpawned<BonusHandler>());
        Engine.Run(4f); // the picked bonus's own effect ends

        var freeze = BonusNamed("timeFreeze");
        // Stock starts at 10 and one press spends 5, leaving the 5 that the count label must start
        // with.
        Assert.Equal(10, freeze.getCount());
        Commands.Click("HUD/BonusButtons/TimeFreeze");
        // Freeze stops the terrain clock and disables LifeControl, so nothing can kill the runner
        // while it lasts.
        Assert.Equal(0f, TimeScaler.Instance.terrainTimeScale);
        Assert.False(mc.GetComponent<LifeControl>().enabled);
        Assert.Equal(5, freeze.getCount());
        Assert.StartsWith("5", GameObject.Find("HUD/BonusButtons/TimeFreeze/Count").GetComponent<Text>().text);
        // A little over 5 s later both are restored.
        Engine.Run(5.2f);
        Assert.Equal(1f, TimeScaler.Instance.terrainTimeScale);
        Assert.True(mc.GetComponent<LifeControl>().enabled);
        Assert.Empty(Errors);
    }

    [Fact]
    public void Job13_ABonusStartedOverAnotherEndsIt_AndADieThatCannotKillEndsItsSlowMotion()
    {
        var level = StartTower();
        var life = level.Mc.GetComponent<LifeControl>();
        Assert.True(Engine.RunUntil(() => !LevelLoader.Instance.black.IsActive()));
        Commands.Click("HUD/BonusButtons/DestroyPiece");
        Engine.Run(0.5f);
        Commands.Click("HUD/BonusButtons/TimeFreeze");
        // DestroyPiece turns the gesturator off (see the HUD test); starting TimeFreeze ends that
        // mode and turns it back on.
        Assert.True(level.gesturator.gameObject.activeSelf);
        // The destroy bonus that was cut short still keeps its spent stock, leaving 1.
        Assert.Equal(1, BonusNamed("destroyPiece").getCount());
        Engine.Run(0.5f);
        // The 0.002 slow motion of destroy mode is gone after the switch.
        Assert.Equal(1f, Time.timeScale);

        // While time is frozen the runner cannot die.
        PickUp("die");
        Engine.Run(1f);
        // The die point does not kill while frozen, and its slow motion does not stay behind:
        // timeScale is still 1.
        Assert.False(life.dead);
        Assert.True(level.Mc.enabled);
        Assert.Equal(1f, Time.timeScale);

        // FallingPause over the freeze ends the freeze, so the terrain clock and LifeControl come
        // back at once.
        Commands.Click("HUD/BonusButtons/FallingPause");
        Assert.Equal(1f, TimeScaler.Instance.terrainTimeScale);
        Assert.True(life.enabled);
        Engine.Run(5.2f);
        // When the pause ends, generation is on again, even though StartTower had switched it off
        // for this flat tower.
        Assert.True(level.terrain.generate);
        Assert.Empty(Errors);
    }

    [Fact]
    public void PickedUpPointsRunTheirBonusFreeOfStock()
    {
        var level = StartTower();
        var player = level.Mc.gameObject;
        // Points run their bonus without spending stock; the final assertion checks that the
        // shield, flash and levelsAdd counts stay at 3, 5 and 1.
        PickUp("shield");
        Assert.True(player.GetComponent<ShieldField>().isShieldActive);
        PickUp("flash");
        Assert.True(player.GetComponent<FlashMode>().isActive);

        int floors = level.terrain.fakeFloorCount;
        PickUp("levelsAdd");
        // Each levelsAdd point adds exactly one fake floor.
        Assert.Equal(floors + 1, level.terrain.fakeFloorCount);
        PickUp("pauseCubes");
        Engine.Run(0.3f);
        Assert.Equal(0f, TimeScaler.Instance.terrainTimeScale, 2);
        // Taken again while paused, it still ends at the speed it found first.
        PickUp("pauseCubes");
        // Within 4 s the terrain clock is back at 1, despite the second pause being taken while
        // the clock read 0.
        Assert.True(Engine.RunUntil(() => TimeScaler.Instance.terrainTimeScale == 1f, 4));

        // While flash is on neither shield nor flash comes, die never comes first: random runs levels add or pause cubes.
        PickUp("random");
        Engine.Run(0.3f);
        // Random has just two candidates here, so either a second floor was added (floors + 2) or
        // the clock is nearly stopped.
        Assert.True(level.terrain.fakeFloorCount == floors + 2 || TimeScaler.Instance.terrainTimeScale < 0.1f);
        // With every other point waiting on the tower, random finds none and runs nothing.
        var spawner = BonusSpawner.Instance;
        // Forty random draws, with nulls and the random bonus itself dropped and duplicates
        // removed, collect the other point kinds so that each can be put on the tower.
        foreach (var other in Enumerable.Range(0, 40).Select(i => spawner.PickRandomBonus()).Where(p => p != null && !(p.info.handler is RandomBonus)).Distinct().ToList())
        {
            other.gameObject.SetActive(true);
            // Every collected point goes 10 columns ahead of the runner, away from the pickup
            // spot, so none of them is taken by accident.
            other.Spawn(new RoundVector(CollisionResolver.normalizeStep(level.Mc.stepCorrected + 10), 0.5f));
        }
        PickUp("random");

        PickUp("die");
        Engine.Run(0.3f);
        // With no freeze running, the die point kills.
        Assert.True(player.GetComponent<LifeControl>().dead);
        Assert.Equal(new[] { 3, 5, 1 }, new[] { "shield", "flash", "levelsAdd" }.Select(n => BonusNamed(n).getCount()));
    }

    [Fact]
    public void HudButtonsDestroyATappedPieceAndPauseTheFalling_SpendingStock()
    {
        var level = StartTower(flat: false);
        var destroy = BonusNamed("destroyPiece");
        // A falling piece in sight that the finger on its first block touches first.
        Func<PartHandler, Vector3> sight = h => Camera.main.WorldToScreenPoint(h.GetComponentInChildren<BoxCollider>().transform.position);
        RaycastHit hit;
        // The piece qualifies if it is on screen, more than 3 units above its destination, and a
        // ray on the falling-cube layer hits one of its own blocks first (the collider's
        // grandparent is the piece), so the tap cannot land on another piece.
        Func<PartHandler, bool> touched = h => new Rect(0, 0, Screen.width, Screen.height).Contains(sight(h)) && h.transform.position.y - h.destinationY > 3
            && Physics.Raycast(Camera.main.ScreenPointToRay(sight(h)), out hit, 1000f, level.settings.fallingCubeLayer) && hit.collider.transform.parent.parent == h.transform;
        PartHandler piece = null;
        // Takes the first piece that is still falling (not stay) and passes the check.
        Assert.True(Engine.RunUntil(() => (piece = level.terrain.handlers.FirstOrDefault(h => h != null && !h.stay && touched(h))) != null));
        Commands.Click("HUD/BonusButtons/DestroyPiece");
        Assert.False(level.gesturator.gameObject.activeSelf);
        Engine.Run(0.3f);
        // Within 0.3 s the game slows to 0.002 while a piece is chosen.
        Assert.Equal(0.002f, Time.timeScale, 3);

        Commands.Tap(sight(piece));
        // Unity's overloaded == reports a destroyed object as null, which proves the tap destroyed
        // the piece.
        Assert.True(piece == null);
        // The press spent one from stock, leaving 1, and the mode ends with the gesturator back
        // on.
        Assert.Equal(1, destroy.getCount());
        Assert.True(level.gesturator.gameObject.activeSelf);
        Engine.Run(0.5f);
        Assert.Equal(1f, Time.timeScale);

        Commands.Click("HUD/BonusButtons/FallingPause");
        // The falling pause stops generation at once and leaves a stock of 5; about 5 s later
        // generation restarts.
        Assert.False(level.terrain.generate);
        Assert.Equal(5, BonusNamed("fallingPause").getCount());
        Engine.Run(5.2f);
        Assert.True(level.terrain.generate);
    }

    [Fact]
    public void SpawnerWaitsForTheTutorial_ThenTakesTheHighestFreeColumn_AwayFromOthers_OrNone()
    {
        StartTower(tutorialDone: false);
        Engine.Run(9f);
        Assert.Null(UnityEngine.Object.FindObjectOfType<AbstractBonusPoint>());

        // A second StartTower starts the game over, this time with the tutorial marked done.
        var level = StartTower();
        var spawner = BonusSpawner.Instance;
        int runner = level.Mc.stepCorrected, dir = (int)level.Mc.direction;
        // ahead(n) is the column n steps along the runner's direction, wrapped onto the circle.
        Func<int, int> ahead = n => CollisionResolver.normalizeStep(runner + n * dir);
        // On an empty tower the spot is 15 columns ahead; once a point is placed, the next spot
        // moves to 21, away from it.
        Assert.Equal(ahead(15), spawner.getSpawnPosition().step);
        Assert.True(Engine.RunUntil(() => spawner.IsSpawned<BonusHandler>(), 10));
        var point = UnityEngine.Object.FindObjectOfType<AbstractBonusPoint>();
        Assert.Equal(ahead(21), spawner.getSpawnPosition().step);

        Func<int, PartHandler> drop = column =>
        {
            // Drops part 2 at height index 0 on the given column and waits until it has landed and
            // stays.
            var piece = level.terrain.generatePart(Parts.Instance.getPart(2), 0, column);
            Assert.True(Engine.RunUntil(() => piece.stay, 5));
            return piece;
        };
        drop(ahead(8));
        var spot = spawner.getSpawnPosition();
        Assert.Equal(ahead(8), spot.step);
        // A piece 8 columns ahead makes that column the highest free one, with its spot at height
        // 2.5.
        Assert.Equal(2.5f, spot.height);
        drop(ahead(-3));
        drop(ahead(-3));
        // After two pieces stack at 3 columns behind, the spot has a negative height, which the
        // test reads as no spot.
        Assert.True(spawner.getSpawnPosition().height < 0);

        // Its time up, the point leaves its column unpicked.
        Assert.True(Engine.RunUntil(() => point.state == BonusState.Destroyed, 16));
        Assert.False(spawner.IsSpawned<BonusHandler>());
    }

    [Fact]
    public void AtTheEndARunWithCoinsForAnUpgradeHintsTheMenu()
    {
        StartTower();
        // 99 coins must give no hint and 100 must give one (see the comment below).
        foreach (int coins in new[] { 99, 100 })
        {
            // The cheapest upgrade costs 100.
            GoTo(Scenes.Tutorial);
            MoneyManager.SetForceMoney(coins);
            // Killing the runner ends the run, and 1.2 s is enough for the end screen to build its
            // variants.
            Level.Instance.Mc.GetComponent<LifeControl>().die();
            Engine.Run(1.2f);
            Assert.Equal(coins == 100, EndGameController.instance.variants.Single(v => v.name == "BONUS_UPDATE").Active);
            var received = new List<string>();
            GoTo(Scenes.Menu);
            // A receiver added after the menu is loaded gets the pending message straight away, so
            // the list can be checked right after.
            LevelLoader.Instance.AddReceiver(m => received.Add(m.action));
            Assert.Equal(coins == 100, received.Contains("BONUS_UPDATE"));
        }
    }

    [Fact]
    public void Job14_AnUpgradeCostsCoinsAndRaisesTheLevel_RefusedWhenShort_Kept()
    {
        StartMenu();
        const string path = "Menu/Towers/Bonuses/Upgrade shield";
        var shield = GameObject.Find(path).GetComponent<UIBonusButton>();
        MoneyManager.SetForceMoney(120);
        Commands.Click(path);
        // The first click only opens the button: no coins are taken, and the price shown is 100.
        Assert.True(shield.Maximalized);
        Assert.Equal(120, MoneyManager.GetMoneyAmount());
        Assert.Equal("^ 100", shield.price.text);

        Commands.Click(path);
        // The second click pays 100 (120 to 20) and raises the limit and stock to 5; progress
        // reads 0.5, and the next price is 300.
        Assert.Equal(20, MoneyManager.GetMoneyAmount());
        Assert.Equal(5, shield.bonus.GetLimit());
        Assert.Equal(5, shield.bonus.Product.storedCount);
        Assert.Equal(0.5f, shield.bonus.GetProgress());
        Assert.Equal("^ 300", shield.price.text);
        Assert.Equal("5 now, +3 with the upgrade", shield.longText.text);

        // With 20 coins left the next click is refused, and both money and limit stay the same.
        Commands.Click(path);
        Assert.Equal(20, MoneyManager.GetMoneyAmount());
        Assert.Equal(5, shield.bonus.GetLimit());

        // The raised limit is still 5 after a restart.
        Restart();
        StartMenu();
        Assert.Equal(5, GameObject.Find(path).GetComponent<UIBonusButton>().bonus.GetLimit());
    }

    [Fact]
    public void Job19_TheCarouselPages_TheChoiceIsKept_PlayLoadsThatTower()
    {
        var select = StartMenu();
        Assert.Equal("Tety", select.towerName.text);
        // Only the first tower's root is active at the start.
        Assert.Equal(new[] { true, false, false }, select.towers.Select(t => t.root.activeSelf));

        Commands.Click("Menu/Towers/Next");
        // Next pages to the second tower; the extra frame after the snap animation ends lets the
        // roots switch over.
        Assert.True(Engine.RunUntil(() => select.towerName.text == "Night" && !select.snapScroller.Animated));
        Engine.Step(1);
        Assert.Equal(new[] { false, true, false }, select.towers.Select(t => t.root.activeSelf));
        // With precision 0 the scroll position must match scrollMultiplier.x to the nearest whole
        // number.
        Assert.Equal(select.scrollMultiplier.x, select.scrolledObject.localPosition.x, 0);
        // The first bonus button now follows the first bonus position of the second tower.
        Assert.Equal(select.towers[1].bonusPoisitions[0], select.bonuses[0].GetComponent<GuiSceneObjectFollow>().objectToFollow);
        Commands.Click("Menu/Towers/Go");
        // Go stores the chosen scene under actualTowerKey before the load begins.
        Assert.Equal(Scenes.NightTower, PlayerPrefs.GetString(TowerSelect.actualTowerKey));
        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == Scenes.NightTower && !LevelLoader.Instance.black.IsActive()));

        // Back in the menu a click does not pass the loader's overlay while the menu fades in; then the kept tower
        // shows, and a tower not yet open snaps back to it.
        LevelLoader.Instance.loadLevel(Scenes.Menu);
        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == Scenes.Menu));
        // The click is rejected with InvalidOperationException while the overlay still covers the
        // menu.
        Assert.Throws<InvalidOperationException>(() => Commands.Click("Menu/Play"));
        Assert.True(GoTo(Scenes.Menu));
        Commands.Click("Menu/Play");
        select = UnityEngine.Object.FindObjectOfType<TowerSelect>();
        Assert.Equal("Night", select.towerName.text);
        Commands.Click("Menu/Towers/Next");
        // The third page is "Coming soon"; Go on it snaps back to the kept Night tower and loads
        // it.
        Assert.True(Engine.RunUntil(() => select.towerName.text == "Coming soon"));
        Commands.Click("Menu/Towers/Go");
        Assert.Equal("Night", select.towerName.text);
        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == Scenes.NightTower));
    }

    [Fact]
    public void LevelSelect_ASwipePages_BonusesFillTheSlots_PlayLoadsTheLevel()
    {
        StartMenu();
        var root = new GameObject("LevelMenu").transform;
        Scenes.Make("Background", root, typeof(MenuBackground)).GetComponent<MenuBackground>().backMat = new Material(Shader.Find("Menu"));
        Scenes.Make("MenuOperations", root, typeof(MenuOperations));
        // The object starts inactive so that LevelSelect sees every reference below only once
        // SetActive(true) wakes it.
        var go = Scenes.MakeInactive("LevelSelect", root);
        var ls = go.AddComponent<LevelSelect>();
        ls.levels = new[] { new LevelInfo { name = "Tety", levelName = Scenes.Tutorial }, new LevelInfo { name = "Night", levelName = Scenes.NightTower } };
        ls.levelPrefab = Engine.CreatePrefab("ui/level", p =>
        {
            // Each level entry is 400 wide, which is why paging one level moves the container to
            // -400.
            p.AddComponent<RectTransform>().sizeDelta = new Vector2(400f, 300f);
            Scenes.Ui("Name", p.transform, typeof(Text));
            Scenes.Ui("Image", p.transform, typeof(Image), typeof(Button));
        });
        ls.bonusPrefab = Engine.CreatePrefab("ui/bonus", p =>
        {
            p.AddComponent<RectTransform>().sizeDelta = new Vector2(300f, 80f);
            var b = p.AddComponent<LevelSelectBonus>();
            p.AddComponent<Button>();
            b.hover = Scenes.Ui("Hover", p.transform, typeof(Image)).GetComponent<Image>();
            b.levelName = Scenes.Ui("Name", p.transform, typeof(Text)).GetComponent<Text>();
            b.plus = Scenes.Ui("Plus", p.transform);
            Scenes.Ui("Image", p.transform, typeof(Image));
        });
        ls.buttonPrefab = Engine.CreatePrefab("ui/slot", p =>
        {
            var b = p.AddComponent<BonusButtonMenu>();
            p.AddComponent<Button>();
            b.icon = Scenes.Ui("Icon", p.transform, typeof(Image)).GetComponent<Image>();
            b.hover = Scenes.Ui("Hover", p.transform);
        });
        ls.levelContainer = Scenes.Ui("Levels", go.transform);
        ls.bonusContainer = Scenes.Ui("Bonuses", go.transform);
        ls.buttonsRoot = Scenes.Ui("Slots", go.transform);
        ls.buttonAdd = Scenes.Ui("Add", go.transform);
        ls.prev = Scenes.Ui("Prev", go.transform, typeof(Button)).GetComponent<Button>();
        ls.next = Scenes.Ui("Next", go.transform, typeof(Button)).GetComponent<Button>();
        ls.levelScroll = Scenes.Ui("Scroll", go.transform, typeof(ScrollRect)).GetComponent<ScrollRect>();
        ls.levelScroll.content = ls.levelContainer;
        var strip = ls.levelScroll.gameObject.AddComponent<LevelSelectDraggingHandler>();
        go.SetActive(true);
        Engine.Step(2);
        // At the first level there is nothing before it, so Prev is disabled.
        Assert.False(ls.prev.interactable);

        // A drag from 80 % to 20 % of the screen width is a leftward swipe, which selects level 1,
        // the last one, so Next becomes disabled.
        strip.OnBeginDrag(new PointerEventData { position = new Vector2(Screen.width * 0.8f, 300f) });
        Engine.Step(6);
        strip.OnEndDrag(new PointerEventData { position = new Vector2(Screen.width * 0.2f, 300f) });
        Assert.Equal(1, ls.selected);
        Assert.False(ls.next.interactable);
        Assert.True(Engine.RunUntil(() => ls.levelContainer.anchoredPosition.x == -400f, 5));

        var bonuses = ls.bonusContainer.GetComponentsInChildren<LevelSelectBonus>();
        var slots = ls.buttonsRoot.GetComponentsInChildren<BonusButtonMenu>();
        // After clicks on bonus 1, then 0, then 1 again, the first slot reads -1 (empty), the next
        // two hold bonuses 0 and 1, and both tiles show as hovered.
        bonuses[1].GetComponent<Button>().onClick.Invoke();
        bonuses[0].GetComponent<Button>().onClick.Invoke();
        bonuses[1].GetComponent<Button>().onClick.Invoke();
        Assert.Equal(new[] { -1, bonuses[0].id, bonuses[1].id }, slots.Select(s => s.id));
        Assert.True(bonuses.All(b => b.hovered));

        // With level 1 selected, play loads its scene, NightTower.
        ls.play();
        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == Scenes.NightTower));
    }
}
