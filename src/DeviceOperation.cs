/*
 * A three-button window whose buttons (intro, show device, device run) sit under one parent object
 * bound in InitView. Init wires each button through MRTKButtonListener. Pressing plays a shared
 * press sound. Release runs that button's handler, which plays a release sound, waits, reads the
 * button's state by key from the model-select component and shows the matching select or unselect
 * image and label. Init uses the fields that InitView binds, so InitView must have run first.
 * SetBtnTransform places the whole group relative to a given transform, and BtnStateReset returns
 * all three buttons to their off look.
 */
using VallezaFramework;
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.UI.BoundsControl;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Cysharp.Threading.Tasks;
using System;

/// <summary>
/// 设备运行二级菜单
/// </summary>
[RequireComponent(typeof(BaseWindowGenerateScripts))]
public class DeviceOperation : BaseWindow
{
    /// <summary>
    /// Root of the three buttons; SetBtnTransform moves and rotates this one object, so the buttons
    /// keep their layout relative to each other.
    /// </summary>
    private GameObject _btnParent;

    /// <summary>
    /// Each button has the same seven parts: a background image, a select and unselect image shown
    /// as an opposite pair, a label, the pressable child object, and that child's Interactable and
    /// PressableButtonHoloLens2.
    /// </summary>
    private Image _introBtn;
    private Image _introSelect;
    private Image _introUnSelect;
    private TextMeshProUGUI _introLabel;
    private GameObject _intro;
    private Interactable _introInteractable;
    private PressableButtonHoloLens2 _introPressableButtonHoloLens2;

    private Image _showDeviceBtn;
    private Image _showDeviceSelect;
    private Image _showDeviceUnSelect;
    private TextMeshProUGUI _showDeviceLabel;
    private GameObject _showDevice;
    private Interactable _showDeviceInteractable;
    private PressableButtonHoloLens2 _showDevicePressableButtonHoloLens2;

    private Image _deviceRunBtn;
    private Image _deviceRunSelect;
    private Image _deviceRunUnSelect;
    private TextMeshProUGUI _deviceRunLabel;
    private GameObject _deviceRun;
    private Interactable _deviceRunInteractable;
    private PressableButtonHoloLens2 _deviceRunPressableButtonHoloLens2;

    private Dictionary<GameObject, UnityEngine.Events.UnityAction> uiActions = new Dictionary<GameObject, UnityEngine.Events.UnityAction>();

    public override void Init()
    {
        // Every button shares OnInteractablePressed for the press sound. The enter and exit
        // callbacks are null, so MRTKButtonListener leaves any existing focus listeners in place.
        MRTKButtonListener.AddListener(_introInteractable, _introPressableButtonHoloLens2, null, null, OnInteractablePressed, OnIntroRelease);
        MRTKButtonListener.AddListener(_showDeviceInteractable, _showDevicePressableButtonHoloLens2, null, null, OnInteractablePressed, OnShowDeviceRelease);
        MRTKButtonListener.AddListener(_deviceRunInteractable, _deviceRunPressableButtonHoloLens2, null, null, OnInteractablePressed, OnDeviceRunRelease);
    }

    private void OnInteractablePressed()
    {
        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonPressAudio();
    }

    private async void OnIntroRelease()
    {
        // The handler goes on if the finger is touching or the button has focus; a release with
        // neither returns with no sound and no state change.
        if (!_introPressableButtonHoloLens2.IsTouching && !_introInteractable.HasFocus)
        {
            return;
        }
        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonUnpressAudio();
        // The state is read only after this 245 ms wait, so the images show what the model-select
        // component holds at that moment, not at release time.
        await UniTask.Delay(TimeSpan.FromMilliseconds(245));
        bool state = ListenerFrameComponent.Instance.modelSelectSceneComponent.GetBtnState("Intro");
        // DisPlayObj gets the state for the select image and its negation for the unselect image,
        // so the pair always receives opposite values.
        DisPlayObj(state, _introSelect);
        DisPlayObj(!state, _introUnSelect);
    }

    private async void OnShowDeviceRelease()
    {
        if (!_showDevicePressableButtonHoloLens2.IsTouching && !_showDeviceInteractable.HasFocus)
        {
            return;
        }
        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonUnpressAudio();
        await UniTask.Delay(TimeSpan.FromMilliseconds(245));
        bool state = ListenerFrameComponent.Instance.modelSelectSceneComponent.GetBtnState("ShowDevice");
        DisPlayObj(state, _showDeviceSelect);
        DisPlayObj(!state, _showDeviceUnSelect);
        // True shows the first text and false the second; BtnStateReset restores the false text.
        // DeviceRun below follows the same pattern.
        _showDeviceLabel.text = state ? "显示设备" : "显示内构";
    }

    private async void OnDeviceRunRelease()
    {
        if (!_deviceRunPressableButtonHoloLens2.IsTouching && !_deviceRunInteractable.HasFocus)
        {
            return;
        }
        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonUnpressAudio();
        await UniTask.Delay(TimeSpan.FromMilliseconds(245));
        bool state = ListenerFrameComponent.Instance.modelSelectSceneComponent.GetBtnState("DeviceRun");
        DisPlayObj(state, _deviceRunSelect);
        DisPlayObj(!state, _deviceRunUnSelect);
        _deviceRunLabel.text = state ? "停止运行" : "设备运行";
    }

    [AddListenerEvent]
    private void SetBtnTransform(Transform obj, Vector3 offset, Vector3 angle)
    {
        // The offset is added in world axes, not rotated by obj. For example, obj at (1,0,2) with
        // offset (0,0.1,0) puts the group at (1,0.1,2). Rotation adds angle to obj's Euler angles
        // one component at a time.
        _btnParent.transform.position = obj.position + offset;
        _btnParent.transform.eulerAngles = obj.eulerAngles + angle;
    }

    [AddListenerEvent]
    private void BtnStateReset()
    {
        // Gives every button its off look: select images get false and unselect images get true.
        // The labels are set to the texts that the handlers use for false. Intro has no label here
        // because its handler never changes one.
        DisPlayObj(false, _introSelect);
        DisPlayObj(true, _introUnSelect);
        DisPlayObj(false, _showDeviceSelect);
        DisPlayObj(true, _showDeviceUnSelect);
        _showDeviceLabel.text = "显示内构";
        DisPlayObj(false, _deviceRunSelect);
        DisPlayObj(true, _deviceRunUnSelect);
        _deviceRunLabel.text = "设备运行";
    }

    #region 初始化
    protected override void InitView()
    {
        // Paths are relative to this window. Each button's Interactable and
        // PressableButtonHoloLens2 come from the same child object as its GameObject field.
        BindUi(ref _btnParent, "BtnParent");
        BindUi(ref _introBtn, "BtnParent/IntroBtn");
        BindUi(ref _introSelect, "BtnParent/IntroBtn/IntroSelect");
        BindUi(ref _introUnSelect, "BtnParent/IntroBtn/IntroUnSelect");
        BindUi(ref _introLabel, "BtnParent/IntroBtn/IntroLabel");
        BindUi(ref _intro, "BtnParent/IntroBtn/Intro");
        BindUi(ref _introInteractable, "BtnParent/IntroBtn/Intro");
        BindUi(ref _introPressableButtonHoloLens2, "BtnParent/IntroBtn/Intro");

        BindUi(ref _showDeviceBtn, "BtnParent/ShowDeviceBtn");
        BindUi(ref _showDeviceSelect, "BtnParent/ShowDeviceBtn/ShowDeviceSelect");
        BindUi(ref _showDeviceUnSelect, "BtnParent/ShowDeviceBtn/ShowDeviceUnSelect");
        BindUi(ref _showDeviceLabel, "BtnParent/ShowDeviceBtn/ShowDeviceLabel");
        BindUi(ref _showDevice, "BtnParent/ShowDeviceBtn/ShowDevice");
        BindUi(ref _showDeviceInteractable, "BtnParent/ShowDeviceBtn/ShowDevice");
        BindUi(ref _showDevicePressableButtonHoloLens2, "BtnParent/ShowDeviceBtn/ShowDevice");

        BindUi(ref _deviceRunBtn, "BtnParent/DeviceRunBtn");
        BindUi(ref _deviceRunSelect, "BtnParent/DeviceRunBtn/DeviceRunSelect");
        BindUi(ref _deviceRunUnSelect, "BtnParent/DeviceRunBtn/DeviceRunUnSelect");
        BindUi(ref _deviceRunLabel, "BtnParent/DeviceRunBtn/DeviceRunLabel");
        BindUi(ref _deviceRun, "BtnParent/DeviceRunBtn/DeviceRun");
        BindUi(ref _deviceRunInteractable, "BtnParent/DeviceRunBtn/DeviceRun");
        BindUi(ref _deviceRunPressableButtonHoloLens2, "BtnParent/DeviceRunBtn/DeviceRun");
    }

    /// <summary>
    /// Left empty because the buttons are wired in Init through MRTKButtonListener.
    /// </summary>
    protected override void InitListener()
    {
    }
    #endregion

    public override void OnViewHide()
    {
        base.OnViewHide();
    }
}
