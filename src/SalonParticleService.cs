/*
 * Loads one particles prefab and gives access to its named child particle systems by ParticleType.
 * Every type moves together with one shared root object. Emit fires bursts under a
 * 500-particle-per-second budget. PlayAt and Stop switch emission on and off for a system and its
 * children. ServiceUpdate resets the budget each second and hides stopped systems once their last
 * particle has died. OnCompleteInitialisation must run before any other call, since it creates all
 * of this state.
 */
using System.Collections.Generic;
using UnityEngine;


public class SalonParticleService : LordeRix.Service
{
    #region Enums
    public enum ParticleType
    {
        HAIR,
        BUBBLE,
        DRYER,
        SHINEY,
        STEAM,
        SHOWER,
        MOUSSE,
        ELECTRIFY,
        MASK,
        SHINEYSMALL
    }
    #endregion

    #region Fields
    private ParticleSystem m_hairParticles;
    private ParticleSystem m_bubbleParticles;
    private ParticleSystem m_dryerParticles;
    private ParticleSystem m_shineyParticles;
    private ParticleSystem m_steamParticles;
    private ParticleSystem m_showerParticles;
    private ParticleSystem m_mousseBubbles;
    private ParticleSystem m_lightningParticles02;
    private ParticleSystem m_maskParticles;
    private ParticleSystem m_shineySmallParticles;

    /// <summary>
    /// Holds every one of the ten ParticleType values, so lookups by type find an entry after
    /// initialisation.
    /// </summary>
    private Dictionary<ParticleType, ParticleSystem> m_particleSystems;
    /// <summary>
    /// Systems whose emission was stopped and that wait for their live particles to die before
    /// being deactivated; the same system can appear more than once.
    /// </summary>
    private List<ParticleSystem> m_deactivationBuffer;
    private GameObject m_particlesPrivateStorage;

    /// <summary>
    /// Particles emitted through Emit since the last one-second reset.
    /// </summary>
    int particlesThisCycle;
    float limitTimer;
    int particleLimitPerSecond = 500;


    #endregion

    #region Properties
    private GameObject m_particlesObject
    {
        get { return m_particlesPrivateStorage; }
        set { m_particlesPrivateStorage = value; }
    }
    #endregion
    #region Service Implementation
    public override void OnCompleteInitialisation()  //Called after all services are registered.
    {
        m_particleSystems = new Dictionary<ParticleType, ParticleSystem>();
        // The prefab must contain children with exactly the names looked up below; a missing child
        // makes Find return null and the GetComponent call fail.
        GameObject ParticlesPrefab = Resources.Load ("Prefabs/Particles/particles") as GameObject;
        m_particlesObject = (GameObject)GameObject.Instantiate (ParticlesPrefab);
        m_particlesObject.name = "particles";
        m_deactivationBuffer = new List<ParticleSystem> ();

        m_hairParticles = m_particlesObject.transform.Find ("cut hair").GetComponent<ParticleSystem> ();
        m_bubbleParticles = m_particlesObject.transform.Find ("bubbles (1)").GetComponent<ParticleSystem> ();
        m_dryerParticles = m_particlesObject.transform.Find ("hair_dryer").GetComponent<ParticleSystem> ();
        m_shineyParticles = m_particlesObject.transform.Find ("shiney").GetComponent<ParticleSystem> ();
        m_steamParticles = m_particlesObject.transform.Find ("steamer").GetComponent<ParticleSystem>();
        m_showerParticles = m_particlesObject.transform.Find ("shower").GetComponent<ParticleSystem>();
        m_mousseBubbles = m_particlesObject.transform.Find("mouseBubbles").GetComponent<ParticleSystem>();
        m_lightningParticles02 = m_particlesObject.transform.Find ("lightning_02").GetComponent<ParticleSystem>();
        m_maskParticles = m_particlesObject.transform.Find ("hairMask").GetComponent<ParticleSystem>();
        m_shineySmallParticles = m_particlesObject.transform.Find ("shiney_small").GetComponent<ParticleSystem>();

        m_particleSystems.Add(ParticleType.HAIR, m_hairParticles);
        m_particleSystems.Add(ParticleType.BUBBLE, m_bubbleParticles);
        m_particleSystems.Add(ParticleType.DRYER, m_dryerParticles);
        m_particleSystems.Add(ParticleType.SHINEY, m_shineyParticles);
        m_particleSystems.Add(ParticleType.STEAM, m_steamParticles);
        m_particleSystems.Add(ParticleType.SHOWER , m_showerParticles);
        m_particleSystems.Add(ParticleType.MOUSSE, m_mousseBubbles);
        m_particleSystems.Add(ParticleType.ELECTRIFY, m_lightningParticles02);
        m_particleSystems.Add(ParticleType.MASK, m_maskParticles);
        m_particleSystems.Add(ParticleType.SHINEYSMALL, m_shineySmallParticles);

        // All systems start inactive, and PlayAt or Emit activates them.
        foreach (ParticleSystem ps in m_particleSystems.Values)
        {
            ps.gameObject.SetActive(false);
        }
    }

    public override void ServiceUpdate()  //Called every frame.
    {
        // The budget resets once at least one second of game time has built up; any time beyond
        // the second is dropped.
        limitTimer += LordeRix.Time.getDeltaTime(TimeChannel.GAME);

        if (limitTimer >= 1.0f)
        {
            limitTimer = 0;
            particlesThisCycle = 0;
        }


        // A removed entry shifts the next one into slot i, so that entry is checked on the
        // following frame. Duplicates of a system are cleared one by one because its count stays
        // zero.
        for (int i = 0; i < m_deactivationBuffer.Count; i++)
        {
            if (m_deactivationBuffer[i].particleCount <= 0)
            {
                m_deactivationBuffer[i].gameObject.SetActive(false);
                m_deactivationBuffer.RemoveAt(i);
            }
        }

        
    }
    #endregion
    #region Service Implementation
    public override void OnUnregister()  //Called before service is deactivated.
    {
    }
    #endregion

    #region MechInteraction
    public void Emit(ParticleType type,  Vector3 pos, int count)
    {
        // Moving the shared root repositions every particle type, not only the one emitted.
        m_particlesObject.transform.position = pos;
        ParticleSystem ps = m_particleSystems[type];
        ps.gameObject.SetActive(true);
        // Clamps bursts to the remaining budget. With 480 already used, a request for 30 emits
        // only 20 and sets the counter to 500, so later calls emit nothing until the reset.
        if (particlesThisCycle + count < particleLimitPerSecond)
        {
            ps.Emit(count);
            particlesThisCycle += count;
        }
        else
        {
            ps.Emit(particleLimitPerSecond - particlesThisCycle);
            particlesThisCycle = particleLimitPerSecond;
        }
    }

    public void EmitAtRate(ParticleType type, float emissionsPerSecond)
    {
    }

    public void SetColor(ParticleType type, Color color)
    {
        ParticleSystem ps = m_particleSystems [type];
        ps.startColor = color;
    }

    public void SetRotation(ParticleType type, float rot)
    {
        ParticleSystem ps = m_particleSystems[type];
        ps.startRotation = rot;
    }

    public void PlayAt(ParticleType type, Vector3 pos)
    {
        m_particlesObject.transform.position = pos;
        ParticleSystem ps = m_particleSystems[type];
        ps.gameObject.SetActive(true);
        // Dropping the system from the buffer stops ServiceUpdate from deactivating it while it
        // plays again.
        m_deactivationBuffer.RemoveAll(p => p == ps);
        if (!ps.isPlaying)
        {
            ps.Play();
        }
        var em = m_particleSystems[type].emission;
        em.enabled = true;
        // GetComponentsInChildren includes the root system itself, so the root is switched on
        // again here along with its children.
        var emsubs = m_particleSystems[type].transform.GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < emsubs.Length; i++)
        {
            var emsub = emsubs[i].emission;
            emsub.enabled = true;
        }
    }

    public void Stop(ParticleType type)
    {
        var em = m_particleSystems[type].emission;
        if (em.enabled)
        {
            em.enabled = false;
            // Only systems whose emission was on get queued, so calling Stop twice queues nothing
            // more.
            m_deactivationBuffer.Add(m_particleSystems[type]);
        }
        var emsubs = m_particleSystems[type].transform.GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < emsubs.Length; i++)
        {
            var emsub = emsubs[i].emission;
            if (emsub.enabled)
            {
                emsub.enabled = false;
                // Each child that gets disabled queues the root system again, not the child
                // itself.
                m_deactivationBuffer.Add(m_particleSystems[type]);
            }
        }
    }
    #endregion
    /// <summary>
    /// Exposes the shared root that Emit and PlayAt move.
    /// </summary>
    public Transform Transform
    {
        get
        {
            return m_particlesObject.transform;
        }
    }
}
