/*
 * Wraps the required ParticleSystem so callers can place, replay, query and remove it. Awake puts
 * it 200 units forward locally with a 90/180 degree rotation. Play reapplies that rotation before
 * starting, so any rotation changed after Awake is reset on each play.
 */
using UnityEngine;

[DisallowMultipleComponent]
[RequireComponent(typeof(ParticleSystem))]
public class Particle : MonoBehaviour {

    ParticleSystem m_ParticleSystem;

    void Awake()
    {
        m_ParticleSystem = GetComponent<ParticleSystem>();
        transform.localPosition = new Vector3(0, 0, 200);
        var rot = transform.localEulerAngles;
        rot.x = 90;
        rot.y = 180;
        transform.localEulerAngles = rot;
    }

    public bool IsAlive
    {
        get
        {
            return m_ParticleSystem.IsAlive();
        }
    }

    public Vector3 Pos
    {
        set
        {
            transform.localPosition = value;
        }

    }

    public void Play()
    {
        var rot = transform.localEulerAngles;
        rot.x = 90;
        rot.y = 180;
        transform.localEulerAngles = rot;
        m_ParticleSystem.Play();
    }

    public void Destroy()
    {
        GameObject.Destroy(gameObject);
    }
}
