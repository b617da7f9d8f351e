/*
 * Shows a table of monitored values for one model and keeps the readings changing with random
 * variation around each normal value. Init attaches the Env entity to the QRCode entity in in-kind
 * mode or moves it to the scene root otherwise, then shows it and asks scene components to load
 * movement data and initialise. SetRunData fills one grid row per RunData entry and starts a named
 * task per row whose callback may rewrite that row's reading, recording each name in taskNameList.
 * The return button hides related views and entities, saves movement data, deletes every recorded
 * task and resets button states.
 */
using System;
using System.Collections.Generic;
using VallezaFramework;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;
using UnityEngine.UI;
using Cysharp.Threading.Tasks;

[RequireComponent(typeof(BaseWindowGenerateScripts))]
public class NormalRun : BaseWindow
{
    private Image _grid;
    private Image _returnNoSelect;
    private Image _returnSelect;
    private Interactable _returnInteractable;
    private PressableButtonHoloLens2 _returnPressableButtonHoloLens2;

    public override void Init()
    {
        MRTKButtonListener.AddListener(_returnInteractable, _returnPressableButtonHoloLens2, OnReturnEnter, OnReturnExit, OnReturnPressed, OnReturnRelease);
        // Reads the mode chosen on ModelSelect from the shared singleton; in-kind mode makes Env
        // follow the QRCode entity, while any other mode detaches it to the scene root.
        if (Singleton<ModelSelectFrameComponent>.Instance.operationModel is OperationModel.InKind)
            GetEntity<Transform>("Env").SetParent(GetEntity<Transform>("QRCode"));
        else
            GetEntity<Transform>("Env").SetParent(null);
        DisplayEntity(true, "Env");
        ListenerFrameComponent.Instance.envMoveSceneComponent.SetEnvMoveData();
        ListenerFrameComponent.Instance.modelSelectSceneComponent.NormalRunInit();
    }

    // 新增的任务名称列表
    private List<string> taskNameList = new List<string>();

    protected override void InitView()
    {
        // _grid is the row container that SetRunData indexes by child position.
        BindUi(ref _grid, "Background/Grid");
        BindUi(ref _returnNoSelect, "Background/ReturnNoSelect");
        BindUi(ref _returnSelect, "Background/ReturnSelect");
        BindUi(ref _returnInteractable, "Background/Return");
        BindUi(ref _returnPressableButtonHoloLens2, "Background/Return");
    }

    protected override void InitListener()
    {
    }

    private void OnReturnEnter()
    {
        DisPlayObj(true, _returnSelect);
        DisPlayObj(false, _returnNoSelect);
    }

    private void OnReturnExit()
    {
        DisPlayObj(false, _returnSelect);
        DisPlayObj(true, _returnNoSelect);
    }

    private void OnReturnPressed()
    {
        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonPressAudio();
    }

    private async void OnReturnRelease()
    {
        // Same touch-or-focus guard as the other release handlers.
        if (!_returnPressableButtonHoloLens2.IsTouching && !_returnInteractable.HasFocus) return;
        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonUnpressAudio();
        await UniTask.Delay(TimeSpan.FromMilliseconds(245));
        HideThisView();
        ShowView(typeof(MainMenu));
        DisplayEntity(true, "ModelSelect");
        // Hides all ten model entities and all ten tx entities, whichever one SetRunData was
        // filled for.
        DisplayEntity(false, "model1", "model2", "model3", "model4", "model5", "model6", "model7", "model8", "model9", "model10");
        DisplayEntity(false, "tx1", "tx2", "tx3", "tx4", "tx5", "tx6", "tx7", "tx8", "tx9", "tx10");
        HideView(typeof(DeviceOperation));
        // Saves movement data, pairing with the SetEnvMoveData call made in Init.
        ListenerFrameComponent.Instance.envMoveSceneComponent.SaveEnvMoveData();
        // 删除每个任务
        foreach (var taskName in taskNameList)
        {
            // Task names come only from AddTaskToText, so this removes every task this view
            // started.
            DeleteTask(taskName);
        }
        ListenerFrameComponent.Instance.modelSelectSceneComponent.GetBtnState("", false);
        ListenerFrameComponent.Instance.deviceOperation.BtnStateReset();
    }

    [AddListenerEvent]
    private void SetRunData(string modelName, List<ModelSelectSceneComponent.RunData> runData)
    {
        // Grid layout by index: child 0 holds the title and child 1 is skipped. Each data row
        // starts at child 2, and its children 0 to 4 hold the row number, content, normal value,
        // live value and unit. The grid needs at least runData.Count + 2 children.
        _grid.transform.GetChild(0).GetComponentInChildren<Text>().text = modelName;
        // Hides every row first, so rows left over from a longer earlier list do not stay visible.
        for (var i = 2; i < _grid.transform.childCount; i++)
            _grid.transform.GetChild(i).gameObject.SetActive(false);
        for (var i = 0; i < runData.Count; i++)
        {
            _grid.transform.GetChild(i + 2).gameObject.SetActive(true);
            _grid.transform.GetChild(i + 2).GetChild(0).GetComponentInChildren<Text>().text = (i + 1).ToString();
            _grid.transform.GetChild(i + 2).GetChild(1).GetComponentInChildren<Text>().text = runData[i].content;
            _grid.transform.GetChild(i + 2).GetChild(4).GetComponentInChildren<Text>().text = runData[i].unit;
            var norValue = runData[i].normalValue;
            var norValueVar = norValue;
            // The normal column shows the exact value to two decimals, while column 3 gets a
            // randomized first reading.
            _grid.transform.GetChild(i + 2).GetChild(2).GetComponentInChildren<Text>().text = norValue.ToString("f2");
            if (norValue >= 1000f)
            {
                // Keeps the hundreds and above, adds an integer from 1 to 98 and keeps the
                // fraction: 1234.5 becomes 1200 + 1..98 + 0.5, giving 1201.5 to 1298.5.
                norValueVar = (int)norValue / 100 * 100 + UnityEngine.Random.Range(1, 99) + (norValue % 1);
            }
            else if (norValue < 1000f && norValue >= 10f)
            {
                // Same idea at tens: 56.25 becomes 50 + 1..8 + 0.25, giving 51.25 to 58.25.
                norValueVar = (int)norValue / 10 * 10 + UnityEngine.Random.Range(1, 9) + (norValue % 1);
            }
            else
            {
                // Below 10 the fraction is replaced: 3.7 becomes 3 plus a float from 0 to 0.99.
                norValueVar = (int)norValue + UnityEngine.Random.Range(0.00f, 0.99f);
            }
            _grid.transform.GetChild(i + 2).GetChild(3).GetComponentInChildren<Text>().text =
                norValueVar.ToString("f2");
            // Task names are modelName plus the row index, so row 0 of "Pump" gives "Pump0"; the
            // row's live Text and the unrounded normal value are captured for later updates.
            AddTaskToText(modelName + i, _grid.transform.GetChild(i + 2).GetChild(3).GetComponentInChildren<Text>(), norValue,
                runData[i].interval);
        }
    }

    private void AddTaskToText(string taskName, Text text, float norValue, float time)
    {
        // 添加任务名称到列表
        taskNameList.Add(taskName);

        // The callback, the last argument, redraws the reading only when Random.Range(0, 4)
        // returns 2, one chance in four per call. It uses different thresholds from SetRunData:
        // 10000, 1000, 100 and 10.
        AddTask(taskName, time, 0, null, null, () =>
        {
            if (UnityEngine.Random.Range(0, 4) == 2)
            {
                float norValueVar = norValue;
                if (norValue >= 10000f)
                {
                    norValueVar = (int)norValue / 100 * 100 + UnityEngine.Random.Range(1, 99) + (norValue % 1);
                }
                else if (norValue < 10000f && norValue >= 1000)
                {
                    norValueVar = (int)norValue / 10 * 10 + UnityEngine.Random.Range(1, 9) + (norValue % 1);
                }
                else if (norValue < 1000f && norValue >= 100f)
                {
                    // Between 100 and 1000 the reading moves up to 2.5 either side of the normal
                    // value; 500 gives 497.5 to 502.5.
                    norValueVar = norValue + UnityEngine.Random.Range(-2.5f, 2.5f);
                }
                else if (norValue < 100f && norValue >= 10f)
                {
                    norValueVar = (int)norValue + UnityEngine.Random.Range(0.00f, 0.9f) + (norValue % 1);
                }
                else
                {
                    norValueVar = (int)norValue + UnityEngine.Random.Range(0.00f, 0.99f);
                }
                text.text = norValueVar.ToString("f2");
            }
        });
    }
}
