/*
 * Tracks a running level's kill progress against a target derived from its spawners. The target
 * sums repeats plus one over every EntityGenerator and StepEntityGenerator under the level object
 * and, optionally, an extra spawner object; kills only advance for entities flagged to count.
 */
using UnityEngine;

using Game.Objects;

namespace Game.Data {
	public class ActiveLevelData  {
        private LevelData _currentLevelData;

        public ActiveLevelData(LevelData _data) {
            _currentLevelData = _data;
            rank = _currentLevelData.rank;
            endOfLevelDelay = _data.endOfLevelDelay;
            bgmKey = _data.bgmKey;
            currentKills = 0;
            requiredKills = 0;

            EntityGenerator[] entityGenerators = _data.GetComponentsInChildren<EntityGenerator>();
            for(int idx = 0; idx < entityGenerators.Length; ++idx) {
                // Each generator adds repeats + 1; e.g. two generators with repeats 2 and 0
                // require 3 + 1 = 4 kills.
                requiredKills += entityGenerators[idx].repeats + 1;
            }

            StepEntityGenerator[] stepEntityGenerators = _data.GetComponentsInChildren<StepEntityGenerator>();
            for(int idx = 0; idx < stepEntityGenerators.Length; ++idx) {
                requiredKills += stepEntityGenerators[idx].repeats + 1;
            }
        }

        /// <summary>
        /// Chains to the level-only constructor first, then adds the extra object's generator
        /// counts on top of that total.
        /// </summary>
        public ActiveLevelData(LevelData _data, MonoBehaviour _additionalSpawners) : this(_data) {
            EntityGenerator[] entityGenerators = _additionalSpawners.GetComponentsInChildren<EntityGenerator>();
            for(int idx = 0; idx < entityGenerators.Length; ++idx) {
                requiredKills += entityGenerators[idx].repeats + 1;
            }

            StepEntityGenerator[] stepEntityGenerators = _additionalSpawners.GetComponentsInChildren<StepEntityGenerator>();
            for(int idx = 0; idx < stepEntityGenerators.Length; ++idx) {
                requiredKills += stepEntityGenerators[idx].repeats + 1;
            }
        }

        public int rank;
        public int currentKills { get; private set; }
        public int requiredKills { get; private set; }
		public float endOfLevelDelay { get; private set; }
		public string bgmKey { get; private set; }

        public void onEnemyKilled(Entity _e) {
            if(_e.countKill == true) {
                ++currentKills;
            }
        }

        public bool isKillCountFilled() {
            // Uses >= so kills past the target, or a target of zero when no generators exist,
            // still count as filled.
            return currentKills >= requiredKills;
        }
	}
}
