/*
 * Talks to a cloud experiment platform through CloudPlatform requests. The calls depend on each
 * other in order: OnLogin stores the parsed login reply in resultData, StartExperiment reads the
 * user id from that reply and stores the returned recordId, and ExpStep sends step scores under
 * that recordId. StartComponent publishes the component through the static instance field.
 */
using HotFix;
using UnityEngine;
using UnityEngine.Networking;
using Cysharp.Threading.Tasks;
using VallezaFramework;
using HoloToolkit.UI.InteractableEvents;
using Microsoft.MixedReality.Toolkit.UI;

/// <summary>
/// Serializable record of user profile fields, all held as strings.
/// </summary>
[System.Serializable]
public class UserInfo
{
    public string id;
    public string userName;
    public string realName;
    public string avatar;
    public string birthday;
    public string sex;
    public string email;
    public string phone;
    public string departName;
    public string workNo;
}

public class CloudPlatformSceneComponent : SceneComponent
{
    /// <summary>
    /// Set in StartComponent, so it stays null until this component has started.
    /// </summary>
    static public CloudPlatformSceneComponent instance;
    public string loginUrl;
    public ResultData resultData;
    public string experimentUrl;
    public string recordId;
    public string expStepUrl;
    public override void StartComponent()
    {
        instance = this;
    }
    /// <summary>
    /// 登录方法
    /// </summary>
    [AddListenerEvent]
    public async UniTask<ResultData> OnLogin(string userName, string password)
    {
        LoginData loginData = new LoginData
        {
            userName = userName,
            password = password
        };

        // Login data is sent as JSON to loginUrl, and the reply text is parsed into resultData,
        // which is both kept and returned.
        string result = await CloudPlatform.SendRequest(loginUrl, JsonUtil.ToJson(loginData));
        resultData = JsonUtil.FromJson<ResultData>(result);
        return resultData;
    }
    /// <summary>
    /// 开始实验方法
    /// </summary>
    public async UniTask StartExperiment()
    {
        // Requires a prior OnLogin, because resultData and its user info are read without checks.
        Debug.Log(resultData.result.userInfo.id);
        var result = await CloudPlatform.StartExperiment(experimentUrl, "1849", resultData.result.userInfo.id);
        recordId = result;
        Debug.Log(recordId);
    }
    /// <summary>
    /// 上传实验数据
    /// </summary>
    /// <param name="stepNum">实验序号</param>
    /// <param name="stepScore">实验步骤分数</param>
    /// <param name="stepDesc">实验操作记录</param>
    [AddListenerEvent]
    public async void ExpStep(string stepNum,string stepScore,string stepDesc,string totalScore)
    {
        // Uses the recordId stored by StartExperiment and logs the raw reply.
        var result = await CloudPlatform.ExpStep(expStepUrl, recordId, stepNum, stepScore, stepDesc,totalScore);
        Debug.Log(result);
    }
    public override void EndComponent()
    {
        
    }
}
