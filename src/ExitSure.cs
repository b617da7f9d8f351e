/*
 * Asks the user to confirm leaving, using a Sure button and a Cancel button. Each button has a
 * plain image, a highlighted image, and an MRTK Interactable plus PressableButtonHoloLens2 bound
 * under one name. Init registers enter, exit, press and release handlers for both buttons through
 * MRTKButtonListener. Hovering swaps a button's images and pressing plays the press sound. A valid
 * release plays the unpress sound and waits 245 ms; then Sure hides this view and calls SceneEsc,
 * while Cancel hides it and shows ModelSelect.
 */
using Cysharp.Threading.Tasks;
using VallezaFramework;
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(BaseWindowGenerateScripts))]
public class ExitSure : BaseWindow
{
    #region 组件

    private Image _sureNoSelect;
    private Image _sureSelect;
    private Microsoft.MixedReality.Toolkit.UI.Interactable _sureInteractable;
    private Microsoft.MixedReality.Toolkit.UI.PressableButtonHoloLens2 _surePressableButtonHoloLens2;
    private Image _cancelNoSelect;
    private Image _cancelSelect;
    private Microsoft.MixedReality.Toolkit.UI.Interactable _cancelInteractable;
    private Microsoft.MixedReality.Toolkit.UI.PressableButtonHoloLens2 _cancelPressableButtonHoloLens2;

    #endregion

    #region InitUI（初始化UI）

    public override void Init()
    {
        // Each button is registered separately so that hovering one changes only its own image
        // pair. The fields passed here must already be bound.
        MRTKButtonListener.AddListener(_sureInteractable, _surePressableButtonHoloLens2, OnSureEnter, OnSureExit, OnSurePressed, OnSureRelease);
        MRTKButtonListener.AddListener(_cancelInteractable, _cancelPressableButtonHoloLens2, OnCancelEnter, OnCancelExit, OnCancelPressed, OnCancelRelease);
    }

    private void OnSureEnter()
    {
        DisPlayObj(true, _sureSelect);
        DisPlayObj(false, _sureNoSelect);
    }

    private void OnSureExit()
    {
        DisPlayObj(false, _sureSelect);
        DisPlayObj(true, _sureNoSelect);
    }

    private void OnSurePressed()
    {
        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonPressAudio();
    }

    private async void OnSureRelease()
    {
        // The confirmation goes through only if the button is still touched or still focused. If
        // both are false, the release is ignored and nothing changes.
        if (!_surePressableButtonHoloLens2.IsTouching && !_sureInteractable.HasFocus)
            return;

        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonUnpressAudio();
        // The unpress sound gets 245 ms before the panel is hidden.
        await UniTask.Delay(TimeSpan.FromMilliseconds(245));

        HideThisView();
        // HideThisView runs before SceneEsc, so this panel is hidden first.
        SceneLoadFrameComponent.Instance.SceneEsc();
    }

    private void OnCancelEnter()
    {
        DisPlayObj(true, _cancelSelect);
        DisPlayObj(false, _cancelNoSelect);
    }

    private void OnCancelExit()
    {
        DisPlayObj(false, _cancelSelect);
        DisPlayObj(true, _cancelNoSelect);
    }

    private void OnCancelPressed()
    {
        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonPressAudio();
    }

    private async void OnCancelRelease()
    {
        // This uses the same guard as Sure: a release with neither touch nor focus leaves the
        // dialog open.
        if (!_cancelPressableButtonHoloLens2.IsTouching && !_cancelInteractable.HasFocus)
            return;

        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonUnpressAudio();
        await UniTask.Delay(TimeSpan.FromMilliseconds(245));

        HideThisView();
        // Cancel goes back to ModelSelect instead of leaving.
        ShowView(typeof(ModelSelect));
    }

    protected override void InitView()
    {
        BindUi(ref _sureNoSelect, "SureNoSelect");
        BindUi(ref _sureSelect, "SureSelect");
        // Both MRTK components for the confirm button are bound under the name Sure.
        BindUi(ref _sureInteractable, "Sure");
        BindUi(ref _surePressableButtonHoloLens2, "Sure");
        BindUi(ref _cancelNoSelect, "CancelNoSelect");
        BindUi(ref _cancelSelect, "CancelSelect");
        // Both MRTK components for the cancel button are bound under the name Cancel.
        BindUi(ref _cancelInteractable, "Cancel");
        BindUi(ref _cancelPressableButtonHoloLens2, "Cancel");
    }

    protected override void InitListener()
    {
    }

    #endregion
}
