using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>The Level1 scene and the prefabs only it loads.</summary>
public static partial class Scenes
{
    static void RegisterLevel1()
    {
    }
}
