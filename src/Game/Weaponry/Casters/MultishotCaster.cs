/*
 * Fires ways bullets in an even fan centred on the aim, angularInterval degrees apart. A fire
 * graphic plays per bullet, and one sound plays per volley.
 */
using Util;
using UnityEngine;

namespace Game.Weaponry.Casters {
    public class MultishotCaster : WeaponBulletCaster {
        public int ways = 3;
        public float angularInterval = 20;

        public override void fire (Vector2 _normalizedAim) {
            // With ways 3 and an interval of 20 the offsets are -20, 0 and 20; with ways 4 they
            // are -30, -10, 10 and 30.
            float firstOffset = - angularInterval * (ways - 1) / 2;
            for (int w = 0; w < ways; ++w) {
                Vector2 dir = _normalizedAim.rotate((firstOffset + w * angularInterval) * Mathf.Deg2Rad);
                fireSingleBullet (bulletToFire, dir * bulletSpeed);
                playFireGFX(weapon.transform.position);
            }
            playFireSFX();
        }
    }
}
