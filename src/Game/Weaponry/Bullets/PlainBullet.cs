/*
 * A Bullet subtype that adds nothing to the base behaviour.
 */
using UnityEngine;

namespace Game.Weaponry.Bullets {
    public class PlainBullet : Bullet {

    }
}
