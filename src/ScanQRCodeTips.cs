/*
 * Shows a prompt while QR tracking runs and reacts when the first code is found. Init starts
 * tracking through the scan scene component and registers the return button's handlers, which
 * OnViewHide removes again. FirstScan shows the Env entity, logs its position and hands over to
 * NormalRun. The return button instead goes back to MainMenu after the 245 ms delay.
 */
using System;
using VallezaFramework;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;
using UnityEngine.UI;
using Cysharp.Threading.Tasks;

[RequireComponent(typeof(BaseWindowGenerateScripts))]
public class ScanQRCodeTips : BaseWindow, IQRCode
{
    private Image _returnNoSelect;
    private Image _returnSelect;
    private Interactable _returnInteractable;
    private PressableButtonHoloLens2 _returnPressableButtonHoloLens2;
    public Vector3 pos;
    public Vector3 rot;

    public override void Init()
    {
        // 开启二维码
        ListenerFrameComponent.Instance.scanQRCodeSceneComponent.StartQRTracking();
        MRTKButtonListener.AddListener(_returnInteractable, _returnPressableButtonHoloLens2, OnReturnEnter, OnReturnExit, OnReturnPressed, OnReturnRelease);
    }

    protected override void InitView()
    {
        BindUi(ref _returnNoSelect, "ReturnNoSelect");
        BindUi(ref _returnSelect, "ReturnSelect");
        BindUi(ref _returnInteractable, "Return");
        BindUi(ref _returnPressableButtonHoloLens2, "Return");
    }

    protected override void InitListener()
    {
    }

    // 第一次扫描二维码
    public void FirstScan(string scanContent)
    {
        DisplayEntity(true, "Env");
        Debug.Log("Env:" + GetEntity<Transform>("Env").position);
        HideThisView();
        ShowView(typeof(NormalRun));
    }

    private void OnReturnEnter()
    {
        DisPlayObj(true, _returnSelect);
        DisPlayObj(false, _returnNoSelect);
    }

    private void OnReturnExit()
    {
        DisPlayObj(false, _returnSelect);
        DisPlayObj(true, _returnNoSelect);
    }

    private void OnReturnPressed()
    {
        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonPressAudio();
    }

    private async void OnReturnRelease()
    {
        // Same touch-or-focus guard as the other release handlers.
        if (!_returnPressableButtonHoloLens2.IsTouching && !_returnInteractable.HasFocus) return;
        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonUnpressAudio();
        await UniTask.Delay(TimeSpan.FromMilliseconds(245));
        HideThisView();
        ShowView(typeof(MainMenu));
    }

    // 在场模式持续扫描二维码
    public void UpdateScan(string scanContent)
    {
    }

    /// <summary>
    /// Left empty, so calls reporting recognition success or QR content have no effect on this
    /// view.
    /// </summary>
    public void IsRecogniszeSucceed(bool isRecogniszeSucceed)
    {
    }

    public void QRContent(string QRContent)
    {
    }

    public override void OnViewHide()
    {
        base.OnViewHide();
        MRTKButtonListener.RemoveListener(_returnInteractable, _returnPressableButtonHoloLens2, OnReturnEnter, OnReturnExit, OnReturnPressed, OnReturnRelease);
    }
}
