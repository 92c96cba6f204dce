/*
 * Drives a tower picker built on a snapping scroll view. The chosen tower's scene name is kept in
 * PlayerPrefs: OnEnable and ShowSelectedTowerImmediatelly read it back as an index, and
 * ConfirmSelection writes it. While the snap scroller animates, Animate moves the tower row with
 * the scroll position every frame and activates all towers. When the scroller stops, only the
 * displayed tower stays active and the bonus GUI returns. TowerChanged updates the name label, the
 * bonus buttons' follow targets and the displayed index.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using TMPro;
using Bonusator;
using AdvancedInspector;

[System.Serializable]
public class Tower
{
    public string name;
    public string sceneName;
    public GameObject root;
    public Transform[] bonusPoisitions;
    public bool selectable;
}

public class TowerSelect : MonoBehaviour
{
    public const string actualTowerKey = "selectedTower";

    public UIBonusButton[] bonuses;
    public Tower[] towers;

    public ScrollRectSnapHelper snapScroller;
    ScrollRect scroll;

    public Vector3 scrollMultiplier;
    public Transform scrolledObject;

    public GameObject bonusesGui;


    public TMP_Text towerName;

    /// <summary>
    /// Index of the saved tower; displayedTower is the index currently shown.
    /// </summary>
    int entryTower = 0;

    int displayedTower = 0;

    /// <summary>
    /// Set by TowerChanged and cleared whenever no animation runs, so the bonus GUI shows during a
    /// scroll only after a change in it.
    /// </summary>
    bool changed = false;

    /// <summary>
    /// True while side towers are switched on for the current animation, so enabling and disabling
    /// each happen once per animation.
    /// </summary>
    bool moveStart = false;


    public void OnEnable()
    {
        scroll = snapScroller.ScrollRect;

        entryTower = GetTowerIdByName( SelectedTowerScene() );
        displayedTower = entryTower;
    }


    /// <summary>
    /// Steps Animate every frame until the scroller stops; the last pass runs the stopped branch,
    /// restoring towers and the bonus GUI.
    /// </summary>
    IEnumerator EndAnimation()
    {
        while (true)
        {
            Animate();

            if (!snapScroller.Animated)
                break;

            yield return null;
        }
    }


    /// <summary>
    /// Confirming a selectable tower saves it; one that is not selectable snaps back to the saved tower.
    /// </summary>
    public void ConfirmSelection()
    {     
        if(! towers[displayedTower].selectable )
            ShowSelectedTowerImmediatelly();       
        else
            PlayerPrefs.SetString(actualTowerKey, towers[displayedTower].sceneName);
    }


    [Inspect]
    public void ShowSelectedTowerImmediatelly()
    {
        entryTower = GetTowerIdByName(SelectedTowerScene());

        TowerChanged(entryTower);
        snapScroller.setScreenImmediately(entryTower);

        //vypnout ostatni
        for (int i = 0; i < towers.Length; i++)
        {
            towers[i].root.SetActive(i == entryTower);
        }

        // Same position formula as in Animate, but with the exact saved index.
        scrolledObject.localPosition = scrollMultiplier * entryTower;

        bonusesGui.SetActive(false);

        moveStart = false;

    }

    public static string SelectedTowerScene()
    {
        // Returns the stored scene name, or a fixed default when none is saved.
        return PlayerPrefs.GetString(actualTowerKey, "tety" );
    }

    
    public int GetTowerIdByName(string name)
    {
        for (int i = 0; i < towers.Length; i++)
        {
            if (towers[i].sceneName.Equals(name))
            {
               return i;
            }
        }

        // An unknown name falls back to the first tower.
        return 0;
    }

    public void Update()
    {
        Animate();


        
    }

    void Animate()
    {
        if (snapScroller.Animated)
        {
            // A scroller disabled mid-animation resets the view to the saved tower and stops the
            // animation.
            if (!snapScroller.isActiveAndEnabled)
            {
                ShowSelectedTowerImmediatelly();
                snapScroller.Cancel();
                return;
            }


            bonusesGui.SetActive(changed);

            // The normalized scroll position times the last tower index gives a fractional index,
            // e.g. 0.5 with 5 towers becomes 2.
            scrolledObject.localPosition = scrollMultiplier * (scroll.normalizedPosition.x * (towers.Length - 1));

            if (!moveStart)
            {
                moveStart = true;
                SideTowersEnable(true);
            }
        }
        else
        {
            changed = false;

            if (moveStart)
            {
                moveStart = false;
                SideTowersEnable(false);
                bonusesGui.SetActive(true);
            }
        }




    }

    void SideTowersEnable(bool enable)
    {
        //vypnout ostatni
        for (int i = 0; i < towers.Length; i++)
        {
            // Enabling shows every tower; disabling leaves only the displayed one active.
            towers[i].root.SetActive(enable || i == displayedTower);
        }
    }

    public void TowerChanged(int index)
    {
        changed = true;

        Debug.Log("Tower changed to " + index);

        // The changed flag is already set even when the index is out of range.
        if ((index < 0) || (index >= towers.Length))
        {           
            return;
        }


        if (towerName != null)
        {
            towerName.text = towers[index].name;
        }
        else {

            Debug.LogWarning("set tower name object");
            Debug.Break();
        }

        // Bonus slots are matched by index, so each tower's position array must be at least as
        // long as bonuses; a null slot keeps the button's previous target.
        for (int i = 0; i < bonuses.Length; i++)
        {
            if (towers[index].bonusPoisitions[i] != null)
                bonuses[i].ObjectToFollow = towers[index].bonusPoisitions[i].gameObject;
        }

        displayedTower = index;
    }
}
