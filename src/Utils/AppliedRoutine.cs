/*
 * A delayed routine that calls Apply after Delay, keeps the effect for Time seconds and then calls
 * Remove, counting time with UnityEngine.Time.deltaTime.
 */
using System;
using System.Collections;
using Il2CppInterop.Runtime.Attributes;
using Il2CppInterop.Runtime.Injection;
using UnityEngine;
using Object = UnityEngine.Object;
using Time = UnityEngine.Time;

namespace ExtraSyringeCustomization.Utils
{
    internal abstract class AppliedRoutine : DelayedRoutineBase
    {
        public abstract void Apply();
        public abstract void Remove();
        public double Time { get; }

        protected AppliedRoutine(double delay, double time) : base(delay)
        {
            Time = time;
        }

        protected override IEnumerator CreateRoutine() 
        {
            float t = 0f;
            // The overshoot of the delay seeds t, so it counts toward Time. Example: Delay 1 with
            // 0.4-second frames ends the wait at 1.2, and the applied time starts at 0.2.
            var routine = CreateDelayRoutine(newT => t = newT);
            while (routine.MoveNext()) { yield return routine.Current; }

            Apply();

            while (t < Time) 
            { 
                yield return null;
                t += UnityEngine.Time.deltaTime;
            }

            Remove();
        }
    }
}
