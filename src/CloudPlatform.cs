/*
 * Wraps HTTP POST calls to a remote experiment platform, using UnityWebRequest awaited through
 * UniTask. One SendRequest overload posts a JSON body. The other sends no body and puts a string
 * dictionary into the URL query through DictionaryToString. StartExperiment and ExpStep fill fixed
 * parameter sets and go through the dictionary overload, returning the response body as unparsed
 * text.
 */
using UnityEngine;
using UnityEngine.Networking;
using VallezaFramework;
using System;
using Cysharp.Threading.Tasks;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using static VallezaFramework.DataFrameComponent;
using static VallezaFramework.Utility;


public class CloudPlatform
{
    /// <summary>
    /// 发送post请求
    /// </summary>
    /// <param name="url"></param>
    /// <param name="requestJsonData"></param>
    /// <returns></returns>
    public static async UniTask<string> SendRequest(string url, string requestJsonData)
    {

        // The using declaration disposes the request when the method returns, after the response
        // text has already been read into a string.
        using var webRequest = new UnityWebRequest();
        webRequest.SetRequestHeader("Content-Type", string.Format("{0};charset={1}", "application/json", "utf-8"));
        // The JSON string is sent as raw UTF-8 bytes, matching the charset declared in the header.
        webRequest.uploadHandler = new UploadHandlerRaw(System.Text.Encoding.UTF8.GetBytes(requestJsonData));
        webRequest.method = "POST";
        webRequest.url = url;
        webRequest.downloadHandler = new DownloadHandlerBuffer();
        await webRequest.SendWebRequest();
        return webRequest.downloadHandler.text;
    }
    /// <summary>
    /// 发送带查询参数的post请求
    /// </summary>
    /// <param name="url"></param>
    /// <param name="requestData"></param>
    /// <returns></returns>
    public static async UniTask<string> SendRequest(string url, Dictionary<string, string> requestData)
    {

        using var webRequest = new UnityWebRequest();
        webRequest.SetRequestHeader("Content-Type", string.Format("{0};charset={1}", "application/json", "utf-8"));
        webRequest.method = "POST";
        // All parameters travel in the query string, since no upload handler is set; an empty
        // dictionary leaves the url unchanged.
        webRequest.url = url + DictionaryToString(requestData);
        // The full url, query included, is written to the Unity log on every call.
        Debug.Log(webRequest.url);
        webRequest.downloadHandler = new DownloadHandlerBuffer();
        await webRequest.SendWebRequest();
        return webRequest.downloadHandler.text;
    }
    /// <summary>
    /// 开始实验
    /// </summary>
    /// <param name="experimentUrl">地址</param>
    /// <param name="itemID">实验ID</param>
    /// <param name="userId">用户id</param>
    /// <returns></returns>
    public static async UniTask<string> StartExperiment(string experimentUrl,string itemID,string userId) {
        // Values are escaped into the query, so an id with '&', '=' or spaces stays one value.
        Dictionary<string, string> requestData = new Dictionary<string, string>(){
            {"itemID", itemID },
            {"subID", "0" },
            {"userAutoid", userId},
            {"key", "YOUR_PLATFORM_KEY" }
        };
        return await CloudPlatform.SendRequest(experimentUrl, requestData);
    }
    /// <summary>
    /// 实验步骤
    /// </summary>
    /// <param name="expStepUrl">提交实验步骤的Url</param>
    /// <param name="recordId">实验记录的Id</param>
    /// <param name="stepNum">实验的哪一步</param>
    /// <param name="stepScore">实验第几步的分数</param>
    /// <returns></returns>
    public static async UniTask<string> ExpStep(string expStepUrl, string recordId, string stepNum, string stepScore, string stepDesc, string totalScore) {
        // The keys go into the query unescaped, so they must stay URL-safe; mode 3 and type study
        // are sent with every step.
        Dictionary<string, string> requestData = new Dictionary<string, string>(){
            {"recordid", recordId},
            {"stepnum", stepNum },
            {"stepscore", totalScore }, //未考虑分步分数
            {"stepdesc", stepDesc},
            {"totalScore", totalScore},
            {"mode", "3"},
            {"type", "study"}
        };
        return await CloudPlatform.SendRequest(expStepUrl, requestData);
    }

    /// <summary>
    /// Builds a query string in the dictionary's enumeration order, with '?' before the first pair
    /// and '&amp;' before each later one. For example, {itemID: "a b", subID: "0"} gives
    /// "?itemID=a%20b&amp;subID=0". An empty dictionary gives an empty string, and a null value is
    /// sent as an empty value, as in "?key=".
    /// </summary>
    private static string DictionaryToString(Dictionary<string, string> parameter)
    {
        var result = string.Empty;
        foreach (var attribute in parameter)
        {
            if (result == string.Empty)
            {
                result = result + "?";
            }
            else
            {
                result = result + "&";
            }
            // Only values are escaped; keys are appended as they stand.
            result = result + attribute.Key + '=' + Uri.EscapeDataString(attribute.Value ?? string.Empty);
        }
        // Values are escaped first and hold no backslash, so Unescape leaves them as they are.
        return Regex.Unescape(result);
    }


}
