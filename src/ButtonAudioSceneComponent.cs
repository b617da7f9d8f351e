/*
 * Plays the button press and release sounds through the shared AudioFrameComponent effect channel,
 * and both methods carry AddListenerEvent so other components can call them.
 */
using VallezaFramework;
using UnityEngine;

public class ButtonAudioSceneComponent : SceneComponent
{
    public AudioClip MRTK_ButtonPress;
    public AudioClip MRTK_ButtonUnpress;

    public override void StartComponent()
    {
        
    }

   

    public override void EndComponent()
    {
        
    }

    [AddListenerEvent]
    public void PlayButtonPressAudio()
    {
        AudioFrameComponent.Instance.PlayEffectAudio(MRTK_ButtonPress);
    }
    [AddListenerEvent]
    public void PlayButtonUnpressAudio()
    {
        AudioFrameComponent.Instance.PlayEffectAudio(MRTK_ButtonUnpress);
    }
}
