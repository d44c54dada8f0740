/*
 * Describes one catalogue level: its id, resource keys and display labels, parsed from one JSON
 * object and logged as it is read.
 */
using SimpleJSON;
using UnityEngine;

namespace Data {
  public class LevelInfo {
    internal string id;
    internal string resourceKey;
    internal string label;

    internal string buttonLabel;
    internal string descriptionLabel;

    internal string imageResourceKey;

    public static LevelInfo Parse(JSONNode data) {
      LevelInfo retVal = new LevelInfo();

      retVal.id = data["level_id"].Value;
      retVal.resourceKey = data["resource"].Value;
      retVal.label = data["label"].Value;
      retVal.buttonLabel = data["button_label"].Value;

      // Only desc_label and image are checked for absence; each falls back to an empty string.
      retVal.descriptionLabel = data["desc_label"] == null ? string.Empty : data["desc_label"].Value;

      retVal.imageResourceKey = data["image"] == null ? string.Empty : data["image"].Value;

      Debug.Log(retVal.ToString());

      return retVal;
    }

    /// <summary>
    /// Leaves out the button and description labels.
    /// </summary>
    public override string ToString() {
      return "LevelInfo > id: " + id + ", label: " + label + ", resource: " + resourceKey + ", image: " + imageResourceKey;
    }
  }
}
