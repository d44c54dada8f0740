/*
 * Inspector-set level description: rank, random pattern parameters, background art and scroll
 * settings, end-of-level delay and music key, read by other components when a level starts.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.Data {
	public class LevelData : MonoBehaviour {
		public int rank;
		[Range(0, 1048575)]
		public int randomPatternSeed;
		public int randomPatternPoolSize = 6;
		public float randomPatternDuration;
		public float randomPatternAcceleration = 1;
		public float randomPatternDensity = 1;

		public Sprite backgroundTile;
		public List<Sprite> backgroundObjects;
		public float backgroundObjectMinSpawnDelay = 0.2f;
		public float backgroundObjectMaxSpawnDelay = 2f;
		public float backgroundScrollSpeed = -5.25f;
		public float endOfLevelDelay;
		public string bgmKey = "bgm_game_1";
		public bool doNotSpawnBackgroundObjectInCenter;
	}
}
