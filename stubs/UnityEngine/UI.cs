// Stand-in for the Unity engine's UI and events (UnityEngine.UI, UnityEngine.Events).
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Text : MonoBehaviour
    {
        public string text { get; set; } = "";
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public abstract class UnityEventBase { }

    public class UnityEvent : UnityEventBase
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveListener(UnityAction call) => listeners.Remove(call);
        public void RemoveAllListeners() => listeners.Clear();

        /// <summary>
        /// Runs only listeners added in code; Unity's UnityEvent also invokes persistent ones set
        /// in the Inspector.
        /// </summary>
        public void Invoke()
        {
            foreach (var listener in listeners.ToArray()) listener();
        }
    }
}
