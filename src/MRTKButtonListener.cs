/*
 * Wires MRTK button callbacks onto an Interactable's focus and press receivers and, when one is
 * given, onto a PressableButtonHoloLens2's pressed and released events. AddListener replaces the
 * listeners of each event whose callback is non-null. RemoveListener clears those same events
 * without matching delegates. Both methods activate the Interactable's GameObject for the call and
 * then put back its original active state.
 */
using VallezaFramework;
using Microsoft.MixedReality.Toolkit.Audio;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;
using UnityEngine.Events;

public class MRTKButtonListener
{
    /// <summary>
    /// 添加MRTK按钮监听
    /// </summary>
    /// <param name="interactable">MRTK Interactable脚本</param>
    /// <param name="pressableButtonHoloLens2">MRTK PressableButtonHoloLens2脚本</param>
    /// <param name="OnEnter">聚焦时</param>
    /// <param name="OnExit">失去聚焦时</param>
    /// <param name="OnPressed">按下时</param>
    /// <param name="OnRelease">释放时</param>
    public static void AddListener(Interactable interactable, PressableButtonHoloLens2 pressableButtonHoloLens2, UnityAction OnEnter, UnityAction OnExit, UnityAction OnPressed, UnityAction OnRelease)
    {
        // The original active flag is kept so the object is turned on only for the call and
        // returned to the state it started in.
        bool isActive = interactable.gameObject.activeSelf;
        if (!isActive)
        {
            interactable.gameObject.SetActive(true);
        }

        // InteractableEvents[0] must hold an InteractableOnFocusReceiver and [1] an
        // InteractableOnPressReceiver. Any other type makes the as-cast null, and the member
        // access that follows throws.
        if (OnEnter != null)
        {
            (interactable.InteractableEvents[0].Receiver as InteractableOnFocusReceiver).OnFocusOn.RemoveAllListeners();
            (interactable.InteractableEvents[0].Receiver as InteractableOnFocusReceiver).OnFocusOn.AddListener(OnEnter);
        }

        if (OnExit != null)
        {
            (interactable.InteractableEvents[0].Receiver as InteractableOnFocusReceiver).OnFocusOff.RemoveAllListeners();
            (interactable.InteractableEvents[0].Receiver as InteractableOnFocusReceiver).OnFocusOff.AddListener(OnExit);
        }

        // Clearing before adding replaces handlers instead of stacking them. Calling twice for one
        // button leaves one handler per event, and any listener added elsewhere is dropped.
        if (OnPressed != null)
        {
            (interactable.InteractableEvents[1].Receiver as InteractableOnPressReceiver).OnPress.RemoveAllListeners();
            (interactable.InteractableEvents[1].Receiver as InteractableOnPressReceiver).OnPress.AddListener(OnPressed);
        }

        if (OnRelease != null)
        {
            (interactable.InteractableEvents[1].Receiver as InteractableOnPressReceiver).OnRelease.RemoveAllListeners();
            (interactable.InteractableEvents[1].Receiver as InteractableOnPressReceiver).OnRelease.AddListener(OnRelease);
        }

        // A null pressable button skips this block. Otherwise OnPressed and OnRelease are hooked
        // here too, so one callback listens both to the Interactable receiver and to the button's
        // own events.
        if (pressableButtonHoloLens2 != null)
        {
            if (OnPressed != null)
            {
                pressableButtonHoloLens2.ButtonPressed.RemoveAllListeners();
                pressableButtonHoloLens2.ButtonPressed.AddListener(OnPressed);
            }
            if (OnRelease != null)
            {
                pressableButtonHoloLens2.ButtonReleased.RemoveAllListeners();
                pressableButtonHoloLens2.ButtonReleased.AddListener(OnRelease);
            }
        }
        if (!isActive)
        {
            interactable.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 移除MRTK按钮监听
    /// </summary>
    /// <param name="interactable">MRTK Interactable脚本</param>
    /// <param name="pressableButtonHoloLens2">MRTK PressableButtonHoloLens2脚本</param>
    /// <param name="OnEnter">聚焦时</param>
    /// <param name="OnExit">失去聚焦时</param>
    /// <param name="OnPressed">按下时</param>
    /// <param name="OnRelease">释放时</param>
    public static void RemoveListener(Interactable interactable, PressableButtonHoloLens2 pressableButtonHoloLens2, UnityAction OnEnter, UnityAction OnExit, UnityAction OnPressed, UnityAction OnRelease)
    {
        bool isActive = interactable.gameObject.activeSelf;
        if (!isActive)
        {
            interactable.gameObject.SetActive(true);
        }

        // The callbacks act only as flags: a non-null argument clears every listener on that
        // event, whether or not it is the delegate passed in, and null leaves the event alone.
        if (OnEnter != null)
        {
            (interactable.InteractableEvents[0].Receiver as InteractableOnFocusReceiver).OnFocusOn.RemoveAllListeners();
        }

        if (OnExit != null)
        {
            (interactable.InteractableEvents[0].Receiver as InteractableOnFocusReceiver).OnFocusOff.RemoveAllListeners();
        }

        if (OnPressed != null)
        {
            (interactable.InteractableEvents[1].Receiver as InteractableOnPressReceiver).OnPress.RemoveAllListeners();
        }

        if (OnRelease != null)
        {
            (interactable.InteractableEvents[1].Receiver as InteractableOnPressReceiver).OnRelease.RemoveAllListeners();
        }

        if (pressableButtonHoloLens2 != null)
        {
            if (OnPressed != null)
            {
                pressableButtonHoloLens2.ButtonPressed.RemoveAllListeners();
            }
            if (OnRelease != null)
            {
                pressableButtonHoloLens2.ButtonReleased.RemoveAllListeners();
            }
        }

        if (!isActive)
        {
            interactable.gameObject.SetActive(false);
        }
    }
}
