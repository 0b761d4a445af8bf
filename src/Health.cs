/*
 * Tracks a player's hit points and a barrier that takes one hit. Damage plays the hit sound and,
 * if enabled, rumbles the pad; the barrier then takes the whole hit, or else hp falls, HUD points
 * are hidden and a death is broadcast when hp reaches 0.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.InputSystem;

public class Health : MonoBehaviour
{
    [SerializeField] private int hp = 3;
    [SerializeField] private GameObject barrier;
    [SerializeField] private Transform hpAnker;

    public bool hasBarrier;

    public void ApplyBarrier()
    {
        hasBarrier = true;
        barrier.SetActive(true);
    }

    public void Damage(int damage)
    {
        // No damage is taken once dead, or while GameManager reports no running round.
        if (hp <= 0 || !GameManager.Instance.isGameRunning)
        {
            return;
        }

        Player player = GetComponent<Player>();
        player.playerSoundManager.PlaySound(Sounds.Hit);
        if (RumbleManager.doRumble)
        {
            StartCoroutine(Rumble());
        }

        // The sound and rumble above still happen for a hit the barrier blocks.
        if (hasBarrier)
        {
            hasBarrier = false;
            barrier.SetActive(false);
            return;
        }

        // Clamped at 0: hp 1 taking 2 becomes 0, not -1.
        hp = Mathf.Max(hp - damage, 0);
        // The HUD holds a child per point.
        for (int i = hp; i < hpAnker.childCount; i++)
        {
            // Going from hp 3 to 2 hides child 2, the third; children below the new hp are left as
            // they are.
            hpAnker.GetChild(i).gameObject.SetActive(false);
        }

        if (hp == 0)
        {
            EventBus.BroadcastEvent(new PlayerDiedEvent(player.index));
        }
    }

    private IEnumerator Rumble()
    {
        Gamepad pad = GetComponent<PlayerInput>().GetDevice<Gamepad>();
        // Both motors run at half speed for a quarter second.
        pad.SetMotorSpeeds(0.5f, 0.5f);
        yield return new WaitForSeconds(0.25f);
        pad.SetMotorSpeeds(0f, 0f);
    }
}
