/*
 * Tracks one running syringe use for stack limits. Constructing it with a queue enqueues it,
 * setting IsActive to false stops its property sequences, and OnDone removes it from the queue when
 * the sequence finishes.
 */
using System.Collections.Generic;

namespace ExtraSyringeCustomization.Properties
{
    public sealed class ActivePropertyEntry
    {
        /// <summary>
        /// The parent Queue if in the context of an Active Syring.
        /// </summary>
        private readonly Queue<ActivePropertyEntry>? _parent = null;

        /// <summary>
        /// Whether or not the properties of this entry should run.
        /// If set  to false, will force the game to exit the property sequence.
        /// </summary>
        public bool IsActive { get; set; } = true;

        /// <summary>
        /// Construct an Active Property Entry based on an optionally supplied parent queue.
        /// </summary>
        /// <param name="parent"></param>
        public ActivePropertyEntry(Queue<ActivePropertyEntry>? parent = null)
        {
            _parent = parent;
            _parent?.Enqueue(this);
        }

        /// <summary>
        /// Called when the property sequence has ended.
        /// Attempts to remove this entry from the Queue.
        /// </summary>
        public void OnDone()
        {
            // Skipped when inactive, because an evicted entry was already dequeued by
            // ExtraSyringeHandler.
            if (IsActive && _parent != null)
            {
                // A newer use can finish before an older one, so this entry is taken out wherever
                // it stands, and the others keep their order.
                for (int i = _parent.Count; i > 0; i--)
                {
                    var other = _parent.Dequeue();
                    if (other != this) _parent.Enqueue(other);
                }
            }
        }
    }
}
