/*
 * Base for effects fired by an entity or by a bullet; both hooks do nothing unless a subclass
 * overrides them.
 */
using UnityEngine;

using Game.Objects;
using Game.Weaponry;

namespace Game.Procs{
	public abstract class TriggeredEffect : MonoBehaviour {
		public virtual void OnTriggered(Entity e){}
		public virtual void OnTriggered(Bullet b){}
	}
}
