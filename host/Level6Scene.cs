using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>The Level6 scene and the prefabs only it loads.</summary>
public static partial class Scenes
{
    static void RegisterLevel6()
    {
    }
}
