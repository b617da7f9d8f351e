/*
 * Lets the user place, rotate and scale an environment object per selected model, by holding
 * HoloLens 2 buttons, and saves those settings to a JSON file. Each model has one EnvMoveData
 * entry, picked by the model-select singleton's modelIndex. All nine values are integers that
 * ChangeEnvPos and UpdateUI divide by 10000 before use. A press handler applies one step right
 * away and registers a keyed task whose callback sets a held flag. The periodic Move task then
 * keeps stepping while that flag is set, and release deletes the task and clears the flag. Which
 * JSON file is loaded and saved depends on the operation mode (Offline, InKind or None).
 */
using System;
using System.Collections.Generic;
using System.IO;
using VallezaFramework;
using LitJson;
using Microsoft.MixedReality.Toolkit.Audio;
using Microsoft.MixedReality.Toolkit.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EnvMoveSceneComponent : SceneComponent
{
    /// <summary>
    /// Transform of the "Env" entity, set in InitView. ChangeEnvPos writes every position, rotation
    /// and scale change to it.
    /// </summary>
    private Transform env;
    /// <summary>
    /// One entry per model, indexed by modelIndex - 1. SetEnvMoveData replaces the whole list,
    /// either from the mode's JSON file or from ten built-in defaults.
    /// </summary>
    public List<EnvMoveData> envMoveDataList = new List<EnvMoveData>();

    /// <summary>
    /// Held flags for the move buttons. Only the delayed task started in each Pressed handler sets
    /// them true; the matching Released handler clears them. Move reads them on every tick.
    /// </summary>
    private bool moveXAddPressed;
    private bool moveYAddPressed;
    private bool moveZAddPressed;

    private bool moveXSubPressed;
    private bool moveYSubPressed;
    private bool moveZSubPressed;

    /// <summary>
    /// Labels that UpdateUI fills with the current entry's values divided by 10000.
    /// </summary>
    private TextMeshProUGUI moveXValue;
    private TextMeshProUGUI moveYValue;
    private TextMeshProUGUI moveZValue;

    /// <summary>
    /// Although these are public, InitView overwrites each one by looking up the scene entity of
    /// the same name. Any value assigned in the inspector is replaced at start.
    /// </summary>
    public Interactable moveXValueAddInteractable;
    public PressableButtonHoloLens2 moveXValueAddPressableButtonHoloLens2;

    public Interactable moveYValueAddInteractable;
    public PressableButtonHoloLens2 moveYValueAddPressableButtonHoloLens2;

    public Interactable moveZValueAddInteractable;
    public PressableButtonHoloLens2 moveZValueAddPressableButtonHoloLens2;

    public Interactable moveXValueSubInteractable;
    public PressableButtonHoloLens2 moveXValueSubPressableButtonHoloLens2;

    public Interactable moveYValueSubInteractable;
    public PressableButtonHoloLens2 moveYValueSubPressableButtonHoloLens2;

    public Interactable moveZValueSubInteractable;
    public PressableButtonHoloLens2 moveZValueSubPressableButtonHoloLens2;

    /// <summary>
    /// Rotation held flags. They follow the same set and clear cycle as the move flags above.
    /// </summary>
    private bool rotXAddPressed;
    private bool rotYAddPressed;
    private bool rotZAddPressed;

    private bool rotXSubPressed;
    private bool rotYSubPressed;
    private bool rotZSubPressed;

    private TextMeshProUGUI rotXValue;
    private TextMeshProUGUI rotYValue;
    private TextMeshProUGUI rotZValue;

    public Interactable rotXValueAddInteractable;
    public PressableButtonHoloLens2 rotXValueAddPressableButtonHoloLens2;

    public Interactable rotYValueAddInteractable;
    public PressableButtonHoloLens2 rotYValueAddPressableButtonHoloLens2;

    public Interactable rotZValueAddInteractable;
    public PressableButtonHoloLens2 rotZValueAddPressableButtonHoloLens2;

    public Interactable rotXValueSubInteractable;
    public PressableButtonHoloLens2 rotXValueSubPressableButtonHoloLens2;

    public Interactable rotYValueSubInteractable;
    public PressableButtonHoloLens2 rotYValueSubPressableButtonHoloLens2;

    public Interactable rotZValueSubInteractable;
    public PressableButtonHoloLens2 rotZValueSubPressableButtonHoloLens2;

    /// <summary>
    /// Scale held flags. They follow the same set and clear cycle as the move flags above.
    /// </summary>
    private bool scaleXAddPressed;
    private bool scaleYAddPressed;
    private bool scaleZAddPressed;

    private bool scaleXSubPressed;
    private bool scaleYSubPressed;
    private bool scaleZSubPressed;

    private TextMeshProUGUI scaleXValue;
    private TextMeshProUGUI scaleYValue;
    private TextMeshProUGUI scaleZValue;

    public Interactable scaleXValueAddInteractable;
    public PressableButtonHoloLens2 scaleXValueAddPressableButtonHoloLens2;

    public Interactable scaleYValueAddInteractable;
    public PressableButtonHoloLens2 scaleYValueAddPressableButtonHoloLens2;

    public Interactable scaleZValueAddInteractable;
    public PressableButtonHoloLens2 scaleZValueAddPressableButtonHoloLens2;

    public Interactable scaleXValueSubInteractable;
    public PressableButtonHoloLens2 scaleXValueSubPressableButtonHoloLens2;

    public Interactable scaleYValueSubInteractable;
    public PressableButtonHoloLens2 scaleYValueSubPressableButtonHoloLens2;

    public Interactable scaleZValueSubInteractable;
    public PressableButtonHoloLens2 scaleZValueSubPressableButtonHoloLens2;

    /// <summary>
    /// Current model's entry. modelIndex is 1-based, so modelIndex 3 reads envMoveDataList[2].
    /// modelIndex must be between 1 and the list count, or the List indexer throws. Because
    /// handlers do envMoveData.posx += ..., EnvMoveData must be a class, so edits here change the
    /// stored entry in place.
    /// </summary>
    public EnvMoveData envMoveData
    {
        get => envMoveDataList[Singleton<ModelSelectFrameComponent>.Instance.modelIndex - 1];
        set => envMoveDataList[Singleton<ModelSelectFrameComponent>.Instance.modelIndex - 1] = value;
    }

    [AddListenerEvent]
    void InitView()
    {
        // Each Add/Sub button is looked up twice under one entity name: once as Interactable and
        // once as PressableButtonHoloLens2. MRTKButtonListener receives both as a pair.
        moveXValue = GetEntity<TextMeshProUGUI>("MoveXValue");
        moveYValue = GetEntity<TextMeshProUGUI>("MoveYValue");
        moveZValue = GetEntity<TextMeshProUGUI>("MoveZValue");

        moveXValueAddInteractable = GetEntity<Interactable>("MoveXValueAdd");
        moveXValueAddPressableButtonHoloLens2 = GetEntity<PressableButtonHoloLens2>("MoveXValueAdd");

        moveYValueAddInteractable = GetEntity<Interactable>("MoveYValueAdd");
        moveYValueAddPressableButtonHoloLens2 = GetEntity<PressableButtonHoloLens2>("MoveYValueAdd");

        moveZValueAddInteractable = GetEntity<Interactable>("MoveZValueAdd");
        moveZValueAddPressableButtonHoloLens2 = GetEntity<PressableButtonHoloLens2>("MoveZValueAdd");

        moveXValueSubInteractable = GetEntity<Interactable>("MoveXValueSub");
        moveXValueSubPressableButtonHoloLens2 = GetEntity<PressableButtonHoloLens2>("MoveXValueSub");
        
        moveYValueSubInteractable = GetEntity<Interactable>("MoveYValueSub");
        moveYValueSubPressableButtonHoloLens2 = GetEntity<PressableButtonHoloLens2>("MoveYValueSub");
        
        moveZValueSubInteractable = GetEntity<Interactable>("MoveZValueSub");
        moveZValueSubPressableButtonHoloLens2 = GetEntity<PressableButtonHoloLens2>("MoveZValueSub");

        rotXValue = GetEntity<TextMeshProUGUI>("RotXValue");
        rotYValue = GetEntity<TextMeshProUGUI>("RotYValue");
        rotZValue = GetEntity<TextMeshProUGUI>("RotZValue");

        rotXValueAddInteractable = GetEntity<Interactable>("RotXValueAdd");
        rotXValueAddPressableButtonHoloLens2 = GetEntity<PressableButtonHoloLens2>("RotXValueAdd");

        rotYValueAddInteractable = GetEntity<Interactable>("RotYValueAdd");
        rotYValueAddPressableButtonHoloLens2 = GetEntity<PressableButtonHoloLens2>("RotYValueAdd");

        rotZValueAddInteractable = GetEntity<Interactable>("RotZValueAdd");
        rotZValueAddPressableButtonHoloLens2 = GetEntity<PressableButtonHoloLens2>("RotZValueAdd");

        rotXValueSubInteractable = GetEntity<Interactable>("RotXValueSub");
        rotXValueSubPressableButtonHoloLens2 = GetEntity<PressableButtonHoloLens2>("RotXValueSub");

        rotYValueSubInteractable = GetEntity<Interactable>("RotYValueSub");
        rotYValueSubPressableButtonHoloLens2 = GetEntity<PressableButtonHoloLens2>("RotYValueSub");

        rotZValueSubInteractable = GetEntity<Interactable>("RotZValueSub");
        rotZValueSubPressableButtonHoloLens2 = GetEntity<PressableButtonHoloLens2>("RotZValueSub");

        scaleXValue = GetEntity<TextMeshProUGUI>("ScaleXValue");
        scaleYValue = GetEntity<TextMeshProUGUI>("ScaleYValue");
        scaleZValue = GetEntity<TextMeshProUGUI>("ScaleZValue");
        
        scaleXValueAddInteractable = GetEntity<Interactable>("ScaleXValueAdd");
        scaleXValueAddPressableButtonHoloLens2 = GetEntity<PressableButtonHoloLens2>("ScaleXValueAdd");

        scaleYValueAddInteractable = GetEntity<Interactable>("ScaleYValueAdd");
        scaleYValueAddPressableButtonHoloLens2 = GetEntity<PressableButtonHoloLens2>("ScaleYValueAdd");

        scaleZValueAddInteractable = GetEntity<Interactable>("ScaleZValueAdd");
        scaleZValueAddPressableButtonHoloLens2 = GetEntity<PressableButtonHoloLens2>("ScaleZValueAdd");

        scaleXValueSubInteractable = GetEntity<Interactable>("ScaleXValueSub");
        scaleXValueSubPressableButtonHoloLens2 = GetEntity<PressableButtonHoloLens2>("ScaleXValueSub");
        
        scaleYValueSubInteractable = GetEntity<Interactable>("ScaleYValueSub");
        scaleYValueSubPressableButtonHoloLens2 = GetEntity<PressableButtonHoloLens2>("ScaleYValueSub");

        scaleZValueSubInteractable = GetEntity<Interactable>("ScaleZValueSub");
        scaleZValueSubPressableButtonHoloLens2 = GetEntity<PressableButtonHoloLens2>("ScaleZValueSub");

        // env comes from the transform of the "Env" entity. Move also checks that same entity's
        // state before stepping.
        env = GetEntity<EntityItem>("Env").transform;

        // The Hide and SetPos controls, whose fields are declared at the end of the class, are
        // also resolved here. AddListener needs them to be non-null.
        HideInteractable = GetEntity<Interactable>("Hide");
        HidePressableButtonHoloLens2 = GetEntity<PressableButtonHoloLens2>("Hide");
        HideText= GetEntity<TextMeshPro>("HideText");
        
        SetPosInteractable = GetEntity<Interactable>("SetPos");
        SetPosPressableButtonHoloLens2 = GetEntity<PressableButtonHoloLens2>("SetPos");
        SetPosText = GetEntity<TextMeshPro>("SetPosText");
    }

    [AddListenerEvent]
    void SetEnvMoveData()
    {
        // The operation mode chooses which file to read and which default set to use.
        switch (Singleton<ModelSelectFrameComponent>.Instance.operationModel)
        {
            case OperationModel.Offline:
                // File names are joined onto the device storage path. The InKind branch builds its
                // path the same way.
                if (File.Exists(RuntimeGlobal.GetDeviceStoragePath() + "/OfflineEnvMoveData.json"))
                {
                    // Replaces the list wholesale with whatever the file holds, so the entry count
                    // equals the saved count. The file must still cover every modelIndex that will
                    // be selected.
                    envMoveDataList = JsonMapper.ToObject<List<EnvMoveData>>(FileOperationComponent.GetTextToLoad(RuntimeGlobal.GetDeviceStoragePath(), "OfflineEnvMoveData.json"));
                }
                else
                {
                    // Ten identical Offline defaults. Traced through ChangeEnvPos: 15000 becomes
                    // 1.5, -15000 becomes -1.5, and roty 1800000 becomes 180 degrees. Scale fields
                    // are not set here, so they keep EnvMoveData's own defaults.
                    envMoveDataList = new List<EnvMoveData>()
                    {
                        new EnvMoveData(){posx = 15000,posy = -15000,posz = 15000,roty = 1800000},
                        new EnvMoveData(){posx = 15000,posy = -15000,posz = 15000,roty = 1800000},
                        new EnvMoveData(){posx = 15000,posy = -15000,posz = 15000,roty = 1800000},
                        new EnvMoveData(){posx = 15000,posy = -15000,posz = 15000,roty = 1800000},
                        new EnvMoveData(){posx = 15000,posy = -15000,posz = 15000,roty = 1800000},
                        new EnvMoveData(){posx = 15000,posy = -15000,posz = 15000,roty = 1800000},
                        new EnvMoveData(){posx = 15000,posy = -15000,posz = 15000,roty = 1800000},
                        new EnvMoveData(){posx = 15000,posy = -15000,posz = 15000,roty = 1800000},
                        new EnvMoveData(){posx = 15000,posy = -15000,posz = 15000,roty = 1800000},
                        new EnvMoveData(){posx = 15000,posy = -15000,posz = 15000,roty = 1800000},
                    };
                }
                // Pushes the loaded values to the labels and to env, then resets the step mode.
                // InitText sets factor back to 100 on the current entry even if the file stored
                // another value.
                UpdateUI();
                ChangeEnvPos();
                InitText();
                break;
            case OperationModel.InKind:
                if (File.Exists(RuntimeGlobal.GetDeviceStoragePath() + "/InKindEnvMoveData.json"))
                {
                    envMoveDataList = JsonMapper.ToObject<List<EnvMoveData>>(FileOperationComponent.GetTextToLoad(RuntimeGlobal.GetDeviceStoragePath(), "InKindEnvMoveData.json"));
                }
                else
                {
                    // InKind defaults differ per model. For example, the first entry places env at
                    // (0.27, 1.28, -0.28), and only the sixth entry turns it 180 degrees in yaw.
                    envMoveDataList = new List<EnvMoveData>()
                    {
                       new EnvMoveData(){posx = 2700,posy =  12800,posz = -2800},
                       new EnvMoveData(){posx = 600,posy =  11500,posz = -100},
                       new EnvMoveData(){posx = 600,posy =  11800,posz = -700},
                       new EnvMoveData(){posx = 600,posy =  10400,posz = -500},
                       new EnvMoveData(){posx = 700,posy =  11300,posz = -1400},
                       new EnvMoveData(){posx = 500,posy =  12200,posz = -1000,roty = 1800000},
                       new EnvMoveData(){posx = 200,posy =  10700,posz = -700},
                       new EnvMoveData(){posx = 500,posy =  12000,posz = -600},
                       new EnvMoveData(){posx = 400,posy =  11900,posz = 0},
                       new EnvMoveData(){posx = 600,posy =  11900,posz = 100},
                    };
                }
                
                UpdateUI();
                ChangeEnvPos();
                InitText();
                break;
            // In None mode no list is loaded, but InitText still reads envMoveData. This works
            // only if the list already has an entry for the current modelIndex.
            case OperationModel.None:
                InitText();
                break;
            default:
                // Any OperationModel value outside the three handled cases throws.
                throw new ArgumentOutOfRangeException();
        }
    }

    [AddListenerEvent]
    void SaveEnvMoveData()
    {
        // Saving mirrors loading. Each mode writes the whole list, for all models, to its own
        // file.
        switch (Singleton<ModelSelectFrameComponent>.Instance.operationModel)
        {
            case OperationModel.Offline:
                 FileOperationComponent.SaveTextToLoad(RuntimeGlobal.GetDeviceStoragePath(), "OfflineEnvMoveData.json",
                    JsonMapper.ToJson(envMoveDataList));
                break;
            case OperationModel.InKind:
                FileOperationComponent.SaveTextToLoad(RuntimeGlobal.GetDeviceStoragePath(), "InKindEnvMoveData.json",
                    JsonMapper.ToJson(envMoveDataList));
                break;
            // None mode writes nothing, so changes made in that mode are not persisted.
            case OperationModel.None:
               break;
            default:
                throw new ArgumentOutOfRangeException();
        }

    }

    public override void StartComponent()
    {
        // Entities must be resolved before AddListener runs, because AddListener passes the fields
        // InitView fills.
        InitView();

        AddListener();
        // Starts with the EnvMove entity hidden and its local scale reset to (1,1,1).
        DisplayEntity(false, "EnvMove");
        GetEntity<Transform>("EnvMove").localScale = Vector3.one;
    }

    /// <summary>
    /// Toggles visibility of the current model's entity, for example "model3" when modelIndex is 3,
    /// and switches the button label to match isHide.
    /// </summary>
    private void HideReleased()
    {
        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonUnpressAudio();
        isHide = !isHide;
        DisplayEntity(!isHide, "model" + Singleton<ModelSelectFrameComponent>.Instance.modelIndex.ToString());
        HideText.text = isHide ? "显示设备" : "隐藏设备";
    }

    /// <summary>
    /// Switches the step size of the current entry. With factor 1000 each step moves 0.1 units or
    /// 0.1 degrees after the /10000 division; with factor 100 it moves 0.01. The label text follows
    /// SetPos.
    /// </summary>
    private void SetPosReleased()
    {
        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonUnpressAudio();
        SetPos = !SetPos;
        if (SetPos)
        {
            envMoveData.factor = 1000;
        }
        else
        {
            envMoveData.factor = 100;
        }
        SetPosText.text = SetPos ? "设备微调" : "设备粗调";
    }

    /// <summary>
    /// Resets to factor 100, SetPos false and isHide false, with matching labels. Only the current
    /// model's entry has its factor reset; other entries keep their own.
    /// </summary>
    void InitText()
    {
        envMoveData.factor = 100;
        SetPos = false;
        SetPosText.text = "设备粗调";
        isHide = false;
        HideText.text = "隐藏设备";
    }
    
    [AddListenerEvent]
    void AddListener()
    {
       
        // Each button gets a pressed and a released handler. Press does one immediate step, and
        // release stops the repeating steps.
        MRTKButtonListener.AddListener(moveXValueAddInteractable, moveXValueAddPressableButtonHoloLens2, null, null, MoveXAddPressed, MoveXAddReleased);
        MRTKButtonListener.AddListener(moveYValueAddInteractable, moveYValueAddPressableButtonHoloLens2, null, null, MoveYAddPressed, MoveYAddReleased);
        MRTKButtonListener.AddListener(moveZValueAddInteractable, moveZValueAddPressableButtonHoloLens2, null, null, MoveZAddPressed, MoveZAddReleased);
        MRTKButtonListener.AddListener(moveXValueSubInteractable, moveXValueSubPressableButtonHoloLens2, null, null, MoveXSubPressed, MoveXSubReleased);
        MRTKButtonListener.AddListener(moveYValueSubInteractable, moveYValueSubPressableButtonHoloLens2, null, null, MoveYSubPressed, MoveYSubReleased);
        MRTKButtonListener.AddListener(moveZValueSubInteractable, moveZValueSubPressableButtonHoloLens2, null, null, MoveZSubPressed, MoveZSubReleased);

        MRTKButtonListener.AddListener(rotXValueAddInteractable, rotXValueAddPressableButtonHoloLens2, null, null, RotXAddPressed, RotXAddReleased);
        MRTKButtonListener.AddListener(rotYValueAddInteractable, rotYValueAddPressableButtonHoloLens2, null, null, RotYAddPressed, RotYAddReleased);
        MRTKButtonListener.AddListener(rotZValueAddInteractable, rotZValueAddPressableButtonHoloLens2, null, null, RotZAddPressed, RotZAddReleased);
        MRTKButtonListener.AddListener(rotXValueSubInteractable, rotXValueSubPressableButtonHoloLens2, null, null, RotXSubPressed, RotXSubReleased);
        MRTKButtonListener.AddListener(rotYValueSubInteractable, rotYValueSubPressableButtonHoloLens2, null, null, RotYSubPressed, RotYSubReleased);
        MRTKButtonListener.AddListener(rotZValueSubInteractable, rotZValueSubPressableButtonHoloLens2, null, null, RotZSubPressed, RotZSubReleased);

        MRTKButtonListener.AddListener(scaleXValueAddInteractable, scaleXValueAddPressableButtonHoloLens2, null, null, ScaleXAddPressed, ScaleXAddReleased);
        MRTKButtonListener.AddListener(scaleYValueAddInteractable, scaleYValueAddPressableButtonHoloLens2, null, null, ScaleYAddPressed, ScaleYAddReleased);
        MRTKButtonListener.AddListener(scaleZValueAddInteractable, scaleZValueAddPressableButtonHoloLens2, null, null, ScaleZAddPressed, ScaleZAddReleased);
        MRTKButtonListener.AddListener(scaleXValueSubInteractable, scaleXValueSubPressableButtonHoloLens2, null, null, ScaleXSubPressed, ScaleXSubReleased);
        MRTKButtonListener.AddListener(scaleYValueSubInteractable, scaleYValueSubPressableButtonHoloLens2, null, null, ScaleYSubPressed, ScaleYSubReleased);
        MRTKButtonListener.AddListener(scaleZValueSubInteractable, scaleZValueSubPressableButtonHoloLens2, null, null, ScaleZSubPressed, ScaleZSubReleased);
        // Registers the periodic task, keyed by this string with a 0.04f argument, that runs Move
        // to apply held-button steps. RemoveListener deletes it by the same key.
        UniTaskFrameComponent.Instance.AddTask("设备移动",0.04f, 0, null, null, Move);
        
        // Hide and SetPos react only on release, so their pressed slots are null.
        MRTKButtonListener.AddListener(HideInteractable, HidePressableButtonHoloLens2, null, null, null, HideReleased);
        MRTKButtonListener.AddListener(SetPosInteractable, SetPosPressableButtonHoloLens2, null, null, null, SetPosReleased);
    }
    
    [AddListenerEvent]
    void RemoveListener()
    {
        // Removal passes the same method groups as AddListener, so each handler pair can be
        // matched for unregistering.
        MRTKButtonListener.RemoveListener(moveXValueAddInteractable, moveXValueAddPressableButtonHoloLens2, null, null, MoveXAddPressed, MoveXAddReleased);
        MRTKButtonListener.RemoveListener(moveYValueAddInteractable, moveYValueAddPressableButtonHoloLens2, null, null, MoveYAddPressed, MoveYAddReleased);
        MRTKButtonListener.RemoveListener(moveZValueAddInteractable, moveZValueAddPressableButtonHoloLens2, null, null, MoveZAddPressed, MoveZAddReleased);
        MRTKButtonListener.RemoveListener(moveXValueSubInteractable, moveXValueSubPressableButtonHoloLens2, null, null, MoveXSubPressed, MoveXSubReleased);
        MRTKButtonListener.RemoveListener(moveYValueSubInteractable, moveYValueSubPressableButtonHoloLens2, null, null, MoveYSubPressed, MoveYSubReleased);
        MRTKButtonListener.RemoveListener(moveZValueSubInteractable, moveZValueSubPressableButtonHoloLens2, null, null, MoveZSubPressed, MoveZSubReleased);

        MRTKButtonListener.RemoveListener(rotXValueAddInteractable, rotXValueAddPressableButtonHoloLens2, null, null, RotXAddPressed, RotXAddReleased);
        MRTKButtonListener.RemoveListener(rotYValueAddInteractable, rotYValueAddPressableButtonHoloLens2, null, null, RotYAddPressed, RotYAddReleased);
        MRTKButtonListener.RemoveListener(rotZValueAddInteractable, rotZValueAddPressableButtonHoloLens2, null, null, RotZAddPressed, RotZAddReleased);
        MRTKButtonListener.RemoveListener(rotXValueSubInteractable, rotXValueSubPressableButtonHoloLens2, null, null, RotXSubPressed, RotXSubReleased);
        MRTKButtonListener.RemoveListener(rotYValueSubInteractable, rotYValueSubPressableButtonHoloLens2, null, null, RotYSubPressed, RotYSubReleased);
        MRTKButtonListener.RemoveListener(rotZValueSubInteractable, rotZValueSubPressableButtonHoloLens2, null, null, RotZSubPressed, RotZSubReleased);
        
        MRTKButtonListener.RemoveListener(scaleXValueAddInteractable, scaleXValueAddPressableButtonHoloLens2, null, null, ScaleXAddPressed, ScaleXAddReleased);
        MRTKButtonListener.RemoveListener(scaleYValueAddInteractable, scaleYValueAddPressableButtonHoloLens2, null, null, ScaleYAddPressed, ScaleYAddReleased);
        MRTKButtonListener.RemoveListener(scaleZValueAddInteractable, scaleZValueAddPressableButtonHoloLens2, null, null, ScaleZAddPressed, ScaleZAddReleased);
        MRTKButtonListener.RemoveListener(scaleXValueSubInteractable, scaleXValueSubPressableButtonHoloLens2, null, null, ScaleXSubPressed, ScaleXSubReleased);
        MRTKButtonListener.RemoveListener(scaleYValueSubInteractable, scaleYValueSubPressableButtonHoloLens2, null, null, ScaleYSubPressed, ScaleYSubReleased);
        MRTKButtonListener.RemoveListener(scaleZValueSubInteractable, scaleZValueSubPressableButtonHoloLens2, null, null, ScaleZSubPressed, ScaleZSubReleased);
        // The key must equal the one used in AddListener, or the Move task keeps running after
        // removal.
        UniTaskFrameComponent.Instance.DeleteTask("设备移动");
        
        MRTKButtonListener.RemoveListener(HideInteractable, HidePressableButtonHoloLens2, null, null, null, HideReleased);
        MRTKButtonListener.RemoveListener(SetPosInteractable, SetPosPressableButtonHoloLens2, null, null, null, SetPosReleased);
    }

    /// <summary>
    /// Applies one step at once, so a short tap still changes the value. It then registers a keyed
    /// task whose callback sets scaleXAddPressed, and only after that callback runs does Move start
    /// repeating the step.
    /// </summary>
    private void ScaleXAddPressed()
    {
        envMoveData.scalex += envMoveData.factor;
        ChangeEnvPos();
        UpdateUI();
        UniTaskFrameComponent.Instance.AddTask("ScaleXAdd", 0.5f, 0, null, null, () => { scaleXAddPressed = true; });
    }

    private void ScaleXAddReleased()
    {
        // Deleting the keyed task stops a flag that has not been set yet from turning on after
        // release. Clearing the flag stops Move from stepping further.
        UniTaskFrameComponent.Instance.DeleteTask("ScaleXAdd");
        scaleXAddPressed = false;
    }

    /// <summary>
    /// Same tap-then-hold pattern as ScaleXAddPressed, on scaley.
    /// </summary>
    private void ScaleYAddPressed()
    {
        envMoveData.scaley += envMoveData.factor;
        ChangeEnvPos();
        UpdateUI();
        UniTaskFrameComponent.Instance.AddTask("ScaleYAdd", 0.5f, 0, null, null, () => { scaleYAddPressed      = true; });
    }
    private void ScaleYAddReleased()
    {
        UniTaskFrameComponent.Instance.DeleteTask("ScaleYAdd");
        scaleYAddPressed = false;   
    }

    private void ScaleZAddPressed()
    {
        envMoveData.scalez += envMoveData.factor;
        ChangeEnvPos();
        UpdateUI();
        UniTaskFrameComponent.Instance.AddTask("ScaleZAdd", 0.5f, 0, null, null, () => { scaleZAddPressed      = true; });
    }
    private void ScaleZAddReleased()
    {
        UniTaskFrameComponent.Instance.DeleteTask("ScaleZAdd");
        scaleZAddPressed = false;   
    }

    /// <summary>
    /// Subtracts the factor, so scale can pass through zero into negative values; nothing here
    /// clamps it.
    /// </summary>
    private void ScaleXSubPressed()
    {
        envMoveData.scalex -= envMoveData.factor;
        ChangeEnvPos();
        UpdateUI();
        UniTaskFrameComponent.Instance.AddTask("ScaleXSub", 0.5f, 0, null, null, () => { scaleXSubPressed      = true; });
    }

    private void ScaleXSubReleased()
    {
        UniTaskFrameComponent.Instance.DeleteTask("ScaleXSub");
        scaleXSubPressed = false; 
    }
    
    private void ScaleYSubPressed()
    {
        envMoveData.scaley -= envMoveData.factor;
        ChangeEnvPos();
        UpdateUI();
        UniTaskFrameComponent.Instance.AddTask("ScaleYSub", 0.5f, 0, null, null, () => { scaleYSubPressed      = true; });
    }

    private void ScaleYSubReleased()
    {
        UniTaskFrameComponent.Instance.DeleteTask("ScaleYSub");
        scaleYSubPressed = false;   
    }

    private void ScaleZSubPressed()
    {
        envMoveData.scalez -= envMoveData.factor;
        ChangeEnvPos();
        UpdateUI();
        UniTaskFrameComponent.Instance.AddTask("ScaleZSub", 0.5f, 0, null, null, () => { scaleZSubPressed      = true; });
    }

    private void ScaleZSubReleased()
    {
        UniTaskFrameComponent.Instance.DeleteTask("ScaleZSub");
        scaleZSubPressed = false;   
    }
    
    /// <summary>
    /// Rotation steps are in ten-thousandths of a degree. With factor 100, one tap adds 0.01
    /// degrees to the X angle.
    /// </summary>
    private void RotXAddPressed()
    {
        envMoveData.rotx += envMoveData.factor;
        ChangeEnvPos();
        UpdateUI();
        UniTaskFrameComponent.Instance.AddTask("RotXAdd", 0.5f, 0, null, null, () => { rotXAddPressed      = true; });
    }

    private void RotXAddReleased()
    {
        UniTaskFrameComponent.Instance.DeleteTask("RotXAdd");
        rotXAddPressed = false;
    }

    private void RotYAddPressed()
    {
        envMoveData.roty += envMoveData.factor;
        ChangeEnvPos();
        UpdateUI();
        UniTaskFrameComponent.Instance.AddTask("RotYAdd", 0.5f, 0, null, null, () => { rotYAddPressed = true; });
    }
    private void RotYAddReleased()
    {
        UniTaskFrameComponent.Instance.DeleteTask("RotYAdd");
        rotYAddPressed = false;
    }
    
    private void RotZAddPressed()
    {
        envMoveData.rotz += envMoveData.factor;
        ChangeEnvPos();
        UpdateUI();
        UniTaskFrameComponent.Instance.AddTask("RotZAdd", 0.5f, 0, null, null, () => { rotZAddPressed = true; });
    }
    private void RotZAddReleased()
    {
        UniTaskFrameComponent.Instance.DeleteTask("RotZAdd");
        rotZAddPressed = false;
    }

    private void RotXSubPressed()
    {
        envMoveData.rotx -= envMoveData.factor;
        ChangeEnvPos();
        UpdateUI();
        UniTaskFrameComponent.Instance.AddTask("RotXSub", 0.5f, 0, null, null, () => { rotXSubPressed = true; });
    }

    private void RotXSubReleased()
    {
        UniTaskFrameComponent.Instance.DeleteTask("RotXSub");
        rotXSubPressed = false;
    }
    
    /// <summary>
    /// Lowers yaw by one step. ChangeEnvPos adds the QRCode yaw on top of this value in InKind
    /// mode.
    /// </summary>
    private void RotYSubPressed()
    {
        envMoveData.roty -= envMoveData.factor;
        ChangeEnvPos();
        UpdateUI();
        UniTaskFrameComponent.Instance.AddTask("RotYSub", 0.5f, 0, null, null, () => { rotYSubPressed = true; });
    }

    private void RotYSubReleased()
    {
        UniTaskFrameComponent.Instance.DeleteTask("RotYSub");
        rotYSubPressed = false;
    }

    private void RotZSubPressed()
    {
        envMoveData.rotz -= envMoveData.factor;
        ChangeEnvPos();
        UpdateUI();
        UniTaskFrameComponent.Instance.AddTask("RotZSub", 0.5f, 0, null, null, () => { rotZSubPressed = true; });
    }

    private void RotZSubReleased()
    {
        UniTaskFrameComponent.Instance.DeleteTask("RotZSub");
        rotZSubPressed = false;
    }
    
    /// <summary>
    /// Position step on X. With factor 100, posx 15000 becomes 15100, which is shown as 1.51.
    /// </summary>
    private void MoveXAddPressed()
    {
        envMoveData.posx += envMoveData.factor;
        ChangeEnvPos();
        UpdateUI();
        UniTaskFrameComponent.Instance.AddTask("MoveXAdd", 0.5f, 0, null, null, () => { moveXAddPressed = true; });
    }

    private void MoveXAddReleased()
    {
        UniTaskFrameComponent.Instance.DeleteTask("MoveXAdd");
        moveXAddPressed = false;
    }

    private void MoveYAddPressed()
    {
        envMoveData.posy += envMoveData.factor;
        ChangeEnvPos();
        UpdateUI();
        UniTaskFrameComponent.Instance.AddTask("MoveYAdd", 0.5f, 0, null, null, () => { moveYAddPressed = true; });
    }

    private void MoveYAddReleased()
    {
        UniTaskFrameComponent.Instance.DeleteTask("MoveYAdd");
        moveYAddPressed = false;
    }

    private void MoveZAddPressed()
    {
        envMoveData.posz += envMoveData.factor;
        ChangeEnvPos();
        UpdateUI();
        UniTaskFrameComponent.Instance.AddTask("MoveZAdd", 0.5f, 0, null, null, () => { moveZAddPressed = true; });
    }

    private void MoveZAddReleased()
    {
        UniTaskFrameComponent.Instance.DeleteTask("MoveZAdd");
        moveZAddPressed = false;
    }

    private void MoveXSubPressed()
    {
        envMoveData.posx -= envMoveData.factor;
        ChangeEnvPos();
        UpdateUI();
        UniTaskFrameComponent.Instance.AddTask("MoveXSub", 0.5f, 0, null, null, () => { moveXSubPressed = true; });
    }

    private void MoveXSubReleased()
    {
        UniTaskFrameComponent.Instance.DeleteTask("MoveXSub");
        moveXSubPressed = false;
    }
    /// <summary>
    /// Same tap-then-hold pattern as MoveXAddPressed, subtracting from posy.
    /// </summary>
    private void MoveYSubPressed()
    {
        envMoveData.posy -= envMoveData.factor;
        ChangeEnvPos();
        UpdateUI();
        UniTaskFrameComponent.Instance.AddTask("MoveYSub", 0.5f, 0, null, null, () => { moveYSubPressed = true; });
    }

    private void MoveYSubReleased()
    {
        UniTaskFrameComponent.Instance.DeleteTask("MoveYSub");
        moveYSubPressed = false;
    }
    
    private void MoveZSubPressed()
    {
        envMoveData.posz -= envMoveData.factor;
        ChangeEnvPos();
        UpdateUI();
        UniTaskFrameComponent.Instance.AddTask("MoveZSub", 0.5f, 0, null, null, () => { moveZSubPressed = true; });
    }

    private void MoveZSubReleased()
    {
        UniTaskFrameComponent.Instance.DeleteTask("MoveZSub");
        moveZSubPressed = false;
    }

    /// <summary>
    /// Periodic step applied for every held flag. If Add and Sub on the same axis are both held,
    /// the two steps cancel in the same tick. Example: MoveXAdd held with factor 1000 adds 0.1
    /// units to X on each run of the task.
    /// </summary>
    void Move()
    {
        // Skips every step while the "Env" entity is inactive or the mode is None. Held flags stay
        // set, so stepping resumes when the entity becomes active again.
        if (!GetEntityState("Env")||Singleton<ModelSelectFrameComponent>.Instance.operationModel==OperationModel.None)
        {
            return;
        }
        if (moveXAddPressed)
        {
            envMoveData.posx += envMoveData.factor;
        }

        if (moveYAddPressed)
        {
            envMoveData.posy += envMoveData.factor;
        }

        if (moveZAddPressed)
        {
            envMoveData.posz += envMoveData.factor;
        }

        if (moveXSubPressed)
        {
            envMoveData.posx -= envMoveData.factor;
        }

        if (moveYSubPressed)
        {
            envMoveData.posy -= envMoveData.factor;
        }

        if (moveZSubPressed)
        {
            envMoveData.posz -= envMoveData.factor;
        }

        if (rotXAddPressed)
        {
            envMoveData.rotx += envMoveData.factor;
        }
        if (rotYAddPressed)
        {
            envMoveData.roty += envMoveData.factor;
        }
        if (rotZAddPressed)
        {
            envMoveData.rotz += envMoveData.factor;
        }
        if (rotXSubPressed)
        {
            envMoveData.rotx -= envMoveData.factor;
        }
        if (rotYSubPressed)
        {
            envMoveData.roty -= envMoveData.factor;
        }
        if (rotZSubPressed)
        {
            envMoveData.rotz -= envMoveData.factor;
        }
        
        if (scaleXAddPressed)
        {
            envMoveData.scalex += envMoveData.factor;
        }
        if (scaleYAddPressed)
        {
            envMoveData.scaley += envMoveData.factor;
        }
        if (scaleZAddPressed)
        {
            envMoveData.scalez += envMoveData.factor;
        }
        if (scaleXSubPressed)
        {
            envMoveData.scalex -= envMoveData.factor;
        }
        if (scaleYSubPressed)
        {
            envMoveData.scaley -= envMoveData.factor;
        }
        if (scaleZSubPressed)
        {
            envMoveData.scalez -= envMoveData.factor;
        }
        // Applies the new values to env and then refreshes the labels once per tick, after all
        // axes have been stepped.
        ChangeEnvPos();
        UpdateUI();
    }

    public override void EndComponent()
    {
        // Persists the whole list to the current mode's file whenever the component ends.
        SaveEnvMoveData();
    }

    [AddListenerEvent]
    EnvMoveData GetEnvMoveData()
    {
        // Returns the current model's entry itself, so a caller that edits it changes
        // envMoveDataList directly.
        return this.envMoveData;
    }
    
    /// <summary>
    /// Converts the stored integers to Unity units by dividing by 10000. It sets position and Euler
    /// angles, then local scale.
    /// </summary>
    void ChangeEnvPos()
    {
        // InKind mode places env relative to its parent and aligns its yaw with the "QRCode"
        // entity. Without that entity, or in other modes, world space is used.
        if (Singleton<ModelSelectFrameComponent>.Instance.operationModel==OperationModel.InKind&&GetEntity<Transform>("QRCode") != null)
        {
            // Uses localPosition, so the offset is measured from env's parent rather than from the
            // world origin.
            env.localPosition = new Vector3((float)(envMoveData.posx) / 10000, (float)(envMoveData.posy) / 10000,
                (float)(envMoveData.posz) / 10000);
            // Yaw is the stored value plus the QRCode yaw. For example, roty 1800000 gives 180
            // degrees, and a QRCode yaw of 30 makes env face 210 degrees.
            env.eulerAngles = new Vector3((float)(envMoveData.rotx) / 10000,
                (float)(envMoveData.roty) / 10000+GetEntity<Transform>("QRCode").eulerAngles.y, (float)(envMoveData.rotz) / 10000);
        }
        else
        {
            // Outside the InKind-with-QRCode case, position and rotation are absolute world
            // values.
            env.position = new Vector3((float)(envMoveData.posx) / 10000, (float)(envMoveData.posy) / 10000,
                (float)(envMoveData.posz) / 10000);
            env.eulerAngles = new Vector3((float)(envMoveData.rotx) / 10000,
                (float)(envMoveData.roty) / 10000, (float)(envMoveData.rotz) / 10000);
        }

        // Scale uses the same /10000 scaling: 10000 is scale 1, 5000 is 0.5, and 0 collapses env
        // to zero size on that axis.
        env.transform.localScale = new Vector3((float)(envMoveData.scalex) / 10000, (float)(envMoveData.scaley) / 10000,
            (float)(envMoveData.scalez) / 10000);
    }
    
    /// <summary>
    /// Shows each value after the same /10000 division. float.ToString() formats the number using
    /// the current culture.
    /// </summary>
    void UpdateUI()
    {
        // For example, posx 15000 is shown as "1.5".
        moveXValue.text = ((float)(envMoveData.posx) / 10000).ToString();
        moveYValue.text = ((float)(envMoveData.posy) / 10000).ToString();
        moveZValue.text = ((float)(envMoveData.posz) / 10000).ToString();

        rotXValue.text = ((float)(envMoveData.rotx) / 10000).ToString();
        rotYValue.text = ((float)(envMoveData.roty) / 10000).ToString();
        rotZValue.text = ((float)(envMoveData.rotz) / 10000).ToString();

        scaleXValue.text = ((float)(envMoveData.scalex) / 10000).ToString();
        scaleYValue.text = ((float)(envMoveData.scaley) / 10000).ToString();
        scaleZValue.text = ((float)(envMoveData.scalez) / 10000).ToString();
    }


    /// <summary>
    /// Hide toggle controls. InitView assigns these and AddListener wires them.
    /// </summary>
    public Interactable HideInteractable;
    public PressableButtonHoloLens2 HidePressableButtonHoloLens2;
    public TextMeshPro HideText;
    /// <summary>
    /// Tracks whether the current model entity is hidden. HideReleased flips it, and InitText
    /// resets it to false.
    /// </summary>
    public bool isHide = false;

    public Interactable SetPosInteractable;
    public PressableButtonHoloLens2 SetPosPressableButtonHoloLens2;
    public TextMeshPro SetPosText;
    /// <summary>
    /// When true, the fine/coarse toggle uses factor 1000; when false, it uses factor 100.
    /// SetPosReleased flips it, and InitText resets it to false.
    /// </summary>
    public bool SetPos = false;
}
