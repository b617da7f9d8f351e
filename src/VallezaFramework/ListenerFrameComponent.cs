/*
 * Lets code call marked methods on scene components and windows by name, without holding
 * references to them. Each nested listener wraps one target type. Each wrapper call searches the
 * active scene for instances of that type, finds the method by reflection, checks its
 * AddListenerEvent mark and invokes it on the first instance. The wrapper then unboxes any return
 * value.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace VallezaFramework
{
    /// <summary>
    /// 监听：调用场景组件或视图上标记了 [AddListenerEvent] 的方法（多为私有），无论其显示或隐藏。
    /// </summary>
    public class ListenerFrameComponent : Singleton<ListenerFrameComponent>
    {
        public readonly ButtonAudioListener buttonAudioSceneComponent = new ButtonAudioListener();
        public readonly ModelSelectListener modelSelectSceneComponent = new ModelSelectListener();
        public readonly EnvMoveListener envMoveSceneComponent = new EnvMoveListener();
        public readonly ScanQRCodeListener scanQRCodeSceneComponent = new ScanQRCodeListener();
        public readonly DeviceOperationListener deviceOperation = new DeviceOperationListener();
        public readonly NormalRunListener normalRun = new NormalRunListener();

        public abstract class Listener<T> where T : MonoBehaviour
        {
            protected object Call(string methodName, params object[] args)
            {
                // The search is repeated on every call and includes inactive objects, so a hidden
                // target is still reached.
                List<T> targets = DataFrameComponent.Hierarchy_GetAllObjectsInScene<T>();
                // The name must be unique on T: GetMethod with only binding flags throws
                // AmbiguousMatchException when the name is overloaded.
                MethodInfo method = typeof(T).GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (targets.Count == 0 || method?.GetCustomAttribute<AddListenerEventAttribute>() == null)
                    throw new InvalidOperationException("没有找到监听事件: " + typeof(T).Name + "." + methodName);
                // Only targets[0], the first in hierarchy order, is called even when several
                // exist; DoNotWrapExceptions rethrows the method's own exception instead of a
                // TargetInvocationException.
                return method.Invoke(targets[0], BindingFlags.DoNotWrapExceptions, null, args, null);
            }
        }

        public class ButtonAudioListener : Listener<ButtonAudioSceneComponent>
        {
            public void PlayButtonPressAudio() => Call(nameof(PlayButtonPressAudio));
            public void PlayButtonUnpressAudio() => Call(nameof(PlayButtonUnpressAudio));
        }

        public class ModelSelectListener : Listener<ModelSelectSceneComponent>
        {
            /// <summary>
            /// The default isAuto is always passed explicitly because reflection needs every
            /// argument; the result is unboxed, so the target method must return bool.
            /// </summary>
            public bool GetBtnState(string type, bool isAuto = true) => (bool)Call(nameof(GetBtnState), type, isAuto);
            public void NormalRunInit() => Call(nameof(NormalRunInit));
        }

        public class EnvMoveListener : Listener<EnvMoveSceneComponent>
        {
            public void SetEnvMoveData() => Call(nameof(SetEnvMoveData));
            public void SaveEnvMoveData() => Call(nameof(SaveEnvMoveData));
        }

        public class ScanQRCodeListener : Listener<ScanQRCodeSceneComponent>
        {
            public void StartQRTracking() => Call(nameof(StartQRTracking));
            public bool GetIsFirstScan() => (bool)Call(nameof(GetIsFirstScan));
            public void SetQRCodeTrans() => Call(nameof(SetQRCodeTrans));
        }

        public class DeviceOperationListener : Listener<DeviceOperation>
        {
            public void SetBtnTransform(Transform obj, Vector3 offset, Vector3 angle) => Call(nameof(SetBtnTransform), obj, offset, angle);
            public void BtnStateReset() => Call(nameof(BtnStateReset));
        }

        public class NormalRunListener : Listener<NormalRun>
        {
            public void SetRunData(string modelName, List<ModelSelectSceneComponent.RunData> runData) => Call(nameof(SetRunData), modelName, runData);
        }
    }
}
