/*
 * When an entity triggers it, spawns a copy of the configured entity at this object's position
 * with no rotation. The copy goes under the player or enemy entity layer, chosen by that entity's
 * own flag.
 */
using UnityEngine;

using Game.Objects;

namespace Game.Procs{
	public class TriggeredEntityCreator : TriggeredEffect {
		public Entity entityToCreate;

		//-----------------

		public override void OnTriggered(Entity e){
			Transform entityLayer = entityToCreate.isPlayerEntity ?
				LayerManager.Inst.playerEntityLayer : LayerManager.Inst.enemyEntityLayer;
			Instantiate(entityToCreate, transform.position, Quaternion.identity,
				entityLayer);
		}
	}
}
