/*
 * Attaches MRTK hover behaviour to the objects in toolTipObjs, so each object's tooltip appears on
 * focus and hides when focus leaves. InitToolTipObj prepares each object with components,
 * bounds-control settings and a hidden tooltip under a ToolTipParent child, built from
 * templeToolTip. Init registers enter and exit delegates that show or hide tooltip entities by
 * name, so the names set during setup must match the names those delegates build. EndComponent
 * removes the stored delegates.
 */
using VallezaFramework;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.UI.BoundsControl;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class DeviceToolTipSceneComponent : SceneComponent
{
    public List<GameObject> toolTipObjs = new List<GameObject>();
    public BoundsControl.BoxDisplayConfiguration boxMaterial;
    public BoundsControl.ScaleHandlesConfiguration scaleMaterial;
    public BoundsControl.RotationHandlesConfiguration rotationMaterial;
    public BoundsControl.LinksConfiguration linkMaterial;
    public BoundsControl.ProximityEffectConfiguration proximityMaterial;
    public GameObject templeToolTip;

    /// <summary>
    /// Listeners are registered first, then the model1 to model10 entities are hidden.
    /// </summary>
    public override void StartComponent()
    {
        Init();
        DisplayEntity(false, new string[] { "model1", "model2", "model3", "model4", "model5", "model6", "model7", "model8", "model9", "model10" });
    }

    private void InitToolTipObj()
    {
        // Each missing component is added, so a second run on prepared objects reuses what is
        // there instead of stacking duplicates.
        foreach (GameObject obj in toolTipObjs)
        {
            if (obj.GetComponent<EntityItem>() == null)
            {
                obj.AddComponent<EntityItem>();
            }
            //接下来就是设置部件控制器的配置
            if (obj.GetComponent<Interactable>() == null)
            {
                obj.AddComponent<Interactable>();
            }
            if (obj.GetComponent<BoxCollider>() == null)
            {
                obj.AddComponent<BoxCollider>();
            }
            if (obj.GetComponent<NearInteractionTouchableVolume>() == null)
            {
                obj.AddComponent<NearInteractionTouchableVolume>();
            }
            if (obj.GetComponent<BoundsControl>() == null)
            {
                obj.AddComponent<BoundsControl>();
            }
            // The bounds box follows the object's BoxCollider, and the box and handle visuals come
            // from the configurations assigned on this component.
            obj.GetComponent<BoundsControl>().BoundsOverride = obj.GetComponent<BoxCollider>();
            obj.GetComponent<BoundsControl>().BoxDisplayConfig = boxMaterial;
            obj.GetComponent<BoundsControl>().ScaleHandlesConfig = scaleMaterial;
            obj.GetComponent<BoundsControl>().RotationHandlesConfig = rotationMaterial;
            obj.GetComponent<BoundsControl>().LinksConfig = linkMaterial;
            obj.GetComponent<BoundsControl>().HandleProximityEffectConfig = proximityMaterial;

            if (obj.GetComponent<Interactable>() == null)
            {
                obj.AddComponent<Interactable>().enabled = true;
            }
            Interactable interactable = obj.GetComponent<Interactable>();
            // Clearing first keeps repeated runs from piling up receivers, leaving only the focus
            // and press receivers.
            interactable.InteractableEvents.Clear();
            interactable.InteractableEvents.Add(new InteractableEvent() { ReceiverType = typeof(InteractableOnFocusReceiver) });
            interactable.InteractableEvents.Add(new InteractableEvent() { ReceiverType = typeof(InteractableOnPressReceiver) });

            // Without a template this object gets no tooltip; later objects in toolTipObjs still get
            // their setup.
            if (templeToolTip == null)
                continue;
            GameObject toolGo;
            // The Transform-to-bool test is false when there is no child named ToolTipParent, so
            // one is created; otherwise the existing one is reused.
            if (obj.transform.Find("ToolTipParent") == false)
            {
                toolGo = new GameObject();
                toolGo.name = "ToolTipParent";
                toolGo.transform.SetParent(obj.transform);
            }
            else
            {
                toolGo = obj.transform.Find("ToolTipParent").gameObject;
            }
            // The parent sits half the collider's height above the object's origin, for example
            // 0.25 for a collider 0.5 tall.
            toolGo.transform.localPosition = new Vector3(0, obj.GetComponent<BoxCollider>().size.y / 2, 0);
            toolGo.transform.localScale = new Vector3(1, 1, 1);

            GameObject toolObj;
            // Inactive children are searched too, because tooltips are left inactive below; a
            // second run finds the hidden one and does not instantiate the template again.
            if (toolGo.GetComponentInChildren<ToolTip>(true) == null)
            {
                toolObj = Instantiate(templeToolTip, toolGo.transform, false);
            }
            else
            {
                // The search runs from toolGo, so a ToolTip elsewhere under obj is not taken.
                toolObj = toolGo.GetComponentInChildren<ToolTip>(true).transform.gameObject;
            }
            toolObj.transform.localPosition = Vector3.zero;
            //设置显示的信息
            toolObj.name = obj.name + "ToolTip";
            if (toolObj.GetComponent<EntityItem>() == null)
            {
                toolObj.AddComponent<EntityItem>().SetCurrentGameObjectName();
            }
            // The text comes from the descriptionName of the owning object's EntityItem, which the
            // start of the loop makes sure exists.
            toolObj.transform.GetComponentInChildren<ToolTip>(true).ToolTipText = obj.GetComponent<EntityItem>().descriptionName;
            foreach (var item in toolObj.GetComponentsInChildren<Microsoft.MixedReality.Toolkit.Utilities.MixedRealityLineRenderer>(true))
            {
                if (item.GetComponent<MeshRenderer>() != null)
                {
                    ///设置该UI的长宽高
                    item.transform.localScale = new Vector3(0.147f, 0.03875683f, 1);
                }
            }
            ///控制显示与否
            toolObj.SetActive(false);
        }
    }

    private List<Interactable> interactables = new List<Interactable>();

    /// <summary>
    /// Delegates are stored per Interactable so EndComponent can hand RemoveListener the same
    /// instances that were registered.
    /// </summary>
    private Dictionary<Interactable, UnityAction> enterActions = new Dictionary<Interactable, UnityAction>();
    private Dictionary<Interactable, UnityAction> exitActions = new Dictionary<Interactable, UnityAction>();
    [AddListenerEvent]
    private void Init()
    {
        foreach (var item in toolTipObjs)
        {
            // Each object needs an Interactable already; a null one would make the dictionary
            // assignment below throw.
            Interactable interactable = item.GetComponent<Interactable>();
            interactables.Add(interactable);

            enterActions[interactable] = () =>
            {
                // With more than one child under ToolTipParent, the tooltips are expected to carry
                // a suffix starting at 1: an object Pump with three children shows PumpToolTip1,
                // PumpToolTip2 and PumpToolTip3. With one child, the unsuffixed PumpToolTip is
                // shown.
                if (GetEntity<Transform>(item.name).Find("ToolTipParent").childCount > 1)
                {
                    for (int i = 0; i < GetEntity<Transform>(item.name).Find("ToolTipParent").childCount; i++)
                    {
                        ShowToolTip(item.name + "ToolTip" + (i + 1).ToString());
                    }
                }
                else
                {
                    ShowToolTip(item.name + "ToolTip");
                }
            };
            // Mirrors the enter delegate and hides the same set of names.
            exitActions[interactable] = () =>
            {
                if (GetEntity<Transform>(item.name).Find("ToolTipParent").childCount > 1)
                {
                    for (int i = 0; i < GetEntity<Transform>(item.name).Find("ToolTipParent").childCount; i++)
                    {
                        HideToolTip(item.name + "ToolTip" + (i + 1).ToString());
                    }
                }
                else
                {
                    HideToolTip(item.name + "ToolTip");
                }
            };
            MRTKButtonListener.AddListener(interactable, null, enterActions[interactable], exitActions[interactable], () => { }, () => { });
        }
    }

    private void ShowToolTip(string toolTipEntity)
    {
        DisplayEntity(true, toolTipEntity);
    }
    private void HideToolTip(string toolTipEntity)
    {
        DisplayEntity(false, toolTipEntity);
    }
    public override void EndComponent()
    {
        foreach (var interactable in interactables)
        {
            // Every Interactable collected in Init is unhooked before the delegate tables are
            // cleared; clearing them first would make the lookups here throw.
            MRTKButtonListener.RemoveListener(interactable, null, enterActions[interactable], exitActions[interactable], () => { }, () => { });
        }
        enterActions.Clear();
        exitActions.Clear();
    }
}
