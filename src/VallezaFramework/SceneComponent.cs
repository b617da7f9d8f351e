/*
 * Gives scene components and windows one set of helpers that forward to the entity and view
 * registries, so subclasses act on entity names and window types rather than held references.
 * SceneComponent adds the start and end hooks that FrameworkRoot calls.
 */
using System;
using UnityEngine;

namespace VallezaFramework
{
    /// <summary>
    /// 场景组件与视图共用的实体、视图操作
    /// </summary>
    public abstract class FrameworkBehaviour : MonoBehaviour
    {
        /// <summary>
        /// 按实体名获取实体上的组件，没有该实体时为 null
        /// </summary>
        protected T GetEntity<T>(string entityName) where T : Component
        {
            EntityItem entityItem = EntityFrameComponent.Instance.GetEntity(entityName);
            // An entity that exists but lacks T also gives null, through GetComponent.
            return entityItem ? entityItem.GetComponent<T>() : null;
        }

        protected void DisplayEntity(bool isDisplay, params string[] entityNames)
        {
            EntityFrameComponent.Instance.DisplayEntity(isDisplay, entityNames);
        }

        protected bool GetEntityState(string entityName)
        {
            EntityItem entityItem = EntityFrameComponent.Instance.GetEntity(entityName);
            // activeSelf ignores parents, so an entity switched on under an inactive parent still
            // reads as shown.
            return entityItem && entityItem.gameObject.activeSelf;
        }

        protected void ShowView(Type type)
        {
            ViewFrameComponent.Instance.ShowView(type);
        }

        protected void HideView(Type type)
        {
            ViewFrameComponent.Instance.HideView(type);
        }
    }

    /// <summary>
    /// 场景组件：由框架启动时按场景顺序调用 StartComponent，退出时调用 EndComponent
    /// </summary>
    public abstract class SceneComponent : FrameworkBehaviour
    {
        public abstract void StartComponent();

        public abstract void EndComponent();
    }
}
