/*
 * Shared delay step for routines: holds Delay and builds an enumerator that yields once per frame
 * until deltaTime adds up to Delay.
 */
using System.Collections;
using UnityEngine;
using Time = UnityEngine.Time;

namespace ExtraSyringeCustomization.Utils
{
    public abstract class DelayedRoutineBase : CustomRoutine
    {
        public double Delay { get; }

        protected DelayedRoutineBase(double delay)
        {
            Delay = delay;
        }

        protected IEnumerator CreateDelayRoutine() { return CreateDelayRoutine(null); }
        protected IEnumerator CreateDelayRoutine(System.Action<float>? timeRemainderCallback)
        {
            float t = 0f;
            // A Delay of 0 or less yields nothing and finishes on the first MoveNext.
            while (t < Delay)
            { 
                yield return null;
                t += Time.deltaTime;
            }

            // The remainder is how far the last frame overshot: Delay 1 with 0.4-second frames
            // gives 1.2 − 1 = 0.2.
            t -= (float)Delay;
            timeRemainderCallback?.Invoke(t);
        }
    }
}
