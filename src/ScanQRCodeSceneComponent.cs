/*
 * Drives QR scanning for the current model and passes the results to every IQRCode in the scene.
 * StartComponent collects those implementers and makes sure a QRCodesManager with a
 * QRCodesVisualizer exists; Update then polls the manager each frame. Per-model state lives in the
 * ModelSelectFrameComponent singleton, all indexed by modelIndex - 1: scanList marks which models
 * have been scanned, and scanPos and scanRot hold the stored poses. A model's first recognition
 * records the QR entity's pose. If SetQRCodeTrans runs for an already scanned model, it moves the
 * entity back to that pose.
 */
using Cysharp.Threading.Tasks;
using VallezaFramework;
using Microsoft.MixedReality.Toolkit.UI;
using QRTracking;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 扫码开关场景组件
/// </summary>
public class ScanQRCodeSceneComponent : SceneComponent
{
    private Interactable ScanQRCodeSure;
    private bool Init;
    /// <summary>
    /// Set while Update's first-scan branch is waiting.
    /// </summary>
    private bool isFirstScanWaiting;
    public GameObject quCodePre;
    /// <summary>
    /// Filled at start with every IQRCode in the scene. Update and ScanSuccess call each one.
    /// </summary>
    public List<IQRCode> qrCode = new List<IQRCode>();
    public override async void StartComponent()
    {
        qrCode = DataFrameComponent.Hierarchy_GetAllObjectsInScene<IQRCode>();
        QRManagerInit(quCodePre, 0);
    }

    private async void SimulateScan()
    {
        // The QR object is created from the prefab only when no QRCode entity is registered. The
        // 100 ms wait gives a new instance frames to run Start before it is shown.
        if (!EntityFrameComponent.Instance.ContainEntity("QRCode"))
        {
            Instantiate(quCodePre);
        }
        await UniTask.Delay(100);
        DisplayEntity(true, "QRCode");
        // Runs the same success path as a real first scan, then marks the model scanned.
        // SetQRCodeTrans runs before the flag is set, so an unscanned model records its pose here.
        ScanSuccess();
        Singleton<ModelSelectFrameComponent>.Instance.scanList[Singleton<ModelSelectFrameComponent>.Instance.modelIndex - 1] = true;
        // HiddenScripts is looked up by name and called after one second, so renaming that method
        // breaks this call without a compile error.
        FindObjectOfType<QRCodesManager>().GetComponent<QRCodesVisualizer>().Invoke("HiddenScripts",1f);
    }

    [AddListenerEvent]
    private void StartQRTracking()
    {
        QRCodesManager.Instance.StartQRTracking();
    }

    [AddListenerEvent]
    private void StopQRTracking()
    {
        QRCodesManager.Instance.StopQRTracking();
    }
    /// <summary>
    /// Adds a QRCodesVisualizer and sets its prefab and timeBefore. If no manager exists,
    /// GameObject.Find needs an active object named MixedRealitySceneContent to parent the new one.
    /// </summary>
    public void QRManagerInit(GameObject qrcode,int timeBefore) {
        QRCodesManager qrCodesManager = FindObjectOfType<QRCodesManager>();
        if (qrCodesManager == null) {
            // With no manager in the scene, a new object is made under MixedRealitySceneContent
            // and the manager is added to it.
            GameObject qrObj = new GameObject("QRCodesManager");
            qrObj.transform.SetParent(GameObject.Find("MixedRealitySceneContent").transform);
            qrCodesManager = qrObj.AddComponent<QRCodesManager>();
        }
        qrCodesManager.gameObject.AddComponent<QRCodesVisualizer>();
        qrCodesManager.gameObject.GetComponent<QRCodesVisualizer>().qrCodePrefab = qrcode;
        qrCodesManager.gameObject.GetComponent<QRCodesVisualizer>().timeBefore = timeBefore;
    }
    [AddListenerEvent]
    private bool GetInit() {
        return Init;
    }
    [AddListenerEvent]
    public override void EndComponent()
    {
    }

    [AddListenerEvent]
    private bool GetIsFirstScan()
    {
        // Returns true once the current model has been scanned. modelIndex is 1-based here, so
        // modelIndex 1 reads scanList[0].
        return Singleton<ModelSelectFrameComponent>.Instance.scanList[Singleton<ModelSelectFrameComponent>.Instance.modelIndex - 1];
    }

    [AddListenerEvent]
    private void ResetRecogniszeResult()
    {
        // Removes and destroys the tracked QR object, replaces the manager object with a fresh one
        // using the same prefab, and seeds isRecogniszeSucceed from the scan flag. An already
        // scanned model therefore goes straight to Update's UpdateScan branch.
        if (GetEntity<Transform>("QRCode"))
        {
            GameObject qrCode = GetEntity<Transform>("QRCode").gameObject;
            EntityFrameComponent.Instance.RemoveEntity("QRCode");
            Destroy(qrCode);
        }

        // GameObject.Find returns null when no active object has this name, and Destroy takes
        // effect at the end of the frame.
        Destroy(GameObject.Find("QRCodesManager").gameObject);
        GameObject go = new GameObject();
        go.name = "QRCodesManager";
        go.AddComponent<QRCodesManager>();
        go.AddComponent<QRCodesVisualizer>().qrCodePrefab = quCodePre;
        QRCodesManager.Instance.isRecogniszeSucceed = GetIsFirstScan();
    }

    private async void Update()
    {
        if (QRCodesManager.Instance == null) {
            Debug.Log("QRCodesManager==Null");
            return;
        }

        if (qrCode==null) {
            Debug.Log("qrCode==Null");
            return;
        }
        // When a code is recognised, an unscanned model takes the one-time first-scan path, and a
        // scanned model passes the content to each UpdateScan.
        if (QRCodesManager.Instance.isRecogniszeSucceed)
        {
            if (!Singleton<ModelSelectFrameComponent>.Instance.scanList[Singleton<ModelSelectFrameComponent>.Instance.modelIndex - 1])
            {
                // Update is async void, so frames keep running during this wait; they return here
                // until the flag is set below, so the first scan is handled once.
                if (isFirstScanWaiting) return;
                isFirstScanWaiting = true;
                DisplayEntity(true, "QRCode");
                // After the 500 ms wait, ScanSuccess records the entity's pose for this model, and
                // only then does scanList mark the model scanned.
                await UniTask.Delay(500);
                Debug.Log("显示"+GetEntity<QRCode>("QRCode").transform.position.ToString());
                ScanSuccess();
                Singleton<ModelSelectFrameComponent>.Instance.scanList[Singleton<ModelSelectFrameComponent>.Instance.modelIndex - 1] = true;
                isFirstScanWaiting = false;
            }
            else
            {
                foreach (var item in qrCode)
                {
                    item.UpdateScan(QRCodesManager.Instance.QRContent);
                }
            }
        }
        // These two broadcasts run every frame, recognised or not, so implementers always get the
        // current flag and content.
        foreach (var item in qrCode)
        {
            item.IsRecogniszeSucceed(QRCodesManager.Instance.isRecogniszeSucceed);
        }
        foreach (var item in qrCode)
        {
            item.QRContent(QRCodesManager.Instance.QRContent);
        }
    }

    private void ScanSuccess()
    {
        // The pose is handled before the FirstScan callbacks, so implementers see the QR entity
        // already moved or recorded.
        SetQRCodeTrans();
        foreach (var item in qrCode)
        {
            item.FirstScan(QRCodesManager.Instance.QRContent);
        }
    }

    [AddListenerEvent]
    private void SetQRCodeTrans()
    {
        // An already scanned model moves the entity to its stored position and rotation.
        if (GetIsFirstScan())
        {
            GetEntity<Transform>("QRCode").position = Singleton<ModelSelectFrameComponent>.Instance.scanPos[Singleton<ModelSelectFrameComponent>.Instance.modelIndex - 1];
            GetEntity<Transform>("QRCode").eulerAngles = Singleton<ModelSelectFrameComponent>.Instance.scanRot[Singleton<ModelSelectFrameComponent>.Instance.modelIndex - 1];
        }
        else
        {
            // Vector3.zero marks an empty slot, so a pose is recorded once. For example, with
            // modelIndex 2 and scanPos[1] still zero, the entity's position and Euler angles go
            // into slot 1, and later calls leave them unchanged.
            if (Singleton<ModelSelectFrameComponent>.Instance.scanPos[Singleton<ModelSelectFrameComponent>.Instance.modelIndex - 1] == Vector3.zero)
            {
                Singleton<ModelSelectFrameComponent>.Instance.scanPos[Singleton<ModelSelectFrameComponent>.Instance.modelIndex - 1] = GetEntity<Transform>("QRCode").position;
                Singleton<ModelSelectFrameComponent>.Instance.scanRot[Singleton<ModelSelectFrameComponent>.Instance.modelIndex - 1] = GetEntity<Transform>("QRCode").eulerAngles;
            }
        }
    }
}
