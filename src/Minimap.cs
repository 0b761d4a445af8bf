/*
 * Measures the world area between two marker transforms on the X and Z axes and stores the
 * top-left marker's X/Z as a 2D origin. After subscribing to round events it hides itself. It
 * reappears when a round starts and asks its ScaleOnEnableAndDisable to shrink away when a player
 * wins or the round ends.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Minimap : MonoBehaviour
{
    public Transform markerTopLeft;
    public Transform markerBottomRight;
    public RectTransform minimapRect;

    public Vector2 markerTopLeft2D;
    public Vector2 realMapSize;

    void Start()
    {
        // Each size is the absolute difference on one axis. For example, markers at x = -50 and x
        // = 150 give a width of 200.
        realMapSize.x = Vector2.Distance(new Vector2(markerTopLeft.position.x, 0), new Vector2(markerBottomRight.position.x, 0));
        realMapSize.y = Vector2.Distance(new Vector2(0, markerTopLeft.position.z), new Vector2(0, markerBottomRight.position.z));

        markerTopLeft2D.x = markerTopLeft.position.x;
        markerTopLeft2D.y = markerTopLeft.position.z;
        
        Debug.Log("Real Map Size Width: " + realMapSize.x);
        Debug.Log("Real Map Size Height: " + realMapSize.y);

        EventBus.Subscribe<RoundStartedEvent>(OnRoundStarted);
        
        EventBus.Subscribe<PlayerWonEvent>(OnPlayerWon);

        EventBus.Subscribe<RoundEndedEvent>(OnRoundEnded);
        
        // Subscribing comes first, because only the RoundStarted handler switches the object back
        // on.
        gameObject.SetActive(false);
    }

    private void OnRoundStarted(RoundStartedEvent e)
    {
        gameObject.SetActive(true);
    }

    private void OnPlayerWon(PlayerWonEvent e)
    {
        // Disable waits the component's delay, scales the object to zero, then deactivates it.
        gameObject.GetComponent<ScaleOnEnableAndDisable>().Disable();
    }

    private void OnRoundEnded(RoundEndedEvent e)
    {
        gameObject.GetComponent<ScaleOnEnableAndDisable>().Disable();
    }
}
