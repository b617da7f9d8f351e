/*
 * Opens one window at scene start, chosen by a type name set in the inspector. It can also list
 * the names of window classes that derive directly from BaseWindow.
 */
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using VallezaFramework;
using Cysharp.Threading.Tasks;
using System;

/// <summary>
/// 游戏初始化场景组件
/// </summary>
public class GameStartInitSceneComponent : SceneComponent
{
    [SerializeField]
    public string viewType;

    public override void StartComponent()
    {
        // Type.GetType resolves a bare name only for types in the calling assembly or the core
        // library; other types need an assembly-qualified name. An unknown name gives null.
        Type type = Type.GetType(viewType);
        ShowView(type);
    }

    private IEnumerable<string> GetViewListOfBaseWindow()
    {
        Assembly assembly = typeof(BaseWindow).Assembly;
        Type[] types = assembly.GetTypes();
        List<string> views = new List<string>();
        foreach (var type in types)
        {
            // Only direct subclasses count, and each entry is the short Name, not the
            // namespace-qualified name.
            if (type.BaseType == typeof(BaseWindow))
            {
                if (
                    type != typeof(BaseWindow) &&
                    type != typeof(BaseWindowGenerateScripts) &&
                    type != typeof(BaseWindowTemplate) &&
                    type != typeof(ChildBaseWindow) &&
                    type != typeof(SingletonBaseWindow<>)
                    )
                {
                    views.Add(type.Name);
                }
            }
        }
        return views;
    }

    public override void EndComponent()
    {
    }
}
