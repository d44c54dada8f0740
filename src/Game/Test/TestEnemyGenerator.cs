/*
 * While the game is playing, spawns the enemy prefab at random points inside a bounds region, and
 * shortens the interval after each spawn.
 */
using UnityEngine;

//This is just a testing script spawning enemies in randomized locations

namespace Game.Test {
	public class TestEnemyGenerator : MonoBehaviour {
		public GameObject enemyPrefab;
		public float generationInterval = 1;
		public float accelerationFactor = 0.98f; //Each generation decreases generationInverval by multipling this factor
		public Bounds generationRegion;

		private float _generationDelay;
		private int _generationCount;

		//--------------

		private void Start () {
			_generationDelay = generationInterval;
		}

		private void FixedUpdate(){
			if(GameControl.isPlayingGame()){
				_generationDelay -= Time.fixedDeltaTime;
				// The new interval is added to the leftover delay instead of replacing it, so any
				// overshoot carries over. With interval 1 and factor 0.98, the gaps are 1, then
				// 0.98, then 0.9604.
				if(_generationDelay <= 0){
					generationInterval *= accelerationFactor;
					_generationDelay += generationInterval;
					generateEnemy();
				}
			}
		}

		//-------------

		private void generateEnemy(){
			if(enemyPrefab != null){
				Instantiate(enemyPrefab, randomPointInBound(generationRegion),
					Quaternion.identity);
				// The count only rises when a prefab is actually set.
				_generationCount ++;
			}
		}

		/// <summary>
		/// Picks each axis uniformly between min and max; on a flat axis the value stays fixed.
		/// </summary>
		private Vector3 randomPointInBound(Bounds _b){
			return new Vector3(
				Random.Range(_b.min.x, _b.max.x),
				Random.Range(_b.min.y, _b.max.y),
				Random.Range(_b.min.z, _b.max.z));
		}
	}
}
