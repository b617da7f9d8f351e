/*
 * SetZoomFollowParent switches every particle system found in the scene to hierarchy scaling, so
 * its size follows parent transforms. StartComponent does nothing, so this applies only when
 * called.
 */
using VallezaFramework;
using System.Collections.Generic;
using UnityEngine;

public class ParticleSystemSceneComponent : SceneComponent
{
    public override void StartComponent()
    {
    }

    public override void EndComponent()
    {
    }

    public void SetZoomFollowParent()
    {
        List<ParticleSystem> particleSystems = DataFrameComponent.Hierarchy_GetAllObjectsInScene<ParticleSystem>();
        foreach (var item in particleSystems)
        {
            item.scalingMode = ParticleSystemScalingMode.Hierarchy;
        }
    }
}
