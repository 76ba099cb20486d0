/*
 * Stand-in for the game's own assemblies: game state and clock, the item data blocks and their
 * init, the syringe item with its three-step use coroutine, the hint layer, and sound event IDs.
 * Only what the plug-in and the example host call; methods that Harmony patches are kept from
 * being inlined.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using GameData;
using Il2CppInterop.Runtime;
using Player;
using UnityEngine;

public enum eGameStateName { Lobby, InLevel }

public enum InventorySlot { Consumable }

public static class GameStateManager
{
    public static eGameStateName CurrentStateName { get; private set; } = eGameStateName.Lobby;

    /// <summary>
    /// Leaving the level runs its cleanup, which GTFO.API hands on to LevelAPI.OnLevelCleanup.
    /// </summary>
    public static void ChangeState(eGameStateName state)
    {
        var wasInLevel = CurrentStateName == eGameStateName.InLevel;
        CurrentStateName = state;
        if (wasInLevel && state != eGameStateName.InLevel) GTFO.API.LevelAPI.InvokeLevelCleanup();
    }
}

public static class Clock
{
    /// <summary>
    /// Game time in seconds, advanced by UnityEngine.FrameDriver.
    /// </summary>
    public static float Time { get; internal set; }
}

public static class GuiManager
{
    public static InteractionGuiLayer InteractionLayer { get; } = new();
}

public sealed class InteractionGuiLayer
{
    public string? TimedPrompt { get; private set; }

    public void SetTimedInteractionPrompt(string text, float time)
    {
        TimedPrompt = text;
        Console.WriteLine($"[Hint] {text} ({time}s)");
    }
}

public sealed class CellSoundPlayer
{
    private readonly string m_ownerName;
    public List<uint> Posted { get; } = new();

    public CellSoundPlayer(string ownerName)
    {
        m_ownerName = ownerName;
    }

    public void Post(uint eventID)
    {
        Posted.Add(eventID);
        var name = typeof(AK.EVENTS).GetFields().FirstOrDefault(f => (uint)f.GetRawConstantValue()! == eventID)?.Name;
        Console.WriteLine($"[Sound] {m_ownerName}: {name ?? eventID.ToString()}");
    }
}

public struct pItemData_Custom
{
    public float ammo;
}

public sealed class FirstPersonItemHolder
{
    public bool ItemHiddenTrigger;

    public void AnimationSequenceEnd() => ItemHiddenTrigger = false;
}

public class ItemEquippable : MonoBehaviour
{
    public ItemDataBlock ItemDataBlock = null!;
    public PlayerAgent Owner = null!;
    private pItemData_Custom m_customData;

    public FirstPersonItemHolder FPItemHolder => Owner.FPItemHolder;

    public pItemData_Custom GetCustomData() => m_customData;

    public void SetCustomData(pItemData_Custom data, bool sync) => m_customData = data;
}

public sealed class SyringeFirstPerson : ItemEquippable
{
    /// <summary>
    /// The fraction of max health that the game's own syringe heals.
    /// </summary>
    public const float OwnHealFraction = 0.2f;

    public bool m_applyTriggered;

    /// <summary>
    /// The player's use input: starts the use coroutine unless one is applying already.
    /// </summary>
    public void Use()
    {
        if (m_applyTriggered) return;
        m_applyTriggered = true;
        StartCoroutine(new _ApplySyringe_d__18(this));
    }

    /// <summary>
    /// Putting the syringe away stops its use coroutine wherever it is.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnUnWield()
    {
        StopAllCoroutines();
        m_applyTriggered = false;
    }

    /// <summary>
    /// The game's use coroutine: setup, inject (the game's own heal) and cleanup (one use
    /// consumed, the slot cleared after the last), with waits between them.
    /// </summary>
    public sealed class _ApplySyringe_d__18 : Il2CppObjectBase, Il2CppSystem.Collections.IEnumerator
    {
        public int __1__state;
        public object? __2__current;
        public SyringeFirstPerson __4__this;

        public _ApplySyringe_d__18(SyringeFirstPerson self)
        {
            __4__this = self;
        }

        public object? Current => __2__current;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool MoveNext()
        {
            var self = __4__this;
            switch (__1__state)
            {
                case 0:
                    __1__state = 1;
                    __2__current = new WaitForSeconds(0.3f);
                    return true;
                case 1:
                    self.Owner.Damage.AddHealth(self.Owner.Damage.HealthMax * OwnHealFraction);
                    __1__state = 2;
                    __2__current = new WaitForSeconds(0.7f);
                    return true;
                case 2:
                    __1__state = 3;
                    var data = self.GetCustomData();
                    data.ammo -= 1f;
                    if (data.ammo <= 0f) PlayerBackpackManager.ClearLocalSlot(self.ItemDataBlock.inventorySlot);
                    else self.SetCustomData(data, true);
                    self.m_applyTriggered = false;
                    return false;
                default:
                    return false;
            }
        }
    }
}

namespace AK
{
    public static class EVENTS
    {
        public const uint BUTTONGENERICBLIPDENIED = 1001;
        public const uint EXPLOSION = 1002;
    }
}

namespace GameData
{
    public class GameDataBlockBase<T> where T : GameDataBlockBase<T>
    {
        /// <summary>
        /// Null until the game's data init has run.
        /// </summary>
        public static Dictionary<uint, T>? s_blockByID;

        public uint persistentID;
        public string name = "";

        public static T GetBlock(uint id) => s_blockByID![id];
    }

    public sealed class ItemDataBlock : GameDataBlockBase<ItemDataBlock>
    {
        public string publicName = "";
        public InventorySlot inventorySlot = InventorySlot.Consumable;
    }

    public static class GameDataInit
    {
        /// <summary>
        /// Fills the block tables; the items stand for the game's data files.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Initialize(IEnumerable<ItemDataBlock> items)
        {
            GameDataBlockBase<ItemDataBlock>.s_blockByID = items.ToDictionary(b => b.persistentID);
        }
    }
}
