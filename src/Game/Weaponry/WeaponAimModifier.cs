/*
 * By default returns the aim unchanged; Weapon.fire applies it after the aimer.
 */
using UnityEngine;
using DG.Tweening;

namespace Game.Weaponry {
    public class WeaponAimModifier : WeaponPart {

        public virtual Vector2 modifyFireAngle(Vector2 _baseAim) {
            return _baseAim;
        }
    }
}
