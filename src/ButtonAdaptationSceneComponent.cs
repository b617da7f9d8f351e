/*
 * Fits MRTK interaction onto scene objects. UIAdaptation stretches an Interactable button over a
 * UI Image and hides the button's own visual children. Assemble turns `target` into a touchable
 * object with a bounding box, adding each component only when it is missing and optionally adding
 * an outline, drag handling and a tooltip. After adding MeshOutline, Interactable or BoundingBox
 * it waits one frame before configuring it, and existing components are configured at once.
 * Assemble is async void, so callers cannot await it or catch its exceptions. Center moves one
 * transform to the average position of a list.
 */
using Cysharp.Threading.Tasks;
using VallezaFramework;
using HoloToolkit.UI.InteractableEvents;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class ButtonAdaptationSceneComponent : SceneComponent
{
    public Interactable interactable;
    public Image image;
    public GameObject target;
    public Material meshOutlineMaterial;
    public Material boxMaterial;
    public Material BoxGrabbedMaterial;
    public Material wireframeMaterial;
    public Material handleMaterial;
    public Material handleGrabbedMaterial;
    public bool isDrag;
    public bool isToolTip=false;
    public GameObject toolTipPre;
    public GameObject toolTipFollowTarget;
    public bool isMeshOutline = true;

    private string toolTipEntityName;
    private string content;

    public void UIAdaptation()
    {
        // Scale is the image rect size divided by 32 and multiplied by 1000 on x and y, with z
        // fixed at 1000; for example a 64 by 32 image gives a scale of (2000, 1000, 1000).
        interactable.gameObject.transform.localScale = new Vector3(image.rectTransform.rect.width / 32f * 1000,
            image.rectTransform.rect.height / 32f * 1000,
            1000);
        // The image's local position is copied with -16 added on z, so the button lines up with
        // the image only when both share the same parent space.
        interactable.transform.localPosition = image.transform.localPosition + new Vector3(0, 0, -16f);
        // The button must have children named SeeItSayItLabel, BackPlate and IconAndText; if one
        // is missing, Find returns null and the SetActive call throws.
        interactable.transform.Find("SeeItSayItLabel").gameObject.SetActive(false);
        interactable.transform.Find("BackPlate").gameObject.SetActive(false);
        interactable.transform.Find("IconAndText").gameObject.SetActive(false);
    }

    public async void Assemble()
    {
        if (isMeshOutline)
        {
            if (!target.GetComponent<MeshOutline>())
            {
                target.AddComponent<MeshOutline>();
                await UniTask.NextFrame();
            }

            target.GetComponent<MeshOutline>().OutlineMaterial = meshOutlineMaterial;
        }

        if (!target.GetComponent<Interactable>())
        {
            target.AddComponent<Interactable>();
            await UniTask.NextFrame();
        }

        var inter = target.GetComponent<Interactable>();
        // Clearing first means repeated Assemble calls leave exactly one touch receiver rather
        // than stacking a new one on each call.
        inter.InteractableEvents.Clear();
        inter.InteractableEvents.Add(new InteractableEvent
            { ReceiverType = typeof(InteractableOnTouchReceiver) });
        if (!target.GetComponent<BoundingBox>())
        {
            target.AddComponent<BoundingBox>();
            await UniTask.NextFrame();
        }

        var bounding = target.GetComponent<BoundingBox>();
        bounding.Target = target;
        // The box bounds come from the target's BoxCollider, and the grab, wireframe and handle
        // materials come from the serialized fields.
        bounding.BoundsOverride = target.GetComponent<BoxCollider>();
        bounding.BoxMaterial = boxMaterial;
        bounding.BoxGrabbedMaterial = BoxGrabbedMaterial;
        bounding.WireframeMaterial = wireframeMaterial;
        bounding.HandleMaterial = handleMaterial;
        bounding.HandleGrabbedMaterial = handleGrabbedMaterial;
        // Zero handle sizes and all show flags off leave the box visible but with no scale or
        // rotation handles.
        bounding.ScaleHandleSize = 0;
        bounding.RotationHandleSize = 0;
        bounding.ShowScaleHandles = false;
        bounding.ShowRotationHandleForX = false;
        bounding.ShowRotationHandleForY = false;
        bounding.ShowRotationHandleForZ = false;

        if (!target.GetComponent<NearInteractionTouchableVolume>())
        {
            target.AddComponent<NearInteractionTouchableVolume>();
        }

        if (isDrag)
        {
            if (!target.GetComponent<ObjectManipulator>())
            {
                target.AddComponent<ObjectManipulator>();
            }

            // With isDrag on, the manipulator moves the target itself rather than another host
            // transform.
            target.GetComponent<ObjectManipulator>().HostTransform = target.transform;
        }

        // The tooltip is parented under toolTipFollowTarget when one is set, or else under target,
        // and an existing ToolTip child there is reused instead of creating another.
        if (isToolTip)
        {
           
            // A missing prefab stops here, after the outline, touch, bounds and drag setup above
            // is already applied.
            if (toolTipPre == null)
            {
                Debug.LogError("提示预制体为空");
                return;
            }
            GameObject toolTipObj;
            //实例化跟随物体
            if (toolTipFollowTarget == null)
            {
                if (target.transform.GetComponentInChildren<ToolTip>())
                {
                    toolTipObj = target.transform.GetComponentInChildren<ToolTip>().gameObject;
                }
                else toolTipObj = GameObject.Instantiate(toolTipPre, target.transform, false);
            }
            else
            {
                if (toolTipFollowTarget.transform.GetComponentInChildren<ToolTip>())
                {
                    toolTipObj = toolTipFollowTarget.transform.GetComponentInChildren<ToolTip>().gameObject;
                }
                else toolTipObj = GameObject.Instantiate(toolTipPre, toolTipFollowTarget.transform, false);
            }

            // After a 0.1 second wait, the prefab's Pivot/ContentParent/TipBackground child is
            // rescaled and ContentParent is moved down 0.1 on local y; both paths must exist in
            // the prefab.
            await UniTask.Delay(TimeSpan.FromSeconds(0.1f));
            toolTipObj.transform.Find("Pivot/ContentParent/TipBackground").localScale
                = new Vector3(0.114185f, 0.02497678f, 1f);
            toolTipObj.transform.Find("Pivot/ContentParent/").localPosition = new Vector3(0, -0.1f, 0);
            if (toolTipObj == null)
            {
                Debug.LogError("提示未正确实例化为空");
                return;
            }

            var tip = toolTipObj.GetComponent<ToolTip>();
            var tipconnect = toolTipObj.GetComponent<ToolTipConnector>();
            // The connector line points to the same object the tooltip was parented under.
            if (toolTipFollowTarget == null)
            {
                tipconnect.Target = target;
            }
            else
            {
                tipconnect.Target = toolTipFollowTarget;
            }

            // Target must carry an EntityItem, and its descriptionName becomes the tooltip text.
            content = target.GetComponent<EntityItem>().descriptionName;
            tip.ToolTipText = content;
            if (!toolTipObj.GetComponent<EntityItem>())
            {
                toolTipObj.AddComponent<EntityItem>();
            }

            // For example, an entityName of "Valve" gives "ValveToolTip", which is used both as
            // the object name and as the tooltip's own EntityItem entityName.
            toolTipEntityName = target.GetComponent<EntityItem>().entityName + "ToolTip";
            toolTipObj.name = toolTipEntityName;
            toolTipObj.GetComponent<EntityItem>().entityName = toolTipEntityName;
        }
    }

    public override void StartComponent()
    {
       
    }

    public override void EndComponent()
    {
        
    }

    /// <summary>
    /// 中心化指定obj并将其赋给target
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="target"></param>
    public void Center(List<Transform> obj,Transform target)
    {
        // Averages the world positions and sets only the position of `target`; for example (0,0,0)
        // and (2,4,0) place it at (1,2,0).
        Vector3 centerPos = Vector3.zero;
        foreach (var item in obj)
        {
            centerPos += item.position;
        }

        target.transform.position = centerPos/obj.Count;
    }
}
