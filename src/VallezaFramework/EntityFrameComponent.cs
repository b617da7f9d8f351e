/*
 * Keeps two registries: scene entities keyed by entityName, and windows keyed by runtime type.
 * Every entity lookup, existence check and show or hide by name goes through GetEntity, which
 * treats a destroyed object as absent. Registering a window also runs its one-time initialisation,
 * and show requests for an unknown type are logged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace VallezaFramework
{
    /// <summary>
    /// 实体：场景中按名称查找的物体
    /// </summary>
    public class EntityItem : MonoBehaviour
    {
        public string entityName;
        public string descriptionName;

        public void AddToEntityList()
        {
            EntityFrameComponent.Instance.AddEntity(this);
        }

        public void SetCurrentGameObjectName()
        {
            entityName = gameObject.name;
        }
    }

    /// <summary>
    /// 实体管理：按实体名注册、查找、显示与隐藏
    /// </summary>
    public class EntityFrameComponent : Singleton<EntityFrameComponent>
    {
        private readonly Dictionary<string, EntityItem> entities = new Dictionary<string, EntityItem>();

        public IEnumerable<EntityItem> Entities => entities.Values;

        internal void AddEntity(EntityItem entityItem)
        {
            // Indexer assignment means a later entity with the same name replaces the earlier one
            // instead of throwing, and the key is fixed when this runs.
            entities[entityItem.entityName] = entityItem;
        }

        public void RemoveEntity(string entityName)
        {
            entities.Remove(entityName);
        }

        public bool ContainEntity(string entityName)
        {
            return GetEntity(entityName);
        }

        public EntityItem GetEntity(string entityName)
        {
            // Unity's overloaded truth test on entityItem makes an entry whose object was
            // destroyed return a real null; ContainEntity uses the same conversion to turn this
            // result into a bool.
            return entities.TryGetValue(entityName, out EntityItem entityItem) && entityItem ? entityItem : null;
        }

        public void DisplayEntity(bool isDisplay, params string[] entityNames)
        {
            foreach (string entityName in entityNames)
            {
                EntityItem entityItem = GetEntity(entityName);
                if (entityItem)
                    entityItem.gameObject.SetActive(isDisplay);
                else
                    Debug.LogWarning("没有找到实体: " + entityName);
            }
        }
    }

    /// <summary>
    /// 视图管理：显示已显示的视图或隐藏已隐藏的视图不改变任何东西
    /// </summary>
    public class ViewFrameComponent : Singleton<ViewFrameComponent>
    {
        private readonly Dictionary<Type, BaseWindow> views = new Dictionary<Type, BaseWindow>();

        public IEnumerable<BaseWindow> Views => views.Values;

        internal void AddView(BaseWindow view)
        {
            // Entries are keyed by concrete type, so with two windows of one class only the last
            // stays registered, though InitOnce still runs on both and hides both.
            views[view.GetType()] = view;
            view.InitOnce();
        }

        public BaseWindow GetView(Type type)
        {
            return type != null && views.TryGetValue(type, out BaseWindow view) ? view : null;
        }

        public void ShowView(Type type)
        {
            BaseWindow view = GetView(type);
            if (view == null)
            {
                Debug.LogError("没有找到视图: " + type);
                return;
            }
            view.Show();
        }

        public void HideView(Type type)
        {
            GetView(type)?.Hide();
        }
    }
}
