/*
 * Stand-in for Flaff.Collections.Registries: a registry of entries keyed by their string ID. An
 * entry with an empty ID, or with an ID that is already registered, is refused, and
 * OnRegisterFailed is told why.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Flaff.Collections.Registries
{
    public interface IRegisterable
    {
        string GetID();
    }

    public class Registry<T> where T : IRegisterable
    {
        private readonly Dictionary<string, T> m_entries = new();

        public bool Register(T entry)
        {
            var id = entry.GetID();
            if (string.IsNullOrEmpty(id))
            {
                OnRegisterFailed(entry, "The entry has no ID");
                return false;
            }

            if (!m_entries.TryAdd(id, entry))
            {
                OnRegisterFailed(entry, $"An entry with the ID '{id}' is already registered");
                return false;
            }

            OnRegistered(entry);
            return true;
        }

        public bool UnRegister(T entry) => m_entries.Remove(entry.GetID());

        public bool TryGetEntry(string id, [MaybeNullWhen(false)] out T entry) => m_entries.TryGetValue(id, out entry);

        protected virtual void OnRegistered(T entry) { }

        protected virtual void OnRegisterFailed(T entry, string failReason) { }
    }
}
