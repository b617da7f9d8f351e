/*
 * Gives each window a lifecycle that ViewFrameComponent drives. Registration calls InitOnce, which
 * binds and wires the view and then deactivates it. Show and Hide flip the GameObject's active
 * state and call the matching hook only when that state actually changes. Subclasses reach child
 * UI through BindUi and hand timed work to the shared UniTaskFrameComponent.
 */
using System;
using UnityEngine;

namespace VallezaFramework
{
    /// <summary>
    /// 视图基类：InitView、InitListener 只在注册时运行一次；Init 在每次显示时运行，OnViewHide 在每次隐藏时运行。
    /// </summary>
    public abstract class BaseWindow : FrameworkBehaviour
    {
        public virtual void Init()
        {
        }

        protected virtual void InitView()
        {
        }

        protected virtual void InitListener()
        {
        }

        public virtual void OnViewHide()
        {
        }

        internal void InitOnce()
        {
            InitView();
            InitListener();
            // Deactivating last hides a view that starts active in the scene, so its first Show
            // passes the activeSelf check and runs Init.
            gameObject.SetActive(false);
        }

        internal void Show()
        {
            if (gameObject.activeSelf) return;
            gameObject.SetActive(true);
            Init();
        }

        internal void Hide()
        {
            if (!gameObject.activeSelf) return;
            gameObject.SetActive(false);
            OnViewHide();
        }

        /// <summary>
        /// 按视图下的路径绑定：GameObject 或该物体上的组件
        /// </summary>
        protected void BindUi<T>(ref T ui, string path)
        {
            // transform.Find takes a slash-separated path below this view and also finds inactive
            // children; on a miss, ui keeps whatever value it had.
            Transform target = transform.Find(path);
            if (target == null)
            {
                Debug.LogError(GetType().Name + " 没有找到: " + path);
                return;
            }
            // A GameObject is not a component, so it comes straight from the transform; any other
            // T goes through GetComponent, which gives null when the child lacks it.
            ui = typeof(T) == typeof(GameObject) ? (T)(object)target.gameObject : target.GetComponent<T>();
        }

        protected void DisPlayObj(bool isDisplay, Component component)
        {
            component.gameObject.SetActive(isDisplay);
        }

        protected void HideThisView()
        {
            HideView(GetType());
        }

        protected void AddTask(string taskName, float time, int count, Action startAction, Action endAction, Action action)
        {
            UniTaskFrameComponent.Instance.AddTask(taskName, time, count, startAction, endAction, action);
        }

        protected void DeleteTask(string taskName)
        {
            UniTaskFrameComponent.Instance.DeleteTask(taskName);
        }
    }

    // 以下类型只被 GameStartInitSceneComponent 的 typeof 与视图的 RequireComponent 引用。

    public class BaseWindowGenerateScripts : MonoBehaviour
    {
    }

    public abstract class BaseWindowTemplate : BaseWindow
    {
    }

    public abstract class ChildBaseWindow : BaseWindow
    {
    }

    public abstract class SingletonBaseWindow<T> : BaseWindow
    {
    }
}
