/*
 * Waits Delay seconds of frame time and then calls Activate once; the overshoot past Delay is
 * discarded.
 */
using System.Collections;
using UnityEngine;

namespace ExtraSyringeCustomization.Utils
{
    public abstract class DelayedRoutine : DelayedRoutineBase
    {
        public abstract void Activate();

        protected DelayedRoutine(double delay) : base(delay) { }

        protected override IEnumerator CreateRoutine()
        {
            var routine = CreateDelayRoutine();
            while (routine.MoveNext()) { yield return routine.Current; }

            Activate();
        }
    }
}
