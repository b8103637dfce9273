using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// A container of <see cref="ResourceData"/> items that belong to an entity.
/// </summary>
/// <remarks>
/// BaseStorage (Stack, Height, Quantity)
/// Stack - Max Items per stack
/// Height - Max number of items
/// Quantity - Max number of stacks
/// </remarks>
public class Inventory : PeriodicBehavior, IEnumerable<ItemStack>, ISaveLoadable {
    // BEGIN Save / Load interface.

    public void Save( SaveWriter writer )
    {
        // Order must match Load: capacity, stack count, then each stack.
        writer.Write( m_itemCapacity );
        writer.Write( m_items.Count );

        foreach( ItemStack stack in m_items )
        {
            stack.Save( writer );
        }
    }

    public void Load( SaveReader reader )
    {
        // Goes through the property so capacity listeners are told.
        ItemCapacity = reader.ReadInt32();

        int count = reader.ReadInt32();
        m_items.Clear();

        for( int i = 0; i < count; i++ )
        {
            ItemStack stack = ItemStack.Load( reader );

            // Stacks whose item no longer loads are dropped.
            if( stack.Item )
            {
                m_items.Add( stack );
                NotifyAdded( stack.Item, stack.Quantity );
            }
        }
    }

    public void PostLoad()
    {
    }

    // END Save / Load interface.

    /// <summary>
    /// Returns true if the given item can be added to this inventory.
    /// </summary>
    public bool CanAdd( ResourceData item )
    {
        return CanAdd( item, 1 );
    }

    /// <summary>
    /// Returns true if the given quantity of item can be added to this inventory.
    /// </summary>
    public bool CanAdd( ResourceData item, int quantity )
    {
        // An item capacity of 0 means no limit.
        if( m_itemCapacity > 0 )
        {
            // The total is summed again on every check, which costs one pass over the stacks.
            if( TotalItemCount + quantity > m_itemCapacity )
            {
                return false;
            }
        }

        int stackers = 0;
        PeriodicInt spaceInStacks = 0;

        // Enumerate matching pre-existing stacks
        foreach( ItemStack stack in m_items )
        {
            if( stack.Item == item )
            {
                ++stackers;
                spaceInStacks += PeriodicInt.Max( 0, MaxStackHeight - stack.Quantity );
            }
        }

        // Stacks still needed for what won't fit in existing stacks: with 3 free spaces, a stack
        // height of 10 and 25 to add, 22 left over needs 3 new stacks.
        PeriodicInt newSpaceNeeded = PeriodicInt.DivideRoundUp( quantity - spaceInStacks, MaxStackHeight );

        // A stack capacity of 0 means no limit; the per-type limit always applies.
        if( StackCapacity > 0 && m_items.Count + newSpaceNeeded > StackCapacity
            || stackers + newSpaceNeeded > MaxStacksPerType )
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Returns true if the given item can be added to this inventory.
    /// </summary>
    public bool CanAdd( ItemStack stack )
    {
        return CanAdd( stack.Item, stack.Quantity );
    }

    /// <summary>
    /// Returns true if the given item is contained in the inventory.
    /// </summary>
    public bool Contains( ResourceData item )
    {
        foreach( ItemStack stack in m_items )
        {
            if( stack.Item == item )
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Add an item to this inventory.
    /// </summary>
    public void Add( ResourceData item )
    {
        if( item == null )
        {
            throw new ArgumentNullException( "item" );
        }

        if( !CanAdd( item ) )
        {
            return;
        }

        foreach( ItemStack stack in m_items )
        {
            // A full stack is passed over, so a new one starts as CanAdd assumed.
            if( stack.Item == item && stack.Quantity < MaxStackHeight )
            {
                ++stack.Quantity;
                NotifyAdded( item, 1 );
                return;
            }
        }

        AddHelper( new ItemStack( item, 1 ) );
    }

    /// <summary>
    /// Add multiple instances of the same item to this inventory.
    /// </summary>
    public void Add( ResourceData item, int quantity )
    {
        if( item == null )
        {
            throw new ArgumentNullException( "item" );
        }

        // If it cannot be added, the whole quantity is ignored; a partial amount is never added.
        if( !CanAdd( item, quantity ) )
        {
            return;
        }

        // Tops up stacks with room, then starts new stacks no taller than MaxStackHeight; by index,
        // as a listener may take items out.
        for( int i = 0; i < m_items.Count && quantity > 0; i++ )
        {
            ItemStack stack = m_items[i];
            if( stack.Item == item && stack.Quantity < MaxStackHeight )
            {
                int added = MaxStackHeight.IsInfinity ? quantity : Math.Min( quantity, (int)MaxStackHeight - stack.Quantity );
                stack.Quantity += added;
                quantity -= added;
                NotifyAdded( item, added );
            }
        }

        while( quantity > 0 )
        {
            int height = MaxStackHeight.IsInfinity ? quantity : Math.Min( quantity, (int)MaxStackHeight );
            quantity -= height;
            AddHelper( new ItemStack( item, height ) );
        }
    }

    /// <summary>
    /// Add an item stack to this inventory.
    /// </summary>
    public void Add( ItemStack stack )
    {
        if( stack == null )
        {
            throw new ArgumentNullException( "stack" );
        }

        if( !CanAdd( stack ) )
        {
            return;
        }

        foreach( ItemStack selfStack in m_items )
        {
            if( selfStack.Item == stack.Item )
            {
                // Tops up the matching stacks, then starts new ones, as CanAdd planned.
                Add( stack.Item, stack.Quantity );
                return;
            }
        }

        // The caller's stack object is stored as is, so later changes to it change this inventory; one
        // taller than MaxStackHeight is split as CanAdd planned.
        if( stack.Quantity > MaxStackHeight )
        {
            Add( stack.Item, stack.Quantity );
            return;
        }

        AddHelper( stack );
    }

    private void AddHelper( ItemStack stack )
    {
        m_items.Add( stack );
        NotifyAdded( stack.Item, stack.Quantity );
    }

    private void NotifyAdded( ResourceData item, int quantity )
    {
        if( OnInventoryChanged != null )
        {
            OnInventoryChanged( this, new InventoryChangedEventArgs( InventoryChangeEvent.ItemAdded, item, quantity ) );
        }
    }

    /// <summary>
    /// Remove an item from this inventory. Returns the remaining quantity that could not be removed.
    /// </summary>
    public int Remove( ResourceData item, int quantity = 1 )
    {
        if( item == null )
        {
            throw new ArgumentNullException( "item" );
        }

        if( quantity == 0 )
        {
            return quantity;
        }

        if( quantity < 0 )
        {
            throw new ArgumentOutOfRangeException( "quantity", quantity, "Cannot be negative." );
        }

        int former = quantity;

        // Takes from the newest stacks first.
        for( int i = m_items.Count - 1; i >= 0; --i )
        {
            ItemStack stack = m_items[i];

            if( stack.Item == item )
            {
                if( stack.Quantity > quantity )
                {
                    stack.Quantity -= quantity;
                    NotifyRemoved( item, quantity );
                    return 0;
                }
                else
                {
                    quantity -= stack.Quantity;
                    m_items.RemoveAt( i );

                    if( quantity <= 0 )
                    {
                        NotifyRemoved( item, former );
                        return 0;
                    }
                }
            }
        }

        // Reports only what was actually removed; the return value is what is still missing.
        NotifyRemoved( item, former - quantity );
        return quantity;
    }

    /// <summary>
    /// Removes all instances of the given item from this inventory. Returns the number removed.
    /// </summary>
    public int RemoveAll( ResourceData item )
    {
        if( item == null )
        {
            throw new ArgumentNullException( "item" );
        }

        int count = 0;

        for( int i = m_items.Count - 1; i >= 0; --i )
        {
            ItemStack stack = m_items[i];

            if( stack.Item == item )
            {
                count += stack.Quantity;
                m_items.RemoveAt( i );
            }
        }

        // Raised even when nothing was removed, with a quantity of 0.
        NotifyRemoved( item, count );
        return count;
    }

    private void NotifyRemoved( ResourceData item, int quantity )
    {
        if( OnInventoryChanged != null )
        {
            OnInventoryChanged( this, new InventoryChangedEventArgs( InventoryChangeEvent.ItemRemoved, item, quantity ) );
        }
    }

    /// <summary>
    /// Returns the number of items of the given name in this Inventory.
    /// </summary>
    public int Count( ResourceData item )
    {
        if( item == null )
        {
            throw new ArgumentNullException( "item" );
        }

        int count = 0;

        for( int i = m_items.Count - 1; i >= 0; --i )
        {
            ItemStack stack = m_items[i];

            if( stack.Item == item )
            {
                count += stack.Quantity;
            }
        }

        return count;
    }

    /// <summary>
    /// Returns true there are at least the given quantity of the given item in this inventory.
    /// </summary>
    public bool Contains( ResourceData item, int quantity )
    {
        if( item == null )
        {
            throw new ArgumentNullException( "item" );
        }

        if( quantity == 0 )
        {
            return true;
        }

        if( quantity < 0 )
        {
            throw new ArgumentOutOfRangeException( "quantity", quantity, "Cannot be negative." );
        }

        for( int i = m_items.Count - 1; i >= 0; --i )
        {
            ItemStack stack = m_items[i];

            if( stack.Item == item )
            {
                if( stack.Quantity >= quantity )
                {
                    return true;
                }
                else
                {
                    quantity -= stack.Quantity;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// The maximum size of a single stack in this inventory.
    /// </summary>
    [Tooltip( "The maximum size of a single stack in this inventory." )]
    public PeriodicInt MaxStackHeight = PeriodicInt.PositiveInfinity;

    /// <summary>
    /// Maximum number of stacks of a single item type.
    /// </summary>
    [Tooltip( "The maximum number of stacks of a single item type." )]
    public PeriodicInt MaxStacksPerType = PeriodicInt.PositiveInfinity;

    /// <summary>
    /// The number of stacks this inventory can hold. 0 = infinite
    /// </summary>
    [Tooltip( "The number of stacks this inventory can hold. 0 = infinite" )]
    public int StackCapacity;

    /// <summary>
    /// The number of items this inventory can hold. 0 = infinite
    /// </summary>
    [Tooltip( "The number of items this inventory can hold. 0 = infinite" )]
    [FormerlySerializedAs( "ItemCapacity" )]
    [SerializeField]
    private int m_itemCapacity;

    public event Action<Inventory, InventoryChangedEventArgs> OnInventoryChanged;

    /// <summary>
    /// The items contained in this inventory.
    /// </summary>
    public List<ItemStack> Items { get { return m_items; } }

    private List<ItemStack> m_items = new List<ItemStack>();

    /// <summary>
    /// The total number of items this inventory contains, across all stacks.
    /// </summary>
    public int TotalItemCount
    {
        get
        {
            int count = 0;

            foreach( ItemStack stack in Items )
            {
                count += stack.Quantity;
            }

            return count;
        }
    }

    /// <summary>
    /// Returns true if adding another item would exceed the number of items this inventory supports in total.
    /// </summary>
    public bool IsAtItemCapacity { get { return m_itemCapacity > 0 && TotalItemCount >= m_itemCapacity; } }
    /// <summary>
    /// With a stack capacity of 0, meaning no limit, this is always false.
    /// </summary>
    public bool IsAtStackCapacity { get { return StackCapacity > 0 && Items.Count >= StackCapacity; } }

    /// <summary>
    /// Total number of item units this inventory supports. 0 for infinite.
    /// </summary>
    public int ItemCapacity
    {
        get { return m_itemCapacity; }
        set
        {
            m_itemCapacity = value;

            if( OnItemCapacityChanged != null )
            {
                OnItemCapacityChanged( this, m_itemCapacity );
            }
        }
    }

    public event Action<Inventory, int> OnItemCapacityChanged;

    public IEnumerator<ItemStack> GetEnumerator()
    {
        return m_items.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return m_items.GetEnumerator();
    }
}

public struct InventoryChangedEventArgs {
    /// <summary>
    /// Default value: no event and no item.
    /// </summary>
    public static InventoryChangedEventArgs Empty;

    public readonly InventoryChangeEvent Event;
    public readonly ResourceData Item;
    public readonly int Quantity;

    public InventoryChangedEventArgs( InventoryChangeEvent evt, ResourceData item, int quantity )
    {
        Event = evt;
        Item = item;
        Quantity = quantity;
    }
}
