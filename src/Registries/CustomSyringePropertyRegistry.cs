/*
 * Registry of syringe property types keyed by property Name, which logs each registration and each
 * failed one.
 */
using ExtraSyringeCustomization.Utils;
using Flaff.Collections.Registries;

namespace ExtraSyringeCustomization.Registries
{
    public sealed class CustomSyringePropertyRegistry
    {
        /// <summary>
        /// Only the logging hooks are overridden; the Registry base decides success or failure.
        /// </summary>
        internal sealed class RegistryImpl : Registry<SyringePropertyInfo>
        {
            protected override void OnRegisterFailed(SyringePropertyInfo entry, string failReason)
            {
                L.Warn($"Failed to add syringe property with name '{entry.PropertyName}': {failReason}");
            }

            protected override void OnRegistered(SyringePropertyInfo entry)
            {
                L.Info($"Added syringe property with name '{entry.PropertyName}'");
            }
        }

        private readonly RegistryImpl m_registry;
        internal RegistryImpl Registry => m_registry;
        
        public CustomSyringePropertyRegistry()
        {
            m_registry = new();
        }
        
        /// <summary>
        /// Instantiates T once to get its Name, so T needs a public parameterless constructor.
        /// </summary>
        public void Register<T>() where T : Properties.SyringePropertyBase, new ()
        {
            Registry.Register(SyringePropertyInfo.Create<T>());
        }

        /// <summary>
        /// Builds a fresh info carrying the same Name-based ID as at registration, rather than
        /// reusing the stored record.
        /// </summary>
        public void UnRegister<T>() where T : Properties.SyringePropertyBase, new()
        {
            Registry.UnRegister(SyringePropertyInfo.Create<T>());
        }
    }
}
