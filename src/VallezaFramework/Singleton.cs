/*
 * Keeps one lazily created instance per closed Singleton type in a shared static dictionary.
 * FrameworkRoot clears the dictionary at startup, so the next Instance call builds a new object
 * through T's required public parameterless constructor, and later calls return that same object.
 */
using System;
using System.Collections.Generic;

namespace VallezaFramework
{
    /// <summary>
    /// 单例：每个类型一个实例，在首次使用时创建；框架启动时清空，新场景得到新的实例。
    /// </summary>
    public class Singleton<T> where T : class, new()
    {
        public static T Instance
        {
            get
            {
                if (!SingletonRegistry.Instances.TryGetValue(typeof(T), out object instance))
                {
                    instance = new T();
                    SingletonRegistry.Instances[typeof(T)] = instance;
                }
                return (T)instance;
            }
        }
    }

    internal static class SingletonRegistry
    {
        internal static readonly Dictionary<Type, object> Instances = new Dictionary<Type, object>();
    }

    /// <summary>
    /// 标记可由 ListenerFrameComponent 调用的方法（多为私有）。
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class AddListenerEventAttribute : Attribute
    {
    }
}
