/*
 * Fires a named trigger on the assigned Animator to drive its transitions.
 */
using UnityEngine;

namespace Test
{
    public class Sandbox : MonoBehaviour
    {
        public Animator targetAnimator;
        
        public void TriggerAnimation(string key)
        {
            targetAnimator.SetTrigger(key);
        }
    }
}
