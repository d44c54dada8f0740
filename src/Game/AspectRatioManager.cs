/*
 * Adapts the canvas scaler, and for a relatively taller screen an orthographic camera, to screens
 * whose shape differs from the desired ratio.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game {
  public class AspectRatioManager : MonoBehaviour {
    public float desiredWidth = 9f;
    public float desiredHeight = 16f;

    public Camera renderingCamera;
    public CanvasScaler canvasScaler;

    public int referenceUIHeight = 1280;

    public float cameraSizeMultiplier = 0.5f;

    void Start() {
      // A 1080x2340 screen gives 9*2340/1080 = 19.5, which is above 16, so the UI matches width
      // and the camera size becomes 9.75; an exact ratio changes nothing.
      float expectedDesiredHeight = desiredWidth * Screen.height / Screen.width;
      if(expectedDesiredHeight > desiredHeight) { // height
        canvasScaler.matchWidthOrHeight = 0f;

        if(renderingCamera != null && renderingCamera.orthographic) {
          renderingCamera.orthographicSize = expectedDesiredHeight * cameraSizeMultiplier;
        }
      } else if(expectedDesiredHeight < desiredHeight) { // width
        canvasScaler.matchWidthOrHeight = 1f;
      }
    }
  }
}
