using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Lives in MainScene, which stays loaded: every other scene is loaded additively in its place,
/// behind the preloader. Scenes opened without MainScene have no instance, which callers test.
/// </summary>
public class SceneController : MonoBehaviour
{
    public static SceneController Instance { get; private set; }

    [SerializeField]
    private UiPreloader preloader;

    public UiPreloader Preloader => preloader;

    /// <summary>
    /// Path of the scene shown now, as "Scenes/GameScene".
    /// </summary>
    public string CurrScenePath { get; set; }

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public int LoadedSceneCount()
    {
        return SceneManager.sceneCount;
    }

    public string GetScenePath(int index)
    {
        string path = SceneManager.GetSceneAt(index).path;
        if (path.StartsWith("Assets/")) path = path.Substring("Assets/".Length);
        if (path.EndsWith(".unity")) path = path.Remove(path.Length - ".unity".Length);
        return path;
    }

    /// <summary>
    /// With animation the preloader covers the screen first (handlers added to its
    /// onEndInAnimation before this call run before the load), and uncovers it once the scene is
    /// in. keepCurrent leaves the current scene loaded; preloaderShown is for callers that ran
    /// Preloader.InAnimation themselves.
    /// </summary>
    public void LoadScene(string path, bool animation = true, bool keepCurrent = false, bool preloaderShown = false)
    {
        if (animation && !preloaderShown)
        {
            preloader.onEndInAnimation += () => StartCoroutine(Load(path, animation, keepCurrent));
            preloader.InAnimation();
        }
        else
        {
            StartCoroutine(Load(path, animation, keepCurrent));
        }
    }

    private IEnumerator Load(string path, bool animation, bool keepCurrent)
    {
        if (!keepCurrent && !string.IsNullOrEmpty(CurrScenePath))
        {
            yield return SceneManager.UnloadSceneAsync(CurrScenePath);
        }

        yield return SceneManager.LoadSceneAsync(path, LoadSceneMode.Additive);
        SceneManager.SetActiveScene(SceneManager.GetSceneAt(SceneManager.sceneCount - 1));
        CurrScenePath = path;

        if (animation)
        {
            preloader.OutAnimation();
        }
    }
}
