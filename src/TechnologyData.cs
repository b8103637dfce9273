/*
 * Defines a research technology asset: its prerequisites, its per-level research cost and the
 * bonuses Company applies while the tech is owned. Company adds the multiplier bonuses onto a base
 * of 1 and takes the highest planet level cap across owned techs.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu]
public class TechnologyData : PeriodicScriptableObject, IDisplayName {
    [Tooltip("The display name of this technology.")]
    public string DisplayName = "";

    [Tooltip("Description string for this technology.")]
    [TextArea(3, 6)]
    public string Description = "";

    [Tooltip("List of technologies that must be acquired before this one.")]
    public TechnologyData[] Prerequisites;

    [Tooltip("Amount of each level of tech research this technology costs.")]
    public int[] Costs = new int[Company.TechResourceLevelCount];

    [Tooltip("Adjustment to the company's max fleet cap.")]
    public PeriodicInt FleetCapModifier = 0;

    [Tooltip("Adjustment to the company's max trade route node count.")]
    public PeriodicInt MaxRouteNodesModifier = 0;

    [Tooltip("Bonus cargo capacity for all ships (1 = +100%).")]
    public float ShipCargoCapBonus;

    [Tooltip("Bonus move speed for all ships (1 = +100%).")]
    public float ShipMoveSpeedBonus;

    [Tooltip("Bonus load/unload speed for all ships (1 = +100%).")]
    public float ShipLoadSpeedBonus;

    [Tooltip("Bonus sale price for all goods (1 = +100%).")]
    public float GoodSalePriceBonus;

    [Tooltip("Planet level cap unlocked. The highest unlocked is used.")]
    public PeriodicInt PlanetLevelCap = 0;

    public string GetDisplayName() {
        return DisplayName;
    }
}
