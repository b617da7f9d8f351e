/*
 * Shows a panel with a single Return button that leads back to MainMenu. InitView binds the
 * button's plain image, highlighted image and two MRTK components, Init registers four handlers
 * with MRTKButtonListener, and OnViewHide removes the same handlers. Hovering swaps the two images
 * and pressing plays a sound. A release that still touches or focuses the button plays the unpress
 * sound, waits 245 ms, then hides this view and shows MainMenu.
 */
using Cysharp.Threading.Tasks;
using VallezaFramework;
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(BaseWindowGenerateScripts))]
public class DistillationVideo : BaseWindow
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
        // AddListener receives the current field values, so InitView's bindings must already be in
        // place when this runs.
        MRTKButtonListener.AddListener(_returnInteractable, _returnPressableButtonHoloLens2, OnReturnEnter, OnReturnExit, OnReturnPressed, OnReturnRelease);
    }

    protected override void InitView()
    {
        BindUi(ref _returnNoSelect, "ReturnNoSelect");
        BindUi(ref _returnSelect, "ReturnSelect");
        // The Interactable and the PressableButtonHoloLens2 are both bound under the same name,
        // Return.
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
        // The release counts if either check holds: with IsTouching false and HasFocus true, the
        // condition is false, so the menu switch goes ahead; with both false, the release is
        // dropped.
        if (!_returnPressableButtonHoloLens2.IsTouching && !_returnInteractable.HasFocus)
            return;

        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonUnpressAudio();
        // The view change happens 245 ms after the unpress sound starts.
        await UniTask.Delay(TimeSpan.FromMilliseconds(245));

        HideThisView();
        ShowView(typeof(MainMenu));
    }

    public override void OnViewHide()
    {
        base.OnViewHide();

        // These are the same method groups passed in Init, so they match the registered handlers.
        MRTKButtonListener.RemoveListener(_returnInteractable, _returnPressableButtonHoloLens2, OnReturnEnter, OnReturnExit, OnReturnPressed, OnReturnRelease);
    }

    #endregion
}
