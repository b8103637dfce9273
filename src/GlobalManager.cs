/*
 * Acts as the single persistent game-wide object. It keeps one instance across scene loads, caches
 * the lists of produceable items and allowed demands built from GlobalData, and keeps a clock that
 * ignores fast-forward. New-game and load-game requests run as coroutines. Each one shows the
 * loading screen, makes sure EmptyScene is loaded, unloads MainMenu and reloads the Game scene
 * through ResetGameCoroutine. It then hides the loading screen, fades in, and hands over to
 * InGameManager. IsLoading stays true for the whole sequence.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UI;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GlobalManager : PeriodicBehavior
{
    public static bool IsDirectPlay = true;
    private static GlobalManager s_instance;
    /// <summary>
    /// The first call after s_instance is cleared searches the loaded scenes for a GlobalManager.
    /// Later calls reuse the cached reference.
    /// </summary>
    public static GlobalManager Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = FindObjectOfType<GlobalManager>();
            }
            return s_instance;
        }
    }

    public static bool IsLoading { get; private set; }
    public static float NotUpscaledTime { get; private set; }
    public static float NotUpscaledDeltaTime { get; private set; }

    public AudioSource UiAudioSource;
    public GlobalData GlobalData;
    private List<Produceable> m_allProduceables;
    private List<ResourceData> m_allDemands;

    protected override void Awake()
    {
        base.Awake();

        // A second GlobalManager, such as one arriving with a reloaded scene, destroys itself and
        // skips the caching below. The first instance survives scene changes through
        // DontDestroyOnLoad.
        if (s_instance)
        {
            Destroy(gameObject);
            return;
        }
        s_instance = this;
        DontDestroyOnLoad(gameObject);

        // Produceables are every recipe plus every resource marked IsRaw. A non-raw resource only
        // becomes produceable through a recipe.
        m_allProduceables = new List<Produceable>();
        m_allProduceables.AddRange(this.GlobalData.AllRecipes);
        foreach (ResourceData resource in this.GlobalData.AllResources)
        {
            if (resource.IsRaw)
            {
                m_allProduceables.Add(resource);
            }
        }

        // Cache allowed demands
        m_allDemands = new List<ResourceData>();
        // With DoNotDemandIngredients set, a resource is left out when any recipe lists it as an
        // ingredient. For example, if one recipe consumes Ore, Ore is never a demand. Otherwise
        // every resource is kept.
        foreach (ResourceData resource in this.GlobalData.AllResources)
        {
            bool ignore = false;
            if (this.GlobalData.DoNotDemandIngredients)
            {
                foreach (RecipeData recipe in this.GlobalData.AllRecipes)
                {
                    if (recipe.Ingredients.Contains(resource))
                    {
                        ignore = true;
                        break;
                    }
                }
            }
            if (ignore)
                continue;
            m_allDemands.Add(resource);
        }

        NotUpscaledTime = Time.time;
    }

    protected override void Start()
    {
        base.Start();
        SteamUtilities.Initialize();

        if (!SceneManager.GetSceneByName("UI-Always").isLoaded)
        {
            SceneManager.LoadSceneAsync("UI-Always", LoadSceneMode.Additive);
        }
    }

    protected override void Update()
    {
        base.Update();
        // Above a time scale of 1, real frame time is used, so fast-forward does not speed up this
        // clock. For example, at timeScale 3 a 0.016 s frame adds 0.016, not 0.048. At or below 1
        // the scaled delta is used, so a pause freezes it and 0.5 adds 0.008.
        NotUpscaledDeltaTime = Time.timeScale > 1.0f ? Time.unscaledDeltaTime : Time.deltaTime;
        if (Time.timeScale > 1.0f)
        {
            NotUpscaledTime += Time.unscaledDeltaTime;
        }
        else
        {
            NotUpscaledTime += Time.deltaTime;
        }
        SteamUtilities.Update();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (s_instance == this)
        {
            s_instance = null;
        }
    }

    public IEnumerator ResetGameCoroutine()
    {
        if (UI.LoadMenu.Instance)
            UI.LoadMenu.Instance.Hide();
        if (PauseMenu.Instance)
            PauseMenu.Instance.Hide();
        if (TechTree.Instance)
            TechTree.Instance.Hide();
        // Hint keys are static; one game's hints do not carry into the next.
        Hintable.ClearAllHints();

        // The scene is unloaded and then loaded again, so the game always starts from a fresh
        // copy. The scene is looked up again afterwards because the earlier struct refers to the
        // unloaded instance. Setting it active makes objects created from then on land in it.
        var gameScene = SceneManager.GetSceneByName("Game");
        if (gameScene.isLoaded)
        {
            yield return SceneManager.UnloadSceneAsync(gameScene);
        }
        yield return SceneManager.LoadSceneAsync("Game", LoadSceneMode.Additive);

        gameScene = SceneManager.GetSceneByName("Game");
        SceneManager.SetActiveScene(gameScene);
    }

    public void NewGame()
    {
        StartCoroutine(NewGameCoroutine());
    }

    /// <summary>
    /// The inner iterator is driven by hand and each value it yields is passed on, so Unity still
    /// waits on the nested async operations. The finally clears IsLoading even if the inner
    /// sequence throws.
    /// </summary>
    private IEnumerator NewGameCoroutine()
    {
        IsLoading = true;
        try
        {
            IEnumerator enumerator = this.NewGameCoroutineInner();
            while (enumerator.MoveNext())
                yield return enumerator.Current;
        }
        finally
        {
            IsLoading = false;
        }
    }

    private IEnumerator NewGameCoroutineInner()
    {
        LoadingScreen.Instance.Show();
        // Scene work starts only once the loading screen fully covers the view.
        while (LoadingScreen.Instance.VisibleAmount < 1)
        {
            // do not destory in case we're not actually doing a new game..
            yield return null;
        }
        // we're definitely doing a new game now..
        SteamUtilities.UnlockAchievement("BOOT_GAME");

        // EmptyScene is loaded before MainMenu is unloaded, so at least one scene always stays
        // loaded during the switch.
        var emptyScene = SceneManager.GetSceneByName("EmptyScene");
        if (!emptyScene.isLoaded)
        {
            yield return SceneManager.LoadSceneAsync("EmptyScene", LoadSceneMode.Additive);
        }

        if (SceneManager.GetSceneByName("MainMenu").isLoaded)
        {
            yield return SceneManager.UnloadSceneAsync("MainMenu");
        }

        var resetGame = ResetGameCoroutine();
        while (resetGame.MoveNext())
        {
            yield return resetGame.Current;
        }

        LoadingScreen.Instance.Hide();
        while (LoadingScreen.Instance.VisibleAmount > 0)
            yield return null; // wait for loading screen to hide
        Fader.Instance.FadeIn();

        InGameManager.Instance.NewGame();
    }

    public void LoadGame(SaveGameMetadata saveData)
    {
        this.LoadGame(saveData.Filename);
    }
    public void LoadGame(string filename)
    {
        StartCoroutine(LoadGameCoroutine(filename));
    }
    private IEnumerator LoadGameCoroutine(string filename)
    {
        IsLoading = true;
        try
        {
            IEnumerator enumerator = this.LoadGameCoroutineInner(filename);
            while (enumerator.MoveNext())
                yield return enumerator.Current;
        }
        finally
        {
            IsLoading = false;
        }
    }

    private IEnumerator LoadGameCoroutineInner(string filename)
    {
        LoadingScreen.Instance.Show();
        while (LoadingScreen.Instance.VisibleAmount < 1)
        {
            yield return null;
        }

        var emptyScene = SceneManager.GetSceneByName("EmptyScene");
        if (!emptyScene.isLoaded)
        {
            // LoadScene finishes on the following frame, so one frame is yielded before
            // continuing.
            SceneManager.LoadScene("EmptyScene", LoadSceneMode.Additive);
            yield return null;
        }

        if (SceneManager.GetSceneByName("MainMenu").isLoaded)
        {
            yield return SceneManager.UnloadSceneAsync("MainMenu");
        }

        var resetGame = ResetGameCoroutine();
        while (resetGame.MoveNext())
        {
            yield return resetGame.Current;
        }

        LoadingScreen.Instance.Hide();
        while (LoadingScreen.Instance.VisibleAmount > 0)
            yield return null; // wait for loading screen to hide
        Fader.Instance.FadeIn();

        // Reading happens after the Game scene is ready, so InGameManager exists. After Read, only
        // the playthrough id from the metadata is applied here. A failed read is logged and not
        // rethrown, so the wrapper still clears IsLoading.
        try
        {
            using (SaveReader reader = new SaveReader(filename))
            {
                reader.Read();
                InGameManager.Instance.PlaythroughId = reader.Metadata.PlaythroughId;
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    public void LoadMenu()
    {
        if (SceneManager.GetSceneByName("MainMenu").isLoaded)
            return;

        // Single mode replaces every loaded scene; objects marked DontDestroyOnLoad, such as this
        // one, are kept. The call does nothing while MainMenu is already loaded.
        SceneManager.LoadScene("MainMenu", LoadSceneMode.Single);
    }

    public IList<Produceable> GetAllProduction()
    {
        // Returns the list cached in Awake itself, so all callers share one instance.
        return m_allProduceables;
    }

    public IList<ResourceData> GetAllowedDemands()
    {
        return m_allDemands;
    }

    public IEnumerable<RecipeData> FindRecipesWithOutput(ResourceData resource)
    {
        // The search is lazy and walks every recipe on each enumeration.
        foreach (RecipeData recipe in this.GlobalData.AllRecipes)
        {
            if (recipe.HasProduct(resource))
                yield return recipe;
        }
    }
}
