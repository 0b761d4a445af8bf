/*
 * Shows a logo material in one renderer slot until the game starts, then puts back the slot's own
 * material. From then on it picks a new random target state every four seconds. Update moves a
 * two-component transition vector toward that target and writes it to the material's _transition
 * property.
 */
using System;
using TMPro;
using UnityEngine;

public class BillboardTextureSwapper : MonoBehaviour
{
    public int matIdx = 1;
    public Material previousMat;
    public Material apexLogo;
    private MeshRenderer rend;

    private float transitionStep = 0.01f;

    private int currentTexture;
    Vector2 currentTextureState;
    Vector2 transition = new Vector2(0.0f, 0.0f);

    bool startCycle;

    void Start()
    {
        rend = GetComponent<MeshRenderer>();

        // Keeps the slot's own material so OnGameStarted can restore it after the logo phase.
        previousMat = rend.materials[matIdx];

        Material[] temp = rend.materials;
        temp[matIdx] = apexLogo;
        rend.materials = temp;

        EventBus.Subscribe<GameStartedEvent>(OnGameStarted);
    }

    private void OnGameStarted(GameStartedEvent e)
    {
        

        Material[] temp = rend.materials;
        temp[matIdx] = previousMat;
        rend.materials = temp;
        startCycle = true;

        // The int Range excludes its upper bound, so the first pick comes after 1 to 4 whole
        // seconds and later picks follow every 4 seconds.
        InvokeRepeating("GetRandomTextureIndex", UnityEngine.Random.Range(1, 5), 4.0f);
    }

    void Update()
    {
        if (startCycle)
        {
            switch (currentTexture)
            {
                case 1:
                    currentTextureState = new Vector2(0.0f, 0.0f);
                    break;

                case 2:
                    currentTextureState = new Vector2(0.0f, 1.0f);
                    break;

                case 3:
                    currentTextureState = new Vector2(1.0f, 0.0f);
                    break;

                case 4:
                    currentTextureState = new Vector2(1.0f, 1.0f);
                    break;
            }

            // Each axis moves 0.01 per frame toward its target; from (0,0) to state 4, i.e. (1,1),
            // that takes about 100 frames. Sign gives 0 once an axis sits on its target, so that
            // axis stops moving.
            float stepX = Math.Sign(currentTextureState.x - transition.x) * transitionStep;
            float stepY = Math.Sign(currentTextureState.y - transition.y) * transitionStep;

            transition.x += stepX;
            transition.x = Mathf.Clamp(transition.x, 0.0f, 1.0f);
            transition.y += stepY;
            transition.y = Mathf.Clamp(transition.y, 0.0f, 1.0f);

            if (stepX > 0f)
            {
                rend.materials[matIdx].SetVector("_transition", transition);
            }

            else if (stepX < 0f)
            {
                rend.materials[matIdx].SetVector("_transition", transition);
            }

            else if (stepY > 0f)
            {
                rend.materials[matIdx].SetVector("_transition", transition);
            }

            else if (stepY < 0f)
            {
                rend.materials[matIdx].SetVector("_transition", transition);
            }
        }
    }

    private void GetRandomTextureIndex()
    {
        int index;

        do
        {
            // Range(1,5) yields 1 to 4, the same cases Update maps to targets. Redrawing until the
            // value differs means every call changes the target.
            index = UnityEngine.Random.Range(1, 5);
        }   
        
        while (index == currentTexture); //Prevents the next texture to be the same as the current one
        

        currentTexture = index;
    }
}
