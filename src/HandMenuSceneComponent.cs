/*
 * Shows the EnvMove entity when a hand is first detected, but only if the Env entity is active at
 * that moment. It hides EnvMove when the last hand is lost. It subscribes to the
 * HandConstraintPalmUp events of the HandMenu entity at start and unsubscribes at end.
 */
using VallezaFramework;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.Utilities.Solvers;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;

/// <summary>
/// 手势菜单场景组件
/// </summary>
public class HandMenuSceneComponent : SceneComponent, IQRCode
{
    private HandConstraintPalmUp handConstraintPalmUp;

    /// <summary>
    /// 手势菜单场景组件初始化
    /// </summary>
    public override void StartComponent()
    {
        // Must be set before OnAddListener or OnRemoveListener runs, since both use this field.
        handConstraintPalmUp = GetEntity<HandConstraintPalmUp>("HandMenu");
        OnAddListener();
    }

    public override void EndComponent() { OnRemoveListener(); }

    #region 手势菜单隐藏及显示

    [AddListenerEvent]
    private void OnAddListener()
    {
        handConstraintPalmUp.OnFirstHandDetected.AddListener(OnFirstHandDetected);
        handConstraintPalmUp.OnLastHandLost.AddListener(OnLastHandLost);
    }

    private void OnLastHandLost()
    {
        DisplayEntity(false, "EnvMove");
    }

    private async void OnFirstHandDetected()
    {
        if (GetEntityState("Env"))
        {
            DisplayEntity(true, "EnvMove");
        }
    }

    [AddListenerEvent]
    private void OnRemoveListener()
    {
        handConstraintPalmUp.OnFirstHandDetected.RemoveListener(OnFirstHandDetected);
        handConstraintPalmUp.OnLastHandLost.RemoveListener(OnLastHandLost);
    }

    #endregion

    #region 扫码回调

    /// <summary>
    /// The IQRCode callbacks do nothing here, though the scan component still calls them every
    /// frame.
    /// </summary>
    public void FirstScan(string scanContent){}

    public void UpdateScan(string scanContent){}
    public void IsRecogniszeSucceed(bool isRecogniszeSucceed) { }
    public void QRContent(string QRContent) { }
    #endregion

}
