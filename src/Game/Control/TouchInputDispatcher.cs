using UnityEngine;

namespace Game.Control {
    /// <summary>
    /// Reads the press (touch 0, else mouse button 0) each frame and hands it to GameControl.
    /// </summary>
    public class TouchInputDispatcher : MonoBehaviour {
        public GameControl gameControl;
        public Camera worldCamera;

        private bool _pressed;
        private Vector3 _lastWorldPoint;

        private void Update() {
            bool touching = Input.touchCount > 0;
            bool pressed = touching ? Input.GetTouch(0).phase != TouchPhase.Ended : Input.GetMouseButton(0);
            Vector2 screenPoint = touching ? Input.GetTouch(0).position : (Vector2)Input.mousePosition;
            Vector3 worldPoint = worldCamera.ScreenToWorldPoint(screenPoint);

            if(pressed && !_pressed) {
                gameControl.onTouchStart(worldPoint, screenPoint);
            }
            else if(pressed) {
                // The swipe is the world movement since the previous start or sustain call.
                gameControl.onTouchSustain(worldPoint, screenPoint, worldPoint - _lastWorldPoint);
            }
            else if(_pressed) {
                gameControl.onTouchEnd(worldPoint, screenPoint);
            }

            _pressed = pressed;
            _lastWorldPoint = worldPoint;
        }
    }
}
