/*
 * Drives a ten-button model picker for device models. StartComponent reparents the DeviceOperation
 * view, saves the original materials, wires the buttons and hides the menu. Releasing button N
 * stores N as the one-based modelIndex on ModelSelectFrameComponent, then opens either QR scanning
 * or the NormalRun view. NormalRunInit shows only "modelN" and hands its data to other views.
 * GetBtnState toggles the intro, show-device and run flags of the current OperationInfo and
 * reapplies audio, materials and effect visibility. Entry N-1 of operationData belongs to button
 * N, so their order must match.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using VallezaFramework;
using Microsoft.MixedReality.Toolkit.UI;
using QRTracking;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


public class ModelSelectSceneComponent : SceneComponent
{
    /// <summary>
    /// Filled by EventInit from entities ModelBtn1 to ModelBtn10; each Interactable is paired with
    /// the PressableButtonHoloLens2 on the same entity.
    /// </summary>
    private Interactable modelBtn1Interactable;
    private Interactable modelBtn2Interactable;
    private Interactable modelBtn3Interactable;
    private Interactable modelBtn4Interactable;
    private Interactable modelBtn5Interactable;
    private Interactable modelBtn6Interactable;
    private Interactable modelBtn7Interactable;
    private Interactable modelBtn8Interactable;
    private Interactable modelBtn9Interactable;
    private Interactable modelBtn10Interactable;

    private PressableButtonHoloLens2 modelBtn1PressableButtonHoloLens2;
    private PressableButtonHoloLens2 modelBtn2PressableButtonHoloLens2;
    private PressableButtonHoloLens2 modelBtn3PressableButtonHoloLens2;
    private PressableButtonHoloLens2 modelBtn4PressableButtonHoloLens2;
    private PressableButtonHoloLens2 modelBtn5PressableButtonHoloLens2;
    private PressableButtonHoloLens2 modelBtn6PressableButtonHoloLens2;
    private PressableButtonHoloLens2 modelBtn7PressableButtonHoloLens2;
    private PressableButtonHoloLens2 modelBtn8PressableButtonHoloLens2;
    private PressableButtonHoloLens2 modelBtn9PressableButtonHoloLens2;
    private PressableButtonHoloLens2 modelBtn10PressableButtonHoloLens2;
    
    /// <summary>
    /// Settings for one selectable model; isIntro, isShowDevice and isRun are runtime toggles that
    /// GetBtnState changes and that persist between calls.
    /// </summary>
    [Serializable]
    public class OperationInfo
    {
        public string deviceName;
        public Vector3 offset;
        public Vector3 localAngle;
        public string effectName;
        /// <summary>
        /// Entities whose MeshRenderer material is swapped for transparentMaterial while the device
        /// is shown.
        /// </summary>
        public List<string> materialList;
        /// <summary>
        /// Entities whose shared material alpha and rendering mode change in SetInnerTransparent.
        /// </summary>
        public List<string> transparentList;
        public bool isIntro;
        public bool isShowDevice;
        public bool isRun;
        public string audioName;
        public string modelName;
        /// <summary>
        /// Passed unchanged, together with modelName, to the NormalRun view.
        /// </summary>
        public List<RunData> runDataList;
    }
    [Serializable]
    public class RunData
    {
        public string content;
        public float normalValue;
        public float currValue;
        public string unit;
        public float interval;
    }
    
    /// <summary>
    /// Element i configures model i+1 and button i+1.
    /// </summary>
    public List<OperationInfo> operationData = new List<OperationInfo>();
    private int modelIndex=0;

    public override void StartComponent()
    {
        // The DeviceOperation view is moved under EnvOperationCanvas and reset to that canvas's
        // origin at unit scale.
        Transform deviceOperationCanvas = ViewFrameComponent.Instance.GetView(typeof(DeviceOperation)).transform;
        deviceOperationCanvas.SetParent(GetEntity<Transform>("EnvOperationCanvas"));
        deviceOperationCanvas.localPosition = Vector3.zero;
        deviceOperationCanvas.localScale = Vector3.one;
        foreach (OperationInfo info in operationData)
        {
            // Records each listed renderer's material, keyed by its GameObject, so GetBtnState can
            // put it back later; a name listed under several models keeps a single entry.
            foreach (string materialItem in info.materialList)
            {
                originMatDic[GetEntity<Transform>(materialItem).gameObject] =
                    GetEntity<MeshRenderer>(materialItem).material;
            }
        }
        EventInit();
        // The menu is scaled to 0.8 and then hidden until another step shows it.
        GetEntity<Transform>("ModelSelect").localScale=new Vector3(0.8f,0.8f,0.8f);
        DisplayEntity(false,"ModelSelect");
    }
    
    private void EventInit()
    {
        modelBtn1Interactable = GetEntity<Interactable>("ModelBtn1");
        modelBtn2Interactable = GetEntity<Interactable>("ModelBtn2");
        modelBtn3Interactable = GetEntity<Interactable>("ModelBtn3");
        modelBtn4Interactable = GetEntity<Interactable>("ModelBtn4");
        modelBtn5Interactable = GetEntity<Interactable>("ModelBtn5");
        modelBtn6Interactable = GetEntity<Interactable>("ModelBtn6");
        modelBtn7Interactable = GetEntity<Interactable>("ModelBtn7");
        modelBtn8Interactable = GetEntity<Interactable>("ModelBtn8");
        modelBtn9Interactable = GetEntity<Interactable>("ModelBtn9");
        modelBtn10Interactable=GetEntity<Interactable>("ModelBtn10");

        modelBtn1PressableButtonHoloLens2=GetEntity<PressableButtonHoloLens2>("ModelBtn1");
        modelBtn2PressableButtonHoloLens2=GetEntity<PressableButtonHoloLens2>("ModelBtn2");
        modelBtn3PressableButtonHoloLens2=GetEntity<PressableButtonHoloLens2>("ModelBtn3");
        modelBtn4PressableButtonHoloLens2=GetEntity<PressableButtonHoloLens2>("ModelBtn4");
        modelBtn5PressableButtonHoloLens2=GetEntity<PressableButtonHoloLens2>("ModelBtn5");
        modelBtn6PressableButtonHoloLens2=GetEntity<PressableButtonHoloLens2>("ModelBtn6");
        modelBtn7PressableButtonHoloLens2=GetEntity<PressableButtonHoloLens2>("ModelBtn7");
        modelBtn8PressableButtonHoloLens2=GetEntity<PressableButtonHoloLens2>("ModelBtn8");
        modelBtn9PressableButtonHoloLens2=GetEntity<PressableButtonHoloLens2>("ModelBtn9");
        modelBtn10PressableButtonHoloLens2=GetEntity<PressableButtonHoloLens2>("ModelBtn10");

        // Press only plays a sound; release calls OnBtnRelease with this button's own components
        // and its number, which the lambda captures.
        MRTKButtonListener.AddListener(modelBtn1Interactable, modelBtn1PressableButtonHoloLens2, null, null,
            OnBtnPressed, () => { OnBtnRelease(modelBtn1Interactable, modelBtn1PressableButtonHoloLens2,1); });
        MRTKButtonListener.AddListener(modelBtn2Interactable, modelBtn2PressableButtonHoloLens2, null, null,
            OnBtnPressed, () => { OnBtnRelease(modelBtn2Interactable, modelBtn2PressableButtonHoloLens2,2); });
        MRTKButtonListener.AddListener(modelBtn3Interactable, modelBtn3PressableButtonHoloLens2, null, null,
            OnBtnPressed, () => { OnBtnRelease(modelBtn3Interactable, modelBtn3PressableButtonHoloLens2,3); });
        MRTKButtonListener.AddListener(modelBtn4Interactable, modelBtn4PressableButtonHoloLens2, null, null,
            OnBtnPressed, () => { OnBtnRelease(modelBtn4Interactable, modelBtn4PressableButtonHoloLens2,4); });
        MRTKButtonListener.AddListener(modelBtn5Interactable, modelBtn5PressableButtonHoloLens2, null, null,
            OnBtnPressed, () => { OnBtnRelease(modelBtn5Interactable, modelBtn5PressableButtonHoloLens2,5); });
        MRTKButtonListener.AddListener(modelBtn6Interactable, modelBtn6PressableButtonHoloLens2, null, null,
            OnBtnPressed, () => { OnBtnRelease(modelBtn6Interactable, modelBtn6PressableButtonHoloLens2,6); });
        MRTKButtonListener.AddListener(modelBtn7Interactable, modelBtn7PressableButtonHoloLens2, null, null,
            OnBtnPressed, () => { OnBtnRelease(modelBtn7Interactable, modelBtn7PressableButtonHoloLens2,7); });
        MRTKButtonListener.AddListener(modelBtn8Interactable, modelBtn8PressableButtonHoloLens2, null, null,
            OnBtnPressed, () => { OnBtnRelease(modelBtn8Interactable, modelBtn8PressableButtonHoloLens2,8); });
        MRTKButtonListener.AddListener(modelBtn9Interactable, modelBtn9PressableButtonHoloLens2, null, null,
            OnBtnPressed, () => { OnBtnRelease(modelBtn9Interactable, modelBtn9PressableButtonHoloLens2,9); });
        MRTKButtonListener.AddListener(modelBtn10Interactable, modelBtn10PressableButtonHoloLens2, null, null,
            OnBtnPressed, () => { OnBtnRelease(modelBtn10Interactable, modelBtn10PressableButtonHoloLens2,10); });
    }
    
    /// <summary>
    /// 按钮按下
    /// </summary>
    private void OnBtnPressed()
    {
        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonPressAudio();
    }
    
    /// <summary>
    /// 按钮释放
    /// </summary>
    /// <param name="interactable"></param>
    /// <param name="pressableButtonHoloLens2"></param>
    private async  void OnBtnRelease(Interactable interactable, PressableButtonHoloLens2 pressableButtonHoloLens2,int modelIdx)
    {
        // The release is ignored unless the finger is still touching the button or the button
        // still has focus, so sliding off before releasing does nothing.
        if (!pressableButtonHoloLens2.IsTouching && !interactable.HasFocus)
            return;

        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonUnpressAudio();
        // After the unpress sound it waits 245 ms, then stores the button number as the one-based
        // modelIndex used by GetBtnState and NormalRunInit, and hides MainMenu.
        await UniTask.Delay(TimeSpan.FromMilliseconds(245));
        /***显示操作视图***/
        Singleton<ModelSelectFrameComponent>.Instance.modelIndex = modelIdx;
        HideView(typeof(MainMenu));

        // In InKind mode, a first scan that is not yet done leads to QR scanning, and a finished
        // one reapplies the QR transform and opens NormalRun; every other mode opens NormalRun
        // directly.
        if (Singleton<ModelSelectFrameComponent>.Instance.operationModel==OperationModel.InKind)
        {
            if (!ListenerFrameComponent.Instance.scanQRCodeSceneComponent.GetIsFirstScan())
            {
                ShowView(typeof(ScanQRCodeTips));
                var qrCodesManager=FindObjectOfType<QRCodesManager>();
                // Tracking is restarted only when the manager is disabled; if it is still enabled,
                // only the tips view is shown.
                if (!qrCodesManager.enabled)
                {
                    // Before tracking restarts, any earlier QR anchor is torn down: Env is
                    // detached from it, the entity is unregistered and the spawned QRCode(Clone)
                    // object is destroyed.
                    if (GetEntity<Transform>("QRCode"))
                    {
                        GetEntity<Transform>("Env").SetParent(null);
                        EntityFrameComponent.Instance.RemoveEntity("QRCode");
                        Destroy(GameObject.Find("QRCode(Clone)").gameObject);
                    }
                    // The recognition flag and visualizer list are reset so the new scan starts
                    // from nothing.
                    QRCodesManager.Instance.isRecogniszeSucceed = false;
                    qrCodesManager.GetComponent<QRCodesVisualizer>().qrCodesObjectsList.Clear();
                    qrCodesManager.enabled = true;
                    qrCodesManager.GetComponent<QRCodesVisualizer>().enabled = true;

                    ListenerFrameComponent.Instance.scanQRCodeSceneComponent.StartQRTracking();
                }
            }
            else
            {
                ListenerFrameComponent.Instance.scanQRCodeSceneComponent.SetQRCodeTrans();
                ShowView(typeof(NormalRun));
            }
        }
        else
        {
            ShowView(typeof(NormalRun));
        }
    }

    [AddListenerEvent]
    private bool GetBtnState(string type, bool isAuto = true)
    {
        // modelIndex is one-based and must already be set by a button release; a value of 0 would
        // index -1 and throw.
        OperationInfo info = operationData[Singleton<ModelSelectFrameComponent>.Instance.modelIndex - 1];
        bool state = false;
        // With isAuto false, all three flags are cleared, so the result is false whatever the type
        // is.
        if (!isAuto)
        {
            info.isIntro = false;
            info.isShowDevice = false;
            info.isRun = false;
        }
        // With isAuto true, only the named flag flips; for example two "ShowDevice" calls go
        // false, true, false. An unknown type changes nothing and returns false, but the visuals
        // below are still reapplied.
        switch (type)
        {
            case "Intro":
                
                    if (isAuto)
                    {
                        info.isIntro = !info.isIntro;
                    }
                    state = info.isIntro;
                    // The intro audio starts each time the flag turns on.
                    if (info.isIntro)
                    {
                        AudioFrameComponent.Instance.PlayTipAndDialogAudio(info.audioName);
                    }
                
                break;
            case "ShowDevice":
                
                    if (isAuto)
                    {
                        info.isShowDevice = !info.isShowDevice;
                    }

                    state = info.isShowDevice;
                
                break;

            case "DeviceRun":
                
                    if (isAuto)
                    {
                        info.isRun = !info.isRun;
                    }

                    state = info.isRun;
                
                break;
        }
        // A call of any type that leaves intro off stops the tip audio.
        if (!info.isIntro)
        {
            AudioFrameComponent.Instance.StopTipAndDialogAudio();
        }

        // Showing the device swaps each listed renderer to transparentMaterial and hides the
        // device's last child; hiding it restores the material saved in StartComponent and shows
        // that child again.
        foreach (string materialItem in info.materialList)
        {
            if (info.isShowDevice)
            {
                GetEntity<MeshRenderer>(materialItem).material = transparentMaterial;
            }
            else
            {
                GetEntity<MeshRenderer>(materialItem).material =originMatDic[GetEntity<Transform>(materialItem).gameObject];
            }

            GetEntity<Transform>(info.deviceName).GetChild(GetEntity<Transform>(info.deviceName).childCount - 1)
                .gameObject.SetActive(!info.isShowDevice);
        }
        // The run effect entity is shown exactly when isRun is true.
        SetInnerTransparent(info);
        DisplayEntity(info.isRun,info.effectName);
        SetInnerTransparent(info);
        return state;
    }
    
    private void SetInnerTransparent(OperationInfo info)
    {
        foreach (string materialItem in info.transparentList)
        {
            // Alpha 0.4 and Transparent mode apply only when show-device and run are both on;
            // otherwise the material becomes Opaque with alpha 1. These writes go to
            // sharedMaterial, so every renderer using that material changes too.
            if (info.isShowDevice && info.isRun)
            {
                GetEntity<MeshRenderer>(materialItem).sharedMaterial.color=new Color(GetEntity<MeshRenderer>(materialItem).sharedMaterial.color.r,GetEntity<MeshRenderer>(materialItem).sharedMaterial.color.g,GetEntity<MeshRenderer>(materialItem).sharedMaterial.color.b,0.4f);
                MaterialRenderingModeContrl.SetMaterialRenderingMode(GetEntity<MeshRenderer>(materialItem).sharedMaterial,MaterialRenderingModeContrl.RenderingMode.Transparent);
            }
            else
            {
                MaterialRenderingModeContrl.SetMaterialRenderingMode(GetEntity<MeshRenderer>(materialItem).sharedMaterial,MaterialRenderingModeContrl.RenderingMode.Opaque);
                GetEntity<MeshRenderer>(materialItem).sharedMaterial.color=new Color(GetEntity<MeshRenderer>(materialItem).sharedMaterial.color.r,GetEntity<MeshRenderer>(materialItem).sharedMaterial.color.g,GetEntity<MeshRenderer>(materialItem).sharedMaterial.color.b,1);
            }
        }
    }
    
    public Material transparentMaterial;
    private Dictionary<GameObject, Material> originMatDic = new Dictionary<GameObject, Material>();

    [AddListenerEvent]
    private void NormalRunInit()
    {
        // All ten models are hidden first; for example a modelIndex of 3 gives idx 2, which shows
        // "model3" and reads operationData[2].
        DisplayEntity(false,"model1","model2","model3","model4","model5","model6","model7","model8","model9","model10");
        int idx = Singleton<ModelSelectFrameComponent>.Instance.modelIndex-1;
        DisplayEntity(true,"model"+(idx+1).ToString());
        // DeviceOperation is shown before its buttons are placed at the chosen model with that
        // entry's offset and local angle.
        ShowView(typeof(DeviceOperation));
        ListenerFrameComponent.Instance.deviceOperation.SetBtnTransform(GetEntity<Transform>("model" + (idx + 1).ToString()),operationData[idx].offset,operationData[idx].localAngle);
        // NormalRun receives the model name and the run readings for the chosen entry.
        ListenerFrameComponent.Instance.normalRun.SetRunData(operationData[idx].modelName,operationData[idx].runDataList);
    }

    public override void EndComponent()
    {
       
    }
}
