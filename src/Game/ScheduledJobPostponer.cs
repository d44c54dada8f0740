/*
 * In Awake, adds a delay to the lead delay of every ScheduledJob on the same object.
 */
using UnityEngine;

namespace Game {
    public class ScheduledJobPostponer : MonoBehaviour {
        public float delay;

        private void Awake() {
            ScheduledJob[] jobs = GetComponents<ScheduledJob>();
            foreach(ScheduledJob job in jobs) {
                job.leadDelay += delay;
            }
            
        }
    }
}
