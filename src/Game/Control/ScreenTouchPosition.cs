/*
 * Registers the live instance statically so a static check can test whether a screen point maps to
 * a world height inside an accepted band.
 */
using UnityEngine;

namespace Game.Control {
    public class ScreenTouchPosition : MonoBehaviour {
        private static ScreenTouchPosition _instance;

        public Camera worldCamera;
        public Transform blockMatcher;
        public float blockMatcherHeight = 1;

        private void Start() {
            _instance = this;
        }

        private bool _isAccpetableTouch(Vector2 screenPoint) {
            Vector3 worldPoint = worldCamera.ScreenToWorldPoint(screenPoint);
            // The band runs from the matcher's y plus its height up to world y 8, inclusive at
            // both ends.
            return worldPoint.y <= 8.0f && worldPoint.y >= blockMatcher.position.y + blockMatcherHeight;
        }

        private void OnDestroy() {
            _instance = null;
        }

        public static bool isAccpetableTouch(Vector2 screenPoint) {
            // Returns false while no instance is registered, before Start or after destruction.
            return _instance != null && _instance._isAccpetableTouch(screenPoint);
        }
    }
}
