/*
 * Abstract component that receives touch start, sustain and end callbacks with world and screen
 * positions; only sustain also carries a swipe vector.
 */
using UnityEngine;

namespace Game.Control {
    public abstract class ControlReceiver : MonoBehaviour {
        public abstract void onTouchStart(Vector3 _worldPoint, Vector2 _screenPoint);
        public abstract void onTouchSustain(Vector3 _worldPoint, Vector2 _screenPoint, Vector3 _swipeAmount);
        public abstract void onTouchEnd(Vector3 _worldPoint, Vector2 _screenPoint);
    }
}
