/*
 * Turns a skill request into turrets on the player: the block type picks one of four turret
 * prefabs, instantiated with its level set to amount. An amount of three or more also shows the
 * skill cut-in and adds a shield turret at that level.
 */
using UnityEngine;

using Game.Logic.Weapons;
using Game.Logic.FX;
using Game.Objects;

namespace Game.Logic {
  public class BlockSkillController : MonoBehaviour {
    public LeveledTurret redBlockSkill;
    public LeveledTurret blueBlockSkill;
    public LeveledTurret greenBlockSkill;
    public LeveledTurret yellowBlockSkill;
    public LeveledTurret overskillShield;

    public void ProcessSkill(Block.BlockType type, int amount, Vector3 clickWorldPoint) {
      LeveledTurret choice = null;
      switch(type) {
        // NORMAL_5 has no case, so it adds no skill turret, though an amount of 3 or more still
        // brings the shield.
        case Block.BlockType.NORMAL_1: {
            choice = redBlockSkill;
            break;
          }
        case Block.BlockType.NORMAL_2: {
            choice = blueBlockSkill;
            break;
          }
        case Block.BlockType.NORMAL_3: {
            choice = greenBlockSkill;
            break;
          }
        case Block.BlockType.NORMAL_4: {
            choice = yellowBlockSkill;
            break;
          }
      }

      if(choice != null) {
        LeveledTurret skillTurret = Instantiate(choice);
        PlayerEntity.addSideTurret(skillTurret);
        skillTurret.setLevel(amount);
      }

      if(amount >= 3) { // over skill condition
        SkillCutIn.Show();

        LeveledTurret shieldTurret = Instantiate(overskillShield);
        PlayerEntity.addSideTurret(shieldTurret);
        shieldTurret.setLevel(amount);
      }
    }
  }
}
