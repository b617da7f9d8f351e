/*
 * Bundles the framework's shared services: a named repeating timer on UniTask, two AudioSource
 * channels (one for effects, one for tips or dialog), quitting, a scene-wide component search, and
 * small text-file helpers. Each AddTask makes a fresh token object, and the running loop checks
 * after every delay that its name still maps to that token. DeleteTask, or a re-add under the same
 * name, therefore stops the old loop at its next tick. AudioFrameComponent.Init has to run before
 * any play call, because it creates the channels.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace VallezaFramework
{
    /// <summary>
    /// 定时任务：每隔 time 秒在主循环上执行 action；count 为 0 时一直重复到 DeleteTask，
    /// 否则执行 count 次。startAction 在开始时执行，endAction 在任务结束或被删除后执行。
    /// 同名任务会替换旧任务。
    /// </summary>
    public class UniTaskFrameComponent : Singleton<UniTaskFrameComponent>
    {
        private readonly Dictionary<string, object> tasks = new Dictionary<string, object>();

        public void AddTask(string taskName, float time, int count, Action startAction, Action endAction, Action action)
        {
            object token = new object();
            tasks[taskName] = token;
            RunTask(taskName, token, time, count, startAction, endAction, action);
        }

        public void DeleteTask(string taskName)
        {
            tasks.Remove(taskName);
        }

        private bool IsRunning(string taskName, object token)
        {
            return tasks.TryGetValue(taskName, out object current) && current == token;
        }

        private async void RunTask(string taskName, object token, float time, int count, Action startAction, Action endAction, Action action)
        {
            // Runs before AddTask returns, since nothing is awaited before it.
            startAction?.Invoke();
            // A count of 0 keeps the condition true, so only a failed token check ends the loop; a
            // negative count skips the loop entirely.
            for (int i = 0; count == 0 || i < count; i++)
            {
                await UniTask.Delay(TimeSpan.FromSeconds(time));
                // Checked after the wait, so a deleted task never runs action again: time 1 and
                // count 3 with DeleteTask at 1.5 s runs action once, at 1 s.
                if (!IsRunning(taskName, token)) break;
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            // Removes the entry only while it still holds this token, so a finished loop never
            // deletes a newer task added under the same name.
            if (IsRunning(taskName, token)) tasks.Remove(taskName);
            endAction?.Invoke();
        }
    }

    /// <summary>
    /// 音频：音效通道与提示/对话通道
    /// </summary>
    public class AudioFrameComponent : Singleton<AudioFrameComponent>
    {
        private AudioSource effectAudio;
        private AudioSource tipAndDialogAudio;
        private List<AudioClip> audioClips = new List<AudioClip>();

        internal void Init(Transform root, List<AudioClip> clips)
        {
            effectAudio = NewChannel(root, "EffectAudio");
            tipAndDialogAudio = NewChannel(root, "TipAndDialogAudio");
            audioClips = clips;
        }

        private static AudioSource NewChannel(Transform root, string channelName)
        {
            GameObject channel = new GameObject(channelName);
            channel.transform.SetParent(root);
            return channel.AddComponent<AudioSource>();
        }

        public void PlayEffectAudio(AudioClip clip)
        {
            effectAudio.clip = clip;
            effectAudio.Play();
        }

        public void PlayTipAndDialogAudio(string clipName)
        {
            AudioClip clip = audioClips.Find(item => item.name == clipName);
            if (clip == null)
            {
                Debug.LogError("没有找到音频: " + clipName);
                return;
            }
            // Setting a new clip and calling Play restarts this channel, so a new tip cuts off the
            // current tip or dialog, while the effect channel plays on.
            tipAndDialogAudio.clip = clip;
            tipAndDialogAudio.Play();
        }

        public void StopTipAndDialogAudio()
        {
            tipAndDialogAudio.Stop();
        }
    }

    /// <summary>
    /// 场景加载：本应用只有一个场景，离开场景即退出应用
    /// </summary>
    public class SceneLoadFrameComponent : Singleton<SceneLoadFrameComponent>
    {
        public void SceneEsc()
        {
            Application.Quit();
        }
    }

    public class DataFrameComponent
    {
        /// <summary>
        /// 场景中所有 T（包括隐藏的物体），T 可以是接口
        /// </summary>
        public static List<T> Hierarchy_GetAllObjectsInScene<T>()
        {
            List<T> result = new List<T>();
            foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects())
            {
                // Only the active scene's roots are searched, in root order, so objects in other
                // loaded scenes, including the DontDestroyOnLoad scene, are not found.
                result.AddRange(root.GetComponentsInChildren<T>(true));
            }
            return result;
        }

        public static string String_FirstCharToUpper(string content)
        {
            // For example, "abc" gives "Abc"; null and empty strings come back unchanged.
            return string.IsNullOrEmpty(content) ? content : char.ToUpper(content[0]) + content.Substring(1);
        }
    }

    /// <summary>
    /// 通用工具（CloudPlatform 以 using static 引用）
    /// </summary>
    public static class Utility
    {
    }

    public static class RuntimeGlobal
    {
        public static string GetDeviceStoragePath()
        {
            return Application.persistentDataPath;
        }
    }

    public static class FileOperationComponent
    {
        public static string GetTextToLoad(string path, string fileName)
        {
            return File.ReadAllText(Path.Combine(path, fileName));
        }

        public static void SaveTextToLoad(string path, string fileName, string content)
        {
            Directory.CreateDirectory(path);
            File.WriteAllText(Path.Combine(path, fileName), content);
        }
    }
}
