using UnityEngine;

namespace Game {
	/// <summary>
	/// Lifecycle: OnStart once, then OnStep while phase is within activeDuration and OnComplete on
	/// the step it passes it. OnRepeat fires each time phase wraps by repeatPeriod.
	/// </summary>
	public abstract class ScheduledJob : MonoBehaviour {
		public float activeDuration = 1f; //OnStep is called while phase <= duration
		public float repeatPeriod = 3f; //phase is reset to 0 after this
		public float timeAcceleration = 1f; //multiplies fixedTime
		public float leadDelay; //waits for this much time before initial execution (belows 0 disables)
		public int repeats; //It repeats for (this value + 1) times in total

		protected float phase; //how long does this job lasted
		protected int repeated; //how many times did it repeat

		protected float phaseRatio => activeDuration > 0f ? phase/activeDuration : 0f;

		//-------------

		protected virtual void Start(){
			// A negative phase is the lead delay still waiting; with no delay OnStart runs right
			// away.
			phase = -leadDelay;
			if(leadDelay <= 0f){
				OnStart();
			}
		}

		public void FixedUpdate(){
			// The job freezes whenever 2D physics is not auto-simulating.
			if(!Physics2D.autoSimulation){
				return;
			}
			float td = Time.fixedDeltaTime * timeAcceleration;
			phase += td;
			if(phase >= 0f){
				//Initial delay
				if(leadDelay > 0f && (phase - td) < 0f){
					OnStart();
				}

				//Trigger repeat
				if(repeated < repeats && phase >= repeatPeriod){
					// Subtracting the period instead of zeroing keeps any overshoot. Example:
					// period 3, phase 3.02 becomes 0.02.
					phase -= repeatPeriod;
					repeated ++;
					OnRepeat();
				}

				//This phase is being executed
				if(phase <= activeDuration){
					OnStep();
				}else if((phase - td) <= activeDuration){ //This phase has just ended
					OnComplete();
				}
			}
		}

		/// <summary>
		/// repeated is cleared before Start so the count begins again.
		/// </summary>
		public virtual void Reset(){
			repeated = 0;
			Start();
		}

		//-------------

		protected virtual void OnStart(){}
		protected virtual void OnStep(){}
		protected virtual void OnComplete(){}
		protected virtual void OnRepeat(){}
	}
}
