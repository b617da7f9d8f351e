/*
 * Starts the framework from one scene object, in an order each step relies on: the singleton
 * registry is emptied, audio is set up, and then entities, windows and scene components are
 * registered in turn.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VallezaFramework
{
    /// <summary>
    /// 框架启动：场景中持有此脚本。开始时注册场景中所有实体和视图（显示或隐藏的），
    /// 每个视图初始化一次后隐藏，再按场景顺序启动每个场景组件；退出时结束每个场景组件。
    /// </summary>
    public class FrameworkRoot : MonoBehaviour
    {
        /// <summary>提示与对话音频，按名称播放</summary>
        public List<AudioClip> audioClips = new List<AudioClip>();

        private List<SceneComponent> sceneComponents = new List<SceneComponent>();

        private void Awake()
        {
            // Runs in Awake so the registry is emptied before any Start in the scene creates or
            // uses a singleton.
            SingletonRegistry.Instances.Clear();
        }

        private void Start()
        {
            AudioFrameComponent.Instance.Init(transform, audioClips);
            foreach (EntityItem entityItem in DataFrameComponent.Hierarchy_GetAllObjectsInScene<EntityItem>())
            {
                entityItem.AddToEntityList();
            }
            // Windows come after entities, so their InitView and InitListener can already look
            // entities up by name.
            foreach (BaseWindow view in DataFrameComponent.Hierarchy_GetAllObjectsInScene<BaseWindow>())
            {
                ViewFrameComponent.Instance.AddView(view);
            }
            sceneComponents = DataFrameComponent.Hierarchy_GetAllObjectsInScene<SceneComponent>();
            foreach (SceneComponent sceneComponent in sceneComponents)
            {
                sceneComponent.StartComponent();
            }
        }

        private void OnApplicationQuit()
        {
            foreach (SceneComponent sceneComponent in sceneComponents)
            {
                sceneComponent.EndComponent();
            }
        }
    }
}
