/*
 * Checks tooltips on device parts after a mode and model are chosen, then drives
 * ButtonAdaptationSceneComponent, TranslationSceneComponent and ParticleSystemSceneComponent
 * through the session's set, call and get commands. Set writes a field before a call runs the
 * method, so each Assemble test sets target and flags first. Results are read back from the scene
 * objects, and a get or a log message is read from the text Do returns.
 */
using System.Linq;
using HoloToolkit.UI.InteractableEvents;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;
using Xunit;

public class ToolTipAndToolTests
{
    [Fact]
    public void FocusOnAPartShowsItsTooltip()
    {
        using var s = new Session();
        // Before any model button is pressed, all ten models, model1 to model10, are hidden.
        for (int i = 1; i <= 10; i++) Assert.False(s.Shown("model" + i));
        s.Do("press Offline", "press ModelBtn1", "focus device1Part1");
        Assert.True(s.Shown("device1Part1ToolTip"));
        Assert.Equal("设备1部件1", s.Find("device1Part1ToolTip").GetComponent<ToolTip>().ToolTipText);
        s.Do("unfocus device1Part1");
        Assert.False(s.Shown("device1Part1ToolTip"));
    }

    [Fact]
    public void APartWithSeveralTooltipsShowsEachByNumber()
    {
        using var s = new Session();
        // A part with more than one tooltip has them numbered from 1, and focus shows them all at
        // once.
        s.Do("press Offline", "press ModelBtn1", "focus device1Part2");
        Assert.True(s.Shown("device1Part2ToolTip1"));
        Assert.True(s.Shown("device1Part2ToolTip2"));
        s.Do("unfocus device1Part2");
        Assert.False(s.Shown("device1Part2ToolTip1") || s.Shown("device1Part2ToolTip2"));
    }

    [Fact]
    public void AssembleMakesTheTargetTouchableOnce()
    {
        using var s = new Session();
        // Assemble runs twice on the same target, so the single-element checks below show that the
        // second call adds no duplicate event, outline or box.
        s.Do("set ButtonAdaptationSceneComponent target AssembleTarget", "set ButtonAdaptationSceneComponent meshOutlineMaterial outlineMaterial",
            "set ButtonAdaptationSceneComponent boxMaterial boxMaterial", "call ButtonAdaptationSceneComponent Assemble", "call ButtonAdaptationSceneComponent Assemble");
        GameObject target = s.Find("AssembleTarget");
        Assert.Equal("outlineMaterial", target.GetComponent<MeshOutline>().OutlineMaterial.name);
        // Assert.Single fails if the repeated Assemble added a second receiver.
        Assert.IsType<InteractableOnTouchReceiver>(Assert.Single(target.GetComponent<Interactable>().InteractableEvents).Receiver);
        var box = target.GetComponent<BoundingBox>();
        Assert.Equal("boxMaterial", box.BoxMaterial.name);
        // The box takes its bounds from the target's own BoxCollider.
        Assert.Same(target.GetComponent<BoxCollider>(), box.BoundsOverride);
        // With every scale and rotation handle off and a zero handle size, the box draws its
        // material but offers no handle to resize or rotate.
        Assert.False(box.ShowScaleHandles || box.ShowRotationHandleForX || box.ShowRotationHandleForY || box.ShowRotationHandleForZ);
        Assert.Equal(0f, box.ScaleHandleSize);
        Assert.NotNull(target.GetComponent<NearInteractionTouchableVolume>());
        // With isDrag and isToolTip left unset, no ObjectManipulator is added and no ToolTip
        // exists, even among inactive children.
        Assert.Null(target.GetComponent<ObjectManipulator>());
        Assert.Null(target.GetComponentInChildren<ToolTip>(true));
    }

    [Fact]
    public void AssembleWithDragAndTooltip()
    {
        using var s = new Session();
        s.Do("set ButtonAdaptationSceneComponent target AssembleTarget", "set ButtonAdaptationSceneComponent isDrag true",
            "set ButtonAdaptationSceneComponent isToolTip true", "set ButtonAdaptationSceneComponent toolTipPre ToolTipTemplate",
            "call ButtonAdaptationSceneComponent Assemble");
        GameObject target = s.Find("AssembleTarget");
        // With isDrag set, the manipulator moves the target itself.
        Assert.Same(target.transform, target.GetComponent<ObjectManipulator>().HostTransform);
        ToolTip tip = target.GetComponentInChildren<ToolTip>(true);
        // The tooltip is named after the target plus "ToolTip", its entity takes the same name,
        // and its connector points back at the target.
        Assert.Equal("AssembleTargetToolTip", tip.name);
        Assert.Equal("装配目标", tip.ToolTipText);
        Assert.Equal("AssembleTargetToolTip", tip.GetComponent<VallezaFramework.EntityItem>().entityName);
        Assert.Same(target, tip.GetComponent<ToolTipConnector>().Target);
    }

    [Fact]
    public void AssembleWithATooltipButNoPrefabLogsAndStops()
    {
        using var s = new Session();
        string printed = s.Do("set ButtonAdaptationSceneComponent target AssembleTarget", "set ButtonAdaptationSceneComponent isToolTip true",
            "call ButtonAdaptationSceneComponent Assemble");
        // With isToolTip set and toolTipPre unset, Assemble prints this message and no tooltip is
        // created.
        Assert.Contains("提示预制体为空", printed);
        Assert.Null(s.Find("AssembleTarget").GetComponentInChildren<ToolTip>(true));
    }

    [Fact]
    public void UIAdaptationFitsTheButtonToTheImage()
    {
        using var s = new Session();
        s.Do("set ButtonAdaptationSceneComponent interactable SampleButton", "set ButtonAdaptationSceneComponent image SampleImage",
            "call ButtonAdaptationSceneComponent UIAdaptation");
        Transform button = s.Find("SampleButton").transform;
        // The expected scale and position are fixed values for the SampleImage placed in the
        // session's scene.
        Assert.Equal(new Vector3(2000, 1000, 1000), button.localScale);
        Assert.Equal(new Vector3(100, 50, -16), button.localPosition);
        // The three named children of the button end up inactive.
        Assert.All(new[] { "SeeItSayItLabel", "BackPlate", "IconAndText" }, name => Assert.False(button.Find(name).gameObject.activeSelf));
    }

    [Fact]
    public void CenterPutsTheTargetAtTheMean()
    {
        using var s = new Session();
        // Center takes a comma-separated list of point names and a target name; the expected (1/3,
        // 2/3, 1) is the per-axis mean, each coordinate sum divided by three.
        s.Do("call ButtonAdaptationSceneComponent Center PointA,PointB,PointC CenterTarget");
        Assert.Equal(new Vector3(1 / 3f, 2 / 3f, 1), s.Find("CenterTarget").transform.position);
    }

    [Fact]
    public void TranslationJoinsWordsInCamelCase()
    {
        using var s = new Session();
        // "device run mode" becomes "deviceRunMode": the first word stays lowercase, each later
        // word gets a capital first letter, and the spaces are dropped.
        Assert.Contains("translationContent = \"deviceRunMode\"",
            s.Do("set TranslationSceneComponent content device run mode", "call TranslationSceneComponent Translation", "get TranslationSceneComponent translationContent"));
    }

    [Fact]
    public void ParticleSystemsFollowTheirParentsScale()
    {
        using var s = new Session();
        s.Do("call ParticleSystemSceneComponent SetZoomFollowParent");
        // After the call, every ParticleSystem found in the scene must scale with its hierarchy.
        Assert.All(VallezaFramework.DataFrameComponent.Hierarchy_GetAllObjectsInScene<ParticleSystem>(),
            p => Assert.Equal(ParticleSystemScalingMode.Hierarchy, p.scalingMode));
    }

    [Fact]
    public void EveryOutlineTakesTheWidthAtStart()
    {
        using var s = new Session();
        var outlines = VallezaFramework.DataFrameComponent.Hierarchy_GetAllObjectsInScene<MeshOutline>();
        // At start, with no command run, the scene holds exactly ten outlines and each already has
        // width 0.005.
        Assert.Equal(10, outlines.Count);
        Assert.All(outlines, o => Assert.Equal(0.005f, o.OutlineWidth));
    }
}
