/*
 * Tints every particle system under a star with a color from the global StarColors list. The index
 * comes from the hash of the parent system's display name, reduced by the number of colors.
 * Reading DisplayName may generate a name first.
 */
using UnityEngine;

public class Star : PeriodicBehavior
{
    protected override void Start()
    {
        base.Start();

        // Set the color of the star based on the system it's in.
        SolarSystem system = GetComponentInParent<SolarSystem>();
        ColorList colors = GlobalManager.Instance.GlobalData.StarColors;

        int index = MathUtility.Mod(system.DisplayName.GetHashCode(), colors.Colors.Length);
        Color starColor = colors.Colors[index];
        foreach (ParticleSystem particleSystem in GetComponentsInChildren<ParticleSystem>())
        {
            // Clearing existing particles before restarting means no particles keep the old start
            // color.
            particleSystem.Stop(false, ParticleSystemStopBehavior.StopEmittingAndClear);
            ParticleSystem.MainModule mainModule = particleSystem.main;
            mainModule.startColor = starColor;
            particleSystem.Play();
        }
    }
}
