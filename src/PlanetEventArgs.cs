/*
 * Carry the data for Planet's factory and demand events: which factory was added or removed, and
 * which resource was delivered with its count and money earned.
 */
using UnityEngine;
using UnityEngine.UI;

public struct FactoriesChangedEventArgs
{
    public FactoryChangedType ChangeType;
    public Factory Factory;

    public FactoriesChangedEventArgs(FactoryChangedType changeType, Factory factory)
    {
        ChangeType = changeType;
        Factory = factory;
    }
}

public struct DemandSatisfiedEventArgs
{
    public ResourceData ResourceType;
    public int Quantity;
    /// <summary>
    /// Money paid for the delivery after the company's sale price multiplier and rounding.
    /// </summary>
    public int Value;

    public DemandSatisfiedEventArgs(ResourceData resourceType, int quantity, int value)
    {
        ResourceType = resourceType;
        Quantity = quantity;
        Value = value;
    }
}

public struct DemandStateChangedArgs
{
    public ResourceData ResourceType;
    public bool IsSatisified;

    public DemandStateChangedArgs(ResourceData resourceType, bool isSatisified)
    {
        ResourceType = resourceType;
        IsSatisified = isSatisified;
    }
}
