/*
 * Each frame, picks the opponent nearest this player's camera center line and keeps a pulsing
 * marker on them, visible only in this player's view. Start restricts the camera to this player's
 * marker layer. Update first sets marker visibility from the previous frame's target, then pulses
 * the marker's scale, then picks the target again. A changed target hides the marker; showing it
 * again fires MarkerOnEnable, which resets its scale to zero. Missile reads target when it is
 * fired.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

public class LockOnSystem : MonoBehaviour
{
    [SerializeField]
    private Camera cam;
    public Transform marker;
    public Transform target;
    public bool enableMarker;
    Vector3 startScale;
    /// <summary>
    /// Signed pulse rate in scale units per second; its sign flips at the pulse limits.
    /// </summary>
    float scaling = 0.5f;
    /// <summary>
    /// The marker pulses between 95% and 140% of its start scale.
    /// </summary>
    float percentScaleMin = 0.05f;
    float percentScaleMax = 0.4f;
    Transform previousTarget;

    int playerIndex;
    List<Player> players;

    void Start()
    {
        playerIndex = GetComponent<PlayerInput>().playerIndex;
        AdjustCullingMask();
        startScale = marker.localScale;
    }

    void Update()
    {
        // Saved before the new selection so a target change can be detected at the end of Update.
        previousTarget = target;
        if(target)
        {
            // A target at the world origin counts as no target; Missile uses the same zero test.
            if (target.position != Vector3.zero && enableMarker)
                marker.gameObject.SetActive(true);
            else
                marker.gameObject.SetActive(false);
        }
        
        // Below start scale, as after MarkerOnEnable zeroes it, the marker always grows and does
        // so five times faster, 0.5 × 5 = 2.5 units per second.
        if (marker.localScale.x < startScale.x)
        {
            scaling = System.Math.Abs(scaling);
            int speed = 5;
            marker.localScale += new Vector3(scaling * speed * Time.deltaTime, scaling * speed * Time.deltaTime, scaling * speed * Time.deltaTime);
        }
        else
            marker.localScale += new Vector3(scaling * Time.deltaTime, scaling * Time.deltaTime, scaling * Time.deltaTime);
        if (cam != null)
            marker.parent.LookAt(cam.transform.position);
        // With start scale 1, growth reverses above 1.4 and shrinking reverses below 0.95.
        if (marker.localScale.x > startScale.x * (1.0f + percentScaleMax) && scaling > 0.0f)            
            scaling *= -1;
        
        if (marker.localScale.x < startScale.x * (1.0f - percentScaleMin) && scaling < 0.0f)
            scaling *= -1;

        players = PlayerManager.Instance.players;
        target = null;
        // Starts at the largest possible absolute angle, so any on-screen opponent replaces it.
        float minPlayerAngle = 180;
        foreach (Player player in players)
        {
            Vector3 viewPos = cam.WorldToViewportPoint(player.GetTransform().position);
            // An opponent counts only if it is inside the viewport and in front of the camera,
            // which means a positive z.
            if (player.index != GetComponent<Player>().index
                && viewPos.x < 1 && viewPos.x > 0 && viewPos.y < 1 && viewPos.y > 0 && viewPos.z > 0)
            {
                Vector3 pos = player.GetTransform().position;
                // The angle is measured on the ground plane (x, z) between camera forward and the
                // direction to the player, ignoring height.
                Vector2 vec2 = new Vector2(pos.x, pos.z) - new Vector2(cam.transform.position.x, cam.transform.position.z);
                float angle = Vector2.SignedAngle(new Vector2(cam.transform.forward.x, cam.transform.forward.z), vec2);
                angle = System.Math.Abs(angle);
                if (angle < minPlayerAngle)
                {                       
                    target = player.GetTransform();
                    minPlayerAngle = angle;
                }
                // The marker follows the best target found so far in the loop.
                marker.transform.position = target.position;
            }
        }
        // Hiding the marker on a change makes it re-enable next frame, which replays the grow-in
        // and the target sound.
        if(target != previousTarget)
        {
            marker.gameObject.SetActive(false);
        }
    }

    private void AdjustCullingMask()
    {
        // Player index 0 to 3 puts its marker on layer 15 to 18 and removes the other three of
        // those layers from its camera's mask. Any other index leaves both unchanged.
        switch (playerIndex)
        {
            case 0:
                int maskP1 = cam.cullingMask;
                maskP1 &= ~(1 << 16);
                maskP1 &= ~(1 << (17));
                maskP1 &= ~(1 << (18));
                cam.cullingMask = maskP1;
                marker.gameObject.layer = 15;
                break;
            case 1:
                int maskP2 = cam.cullingMask;
                maskP2 &= ~(1 << 15);
                maskP2 &= ~(1 << (17));
                maskP2 &= ~(1 << (18));
                cam.cullingMask = maskP2;
                marker.gameObject.layer = 16;
                break;
            case 2:
                int maskP3 = cam.cullingMask;
                maskP3 &= ~(1 << 16);
                maskP3 &= ~(1 << (15));
                maskP3 &= ~(1 << (18));
                cam.cullingMask = maskP3;
                marker.gameObject.layer = 17;
                break;
            case 3:
                int maskP4 = cam.cullingMask;
                maskP4 &= ~(1 << 16);
                maskP4 &= ~(1 << (17));
                maskP4 &= ~(1 << (15));
                cam.cullingMask = maskP4;
                marker.gameObject.layer = 18;
                break;
        }
    }
}
