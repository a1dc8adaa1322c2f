using System.Collections;
using UnityEngine;

/// <summary>
/// A full-screen layer on top of everything that swallows every touch. Show and Remove come in
/// pairs and may nest: input stays blocked until the last Remove. The layer belongs to the scene,
/// so loading another scene clears it.
/// </summary>
public class BlockLayer : MonoBehaviour
{
    static BlockLayer current;
    static int count;

    public static bool IsBlocking => count > 0;

    public static void Show(string prefabName)
    {
        count++;
        if (!current)
        {
            current = Instantiate(Resources.Load<BlockLayer>(prefabName));
        }
        current.gameObject.SetActive(true);
        current.transform.SetAsLastSibling();
    }

    public static void Remove(float delay = 0)
    {
        if (delay > 0 && current && current.gameObject.activeSelf)
        {
            current.StartCoroutine(RemoveLater(delay));
        }
        else
        {
            Release();
        }
    }

    static IEnumerator RemoveLater(float delay)
    {
        yield return new WaitForSeconds(delay);
        Release();
    }

    static void Release()
    {
        if (count > 0)
        {
            count--;
        }
        if (count == 0 && current)
        {
            current.gameObject.SetActive(false);
        }
    }

    void OnDestroy()
    {
        if (current == this)
        {
            current = null;
            count = 0;
        }
    }
}
