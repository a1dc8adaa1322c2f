// Stand-in for the SpriteLayerInputManager touch library: a tap on a sprite's collider (one the UI
// did not take) sends OnClick(TouchEvent) to the tapped object and each of its parents.
using UnityEngine;

namespace SpriteLayerInputManager
{
    public class TouchEvent
    {
        public GameObject pointerOnObject;

        internal static void Tap(GameObject go) => go.SendMessageUpwards("OnClick", new TouchEvent { pointerOnObject = go });
    }
}
