/*
 * Empty base type for property settings objects; SyringePropertyBase<T> requires its T to derive
 * from it.
 */
using Flaff.Collections.Registries;
using Il2CppSystem.Collections;
using Player;

namespace ExtraSyringeCustomization.Properties
{
    public class SyringePropertyData
    {
    }
}
