using UnityEngine;

/// <summary>
/// A target spot that a tool works on; userFloat holds how much work it has had.
/// </summary>
public class HandleTarget : MonoBehaviour
{
    public float userFloat;
}
