/*
 * Runs a settings window whose one control is a return button. Hovering swaps its two images,
 * pressing and releasing play button sounds through ListenerFrameComponent, and a valid release
 * hides this window and shows MainMenu. Init passes the four handlers to
 * MRTKButtonListener.AddListener on every show, and OnViewHide passes the same ones to
 * RemoveListener on every hide.
 */
using Cysharp.Threading.Tasks;
using VallezaFramework;
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 系统设置：一个返回按钮，回到主菜单。
/// </summary>
[RequireComponent(typeof(BaseWindowGenerateScripts))]
public class SystemSetting : BaseWindow
{
    #region 组件

    private Image _returnNoSelect;
    private Image _returnSelect;
    private Microsoft.MixedReality.Toolkit.UI.Interactable _returnInteractable;
    private Microsoft.MixedReality.Toolkit.UI.PressableButtonHoloLens2 _returnPressableButtonHoloLens2;

    #endregion

    #region InitUI（初始化UI）

    public override void Init()
    {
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
        // A release counts only while the finger still touches the button or the Interactable
        // still has focus, so moving away before releasing leaves the window open.
        if (!_returnPressableButtonHoloLens2.IsTouching && !_returnInteractable.HasFocus)
            return;

        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonUnpressAudio();
        // Being async void, this returns to its caller at the await; the switch to MainMenu
        // happens 245 ms after the release sound starts.
        await UniTask.Delay(TimeSpan.FromMilliseconds(245));

        HideThisView();
        ShowView(typeof(MainMenu));
    }

    public override void OnViewHide()
    {
        base.OnViewHide();

        MRTKButtonListener.RemoveListener(_returnInteractable, _returnPressableButtonHoloLens2, OnReturnEnter, OnReturnExit, OnReturnPressed, OnReturnRelease);
    }

    #endregion
}
