/*
 * At start, sets the outline width of every MeshOutline found in the scene to this inspector
 * value, which the inspector keeps between 0.001 and 1.
 */
using VallezaFramework;
using Microsoft.MixedReality.Toolkit.Utilities;
using System.Collections.Generic;
using UnityEngine;

public class MeshOutlineSceneComponent : SceneComponent
{
    [Range(0.001f, 1f)]
    public float outlineWidth = 0.001f;

    public override void StartComponent()
    {
        List<MeshOutline> meshOutlines = DataFrameComponent.Hierarchy_GetAllObjectsInScene<MeshOutline>();
        foreach (var item in meshOutlines)
        {
            item.OutlineWidth = outlineWidth;
        }
    }

    public override void EndComponent()
    {
    }
}
