/*
 * Takes over the game's syringe-use coroutine to run custom syringes and enforce their stack
 * limits. InvokeMoveNextOnApplySyringe is called for each MoveNext of a
 * SyringeFirstPerson._ApplySyringe_d__18. Keyed by that object's native pointer, it routes the
 * call either to a CancelWrapper, which shows a limit hint and ends the use, or to a
 * SyringeWrapper. The SyringeWrapper lets setup run, starts the custom property coroutine on the
 * persistent handler object, then consumes one use. s_activeEntries holds one queue of running
 * entries per syringe ID, and the limit check counts those queues. InvokeUnWieldSyringe lets a use
 * that is put away mid-injection still be consumed.
 */
using BepInEx.Unity.IL2CPP.Utils.Collections;
using ExtraSyringeCustomization.Extensions;
using ExtraSyringeCustomization.Properties;
using ExtraSyringeCustomization.Registries;
using ExtraSyringeCustomization.Utils;
using Il2CppInterop.Runtime.Attributes;
using Il2CppInterop.Runtime.Injection;
using Il2CppInterop.Runtime;
using Player;
using System.Collections.Generic;
using UnityEngine;
using Random = System.Random;

namespace ExtraSyringeCustomization
{
    public sealed class ExtraSyringeHandler : MonoBehaviour
    {
        /// <summary>
        /// Created lazily by Current; every custom syringe coroutine runs on this one object.
        /// </summary>
        private static ExtraSyringeHandler? s_current;
        /// <summary>
        /// Per syringe ID, the entries of uses still running, oldest first; filled only for
        /// syringes with a StackLimit above 0.
        /// </summary>
        private static readonly Dictionary<uint, Queue<ActivePropertyEntry>> s_activeEntries;

        public static string ConfigPath { get; internal set; } = "";

        private const float LimitHintTime = 1f;
        /// <summary>
        /// Both wrapper maps are keyed by the native pointer of the game's coroutine object, so the
        /// same wrapper is found again on each MoveNext of that coroutine.
        /// </summary>
        private static readonly Dictionary<nint, SyringeWrapper> s_syringeWrappers = new();
        private static readonly Dictionary<nint, CancelWrapper> s_cancelWrappers = new();
        /// <summary>
        /// Clock time before which PlayLimitHint stays silent.
        /// </summary>
        private static float s_nextHintTime = 0f;

        #region Il2Cpp Stuff
        /// <summary>
        /// Hidden from Il2Cpp because the managed parameter type cannot be exposed on the injected
        /// class; WrapToIl2Cpp turns the managed enumerator into one that Unity's StartCoroutine
        /// can run.
        /// </summary>
        [HideFromIl2Cpp]
        public UnityEngine.Coroutine? StartCoroutine(CustomRoutine routine)
        {
            return base.StartCoroutine(routine.WrapToIl2Cpp());
        }

        [HideFromIl2Cpp]
        public UnityEngine.Coroutine? StartCoroutine(System.Collections.IEnumerator routine)
        {
            return base.StartCoroutine(routine.WrapToIl2Cpp());
        }

        /// <summary>
        /// The type has to be registered with Il2Cpp before AddComponent in Current can create it.
        /// </summary>
        static ExtraSyringeHandler()
        {
            s_activeEntries = new Dictionary<uint, Queue<ActivePropertyEntry>>();
            ClassInjector.RegisterTypeInIl2Cpp<ExtraSyringeHandler>();
        }
        #endregion

        /// <summary>
        /// Created on first access on a GameObject kept across scene loads, so loading a scene does
        /// not stop running property coroutines.
        /// </summary>
        public static ExtraSyringeHandler Current
        {
            get
            {
                if (s_current == null)
                {
                    var go = new GameObject("ExtraSyringeCustomization.Handler");
                    s_current = go.AddComponent<ExtraSyringeHandler>();
                    DontDestroyOnLoad(go);
                }

                return s_current;
            }
        }

        /// <summary>
        /// Forgets all tracked uses and stack queues; coroutines that are already running keep
        /// going, but their entries no longer count toward any limit.
        /// </summary>
        internal static void ClearSyringeList() 
        { 
            s_cancelWrappers.Clear();
            s_syringeWrappers.Clear();
            s_activeEntries.Clear();
        }

        /// <summary>
        /// Returns false when a wrapper fully handled this step, with result set to the MoveNext
        /// outcome, and true when the game's own step should run. The cancel decision is made only
        /// on the first MoveNext of a coroutine, before any wrapper exists for it.
        /// </summary>
        internal static bool InvokeMoveNextOnApplySyringe(SyringeFirstPerson._ApplySyringe_d__18 instance, ref bool result) 
        {
            if (s_cancelWrappers.TryGetValue(instance.Pointer, out var cancelWrapper))
            {
                cancelWrapper.OnMoveNext(ref result);
                return false;
            }

            if (!s_syringeWrappers.TryGetValue(instance.Pointer, out var syringeWrapper))
            {
                var syringeItemDataBlock = instance.__4__this.ItemDataBlock;
                var syringeItemID = syringeItemDataBlock.persistentID;

                // Check whether to cancel
                if (SyringeRegistryHandler.Syringes.TryGetEntry(syringeItemID, out var syringeDef))
                {
                    // Cancels only when a limit is set, replacing at the limit is not allowed, and
                    // the running count has reached the limit. Example: StackLimit 2 with two
                    // running uses cancels a third; with AllowAtLimit set, the third goes through
                    // and SyringeWrapper evicts the oldest.
                    if (syringeDef.StackLimit > 0 && !syringeDef.AllowAtLimit && s_activeEntries.TryGetValue(syringeItemID, out var queue) && queue.Count >= syringeDef.StackLimit)
                    {
                        // Cancel
                        s_cancelWrappers.Add(instance.Pointer, cancelWrapper = new CancelWrapper(instance, syringeItemDataBlock.publicName));
                        cancelWrapper.OnMoveNext(ref result);
                        return false;
                    }
                }

                // Wrap
                syringeWrapper = new(instance, syringeDef);
                // Syringes without a custom definition are wrapped too, with a null definition,
                // and then always defer to the game's own step.
                s_syringeWrappers.Add(instance.Pointer, syringeWrapper);
            }

            return syringeWrapper.OnMoveNext(ref result);
        }

        /// <summary>
        /// Linear search by the SyringeFirstPerson's pointer; the first matching wrapper is used,
        /// and nothing happens if none matches.
        /// </summary>
        internal static void InvokeUnWieldSyringe(SyringeFirstPerson instance) 
        {
            SyringeWrapper? wrapper = null;
            foreach (var val in s_syringeWrappers.Values)
            {
                if (val.Equals(instance))
                {
                    wrapper = val;
                    break;
                }
            }

            if (wrapper == null)
                return;

            wrapper.OnUnWield();
        }

        /// <summary>
        /// Allows one hint per LimitHintTime: a hint at time 10 blocks further hints until 11.
        /// </summary>
        private static void PlayLimitHint(string name)
        {
            var time = Clock.Time;
            if (s_nextHintTime > time) return;
            s_nextHintTime = time + LimitHintTime;

            GuiManager.InteractionLayer.SetTimedInteractionPrompt($"CANNOT STACK {name}!", LimitHintTime);
            PlayerManager.GetLocalPlayerAgent().Sound.Post(AK.EVENTS.BUTTONGENERICBLIPDENIED);
        }

        /// <summary>
        /// Ends a blocked use over two MoveNext calls. The first plays the hint and reports one
        /// more step; the second removes the wrapper from its map, writes the coroutine's state
        /// field directly, clears m_applyTriggered and reports the end.
        /// </summary>
        private class CancelWrapper
        {
            private readonly SyringeFirstPerson._ApplySyringe_d__18 _enumerator;
            private readonly string _hintName;
            private bool _hasYielded = false;

            public CancelWrapper(SyringeFirstPerson._ApplySyringe_d__18 enumerator, string name) 
            {
                _enumerator = enumerator;
                _hintName = name.ToUpper();
            }

            public void OnMoveNext(ref bool result) 
            { 
                if (_hasYielded) 
                {
                    // Invalid Item, Don't Activate It.
                    s_cancelWrappers.Remove(_enumerator.Pointer);
                    _enumerator.__1__state = 3;
                    _enumerator.__4__this.m_applyTriggered = false;
                    result = false;
                    return;
                }

                PlayLimitHint(_hintName);
                _hasYielded = true;
                result = true;
            }

            public bool Equals(SyringeFirstPerson._ApplySyringe_d__18 enumerator) 
            {
                return _enumerator.Pointer == enumerator.Pointer;
            }
        }

        /// <summary>
        /// Drives one use: each MoveNext advances m_state by one, so the first call is SETUP, the
        /// second INJECT and the third CLEANUP.
        /// </summary>
        private class SyringeWrapper
        {
            private enum SyringeState
            {
                NONE, // 0 
                SETUP, // 1
                INJECT, // 2
                CLEANUP // 3
            }

            private readonly Random m_random;
            private readonly SyringeFirstPerson._ApplySyringe_d__18 m_enumerator;
            private readonly SyringeFirstPerson m_instance;
            private readonly CustomSyringeDefinition? m_syringe;
            private SyringeState m_state;

            public SyringeWrapper(SyringeFirstPerson._ApplySyringe_d__18 enumerator, CustomSyringeDefinition? definition)
            {
                m_random = new();
                m_enumerator = enumerator;
                m_instance = enumerator.__4__this;
                m_syringe = definition;
                m_state = SyringeState.NONE;
            }

            /// <summary>
            /// These overloads compare native pointers, so a match does not depend on which managed
            /// wrapper object was passed in.
            /// </summary>
            public bool Equals(SyringeFirstPerson other)
            {
                return m_instance.Pointer == other.Pointer;
            }

            public bool Equals(SyringeWrapper other)
            {
                return m_enumerator.Pointer == other.m_enumerator.Pointer;
            }

            public bool Equals(SyringeFirstPerson._ApplySyringe_d__18 other)
            {
                return m_enumerator.Pointer == other.Pointer;
            }

            /// <summary>
            /// If the syringe is put away during the wait after INJECT, the use is still consumed
            /// here, because this wrapper has already left the map and will not reach CLEANUP.
            /// </summary>
            public void OnUnWield() 
            {
                RemoveFromWrappers();

                if (m_state == SyringeState.INJECT)
                {
                    Cleanup();
                }
            }

            /// <summary>
            /// The return value and result follow the same contract as
            /// InvokeMoveNextOnApplySyringe. Steps past CLEANUP, and every step when the definition
            /// is null, return true and leave the game's own step to run.
            /// </summary>
            public bool OnMoveNext(ref bool result)
            {
                m_state++;
                L.Debug($"MoveNext Syringe ({m_instance.ItemDataBlock.persistentID}) {m_state}");

                if (m_syringe != null)
                {
                    switch (m_state)
                    {
                        // SETUP lets the game's own first step run unchanged.
                        case SyringeState.SETUP:
                            {
                                return true;
                            }
                        case SyringeState.INJECT:
                            {
                                m_instance.Owner.FPItemHolder.ItemHiddenTrigger = true;

                                if (m_syringe.StackLimit > 0)
                                {
                                    if (!s_activeEntries.TryGetValue(m_syringe.SyringeID, out var queue))
                                    {
                                        s_activeEntries.Add(m_syringe.SyringeID, queue = new());
                                    }

                                    // At the limit, which is reachable here only with AllowAtLimit
                                    // set, the oldest entry is dequeued and deactivated, and that
                                    // stops its property sequences. The new entry enqueues itself
                                    // in its constructor, so the count stays at StackLimit.
                                    if (queue.Count >= m_syringe.StackLimit)
                                    {
                                        var entry = queue.Dequeue();
                                        entry.IsActive = false;
                                    }

                                    Current.StartCoroutine(m_syringe.ActivateSequence(m_instance.Owner, m_random, new(queue)));
                                }
                                else
                                {
                                    // Without a limit the entry has no queue and is never counted.
                                    Current.StartCoroutine(m_syringe.ActivateSequence(m_instance.Owner, m_random, new()));
                                }

                                // The game coroutine yields this wait before the CLEANUP step;
                                // setting result to true keeps it alive.
                                m_enumerator.__2__current = new WaitForSeconds(0.7f);
                                result = true;
                                return false;
                            }
                        case SyringeState.CLEANUP:
                            {
                                RemoveFromWrappers();
                                Cleanup();
                                result = false;
                                return false;
                            }
                        default:
                            break;
                    }
                }
                else
                {
                    L.Debug("Custom Syringe was null!");
                    // The game's own step ends the coroutine at CLEANUP, so the wrapper leaves the
                    // map there, as a custom one does.
                    if (m_state == SyringeState.CLEANUP) RemoveFromWrappers();
                }

                return true;
            }

            private void RemoveFromWrappers() => s_syringeWrappers.Remove(m_enumerator.Pointer);
            /// <summary>
            /// Consumes one use. It ends the animation and subtracts one from the item's custom
            /// ammo value, then clears the slot once that value is 0.01 or below and otherwise
            /// writes the reduced value back. Example: 2 becomes 1 and is written back; 1 becomes 0
            /// and clears the slot.
            /// </summary>
            private void Cleanup()
            {
                if (m_instance == null) 
                {
                    return;
                }

                m_instance.FPItemHolder?.AnimationSequenceEnd();

                var customData = m_instance.GetCustomData();
                customData.ammo -= 1f;

                if (customData.ammo <= 0.01f)
                {
                    // Falls back to the consumable slot when the data block is missing.
                    PlayerBackpackManager.ClearLocalSlot(m_instance.ItemDataBlock?.inventorySlot ?? InventorySlot.Consumable);
                }
                else
                {
                    m_instance.SetCustomData(customData, true);
                }

                // Clears the applying flag, as CancelWrapper does for a blocked use.
                m_instance.m_applyTriggered = false;
            }
        }
    }
}
