/*
 * Stand-in for Il2CppInterop: the base of every object that wraps a native one, with its unique
 * Pointer and Cast, type injection, the attribute that hides a member from Il2Cpp, and the
 * Il2Cpp enumerator that Unity coroutines run.
 */
using System;
using System.Threading;

namespace Il2CppInterop.Runtime
{
    public class Il2CppObjectBase
    {
        private static long s_lastPointer;

        /// <summary>
        /// Unique per object, standing for the address of the native object.
        /// </summary>
        public nint Pointer { get; } = (nint)Interlocked.Increment(ref s_lastPointer);

        public T Cast<T>() where T : Il2CppObjectBase => (T)this;
    }
}

namespace Il2CppInterop.Runtime.Injection
{
    public static class ClassInjector
    {
        /// <summary>
        /// Managed types run as they are here, so there is nothing to inject.
        /// </summary>
        public static void RegisterTypeInIl2Cpp<T>() where T : class { }
    }
}

namespace Il2CppInterop.Runtime.Attributes
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class HideFromIl2CppAttribute : Attribute { }
}

namespace Il2CppSystem.Collections
{
    public interface IEnumerator
    {
        object? Current { get; }
        bool MoveNext();
    }
}
