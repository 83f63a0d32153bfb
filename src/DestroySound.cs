/*
 * Unity component that counts down each frame once SetTick arms it, and invokes the static
 * onDestroySound with the object's name when half the time has passed.
 */
using UnityEngine;
using System;

public class DestroySound : MonoBehaviour
{
    public static Action<string> onDestroySound;
    private float tick;
    private float maxTick;

    void Start()
    {
    }

    public void SetTick(float t)
    {
        this.maxTick = t;
        this.tick = t;
    }

    void Update()
    {
        // A tick of zero or less leaves the component idle until SetTick gives it a positive
        // value.
        if(tick > 0)
        {
            tick -= Time.deltaTime;
            // With SetTick(4), this fires once, when tick drops below 2.
            if(maxTick / 2f > tick)
            {
                onDestroySound(gameObject.name);
                tick = 0f;
            }
        }
    }

    void OnDestroy()
    {
      
    }
}
