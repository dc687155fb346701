/*
 * Drives a sparkle that flies from a start point to a target and then drains a quantity to zero
 * before deactivating itself. Init caches components and starts the move, so it must run before
 * the first QDTUpdate. Each QDTUpdate advances a MOVE then DISSOLVE state machine on game-channel
 * time. The parent ActivityValidationService is notified when dissolving starts. The transaction
 * reads the remaining quantity through GetDeferredQuantityFloat, sees IsComplete once the sparkle
 * is hidden, and OnRemoved destroys the object.
 */
using UnityEngine;
using static QDTService;

public class ProgressSparkleMono : MonoBehaviour, IQuasiDeferredTransaction
{
    enum State
    {
        MOVE,
        DISSOLVE,
        DONE
    }
    
    const float k_homingInitialSpeed = 0f;
    const float k_homingAcceleration = 30f;

    const float k_maxInitialVelocity = 15f;

    const float k_dissolveRate = 20f;
    const float k_minimumDissolveTime = 0.75f;

    const float k_particleZ = 10f;

    /// <summary>
    /// Selects which step QDTUpdate runs; only MOVE and DISSOLVE have update work.
    /// </summary>
    State m_state;
    
    /// <summary>
    /// Remaining amount reported as the deferred float quantity; it only falls during the dissolve
    /// phase.
    /// </summary>
    float m_quantity;
    
    Vector2 m_position;
    Vector2 m_target;
    Vector2 m_velocity;
    float m_initialSpeed;
    /// <summary>
    /// Game time since the current phase began; StartMove and StartDissolve reset it to zero.
    /// </summary>
    float m_time;
    float m_acceleration;
    
    bool m_complete;

    SpriteRenderer m_spriteRenderer;
    ParticleSystem m_particleSystem;
    ActivityValidationService m_parentService;

    /// <summary>
    /// Needs a SpriteRenderer and a ParticleSystem on the same object, because the later steps use
    /// both without null checks.
    /// </summary>
    public void Init(float in_quantity, Vector2 in_start, Vector2 in_target, ActivityValidationService in_service)
    {
        m_spriteRenderer = GetComponent<SpriteRenderer>();
        m_particleSystem = GetComponent<ParticleSystem>();

        m_quantity = in_quantity;
        m_position = in_start;
        m_target = in_target;

        m_parentService = in_service;
        
        StartMove();
    }

    void StartMove()
    {
        gameObject.SetActive(true);

        m_spriteRenderer.enabled = true;
        var em = m_particleSystem.emission;
        em.enabled = true;

        m_initialSpeed = k_homingInitialSpeed;
        m_time = 0f;
        m_acceleration = k_homingAcceleration;
        // Random launch velocity of up to 15 units per second in any direction, so sparkles
        // scatter before they home in.
        m_velocity = Random.insideUnitCircle * k_maxInitialVelocity;
        m_complete = false;

        m_state = State.MOVE;
    }

    bool Move()
    {
        bool shouldDissolve = false;
        float delta = LordeRix.Time.getDeltaTime(TimeChannel.GAME);
        m_time += delta;

        Vector2 direction = m_target - m_position;
        // Speed grows linearly from zero; at m_time 0.5 s it is 0 + 0.5 * 30 = 15 units per
        // second.
        float currentSpeed = m_initialSpeed + (m_time * m_acceleration);
        float distanceToMove = currentSpeed * delta;

        // Snapping once this frame's step would reach the target keeps the sparkle from
        // overshooting. For example, 0.2 units left with a 0.25 step ends the move.
        if (direction.magnitude <= distanceToMove)
        {
            m_position = m_target;
            shouldDissolve = true;
        }
        else
        {
            // Steers the current velocity toward the homing velocity by a factor of delta * 2. At
            // delta 0.016 that is 0.032 per frame, so the random launch bends gradually into a
            // curve.
            m_velocity = Vector2.Lerp(m_velocity, direction.normalized * currentSpeed, Mathf.Clamp01(delta * 2f));
            m_position += m_velocity * delta;
        }

        // Vector3.back * 10 puts the sparkle at z = -10.
        transform.position = (Vector3)m_position + (Vector3.back * k_particleZ);
        // Spins a full turn per second of game time.
        transform.Rotate(Vector3.forward * (delta * 360f));
        
        return shouldDissolve;
    }

    void StartDissolve()
    {
        m_spriteRenderer.enabled = false;
        var em = m_particleSystem.emission;
        em.enabled = false;

        m_time = 0f;
        
        m_state = State.DISSOLVE;
        
        m_parentService.OnProgressSparkleStartsDissolve(this);
    }
    
    bool Dissolve()
    {
        float delta = LordeRix.Time.getDeltaTime(TimeChannel.GAME);
        m_time += delta;
        
        // Drains 20 units per second and never goes below zero; a quantity of 5 empties after 0.25
        // s.
        m_quantity = Mathf.Max(m_quantity - (delta * k_dissolveRate), 0f);

        // Both conditions are needed, so even an empty quantity keeps the dissolve going until
        // 0.75 s have passed.
        return (m_time >= k_minimumDissolveTime && m_quantity == 0f);
    }

    void StartDone()
    {
        gameObject.SetActive(false);

        m_complete = true;
    }
    
    #region QDT Implementatoin
    public string GetName()
    {
        return "ProgressSparkleQDT";
    }

    public int GetDeferredQuantity()
    {
        // The integer form is fixed at zero; the float form carries the actual amount.
        return 0;
    }

    public float GetDeferredQuantityFloat()
    {
        return m_quantity;
    }

    public void QDTUpdate()
    {
        switch (m_state)
        {
            case State.MOVE:
                {
                    bool complete = Move();
                    if (complete)
                    {
                        StartDissolve();
                    }
                }
                break;
            
            case State.DISSOLVE:
                {
                    bool complete = Dissolve();
                    if (complete)
                    {
                        StartDone();
                    }
                }
                break;
        }
    }

    public bool IsComplete()
    {
        return m_complete;
    }

    public void OnRemoved() {
        Destroy(gameObject);
    }
    #endregion
}
