/*
 * Page manager for level 7. Init marks level 7 as current, counts one more level entry and
 * initializes the scene view. After loading, the scene-lock intro starts dialogue index 0, and
 * unlocking contents also unlocks the decoration icons.
 */
using UnityEngine;

namespace QUAROBEX
{
public class DessertManager : GamePageManager
{
    public static DessertManager Instance;

    public DessertController pageViewController;
    public DessertUiController uiController;

    private void Awake()
    {
        Instance = this;
    }

    protected override void Init()
    {
        UnlockManager.currentLv = 7;
        MapPageManager.lvInCount++;
        pageViewController.Init();
    }

    protected override void OnLoadingRemoved()
    {
        ShowSceneLock(MyScenesConfigs.LevelScenes[6], () =>
        {
            StartCoroutine(uiController.ShowTalkText(0));
        });
    }

    protected override void OnUnlockContents()
    {
        base.OnUnlockContents();
        uiController.UnlockDecorations();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Clearing the static Instance stops later callers from reaching a destroyed manager.
        Instance = null;
        Destroy(gameObject);
    }
}
}
