/*
 * Maps a velocity, read each frame from a VelocityInfo component on another object, onto the pitch
 * of this object's AudioSource. Start caches both components, and Update does nothing until the
 * VelocityInfo lookup has succeeded.
 */
using UnityEngine;

public class AudioPitchByVelocity : MonoBehaviour {

    public GameObject source;
    VelocityInfo velocityInfo; 
    AudioSource audioSource;

    public float minPitch = 1;
    public float maxPitch = 1.6f;

    // Use this for initialization
    void Start()
    {
        if (source != null)
        {
            velocityInfo = (VelocityInfo)source.GetComponent(typeof(VelocityInfo));
        }

        audioSource = GetComponent<AudioSource>();

    }

    // Update is called once per frame
    void Update()
    {

        if (velocityInfo == null)
        {
            return;
        }


        //calc
        float max = velocityInfo.GetMaxVelocity();
        float min = velocityInfo.GetMinVelocity();
        float current = velocityInfo.GetVelocity();


        float delta = max - min;
        // The ratio is not clamped, so a velocity outside min..max pushes pitch past the
        // configured range. Example: min 0, max 20, current 5 gives 0.25, so pitch = 1 + 0.6 *
        // 0.25 = 1.15.
        float percCurrent = (current - min) / delta;


        float newPitch = minPitch + (maxPitch - minPitch) * percCurrent;


        // set
        audioSource.pitch = newPitch;
    }
}
