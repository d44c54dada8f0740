/*
 * Opens two shutters while touch is sustained and closes them otherwise, stepping both each
 * physics frame during play. Sustain callbacks refill a frame counter that the physics step counts
 * down, so opening continues briefly after the last sustain call.
 */
using UnityEngine;

using Game.Objects;

namespace Game.Control {
    public class ShutterTouchControl : ControlReceiver {
        public ShutterObject leftShutter;
        public ShutterObject rightShutter;
        
        private static ShutterTouchControl Inst;

        private int _touchSustainedFrames;
        
        private void Start() {
            Inst = this;
        }

        private void FixedUpdate() {
            if(GameControl.isPlayingGame()) {
                onPhysicsFrame();
            }
        }

        public override void onTouchStart(Vector3 _worldPoint, Vector2 _screenPoint)
        {
            // do nothing.
        }

        public override void onTouchSustain(Vector3 _worldPoint, Vector2 _screenPoint, Vector3 _swipeAmount)
        {
            // After the last sustain call the counter reads 2, then 1, so the next two physics
            // frames still open before closing starts.
            _touchSustainedFrames = 2;
        }

        public override void onTouchEnd(Vector3 _worldPoint, Vector2 _screenPoint)
        {
            // do nothing.
        }

        public void onPhysicsFrame() {
            if(_touchSustainedFrames > 0) {
                leftShutter.open(Time.fixedDeltaTime);
                rightShutter.open(Time.fixedDeltaTime);
            }
            else {
                leftShutter.close(Time.fixedDeltaTime);
                rightShutter.close(Time.fixedDeltaTime);
            }

            // Decrements with no floor, so it goes negative while idle; only whether it is above
            // zero is tested.
            --_touchSustainedFrames;
        }

        public static bool isShutterOpening() {
            return Inst._touchSustainedFrames > 0;
        }
    }
}
