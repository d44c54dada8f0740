/*
 * Copies an entity's fixed and ratio damage resistances and its damage-to-bullet value when
 * constructed, and pairs them with a separate damage multiplier that defaults to 1.
 */
using UnityEngine;

namespace Game.Objects{
	public class TemperedEntityProperty{
		public float damageFixedResist;
		public float damageRatioResist;
		public float damageToBullet = 1f;

		public float damageMultiplier = 1f;

		public TemperedEntityProperty(Entity _o, float _damageMultiplier = 1f){
			damageFixedResist = _o.damageFixedResist;
			damageRatioResist = _o.damageRatioResist;
			damageToBullet = _o.damageToBullet;
			damageMultiplier = _damageMultiplier;
		}
	}
}
