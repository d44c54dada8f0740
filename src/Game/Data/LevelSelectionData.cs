/*
 * Lazily created singleton that survives scene loads, holds the stage and level picked for play,
 * and instantiates that level's prefab from Resources by its resource key.
 */
using UnityEngine;

namespace Game.Data {
    public class LevelSelectionData : MonoBehaviour
    {
        private static LevelSelectionData _instance;

        public static LevelSelectionData Instance {
            get {
                if (_instance == null) {
                    var obj = new GameObject();
                    obj.name = "LevelSelectionData";
                    _instance = obj.AddComponent<LevelSelectionData>();
                }
                return _instance;
            }
            private set {}
        }

        public global::Data.StageInfo selectedStage { get; private set; }
        public global::Data.LevelInfo selectedLevel { get; private set; }

        private void Start() {
            // Keeping the holder across scene loads lets the selection reach the game scene.
            DontDestroyOnLoad(gameObject);
        }

        public void SelectLevel(global::Data.StageInfo stage, global::Data.LevelInfo level) {
            selectedStage = stage;
            selectedLevel = level;
        }

        public GameObject getResource(Transform _into) {
            if(selectedLevel != null) {
				// The path is LevelData/Level_ plus the key, e.g. key 3 loads LevelData/Level_3;
				// null is returned if nothing is selected or nothing loads.
				var res = Resources.Load("LevelData/Level_" + selectedLevel.resourceKey);
				if (res != null) {
					return Instantiate(res, _into) as GameObject;
				}
            }
            return null;
        }

    }
}
