/*
 * Checks QR anchoring in the in-kind mode, where the qr command takes a code name, a position and
 * a yaw. The first sighting saves the pose in that model's slot, places a QRCode clone with Env
 * under it and opens the run. Later visits to the same model reuse the saved pose. Further tests
 * cover changing models, a scene whose manager is inactive, a reset of the recognition, and a scan
 * while nothing is tracking.
 */
using System.Text.RegularExpressions;
using QRTracking;
using UnityEngine;
using VallezaFramework;
using Xunit;

public class QRCodeTests
{
    /// <summary>
    /// Returns a live session with model 1 already anchored at (2, 0, 3) with yaw 90. Each caller
    /// disposes it.
    /// </summary>
    private static Session Scanned()
    {
        var s = new Session();
        s.Do("press InKind", "press ModelBtn1", "qr station-1 2 0 3 90", "wait 1");
        return s;
    }

    [Fact]
    public void FirstSightingAnchorsTheModelAndOpensItsRun()
    {
        using var s = new Session();
        s.Do("press InKind", "press ModelBtn1");
        // Choosing a model in the in-kind mode shows the scan tips and starts tracking.
        Assert.True(s.ViewShown<ScanQRCodeTips>());
        Assert.True(QRCodesManager.Instance.IsTracking);
        string printed = s.Do("qr station-1 2 0 3 90", "wait 1");
        // Exactly one matching log line shows that the sighting was handled once.
        Assert.Single(Regex.Matches(printed, "log: 显示"));
        Assert.True(s.Shown("QRCode"));
        Assert.Equal(new Vector3(2, 0, 3), ModelSelectFrameComponent.Instance.scanPos[0]);
        Assert.True(ModelSelectFrameComponent.Instance.scanList[0]);
        Assert.False(s.ViewShown<ScanQRCodeTips>());
        Assert.True(s.ViewShown<NormalRun>());
        Transform env = s.Find("Env").transform;
        // Env keeps a fixed local offset under the clone and takes the code's yaw of 90.
        Assert.Equal("QRCode(Clone)", env.parent.name);
        Assert.Equal(new Vector3(0.27f, 1.28f, -0.28f), env.localPosition);
        Assert.Equal(90f, env.eulerAngles.y, 3);
        // The manager is disabled once the code has been recognised.
        Assert.False(QRCodesManager.Instance.enabled);
    }

    [Fact]
    public void AScannedModelOpensAtOnceAndANewModelAsksForItsOwnScan()
    {
        using var s = Scanned();
        s.Do("press Return", "press ModelBtn1");
        Assert.True(s.ViewShown<NormalRun>());
        Assert.False(s.ViewShown<ScanQRCodeTips>());
        // Choosing another model destroys the previous clone, detaches Env, restarts tracking and
        // clears the recognition flag. Without a new code the tips stay up.
        string printed = s.Do("press Return", "press ModelBtn2");
        Assert.Contains("被摧毁了", printed);
        Assert.True(s.ViewShown<ScanQRCodeTips>());
        Assert.Null(s.Find("Env").transform.parent);
        Assert.True(QRCodesManager.Instance.enabled && QRCodesManager.Instance.IsTracking);
        Assert.False(QRCodesManager.Instance.isRecogniszeSucceed);
        s.Do("wait 2");
        Assert.False(s.ViewShown<NormalRun>());
        s.Do("qr station-2 -1 0 2 45", "wait 1");
        Assert.True(s.ViewShown<NormalRun>());
        // The second model's pose goes to slot 1 of scanPos.
        Assert.Equal(new Vector3(-1, 0, 2), ModelSelectFrameComponent.Instance.scanPos[1]);
    }

    [Fact]
    public void APoseIsSavedTheFirstTimeAndPutBackOnTheCodeLater()
    {
        using var s = Scanned();
        // Model 1 goes back to its own first saved pose, not to the pose of station-2, the code
        // seen last.
        s.Do("press Return", "press ModelBtn2", "qr station-2 -1 0 2 45", "wait 1", "press Return", "press ModelBtn1");
        Assert.Equal(new Vector3(2, 0, 3), ModelSelectFrameComponent.Instance.scanPos[0]);
        Assert.Equal(new Vector3(2, 0, 3), s.Find("QRCode(Clone)").transform.position);
        Assert.Equal(90f, s.Find("QRCode(Clone)").transform.eulerAngles.y, 3);
    }

    [Fact]
    public void WithoutAManagerInTheSceneOneIsMadeAndTheScanIsHandledOnce()
    {
        // The manager object is deactivated before the start. A single scan component and a single
        // matching log line show that the scan is still handled once.
        using var s = new Session(beforeStart: p => p.Find("QRCodesManager").SetActive(false));
        Assert.Single(DataFrameComponent.Hierarchy_GetAllObjectsInScene<ScanQRCodeSceneComponent>());
        string printed = s.Do("press InKind", "press ModelBtn1", "qr station-1 2 0 3 90", "wait 1");
        Assert.Single(Regex.Matches(printed, "log: 显示"));
        Assert.True(s.ViewShown<NormalRun>());
    }

    [Fact]
    public void AfterTheRecognitionIsResetACodeIsStillPlaced()
    {
        using var s = new Session();
        // After the reset, starting tracking again must still let a sighting place the code and
        // open the run.
        s.Do("press InKind", "press ModelBtn1", "call ScanQRCodeSceneComponent ResetRecogniszeResult", "call ScanQRCodeSceneComponent StartQRTracking", "qr station-1 2 0 3 90", "wait 1");
        Assert.NotNull(GameObject.Find("QRCode(Clone)"));
        Assert.True(s.ViewShown<NormalRun>());
    }

    [Fact]
    public void NoCodeIsSeenWithoutTracking()
    {
        using var s = new Session();
        // With no model chosen nothing is tracking, so the code is reported as not seen and no
        // clone is placed.
        Assert.Contains("not seen", s.Do("press InKind", "qr station-1 2 0 3 90"));
        Assert.False(QRCodesManager.Instance.isRecogniszeSucceed);
        Assert.Null(GameObject.Find("QRCode(Clone)"));
    }
}
