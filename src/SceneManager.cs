using System;
using System.Collections;
using UnityEngine;
using GOLib.Tool;

/// <summary>
/// Loads the game's UI scenes additively after the login scene, counting loaded and merged scenes
/// for the loading page, and raises Event_ScenesMergeFinish once all are in.
/// </summary>
public class SceneManager
{
    private static readonly string[] gameSceneNames = { "GameUIScene" };

    private static SceneManager instance;
    public static SceneManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new SceneManager();
            }
            return instance;
        }
    }

    public static bool SceneMerged = false;
    public static int TotalLoadedSceneCount = gameSceneNames.Length;
    public static int CurrentLoadedSceneCount = 0;
    public static int CurrentMergedSceneCount = 0;

    public Action Event_ScenesMergeFinish;

    public void LoadScenes()
    {
        CoroutineTool.DoCoroutine(DoLoadScenes(), null);
    }

    private IEnumerator DoLoadScenes()
    {
        GameManager.Phase = GamePhase.InitGameScene;
        foreach (string sceneName in gameSceneNames)
        {
            Application.LoadLevelAdditive(sceneName);
            CurrentLoadedSceneCount++;
            yield return null;
        }

        // The loaded scenes' pages hang under UISystem, so merging only waits a frame each for
        // their Awake and Start to run.
        GameManager.Phase = GamePhase.MergeGameScene;
        foreach (string sceneName in gameSceneNames)
        {
            yield return null;
            CurrentMergedSceneCount++;
        }

        SceneMerged = true;
        if (Event_ScenesMergeFinish != null)
        {
            Event_ScenesMergeFinish();
        }
    }
}
