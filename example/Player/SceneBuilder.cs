// The host's part: the scene that the Unity editor would have saved, built in code with
// placeholder art (blank materials, named silent clips, plain text) and placeholder data for ten
// models, holding the values an inspector would hold.
using System;
using System.Collections.Generic;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.UI.BoundsControl;
using Microsoft.MixedReality.Toolkit.Utilities;
using Microsoft.MixedReality.Toolkit.Utilities.Solvers;
using QRTracking;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VallezaFramework;

public class SceneBuilder
{
    /// <summary>Materials, clips, prefabs and configurations by name, as the editor's asset picker offers them.</summary>
    public readonly Dictionary<string, UnityEngine.Object> Assets = new Dictionary<string, UnityEngine.Object>();

    /// <summary>
    /// Contents, NormalValues and Units are parallel arrays indexed by run-data row; row 0 is 压力 at
    /// 12500.5 Pa.
    /// </summary>
    private static readonly string[] Contents = { "压力", "流量", "温度", "进料量", "压强", "液位" };
    private static readonly float[] NormalValues = { 12500.5f, 1234.5f, 250f, 12.8f, 3.7f, 56.2f };
    private static readonly string[] Units = { "Pa", "kg/h", "°C", "m³/h", "MPa", "%" };
    /// <summary>
    /// Rows per model, indexed by model number minus one; no entry exceeds the six rows that the
    /// arrays and the NormalRun table hold.
    /// </summary>
    private static readonly int[] RowCounts = { 3, 5, 6, 4, 5, 3, 6, 4, 5, 6 };

    public SceneBuilder(string cloudPlatformUrl)
    {
        // Seven shared materials are registered by name so the inspector commands and ModelSelect
        // can find them.
        foreach (var name in new[] { "transparentMaterial", "outlineMaterial", "boxMaterial", "boxGrabbedMaterial", "wireframeMaterial", "handleMaterial", "handleGrabbedMaterial" })
            Asset(new Material(name));
        // Both prefabs are built first because the scene below uses them.
        GameObject qrCodePrefab = QRCodePrefab();
        GameObject toolTipTemplate = ToolTipTemplate();

        // Env starts hidden and holds the ten models and their labels under
        // MixedRealitySceneContent.
        Transform sceneContent = Entity("MixedRealitySceneContent", null).transform;
        Transform env = Entity("Env", sceneContent, false).transform;
        Entity("EnvOperationCanvas", env);
        var toolTipObjs = new List<GameObject>();
        var operationData = new List<ModelSelectSceneComponent.OperationInfo>();
        // Models 1 to 10 append their operation data in order, so entry i-1 belongs to model i,
        // and each model adds its first part to toolTipObjs.
        for (int i = 1; i <= 10; i++) operationData.Add(Model(i, env, toolTipObjs));
        // device1Part2 is looked up after the models exist and added last, making eleven tool-tip
        // objects; it alone gets two hidden tips, one per face.
        GameObject twoTips = EntityItemOf("device1Part2").gameObject;
        toolTipObjs.Add(twoTips);
        Transform tipParent = Node("ToolTipParent", twoTips.transform).transform;
        for (int i = 1; i <= 2; i++)
        {
            // Each tip is a copy of the template that is named, given an entity and hidden.
            GameObject tip = UnityEngine.Object.Instantiate(toolTipTemplate, tipParent, false);
            tip.name = "device1Part2ToolTip" + i;
            tip.AddComponent<EntityItem>().SetCurrentGameObjectName();
            tip.GetComponent<ToolTip>().ToolTipText = "设备1部件2（第" + i + "面）";
            tip.SetActive(false);
        }

        EnvMovePanel(sceneContent);
        Transform picker = Entity("ModelSelect", sceneContent).transform;
        // Ten button entities, ModelBtn1 to ModelBtn10, one per model.
        for (int i = 1; i <= 10; i++) Button("ModelBtn" + i, picker, true);
        // Player's hand command fires the events of this palm-up constraint.
        Entity("HandMenu", sceneContent, true, typeof(HandConstraintPalmUp));
        Entity("QRCodesManager", null, true, typeof(QRCodesManager));
        Views();
        AdaptationSamples();

        GameObject framework = Node("Framework", null, true, typeof(FrameworkRoot));
        // Clips intro1 to intro10 match the audioName that each model's operation data gives.
        for (int i = 1; i <= 10; i++) framework.GetComponent<FrameworkRoot>().audioClips.Add(Asset(new AudioClip("intro" + i)));
        // Each scene component sits on its own child of SceneComponents, named after its type.
        Transform components = Node("SceneComponents", null).transform;
        var buttonAudio = Component<ButtonAudioSceneComponent>(components);
        buttonAudio.MRTK_ButtonPress = Asset(new AudioClip("MRTK_ButtonPress"));
        buttonAudio.MRTK_ButtonUnpress = Asset(new AudioClip("MRTK_ButtonUnpress"));
        var envMove = Component<EnvMoveSceneComponent>(components);
        // Ten move entries, the same count as the models.
        for (int i = 0; i < 10; i++) envMove.envMoveDataList.Add(new EnvMoveData());
        var modelSelect = Component<ModelSelectSceneComponent>(components);
        modelSelect.operationData = operationData;
        // The same material instance registered above, so the asset and the component share it.
        modelSelect.transparentMaterial = (Material)Assets["transparentMaterial"];
        var toolTips = Component<DeviceToolTipSceneComponent>(components);
        toolTips.toolTipObjs = toolTipObjs;
        // Bounds-control configurations are registered as assets so that set can assign them by
        // name.
        toolTips.boxMaterial = Asset(new BoundsControl.BoxDisplayConfiguration { name = "BoxDisplayConfig" });
        toolTips.scaleMaterial = Asset(new BoundsControl.ScaleHandlesConfiguration { name = "ScaleHandlesConfig" });
        toolTips.rotationMaterial = Asset(new BoundsControl.RotationHandlesConfiguration { name = "RotationHandlesConfig" });
        toolTips.linkMaterial = Asset(new BoundsControl.LinksConfiguration { name = "LinksConfig" });
        toolTips.proximityMaterial = Asset(new BoundsControl.ProximityEffectConfiguration { name = "ProximityEffectConfig" });
        toolTips.templeToolTip = toolTipTemplate;
        Component<HandMenuSceneComponent>(components);
        Component<ScanQRCodeSceneComponent>(components).quCodePre = qrCodePrefab;
        var cloud = Component<CloudPlatformSceneComponent>(components);
        // Each URL is the base followed by a path, for example the base plus /login.
        cloud.loginUrl = cloudPlatformUrl + "/login";
        cloud.experimentUrl = cloudPlatformUrl + "/experiment";
        cloud.expStepUrl = cloudPlatformUrl + "/expstep";
        Component<ButtonAdaptationSceneComponent>(components);
        Component<TranslationSceneComponent>(components);
        Component<ParticleSystemSceneComponent>(components);
        Component<MeshOutlineSceneComponent>(components).outlineWidth = 0.005f;
        // The start component is given ModelSelect, the name of the view built in Views.
        Component<GameStartInitSceneComponent>(components).viewType = "ModelSelect";
    }

    /// <summary>
    /// Registers by name, replacing any earlier asset of the same name, and returns the asset so
    /// calls can nest.
    /// </summary>
    private T Asset<T>(T asset) where T : UnityEngine.Object
    {
        Assets[asset.name] = asset;
        return asset;
    }

    /// <summary>
    /// Parents without changing the local transform, with a null parent making a root object, and
    /// sets the active state last.
    /// </summary>
    private static GameObject Node(string name, Transform parent, bool active = true, params Type[] components)
    {
        var go = new GameObject(name, components);
        go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// The entity name always equals the object's name.
    /// </summary>
    private static GameObject Entity(string name, Transform parent, bool active = true, params Type[] components)
    {
        GameObject go = Node(name, parent, active, components);
        go.AddComponent<EntityItem>().entityName = name;
        return go;
    }

    /// <summary>
    /// Returns the first entity in the scene with that entity name.
    /// </summary>
    private static EntityItem EntityItemOf(string name) =>
        DataFrameComponent.Hierarchy_GetAllObjectsInScene<EntityItem>().Find(e => e.entityName == name);

    private static T Component<T>(Transform parent) where T : Component => Node(typeof(T).Name, parent, true, typeof(T)).GetComponent<T>();

    /// <summary>A HoloLens 2 button: event 0 of its Interactable is a focus receiver, event 1 a press receiver.</summary>
    private static GameObject Button(string name, Transform parent, bool entity = false)
    {
        GameObject go = entity ? Entity(name, parent) : Node(name, parent);
        var interactable = go.AddComponent<Interactable>();
        interactable.InteractableEvents.Add(new InteractableEvent { ReceiverType = typeof(InteractableOnFocusReceiver) });
        interactable.InteractableEvents.Add(new InteractableEvent { ReceiverType = typeof(InteractableOnPressReceiver) });
        go.AddComponent<PressableButtonHoloLens2>();
        return go;
    }

    /// <summary>A button with its two images: the plain one shown, the selected one hidden.</summary>
    private static void SelectButton(Transform parent, string name, string noSelect, string select)
    {
        // The two images are siblings of the button, not its children.
        Node(noSelect, parent, true, typeof(Image));
        Node(select, parent, false, typeof(Image));
        Button(name, parent);
    }

    /// <summary>
    /// The given type must carry a UI Text or a TMP_Text; the text goes to whichever is present.
    /// </summary>
    private static GameObject Text(string name, Transform parent, string text, Type type)
    {
        GameObject go = Node(name, parent, true, type);
        if (go.GetComponent<Text>() is Text uiText) uiText.text = text;
        else go.GetComponent<TMP_Text>().text = text;
        return go;
    }

    private GameObject QRCodePrefab()
    {
        GameObject prefab = new GameObject("QRCode").MarkAsPrefab();
        prefab.AddComponent<QRCode>();
        prefab.AddComponent<EntityItem>().entityName = "QRCode";
        prefab.AddComponent<QRCodeAddToEntity>();
        return Asset(prefab);
    }

    private GameObject ToolTipTemplate()
    {
        GameObject prefab = new GameObject("ToolTipTemplate").MarkAsPrefab();
        prefab.AddComponent<ToolTip>();
        prefab.AddComponent<ToolTipConnector>();
        // The template's inside is Pivot, ContentParent and TipBackground nested in that order,
        // plus a Line with a line renderer and a mesh renderer.
        Node("TipBackground", Node("ContentParent", Node("Pivot", prefab.transform).transform).transform);
        Node("Line", prefab.transform, true, typeof(MixedRealityLineRenderer), typeof(MeshRenderer));
        return Asset(prefab);
    }

    /// <summary>
    /// Model i: a device whose last child is the outer shell, two outer parts, one inner part, an
    /// effect and a label, with its operation data and run data.
    /// </summary>
    private ModelSelectSceneComponent.OperationInfo Model(int i, Transform env, List<GameObject> toolTipObjs)
    {
        // Model i sits under Env and holds device i and a hidden effect; its label tx i sits
        // beside it under Env.
        Transform model = Entity("model" + i, env).transform;
        Transform device = Entity("device" + i, model).transform;
        Material outer = Asset(new Material("device" + i + "Material"));
        Material inner = Asset(new Material("device" + i + "InnerMaterial"));
        for (int p = 1; p <= 2; p++)
        {
            GameObject part = Entity("device" + i + "Part" + p, device, true, typeof(MeshRenderer));
            // Both parts share one outer material instance, so a change to it shows on both.
            part.GetComponent<MeshRenderer>().sharedMaterial = outer;
            part.GetComponent<EntityItem>().descriptionName = "设备" + i + "部件" + p;
        }
        // Only part 1 gets an outline and a place in toolTipObjs.
        GameObject part1 = device.Find("device" + i + "Part1").gameObject;
        part1.AddComponent<MeshOutline>();
        toolTipObjs.Add(part1);
        Entity("device" + i + "Inner", device, true, typeof(MeshRenderer)).GetComponent<MeshRenderer>().sharedMaterial = inner;
        // The shell is added last so it is the device's last child, and it gets its own material.
        Entity("device" + i + "Shell", device, true, typeof(MeshRenderer)).GetComponent<MeshRenderer>().sharedMaterial = Asset(new Material("device" + i + "ShellMaterial"));
        Entity("effect" + i, model, false, typeof(ParticleSystem));
        Entity("tx" + i, env, true, typeof(Text)).GetComponent<Text>().text = "设备" + i;
        var runData = new List<ModelSelectSceneComponent.RunData>();
        // Model 1 gets RowCounts[0] = 3 rows: 压力 12500.5 Pa, 流量 1234.5 kg/h and 温度 250 °C, each
        // with a 0.5 interval.
        for (int r = 0; r < RowCounts[i - 1]; r++)
            runData.Add(new ModelSelectSceneComponent.RunData { content = Contents[r], normalValue = NormalValues[r], unit = Units[r], interval = 0.5f });
        // Every name here refers to something built above: the device and effect entities, the two
        // parts, the inner part and clip intro i.
        return new ModelSelectSceneComponent.OperationInfo
        {
            deviceName = "device" + i,
            offset = new Vector3(0, 0.5f, 0.2f),
            localAngle = new Vector3(0, 30, 0),
            effectName = "effect" + i,
            materialList = new List<string> { "device" + i + "Part1", "device" + i + "Part2" },
            transparentList = new List<string> { "device" + i + "Inner" },
            audioName = "intro" + i,
            modelName = "设备" + i,
            runDataList = runData
        };
    }

    private static void EnvMovePanel(Transform parent)
    {
        Transform panel = Entity("EnvMove", parent).transform;
        // Move, Rot and Scale on each axis give nine value texts starting at 0 and eighteen
        // buttons named like RotYValueAdd and RotYValueSub.
        foreach (var kind in new[] { "Move", "Rot", "Scale" })
            foreach (var axis in new[] { "X", "Y", "Z" })
            {
                // The text is a plain node, so its entity is added afterwards with the same name.
                Text(kind + axis + "Value", panel, "0", typeof(TextMeshProUGUI)).AddComponent<EntityItem>().entityName = kind + axis + "Value";
                Button(kind + axis + "ValueAdd", panel, true);
                Button(kind + axis + "ValueSub", panel, true);
            }
        Button("Hide", panel, true);
        // Hide and SetPos each have an entity text beside the button.
        Text("HideText", panel, "隐藏设备", typeof(TextMeshPro)).AddComponent<EntityItem>().entityName = "HideText";
        Button("SetPos", panel, true);
        Text("SetPosText", panel, "设备粗调", typeof(TextMeshPro)).AddComponent<EntityItem>().entityName = "SetPosText";
    }

    /// <summary>
    /// Each view is a node named after its window type, carrying the window and
    /// BaseWindowGenerateScripts.
    /// </summary>
    private static Transform View<T>(Transform parent) where T : BaseWindow =>
        Node(typeof(T).Name, parent, true, typeof(T), typeof(BaseWindowGenerateScripts)).transform;

    private static void Views()
    {
        Transform views = Node("Views", null).transform;
        Transform view = View<ModelSelect>(views);
        SelectButton(view, "Exit", "ExitNoSelect", "ExitSelect");
        SelectButton(view, "Offline", "OfflineUnSelect", "OfflineSelect");
        SelectButton(view, "InKind", "InKindUnSelect", "InKindSelect");
        view = View<MainMenu>(views);
        foreach (var name in new[] { "Operation1", "Operation2", "SystemSetting", "Return" })
            SelectButton(view, name, name + "NoSelect", name + "Select");
        view = View<ExitSure>(views);
        SelectButton(view, "Sure", "SureNoSelect", "SureSelect");
        SelectButton(view, "Cancel", "CancelNoSelect", "CancelSelect");
        SelectButton(View<DistillationVideo>(views), "Return", "ReturnNoSelect", "ReturnSelect");
        SelectButton(View<ExtractVideo>(views), "Return", "ReturnNoSelect", "ReturnSelect");
        SelectButton(View<SystemSetting>(views), "Return", "ReturnNoSelect", "ReturnSelect");
        SelectButton(View<ScanQRCodeTips>(views), "Return", "ReturnNoSelect", "ReturnSelect");

        Transform background = Node("Background", View<NormalRun>(views)).transform;
        Transform grid = Node("Grid", background, true, typeof(Image)).transform;
        Text("Text", Node("Title", grid).transform, "", typeof(Text));
        Transform header = Node("Header", grid).transform;
        string[] headers = { "序号", "参数", "正常值", "当前值", "单位" };
        for (int c = 0; c < 5; c++) Text("Cell" + c, header, headers[c], typeof(Text));
        // Six hidden rows of five empty cells, one per entry in Contents, which is the most any
        // model fills.
        for (int r = 1; r <= Contents.Length; r++)
        {
            Transform row = Node("Row" + r, grid, false).transform;
            for (int c = 0; c < 5; c++) Text("Cell" + c, row, "", typeof(Text));
        }
        // NormalRun's return button lives under Background, not directly on the view.
        SelectButton(background, "Return", "ReturnNoSelect", "ReturnSelect");

        Transform btnParent = Node("BtnParent", View<DeviceOperation>(views)).transform;
        // These buttons hold their images and label as children, with the Select image hidden and
        // the UnSelect one shown, unlike SelectButton's siblings.
        foreach (var (name, label) in new[] { ("Intro", "设备介绍"), ("ShowDevice", "显示内构"), ("DeviceRun", "设备运行") })
        {
            Transform btn = Node(name + "Btn", btnParent, true, typeof(Image)).transform;
            Node(name + "Select", btn, false, typeof(Image));
            Node(name + "UnSelect", btn, true, typeof(Image));
            Text(name + "Label", btn, label, typeof(TextMeshProUGUI));
            Button(name, btn);
        }
    }

    /// <summary>Objects to try the editor tools on: a UI image and button, a target to assemble, points to center.</summary>
    private static void AdaptationSamples()
    {
        Transform samples = Node("AdaptationSamples", null).transform;
        // A 64 by 32 image placed at 100, 50.
        GameObject image = Node("SampleImage", samples, true, typeof(RectTransform), typeof(Image));
        ((RectTransform)image.transform).rect = new Rect(0, 0, 64, 32);
        image.transform.localPosition = new Vector3(100, 50, 0);
        Transform button = Node("SampleButton", samples, true, typeof(Interactable)).transform;
        foreach (var name in new[] { "SeeItSayItLabel", "BackPlate", "IconAndText" }) Node(name, button);
        // The assemble target is an entity with a mesh renderer and a box collider.
        GameObject target = Entity("AssembleTarget", samples, true, typeof(MeshRenderer), typeof(BoxCollider));
        target.GetComponent<EntityItem>().descriptionName = "装配目标";
        // Three points, each off the origin on a different axis, with CenterTarget as an empty
        // node beside them.
        Node("PointA", samples).transform.localPosition = new Vector3(1, 0, 0);
        Node("PointB", samples).transform.localPosition = new Vector3(0, 2, 0);
        Node("PointC", samples).transform.localPosition = new Vector3(0, 0, 3);
        Node("CenterTarget", samples);
    }
}
