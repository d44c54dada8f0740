using UnityEngine;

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
			// Layer argument 1 marks hostile entities and 0 friendly ones.
			LayerManager.Inst.instantiateEntity(entityPrefab, isHostileEntity ? 1 : 0, Util.ClassExtensions.randomPoint(spawnRegion));
		}
	}
}
