/*
 * Base for weapon parts. It holds the owning Weapon, set by Weapon.Start, and a reset hook that
 * does nothing unless a part overrides it.
 */
using UnityEngine;
using DG.Tweening;

namespace Game.Weaponry {
    public class WeaponPart : MonoBehaviour {

		[HideInInspector]
		public Weapon weapon;

		public virtual void resetToStart() {
			return;
		}
	}
}
