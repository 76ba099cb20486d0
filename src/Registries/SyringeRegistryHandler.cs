/*
 * Holds the two process-wide registries, one for custom syringe definitions and one for property
 * types, both created when the class is first used.
 */
namespace ExtraSyringeCustomization.Registries
{
    public static class SyringeRegistryHandler
    {
        public static CustomSyringeRegistry Syringes { get; } = new CustomSyringeRegistry();
        public static CustomSyringePropertyRegistry Properties { get; } = new CustomSyringePropertyRegistry();
    }
}
