/*
 * Moves a player entity by the swipe vector of each sustained touch, then clamps it back inside a
 * bounds box; touch start and end are ignored.
 */
using UnityEngine;

using Game.Objects;

namespace Game.Control {
    public class PlayerTouchControl : ControlReceiver {
        public Entity playerObject;
        public Bounds playerMovingSpace;

        public override void onTouchStart(Vector3 _worldPoint, Vector2 _screenPoint)
        {
            // do nothing.
        }

        public override void onTouchSustain(Vector3 _worldPoint, Vector2 _screenPoint, Vector3 _swipeAmount)
        {
            movePlayer(_swipeAmount);
        }

        public override void onTouchEnd(Vector3 _worldPoint, Vector2 _screenPoint)
        {
            // do nothing.
        }

        private void movePlayer(Vector3 _swipeAmount) {
            if(playerObject != null) {
                playerObject.transform.position += _swipeAmount;
                // A move that leaves the box snaps to the nearest point on it, e.g. x 5.5 with a
                // box spanning x -5 to 5 becomes x 5.
                if(playerMovingSpace.Contains(playerObject.transform.position) == false) {
                    playerObject.transform.position = playerMovingSpace.ClosestPoint(playerObject.transform.position);
                }
            }
        }
    }
}
