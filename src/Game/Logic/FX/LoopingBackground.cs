/*
 * Scrolls a background by moving it from its start position toward start plus loopSize over
 * loopDuration seconds and then wrapping back, so a repeating tile seems to scroll without end.
 */
using UnityEngine;

namespace Game.Logic.FX {
  public class LoopingBackground : MonoBehaviour {
    public Vector3 loopSize;
    public float loopDuration = 4f;

    public SpriteRenderer tileRenderer;

    public bool useLocalPosition;

    private float currentPhase;
    private Vector3 basePosition;

    void Start() {
      currentPhase = 0f;
      basePosition = (useLocalPosition ? transform.localPosition : transform.position);
    }

    void Update() {
      // Scrolling halts while Physics2D auto simulation is off.
      if(Physics2D.autoSimulation) {
        currentPhase += Time.deltaTime;
        if(currentPhase >= loopDuration) currentPhase -= loopDuration;

        Vector3 pos = basePosition + (currentPhase / loopDuration) * loopSize;

        if(useLocalPosition) {
          transform.localPosition = pos;
        } else {
          transform.position = pos;
        }

      }
    }

    public void Setup(Sprite tile, float scrollSpeed) {
      tileRenderer.sprite = tile;

      // The loop spans an eighth of the texture height downward, so a 512-pixel texture gives -64,
      // and loopDuration is that span divided by scrollSpeed.
      loopSize.Set(
        0f,
        -tile.texture.height / 8f,
        0f
      );

      loopDuration = loopSize.y / scrollSpeed;
    }
  }
}
