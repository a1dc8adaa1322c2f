using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The loading screen: it blocks input, waits its delay, fires OnLoadStart, loads the scene and
/// removes itself once the new scene has started, so the new page's OnLoadingRemoved runs.
/// </summary>
public class Loading : MonoBehaviour
{
    public static Loading current;

    public event Action<Loading> OnLoadStart;

    string sceneName;
    float delay;

    public static Loading Create(string sceneName, float delay = 0.5f)
    {
        var loading = Instantiate(Resources.Load<Loading>("Loading"));
        loading.sceneName = sceneName;
        loading.delay = delay;
        current = loading;
        DontDestroyOnLoad(loading.gameObject);
        loading.transform.SetAsLastSibling();
        loading.StartCoroutine(loading.Load());
        return loading;
    }

    IEnumerator Load()
    {
        yield return new WaitForSeconds(delay);
        OnLoadStart?.Invoke(this);
        SceneManager.LoadScene(sceneName);
        // The scene is built at the end of this frame; its pages start in the next one.
        yield return null;
        yield return null;
        current = null;
        Destroy(gameObject);
    }
}
