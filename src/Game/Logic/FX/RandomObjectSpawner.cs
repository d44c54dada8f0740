using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using Game.Logic;
using Util;

namespace Game.Logic.FX {
	/// <summary>
	/// Spawns background objects passing through the screen.
	/// </summary>
	public class RandomObjectSpawner : MonoBehaviour {

		/// <summary>
		/// The object pool from which objects will be spawned.
		/// </summary>
		public List<Sprite> objectPool;
		/// <summary>
		/// How fast should the object scroll.
		/// </summary>
		public Vector3 scrollSpeed;
		/// <summary>
		/// Where will the objects spawned inside this region.
		/// </summary>
		public Bounds spawnRegion;
		/// <summary>
		/// Objects will be destroyed when they go outside of this region. Must inclucde {@see spawnRegion}.
		/// </summary>
		public Bounds objectLivingRegion;
		/// <summary>
		/// Define minimum delay between spawning objects.
		/// </summary>
		public float minSpawnDelay = 0.2f;
		/// <summary>
		/// Define maximum delay between spawning objects.
		/// </summary>
		public float maxSpawnDelay = 2f;
		/// <summary>
		/// Ensures object spawn does not occur in the middle of the screen.
		/// </summary>
		public bool doNotSpawnInCenter;

		/// <summary>
		/// Smallest scale the spawned object will possess.
		/// </summary>
		public Vector3 minScale = Vector3.one;
		/// <summary>
		/// Largest scale the spawned object will possess.
		/// </summary>
		public Vector3 maxScale = Vector3.one;

		/// <summary>
		/// How long should the initialization process take to create objects on start.
		/// </summary>
		public float prewarmTime = 1.0f;

		/// <summary>
		/// The sorting layer where the spawned objects will be in. Sub-layering will be automatically handled.
		/// </summary>
		public string sortingLayer = "Backdrop";

		/// <summary>
		/// Offset the depth order of the spawned objects. Use this together with different layers to orient objects.
		/// </summary>
		public int sortingOrderOffset;

		/// <summary>
		/// How many seconds until the next object will be spawned.
		/// </summary>
		private float timeUntilSpawnObject;
		/// <summary>
		/// How many objects are created
		/// </summary>
		private int createdObjects;

		/// <summary>
		/// Scrolling and spawning only run while 2D physics auto-simulates, so turning that off
		/// freezes the backdrop along with gameplay.
		/// </summary>
		void Update() {
            if (Physics2D.autoSimulation)
            {
                this.ScrollObjects(Time.deltaTime);
                this.TryToSpawnObject(Time.deltaTime);
            }
		}

		/// <summary>
		/// Performs object pool and spawner initialization.
		/// </summary>
		/// <param name="objectPool">The sprites to use when spawning objects</param>
		/// <param name="scrollSpeed">How fast should the object scroll (along negative Y-axis)</param>
		/// <param name="minSpawnDelay">Min time before spawning a new object</param>
		/// <param name="maxSpawnDelay">Max time before spawning a new object</param>
		/// <param name="dontSpawnCenter">Should the object spawn not near the player</param>
		public void Setup( List<Sprite> objectPool, float scrollSpeed, float minSpawnDelay, float maxSpawnDelay, bool dontSpawnCenter ) {
			// The supplied list is stored as is, not copied, and every later spawn picks from it.
			this.objectPool = objectPool;
			this.scrollSpeed = new Vector3( 0f, scrollSpeed, 0f );
			this.minSpawnDelay = minSpawnDelay;
			this.maxSpawnDelay = maxSpawnDelay;
			this.doNotSpawnInCenter = dontSpawnCenter;
            // Prewarm runs here, so the first frame already shows objects spread down the screen.
            this.CreateInitialObjects();
		}

		/// <summary>
		/// Create first few elements so that the scene will not be empty on start.
		/// </summary>
		private void CreateInitialObjects() {
			// Simulates prewarmTime in fixed 0.167 s steps. With prewarmTime 1.0 that is 6 steps,
			// at t = 0, 0.167 … 0.835.
			float t = 0.0f;
			float timeStep = 0.167f;
			while ( t < prewarmTime ) {
				// Scroll runs before spawn, so an object spawned in this step is not moved until
				// the next one.
				ScrollObjects( timeStep );
				TryToSpawnObject( timeStep );
				t += timeStep;
			}
		}

		/// <summary>
		/// Tries to spawn a new object.
		/// </summary>
		/// <param name="timeStep">Time step since last update</param>
		private void TryToSpawnObject( float timeStep ) {
			// The delay is subtracted rather than reset, so time left over from an overshoot
			// carries into the next wait.
			timeUntilSpawnObject -= timeStep;
			if ( timeUntilSpawnObject <= 0 ) {
				// Objects outside the living region are only cleaned up when a spawn happens, not
				// every frame.
				KillOuterObjects();
				SpawnRandomObject();
				ResetSpawnDelay();
			}
		}

		/// <summary>
		/// Adds new time to the counter until a new object will be spawned
		/// </summary>
		private void ResetSpawnDelay() {
			// Uses += so a negative leftover shortens the next delay instead of being lost.
			timeUntilSpawnObject += Random.Range( minSpawnDelay, maxSpawnDelay );
		}

		/// <summary>
		/// Spawns a new background object.
		/// </summary>
		private void SpawnRandomObject() {
			// stop if there are no possible object can be spawned
			if ( objectPool.Count > 0 ) {
				// choose object
				Sprite chosenObject = objectPool[Random.Range( 0, objectPool.Count )];
				// spawn object
				GameObject newObject = new GameObject();
				newObject.transform.SetParent( transform );
				newObject.transform.position = GetRandomSpawnPoint();
				newObject.name = "Random BG Object";
				newObject.layer = gameObject.layer;
				// place object on the sprite renderer
				SpriteRenderer newObjectRenderer = newObject.AddComponent<SpriteRenderer>();
				newObjectRenderer.sprite = chosenObject;
				newObjectRenderer.sortingLayerName = sortingLayer;
				// Each newer object gets a lower order and is drawn behind older ones. Object 0
				// gets 1048575 % 16384 = 16383, object 1 gets 16382, and the order wraps after
				// 16384 spawns. sortingOrderOffset shifts the whole range.
				newObjectRenderer.sortingOrder = ( ( 1048575 - createdObjects ) % 16384 ) + sortingOrderOffset;
				newObject.transform.localScale = Utility.randomRange( minScale, maxScale );
				createdObjects++;
			}
		}

		/// <summary>
		/// Retrieves a random spawn position
		/// </summary>
		private Vector3 GetRandomSpawnPoint() {
			Vector3 resultPosition = Vector3.zero;
			// repeat trying to search for a valid position
			int numSearch = 6;
			// Up to 6 tries to land outside x in [-3, 3]. If every try falls in the centre, the
			// last point is used anyway.
			for ( int i = 0; i < numSearch; i++ ) {
				resultPosition = spawnRegion.randomPoint();
				if ( !doNotSpawnInCenter ) {
					break;
				} else if ( resultPosition.x < -3f || resultPosition.x > 3f ) {
					break;
				}
			}
			return resultPosition;
		}

		/// <summary>
		/// Scrolls all background objects on the screen
		/// </summary>
		private void ScrollObjects( float timeStep ) {
			Vector3 currentMoveAmount = timeStep * scrollSpeed;
			// Only direct children are moved, so anything else parented here scrolls too.
			foreach ( Transform objectTransform in this.transform ) {
				objectTransform.position = objectTransform.position + currentMoveAmount;
			}
		}

		/// <summary>
		/// Destroys all objects that goes outside the rendering region.
		/// </summary>
		private void KillOuterObjects() {
			// Objects are collected first and destroyed in a second pass, keeping the child
			// enumeration separate from destruction.
			List<Transform> destroyList = new List<Transform>();
			foreach ( Transform objectTransform in this.transform ) {
				if ( !objectLivingRegion.Contains( objectTransform.position ) ) {
					destroyList.Add( objectTransform );
				}
			}
			// actually destroy outer objects
			foreach ( Transform objectTransform in destroyList ) {
				Destroy( objectTransform.gameObject );
			}
		}
	}
}
