/*
 * Drives a three-button mode picker. Hovering a button swaps its highlighted and plain images,
 * pressing plays a press sound, and releasing plays an unpress sound, waits 245 ms and then moves
 * to another view. InitView binds every field by child name, and Init registers the twelve
 * handlers against those bound components and resets the chosen mode. OnViewHide removes the same
 * handlers. The offline and in-kind buttons store their mode both here and in the shared
 * ModelSelectFrameComponent singleton and set its isFirst flag as MainMenu opens, while the exit
 * button opens ExitSure.
 */
using System;
using VallezaFramework;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;
using UnityEngine.UI;
using Cysharp.Threading.Tasks;

[RequireComponent(typeof(BaseWindowGenerateScripts))]
public class ModelSelect : BaseWindow
{
    private GameObject _exit;
    private Interactable _exitInteractable;
    private PressableButtonHoloLens2 _exitPressableButtonHoloLens2;
    private Image _exitNoSelect;
    private Image _exitSelect;
    private Image _offlineUnSelect;
    private Image _offlineSelect;
    private Image _inKindUnSelect;
    private Image _inKindSelect;
    private GameObject _offline;
    private Interactable _offlineInteractable;
    private PressableButtonHoloLens2 _offlinePressableButtonHoloLens2;
    private GameObject _inKind;
    private Interactable _inKindInteractable;
    private PressableButtonHoloLens2 _inKindPressableButtonHoloLens2;
    /// <summary>
    /// Holds the mode picked on this view; Init resets it to None, the two mode buttons overwrite
    /// it, and the listener-event accessors read or replace it.
    /// </summary>
    public OperationModel operationModel;

    /// <summary>
    /// Relies on the components bound in InitView, so binding must happen first; each button passes
    /// its hover, unhover, press and release handlers in that order, the same lists OnViewHide
    /// later removes.
    /// </summary>
    public override void Init()
    {
        MRTKButtonListener.AddListener(_offlineInteractable, _offlinePressableButtonHoloLens2, OnOfflineEnter, OnOfflineExit, OnOfflinePressed, OnOfflineRelease);
        MRTKButtonListener.AddListener(_inKindInteractable, _inKindPressableButtonHoloLens2, OnInKindEnter, OnInKindExit, OnInKindPressed, OnInKindRelease);
        MRTKButtonListener.AddListener(_exitInteractable, _exitPressableButtonHoloLens2, OnExitEnter, OnExitExit, OnExitPressed, OnExitRelease);
        operationModel = OperationModel.None;
    }

    private void OnOfflineEnter()
    {
        DisPlayObj(true, _offlineSelect);
        DisPlayObj(false, _offlineUnSelect);
    }

    private void OnOfflineExit()
    {
        DisPlayObj(false, _offlineSelect);
        DisPlayObj(true, _offlineUnSelect);
    }

    private void OnOfflinePressed()
    {
        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonPressAudio();
    }

    private async void OnOfflineRelease()
    {
        // Carries on only while the button is still being touched or still has focus, so a release
        // after the pointer has moved away does nothing.
        if (!_offlinePressableButtonHoloLens2.IsTouching && !_offlineInteractable.HasFocus) return;
        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonUnpressAudio();
        // The view switch is delayed by 245 ms after the unpress sound is triggered.
        await UniTask.Delay(TimeSpan.FromMilliseconds(245));
        operationModel = OperationModel.Offline;
        // Copies the mode into the shared singleton, which NormalRun reads when deciding where to
        // parent the Env entity.
        Singleton<ModelSelectFrameComponent>.Instance.operationModel = operationModel;
        HideThisView();
        ShowView(typeof(MainMenu));
        Singleton<ModelSelectFrameComponent>.Instance.isFirst = true;
        // Unlike the in-kind path, the offline path calls SetEnvMoveData and does not show the Env
        // entity here.
        ListenerFrameComponent.Instance.envMoveSceneComponent.SetEnvMoveData();
    }

    private void OnInKindEnter()
    {
        DisPlayObj(true, _inKindSelect);
        DisPlayObj(false, _inKindUnSelect);
    }

    private void OnInKindExit()
    {
        DisPlayObj(false, _inKindSelect);
        DisPlayObj(true, _inKindUnSelect);
    }

    private void OnInKindPressed()
    {
        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonPressAudio();
    }

    private async void OnInKindRelease()
    {
        if (!_inKindPressableButtonHoloLens2.IsTouching && !_inKindInteractable.HasFocus) return;
        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonUnpressAudio();
        await UniTask.Delay(TimeSpan.FromMilliseconds(245));
        // In contrast to the offline release handler, this path shows the Env entity directly and
        // does not call SetEnvMoveData.
        HideThisView();
        // 在场
        operationModel = OperationModel.InKind;
        Singleton<ModelSelectFrameComponent>.Instance.operationModel = operationModel;
        DisplayEntity(true, "Env");
        ShowView(typeof(MainMenu));
        Singleton<ModelSelectFrameComponent>.Instance.isFirst = true;
    }

    private void OnExitEnter()
    {
        DisPlayObj(true, _exitSelect);
        DisPlayObj(false, _exitNoSelect);
    }

    private void OnExitExit()
    {
        DisPlayObj(false, _exitSelect);
        DisPlayObj(true, _exitNoSelect);
    }

    private void OnExitPressed()
    {
        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonPressAudio();
    }

    private async void OnExitRelease()
    {
        // Same touch-or-focus guard as the mode buttons.
        if (!_exitPressableButtonHoloLens2.IsTouching && !_exitInteractable.HasFocus) return;
        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonUnpressAudio();
        await UniTask.Delay(TimeSpan.FromMilliseconds(245));
        HideThisView();
        // Exit leaves operationModel and the singleton untouched; it only hands over to the
        // ExitSure view.
        ShowView(typeof(ExitSure));
    }

    [AddListenerEvent]
    private OperationModel GetOperationModel()
    {
        return operationModel;
    }

    [AddListenerEvent]
    private void SetOperationModel(OperationModel mode)
    {
        operationModel = mode;
    }

    /// <summary>
    /// Exit, Offline and InKind each bind three fields to the same child: its GameObject,
    /// Interactable and PressableButtonHoloLens2.
    /// </summary>
    protected override void InitView()
    {
        BindUi(ref _exit, "Exit");
        BindUi(ref _exitInteractable, "Exit");
        BindUi(ref _exitPressableButtonHoloLens2, "Exit");
        BindUi(ref _exitNoSelect, "ExitNoSelect");
        BindUi(ref _exitSelect, "ExitSelect");
        BindUi(ref _offlineUnSelect, "OfflineUnSelect");
        BindUi(ref _offlineSelect, "OfflineSelect");
        BindUi(ref _inKindUnSelect, "InKindUnSelect");
        BindUi(ref _inKindSelect, "InKindSelect");
        BindUi(ref _offline, "Offline");
        BindUi(ref _offlineInteractable, "Offline");
        BindUi(ref _offlinePressableButtonHoloLens2, "Offline");
        BindUi(ref _inKind, "InKind");
        BindUi(ref _inKindInteractable, "InKind");
        BindUi(ref _inKindPressableButtonHoloLens2, "InKind");
    }

    protected override void InitListener()
    {
    }

    public override void OnViewHide()
    {
        base.OnViewHide();
        // Passes exactly the components and handlers that Init added, so every registration made
        // there is undone when the view hides.
        MRTKButtonListener.RemoveListener(_offlineInteractable, _offlinePressableButtonHoloLens2, OnOfflineEnter, OnOfflineExit, OnOfflinePressed, OnOfflineRelease);
        MRTKButtonListener.RemoveListener(_inKindInteractable, _inKindPressableButtonHoloLens2, OnInKindEnter, OnInKindExit, OnInKindPressed, OnInKindRelease);
        MRTKButtonListener.RemoveListener(_exitInteractable, _exitPressableButtonHoloLens2, OnExitEnter, OnExitExit, OnExitPressed, OnExitRelease);
    }
}
