// Stand-in for the Mixed Reality Toolkit (Microsoft.MixedReality.Toolkit.UI): Interactable with its
// event receivers, and the HoloLens 2 pressable button. The host plays the hand: a touch press
// raises the pressable's events with IsTouching true; an air-tap raises the Interactable's focus and
// press receivers.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Microsoft.MixedReality.Toolkit.UI
{
    public class Interactable : MonoBehaviour
    {
        public List<InteractableEvent> InteractableEvents = new List<InteractableEvent>();
        public bool HasFocus { get; private set; }

        public void SetFocus(bool focus)
        {
            HasFocus = focus;
            foreach (var e in InteractableEvents)
                if (e.Receiver is InteractableOnFocusReceiver r) (focus ? r.OnFocusOn : r.OnFocusOff).Invoke();
        }

        /// <summary>Focus, press and release through the receivers, then the focus leaves.</summary>
        public void AirTap()
        {
            SetFocus(true);
            foreach (var e in InteractableEvents)
                if (e.Receiver is InteractableOnPressReceiver r) r.OnPress.Invoke();
            foreach (var e in InteractableEvents)
                if (e.Receiver is InteractableOnPressReceiver r) r.OnRelease.Invoke();
            SetFocus(false);
        }
    }

    public class InteractableEvent
    {
        private ReceiverBase receiver;

        public Type ReceiverType { get; set; }
        public ReceiverBase Receiver => receiver ??= ReceiverType == null ? null : (ReceiverBase)Activator.CreateInstance(ReceiverType);
    }

    public abstract class ReceiverBase { }

    public class InteractableOnFocusReceiver : ReceiverBase
    {
        public UnityEvent OnFocusOn = new UnityEvent();
        public UnityEvent OnFocusOff = new UnityEvent();
    }

    public class InteractableOnPressReceiver : ReceiverBase
    {
        public UnityEvent OnPress = new UnityEvent();
        public UnityEvent OnRelease = new UnityEvent();
    }

    public class PressableButtonHoloLens2 : MonoBehaviour
    {
        public UnityEvent ButtonPressed = new UnityEvent();
        public UnityEvent ButtonReleased = new UnityEvent();
        public bool IsTouching { get; private set; }

        public void TouchPress()
        {
            IsTouching = true;
            ButtonPressed.Invoke();
        }

        public void TouchRelease()
        {
            ButtonReleased.Invoke();
            IsTouching = false;
        }
    }
}

namespace HoloToolkit.UI.InteractableEvents
{
    public class InteractableOnTouchReceiver : Microsoft.MixedReality.Toolkit.UI.ReceiverBase
    {
        public UnityEvent OnTouchStart = new UnityEvent();
    }
}
