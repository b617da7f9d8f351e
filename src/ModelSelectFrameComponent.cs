/*
 * Holds the chosen operation mode and model index plus, for each of ten models, whether its code
 * was scanned and where, shared through one singleton.
 */
using UnityEngine;
using VallezaFramework;

/// <summary>
/// 模式与模型选择的共享数据：十个模型，modelIndex 从 1 开始
/// </summary>
public class ModelSelectFrameComponent : Singleton<ModelSelectFrameComponent>
{
    public OperationModel operationModel = OperationModel.None;
    public int modelIndex = 1;
    public bool isFirst;
    // 每个模型是否已扫码，以及扫码时二维码的位置和角度
    public bool[] scanList = new bool[10];
    public Vector3[] scanPos = new Vector3[10];
    public Vector3[] scanRot = new Vector3[10];
}
