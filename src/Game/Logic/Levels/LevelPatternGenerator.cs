using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Game.Data;

namespace Game.Logic.Levels {
	/// <summary>
	/// Generates a level by placing random enemy spawn patterns one after another.
	/// </summary>
	public class LevelPatternGenerator : MonoBehaviour {
		/// <summary>
		/// A list of available templates to insert to the current level.
		/// </summary>
		public List<EnemySpawnPattern> availablePatterns;

		/// <summary>
		/// RNG object that is seeded via {@see randomSeed}.
		/// </summary>
		private System.Random rng;

		/// <summary>
		/// Use level data to generate majority of the level.
		/// </summary>
		public void GeneratePattern(LevelData _lv) {
			this.GeneratePattern(
				_lv.randomPatternSeed,
				_lv.randomPatternPoolSize,
				_lv.randomPatternDuration,
				_lv.randomPatternAcceleration,
				_lv.randomPatternDensity
			);
		}

		/// <summary>
		/// Generate patterns with the desired settings.
		/// </summary>
		public void GeneratePattern(int randomSeed, int patternPoolSize, float levelDuration, float acceleration, float density) {
			// The same seed always yields the same sequence of patterns and pauses.
			this.rng = new System.Random( randomSeed );
			// Only the first patternPool entries of availablePatterns can ever be picked.
			int patternPool = Math.Min( patternPoolSize, availablePatterns.Count );
			float delay = 2f;
			double nextWaveThreshold = 0.1;
			double increment = 0.25;
			float waveDelay = 2f;
			double pauseChance = nextWaveThreshold;
			// Patterns are placed back to back from 2 s until the running delay passes
			// levelDuration.
			while ( delay < levelDuration ) {
				EnemySpawnPattern selectedPattern = SelectRandomPattern( patternPool );
				EnemySpawnPattern newPattern = Instantiate( selectedPattern, transform );
				newPattern.PostponeSpawners( delay * acceleration );
				newPattern.AccelerateSpawners( acceleration );
				// Advances by duration / density / acceleration, for example 5 / 1 / 1 = 5 s.
				delay += (newPattern.duration / density) / acceleration;
				// Pause chance starts at 0.1 and grows by 0.25 per miss (0.1, 0.35, 0.6, 0.85,
				// 1.1), so a 2 s pause is certain within five patterns. It resets after each
				// pause.
				if ( this.rng.NextDouble() < pauseChance ) {
					pauseChance = nextWaveThreshold;
					delay += waveDelay;
				} else {
					pauseChance += increment;
				}
			}
		}

		/// <summary>
		/// Uses RNG to decide which template to use.
		/// </summary>
		/// <returns>A random template file.</returns>
		private EnemySpawnPattern SelectRandomPattern(int poolSize) {
			return availablePatterns[this.rng.Next(poolSize)];
		}
	}
}
