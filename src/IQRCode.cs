/// <summary>
/// 扫码回调：ScanQRCodeSceneComponent 通知场景中每个实现者（显示或隐藏的）
/// </summary>
public interface IQRCode
{
    void FirstScan(string scanContent);
    void UpdateScan(string scanContent);
    /// <summary>
    /// Implementers must define all four members, because the interface supplies no default bodies.
    /// </summary>
    void IsRecogniszeSucceed(bool isRecogniszeSucceed);
    void QRContent(string QRContent);
}
