using UnityEngine;
using Util;

namespace Game.Objects
{
	/// <summary>
	/// It supports multiple spawn of different entites
	/// </summary>
	public class StepEntityGenerator : ScheduledJob
	{
		/// <summary>
		/// Data of spawning entites
		/// </summary>
		public EntitySpawnData[] spawnDatas;

		/// <summary>
		/// is this generated objects hostile entity?
		/// </summary>
		public bool isHostileEntity = true;

		protected override void OnComplete()
		{
			//Index is loop count starting from 0 to loopCountMax
			spawnEntity(repeated % spawnDatas.Length);
		}

		private void spawnEntity(int index)
		{
			EntitySpawnData spawnData = spawnDatas[index];
			var spawnPosition = spawnData.spawnRegion.randomPoint();
			var enemy = LayerManager.Inst.instantiateEntity(spawnData.entityPrefab, isHostileEntity ? LayerManager.LAYER_ENEMY : LayerManager.LAYER_PLAYER, spawnPosition);

			//set initial velocity
			var rigidBodySetup = enemy.AddComponent<RigidbodySetup>();
			rigidBodySetup.initialVelocity = spawnData.initialVelocity;
		}
	}

	/// <summary>
	/// Spawn data
	/// </summary>
	[System.Serializable]
	public class EntitySpawnData
	{

		/// <summary>
		/// Entity to be spawned
		/// </summary>
		public GameObject entityPrefab;

		/// <summary>
		/// Spawning area
		/// </summary>
		public Bounds spawnRegion;

		/// <summary>
		/// Initial speed applied to spawned object on spawn
		/// </summary>
		public Vector3 initialVelocity;
	}

}
