/*
 * A tappable block that forwards pointer presses to its owning line and, on Dispose, spawns its
 * optional destroy effect before destroying itself.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Game.FX;

namespace Game {
  public class Block : MonoBehaviour, IPointerDownHandler {
		public enum BlockType {
			NORMAL_1,
			NORMAL_2,
			NORMAL_3,
			NORMAL_4,
			NORMAL_5
		}

		public BlockType type;

		public GameObject destroyGFX;

		[HideInInspector]
		public BlockMatcherLine container;

    public void OnPointerDown(PointerEventData eventData) {
      if(container != null) {
        container.OnBlockClicked(this, eventData);
      }
    }

    public void Dispose() {
			if(destroyGFX != null) {
				VanillaFXConatiner.instantiate(destroyGFX, transform.position);
			}
      Destroy(gameObject);
    }
  }
}
