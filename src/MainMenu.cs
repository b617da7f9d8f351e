/*
 * Drives the main menu with four buttons: Operation1, Operation2, SystemSetting and Return. Each
 * button is built from a plain image, a highlighted image, and an MRTK Interactable plus
 * PressableButtonHoloLens2 bound under one name. InitView binds these components, Init registers
 * per-button enter, exit and release handlers with a shared press handler and shows the
 * ModelSelect entity, and OnViewHide hides that entity and removes every listener. A release that
 * still touches or focuses its button plays the unpress sound, waits 245 ms, hides this view,
 * opens DistillationVideo, ExtractVideo, SystemSetting or ModelSelect, and stops tip and dialog
 * audio. Return also saves the environment position, resets the operation model and hides the Env
 * and ModelSelect entities.
 */
using Cysharp.Threading.Tasks;
using VallezaFramework;
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(BaseWindowGenerateScripts))]
public class MainMenu : BaseWindow
{
    #region 组件

    private Image _operation1NoSelect;
    private Image _operation1Select;
    private Microsoft.MixedReality.Toolkit.UI.Interactable _operation1Interactable;
    private Microsoft.MixedReality.Toolkit.UI.PressableButtonHoloLens2 _operation1PressableButtonHoloLens2;
    private Image _operation2NoSelect;
    private Image _operation2Select;
    private Microsoft.MixedReality.Toolkit.UI.Interactable _operation2Interactable;
    private Microsoft.MixedReality.Toolkit.UI.PressableButtonHoloLens2 _operation2PressableButtonHoloLens2;
    private Image _systemSettingNoSelect;
    private Image _systemSettingSelect;
    private Microsoft.MixedReality.Toolkit.UI.Interactable _systemSettingInteractable;
    private Microsoft.MixedReality.Toolkit.UI.PressableButtonHoloLens2 _systemSettingPressableButtonHoloLens2;
    private Image _returnNoSelect;
    private Image _returnSelect;
    private Microsoft.MixedReality.Toolkit.UI.Interactable _returnInteractable;
    private Microsoft.MixedReality.Toolkit.UI.PressableButtonHoloLens2 _returnPressableButtonHoloLens2;

    #endregion

    #region InitUI（初始化UI）

    public override void Init()
    {
        // All four buttons pass OnInteractablePressed, because pressing only plays the press sound
        // and needs nothing specific to the button.
        MRTKButtonListener.AddListener(_operation1Interactable, _operation1PressableButtonHoloLens2, OnOperation1Enter, OnOperation1Exit, OnInteractablePressed, OnOperation1Release);
        MRTKButtonListener.AddListener(_operation2Interactable, _operation2PressableButtonHoloLens2, OnOperation2Enter, OnOperation2Exit, OnInteractablePressed, OnOperation2Release);
        MRTKButtonListener.AddListener(_systemSettingInteractable, _systemSettingPressableButtonHoloLens2, OnSystemSettingEnter, OnSystemSettingExit, OnInteractablePressed, OnSystemSettingRelease);
        MRTKButtonListener.AddListener(_returnInteractable, _returnPressableButtonHoloLens2, OnReturnEnter, OnReturnExit, OnInteractablePressed, OnReturnRelease);
        // The ModelSelect entity stays visible while the menu is up; OnViewHide hides it again.
        DisplayEntity(true, "ModelSelect");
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

    /// <summary>
    /// This is the shared press handler for all four buttons.
    /// </summary>
    private void OnInteractablePressed()
    {
        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonPressAudio();
    }

    private async void OnReturnRelease()
    {
        // For example, if IsTouching is false but HasFocus is true, the check is false and Return
        // proceeds. If both are false, the release does nothing.
        if (!_returnPressableButtonHoloLens2.IsTouching && !_returnInteractable.HasFocus)
            return;

        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonUnpressAudio();
        // The unpress sound plays for 245 ms before any state changes.
        await UniTask.Delay(TimeSpan.FromMilliseconds(245));

        //保存环境的坐标
        ListenerFrameComponent.Instance.envMoveSceneComponent.SaveEnvMoveData();
        //重置操作
        ModelSelectFrameComponent.Instance.operationModel = OperationModel.None;

        HideThisView();
        ShowView(typeof(ModelSelect));
        // One call hides both the Env and the ModelSelect entities.
        DisplayEntity(false, "Env", "ModelSelect");
        // Like the other three release handlers, this one stops tip and dialog audio after
        // switching views.
        AudioFrameComponent.Instance.StopTipAndDialogAudio();
    }

    private void OnOperation1Enter()
    {
        DisPlayObj(true, _operation1Select);
        DisPlayObj(false, _operation1NoSelect);
    }

    private void OnOperation1Exit()
    {
        DisPlayObj(false, _operation1Select);
        DisPlayObj(true, _operation1NoSelect);
    }

    private async void OnOperation1Release()
    {
        // This uses the same touch-or-focus guard as Return: with neither, Operation1 does not
        // open its video.
        if (!_operation1PressableButtonHoloLens2.IsTouching && !_operation1Interactable.HasFocus)
            return;

        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonUnpressAudio();
        await UniTask.Delay(TimeSpan.FromMilliseconds(245));

        HideThisView();
        // Operation1 opens DistillationVideo, whose Return button leads back here.
        ShowView(typeof(DistillationVideo));
        AudioFrameComponent.Instance.StopTipAndDialogAudio();
    }

    private void OnOperation2Enter()
    {
        DisPlayObj(true, _operation2Select);
        DisPlayObj(false, _operation2NoSelect);
    }

    private void OnOperation2Exit()
    {
        DisPlayObj(false, _operation2Select);
        DisPlayObj(true, _operation2NoSelect);
    }

    private async void OnOperation2Release()
    {
        // If Operation2 is released with neither touch nor focus, the release is dropped.
        if (!_operation2PressableButtonHoloLens2.IsTouching && !_operation2Interactable.HasFocus)
            return;

        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonUnpressAudio();
        await UniTask.Delay(TimeSpan.FromMilliseconds(245));

        HideThisView();
        // Operation2 opens ExtractVideo, whose Return button comes back to MainMenu.
        ShowView(typeof(ExtractVideo));
        AudioFrameComponent.Instance.StopTipAndDialogAudio();
    }

    private void OnSystemSettingEnter()
    {
        DisPlayObj(true, _systemSettingSelect);
        DisPlayObj(false, _systemSettingNoSelect);
    }

    private void OnSystemSettingExit()
    {
        DisPlayObj(false, _systemSettingSelect);
        DisPlayObj(true, _systemSettingNoSelect);
    }

    private async void OnSystemSettingRelease()
    {
        // The SystemSetting release also needs touch or focus to proceed.
        if (!_systemSettingPressableButtonHoloLens2.IsTouching && !_systemSettingInteractable.HasFocus)
            return;

        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonUnpressAudio();
        await UniTask.Delay(TimeSpan.FromMilliseconds(245));

        HideThisView();
        // Unlike Return, this path leaves the environment data and operation model untouched.
        ShowView(typeof(SystemSetting));
        AudioFrameComponent.Instance.StopTipAndDialogAudio();
    }

    protected override void InitView()
    {
        BindUi(ref _operation1NoSelect, "Operation1NoSelect");
        BindUi(ref _operation1Select, "Operation1Select");
        // Each button's Interactable and PressableButtonHoloLens2 share one bound name; for
        // example, both of these use Operation1.
        BindUi(ref _operation1Interactable, "Operation1");
        BindUi(ref _operation1PressableButtonHoloLens2, "Operation1");
        BindUi(ref _operation2NoSelect, "Operation2NoSelect");
        BindUi(ref _operation2Select, "Operation2Select");
        BindUi(ref _operation2Interactable, "Operation2");
        BindUi(ref _operation2PressableButtonHoloLens2, "Operation2");
        BindUi(ref _systemSettingNoSelect, "SystemSettingNoSelect");
        BindUi(ref _systemSettingSelect, "SystemSettingSelect");
        BindUi(ref _systemSettingInteractable, "SystemSetting");
        BindUi(ref _systemSettingPressableButtonHoloLens2, "SystemSetting");
        BindUi(ref _returnNoSelect, "ReturnNoSelect");
        BindUi(ref _returnSelect, "ReturnSelect");
        BindUi(ref _returnInteractable, "Return");
        BindUi(ref _returnPressableButtonHoloLens2, "Return");
    }

    protected override void InitListener()
    {
    }

    public override void OnViewHide()
    {
        base.OnViewHide();
        // This hides the entity that Init made visible.
        DisplayEntity(false, "ModelSelect");

        // Each removal passes the same method groups as Init. Delegates made from the same method
        // on the same instance compare equal, so these calls match the registered handlers,
        // including the shared OnInteractablePressed.
        MRTKButtonListener.RemoveListener(_operation1Interactable, _operation1PressableButtonHoloLens2, OnOperation1Enter, OnOperation1Exit, OnInteractablePressed, OnOperation1Release);
        MRTKButtonListener.RemoveListener(_operation2Interactable, _operation2PressableButtonHoloLens2, OnOperation2Enter, OnOperation2Exit, OnInteractablePressed, OnOperation2Release);
        MRTKButtonListener.RemoveListener(_systemSettingInteractable, _systemSettingPressableButtonHoloLens2, OnSystemSettingEnter, OnSystemSettingExit, OnInteractablePressed, OnSystemSettingRelease);
        MRTKButtonListener.RemoveListener(_returnInteractable, _returnPressableButtonHoloLens2, OnReturnEnter, OnReturnExit, OnInteractablePressed, OnReturnRelease);
    }

    #endregion
}
