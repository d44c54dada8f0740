/*
 * When an entity triggers it, spawns a copy of the configured bullet at this object's position
 * with no rotation. The copy goes under the player or enemy bullet layer, chosen by the bullet's
 * own flag.
 */
using UnityEngine;

using Game.Objects;
using Game.Weaponry;

namespace Game.Procs{
	public class TriggeredBulletCreator : TriggeredEffect {
		public Bullet bulletToCreate;

		//-----------------

		public override void OnTriggered(Entity e){
			Transform bulletLayer = bulletToCreate.isPlayerEntity ?
				LayerManager.Inst.playerBulletLayer : LayerManager.Inst.enemyBulletLayer;
			Instantiate(bulletToCreate, transform.position, Quaternion.identity,
				bulletLayer);
		}
	}
}
