/// <summary>
/// 操作模式：未选择、单机、在场
/// </summary>
public enum OperationModel
{
    None,
    Offline,
    InKind
}
