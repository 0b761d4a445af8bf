/*
 * Drives a kart's engine and drift audio from KartController state and the latest accelerate
 * input. It also plays one-shot clips chosen by a Sounds value. OnAccelerate stores the input that
 * Update turns into engine volume and pitch each frame while the controller is enabled.
 */
using System;
using UnityEngine;
using AlmenaraGames;
using JetBrains.Annotations;
using UnityEngine.InputSystem;

public class PlayerSoundManager : MonoBehaviour
{
    [SerializeField] private Player player;
    [SerializeField] private Transform kart;
    [SerializeField] private MultiAudioSource motorSource;
    [SerializeField] private MultiAudioSource driftSource;
    [SerializeField] private AudioObject[] soundClips;

    private float acceleration;
    
    private KartController kartController;
    
    void Start()
    {
        kartController = kart.gameObject.GetComponent<KartController>();
    }

    private void Update()
    {
        if (kartController.EnableKartController)
        {
            // Volume is |acceleration| / 100 clamped to 0.0015–0.0075, so 0.5 gives 0.005 and
            // anything from 0.75 up hits the cap.
            motorSource.VolumeOverride = Mathf.Clamp(Math.Abs(acceleration) / 100, 0.0015f, 0.0075f);
            // Lerp clamps its t to 0–1, so pitch runs from 0.5 to 1.5. For example, acceleration
            // 1.5 gives 0.5 + 0.5 = 1.0.
            motorSource.PitchOverride = 0.5f + Mathf.Clamp(Mathf.Lerp(0, 1, Math.Abs(acceleration / 3f)), 0, 1f);

            if (kartController.IsDrifting)
            {
                // The IsPlaying check keeps the fade-in from restarting every frame of a drift.
                if (driftSource.IsPlaying == false)
                {
                    driftSource.PlayFadeIn(0.2f);
                }
            }
            else
            {
                if (driftSource.IsPlaying)
                {
                    driftSource.FadeOut(0.2f, false);
                }
            }
        }
    }

    public void PlaySound(Sounds identifier)
    {
        // The enum's integer value indexes soundClips, so the array order must match Sounds.
        MultiAudioManager.PlayAudioObject(soundClips[(int)identifier], kart, true);
    }

    [UsedImplicitly]
    public void PlaySound(Sounds identifier, Transform position)
    {
        MultiAudioManager.PlayAudioObject(soundClips[(int)identifier], position, true);
    }

    [UsedImplicitly]
    public void OnAccelerate(InputAction.CallbackContext ctx)
    {
        acceleration = ctx.ReadValue<float>();
    }
}
