/*
 * Opens a trick preview from whatever menu is showing. Show stores the trick name and raises the
 * processing flag. Update then steps back through the menus, invoking each new back operation,
 * until the start view is current. At that point it schedules a delayed step that finds the trick
 * by name in the trick database, runs the trick-view operation and points the visualiser at the
 * trick's gesture. The parameterless Show takes the name from the current challenge, if there is
 * one.
 */
using System;
using Beldera.Challenges;
using Beldera.JSONBase;
using UnityEngine;

public class PreviewTrickFromAnywhere : MonoBehaviour
{
    public SkillVisualiser.UISkillVisualiser visualiser;
    public MenuOperations menuOperations;
    public string viewToStart = "home";
    public string ignoredView = "tricks";
    public MenuOperation operationToStart = MenuOperation.TricksShow;
    public float delayToStartVisualiser = 0.3f;

    public bool proccessing = false;
    public string trickToView;
    MenuOperation? lastExitingAction;


    public void Update()
    {
        if (proccessing)
        {
            if (menuOperations.viewName.Equals(viewToStart))
            {
               
                // The delay lets the start view finish opening before the trick view is opened and the
                // visualiser is driven; an unknown trick name does nothing.
                Invoker.InvokeDelayed(new Invokable(()=>
                {
                    var trickEntries = JSONBaseManager.getDatabase<TrickInfo>().data;
                    TrickInfo trickEntry = null;

                    // Linear search over the database; the first entry whose name matches wins.
                    foreach (var kvp in trickEntries)
                    {
                        if (kvp.Value.name.Equals(trickToView))
                        {
                            trickEntry = kvp.Value;
                            break;
                        }
                    }

                    if(trickEntry == null)
                        return;

                    menuOperations.InvokeOperation(operationToStart);
                    visualiser.HighlightGestureForChallenge(trickEntry.gesture);
                    visualiser.trickNameInChallenge = trickToView;
                }),delayToStartVisualiser, TimeType.GameTime);

                // Cleared right after scheduling, so the delayed step is queued once per request.
                proccessing = false;
            }
            else
            {
                // A back operation is invoked only when it differs from the last one invoked, so
                // the same operation is not fired again on every frame while the view change is
                // still pending.
                if (menuOperations.backOperation != lastExitingAction)
                {    
                    lastExitingAction = menuOperations.backOperation;
                    menuOperations.InvokeOperation(lastExitingAction.Value);

                }
            }
        }
    }

    public UnityEngine.Events.UnityEvent onClick = new UnityEngine.Events.UnityEvent();

    public void Show()
    {
        var actualChallenge = ChallengeManager.GetActualChallenge();

        if(actualChallenge != null)
            Show(ChallengeManager.GetActualChallenge().Type.GetTrickPreviewName());
    }

    public void Show(string trickName)
    {
        if (string.IsNullOrEmpty(trickName))
            return;

        // Requests made while the trick view is already open are dropped.
        if (menuOperations.viewName.Equals(ignoredView))
            return;


        trickToView = trickName;
        // No back operation has run yet, so the first one always fires.
        lastExitingAction = null;
        proccessing = true;
        onClick.Invoke();
    }

  
}
