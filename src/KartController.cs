/*
 * Moves a kart from input. The action callbacks store throttle, steering and drift; FixedUpdate
 * pushes a separate physics sphere forward, and Update turns the kart and moves it onto the
 * sphere. Both act only while GameManager reports a running round, though the kart follows the
 * sphere either way. It also switches nitro and drift particles and broadcasts a pause event.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.InputSystem;

public class KartController : MonoBehaviour
{
    public float maxAcceleration = 20f;
    [SerializeField] private float steering = 90f;
    [SerializeField] private float driftSteering = 1.5f;
    [SerializeField] private Rigidbody sphere;
    [SerializeField] private ParticleSystem[] nitroParticles;
    [SerializeField] private ParticleSystem[] driftParticles;

    private float acceleration;
    private float steer;

    public float BaseAcceleration { get; private set; }

    public bool IsDrifting { get; private set; }

    public bool EnableKartController
    {
        get { return GameManager.Instance.isGameRunning; }
    }

    private void Awake()
    {
        // The starting maximum is kept here before any MultiplyAcceleration change.
        BaseAcceleration = maxAcceleration;
    }

    private void FixedUpdate()
    {
        if (EnableKartController)
        {
            // The force is along the kart's facing and scaled by throttle: full throttle with a
            // maximum of 20 pushes with 20.
            sphere.AddForce(transform.forward * acceleration * maxAcceleration);
        }
    }

    private void Update()
    {
        if (EnableKartController)
        {
            // Degrees per second, scaled by frame time: steer 1 with steering 90 gives 90°/s, or
            // 135°/s while drifting with 1.5.
            float turn = steer * steering * (IsDrifting ? driftSteering : 1f) * Time.deltaTime;
            transform.Rotate(new Vector3(0f, turn, 0f));
        }

        // The kart sits wherever the sphere is, even while control is off.
        transform.position = sphere.position;
    }

    public void MultiplyAcceleration(float factor)
    {
        // Factors compound: 20 multiplied by 2 twice gives 80.
        maxAcceleration *= factor;
    }

    public void SwitchNitroParticles(bool on)
    {
        SwitchParticles(nitroParticles, on);
    }

    private static void SwitchParticles(ParticleSystem[] systems, bool on)
    {
        foreach (ParticleSystem particles in systems)
        {
            if (on)
            {
                particles.Play();
            }
            else
            {
                particles.Stop();
            }
        }
    }

    [UsedImplicitly]
    public void OnAccelerate(InputAction.CallbackContext ctx)
    {
        acceleration = ctx.ReadValue<float>();
    }

    [UsedImplicitly]
    public void OnSteer(InputAction.CallbackContext ctx)
    {
        steer = ctx.ReadValue<float>();
    }

    [UsedImplicitly]
    public void OnDrift(InputAction.CallbackContext ctx)
    {
        // performed is false in the release callback, so letting go ends the drift and its
        // particles.
        IsDrifting = ctx.performed;
        SwitchParticles(driftParticles, IsDrifting);
    }

    [UsedImplicitly]
    public void OnPause(InputAction.CallbackContext ctx)
    {
        if (ctx.performed)
        {
            // Only the performed phase broadcasts, so one press sends one event.
            EventBus.BroadcastEvent(new PlayerPauseEvent());
        }
    }
}
