/*
 * Base for routines that can be passed to ExtraSyringeHandler.StartCoroutine; the enumerator comes
 * from CreateRoutine, and the IEnumerator calls go straight to it.
 */
using BepInEx.Unity.IL2CPP.Utils.Collections;
using System.Collections;

namespace ExtraSyringeCustomization.Utils
{
    public abstract class CustomRoutine : IEnumerator
    {
        private readonly IEnumerator m_routine;

        protected abstract IEnumerator CreateRoutine();
        protected CustomRoutine() 
        {
            // Calls the derived CreateRoutine from the base constructor. This works because an
            // iterator body does not run until the first MoveNext, and by then derived values such
            // as Delay are set.
            m_routine = CreateRoutine();
        }

        //  Implementation

        object IEnumerator.Current => m_routine.Current;
        bool IEnumerator.MoveNext() => m_routine.MoveNext();
        void IEnumerator.Reset() => m_routine.Reset();
    }
}
