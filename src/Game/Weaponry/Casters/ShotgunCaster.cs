/*
 * Fires pellets bullets, each turned by a random angle within ±bulletSpreading degrees. Each gets
 * bulletSpeed plus a random amount within ±bulletSpeedJittering.
 */
using Util;
using UnityEngine;

namespace Game.Weaponry.Casters {
    public class ShotgunCaster : WeaponBulletCaster {
        public int pellets = 3;
        public float bulletSpreading = 20f;
        public float bulletSpeedJittering = 10f;

        public override void fire (Vector2 _normalizedAim) {
            for (int p = 0; p < pellets; ++ p) {
                Vector2 dir = _normalizedAim.rotate(Random.Range(-bulletSpreading, bulletSpreading) * Mathf.Deg2Rad);
                fireSingleBullet (bulletToFire, dir * (bulletSpeed + Random.Range(-bulletSpeedJittering, bulletSpeedJittering)));
                // The full FX, sound included, plays once for each pellet.
                playFireFX(weapon.transform.position);
            }
        }
    }
}
