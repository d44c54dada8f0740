using UnityEngine;
using Util;

namespace Game.Objects
{
	/// <summary>
	/// Entity generator realization of scheduled job
	/// </summary>
	public class EntityGenerator : ScheduledJob
	{
		/// <summary>
		/// Entity to spawn
		/// </summary>
		public GameObject entityPrefab;

		/// <summary>
		/// Hostile entity or not
		/// </summary>
		public bool isHostileEntity = true;

		/// <summary>
		/// Range to spawn entity
		/// </summary>
		public Bounds spawnRegion;

		protected override void OnComplete()
		{
			spawnEntity();
		}

		private void spawnEntity()
		{
			LayerManager.Inst.instantiateEntity(entityPrefab, isHostileEntity ? LayerManager.LAYER_ENEMY : LayerManager.LAYER_PLAYER, spawnRegion.randomPoint());
		}
	}
}
