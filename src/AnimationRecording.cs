/*
 * Plays every eligible Spine animation of the first eight customer characters one after another,
 * showing the character and animation names on screen. The Process coroutine, started from
 * StartOnState, drives the sequence and publishes the current animation in m_animationName.
 * UpdateOnState reads that name each frame to ease the camera toward the matching CameraSetup.
 */
using Spine;
using System.Collections;
using TMPro;
using UnityEngine;

public class AnimationRecording : LordeRix.LocalDirector
{
    [SerializeField] private TextMeshProUGUI m_character;
    [SerializeField] private TextMeshProUGUI m_animation;

    /// <summary>
    /// Entry 0 is the default framing. Later entries apply when the current animation name starts
    /// with their filter, and the first match in array order wins.
    /// </summary>
    [SerializeField] private CameraSetup[] m_cameraSetups;

    [System.Serializable]
    public struct CameraSetup
    {
        public string filter;
        public float orthographicSize;
        public Vector3 position;
    }

    string m_animationName;

    [SerializeField] private float m_timeScale = 1f;

    IEnumerator Process()
    {
        var avatarService = GetService<CharacterAvatarService>();

        // Character values 0 to 7 are treated as the customer characters, and each one replaces
        // the avatar of the one before.
        for (int c = 0; c < 8; ++c)
        {
            avatarService.DestroyAllAvatars();

            Characters characterType = (Characters)c;
            Character character = Character.LoadCustomerCharacter(characterType);
            CharacterAvatar avatar = avatarService.CreateAvatar(character);
            
            var animations = avatar.SkeletonAnim.Skeleton.Data.Animations.Items;

            m_character.text = CharacterUtils.CharacterToDisplayName(characterType);
            m_animation.text = null; 

            // Clearing the name returns the camera to setup 0 during the one-second pause before
            // the animations start.
            m_animationName = null;

            yield return new WaitForSeconds(1f);
            
            for (int i = 0; i < animations.Length; ++i)
            {
                string animation = animations[i].Name;
                // Skips test animations, signature animations whose names do not end with this
                // character's name, and event_gen_bonus.
                if (animation.StartsWith("test_")) continue;

                if (animation.StartsWith("signature_"))
                {
                    if (!animation.EndsWith(CharacterUtils.CharacterToName(characterType)))
                    {
                        continue;
                    }
                }

                if (animation == "event_gen_bonus")
                    continue;

                m_animationName = animation;
                m_animation.text = animation; 
                avatar.SkeletonAnim.timeScale = m_timeScale;
                avatar.AnimController.PlayAnimation(animation, 0, false, false);
                // The wait is divided by m_timeScale, so real-time length follows playback speed;
                // at 2x, a 3-second clip waits 1.5 seconds.
                yield return new WaitForSeconds(animations[i].Duration / m_timeScale);

                // Event and signature clips get an extra second at normal speed before the next
                // animation starts.
                if (animation.StartsWith("event_") || animation.StartsWith("signature_")) 
                    yield return new WaitForSeconds(1 / m_timeScale);
            }           
        }
    }
    
    protected override string GetDirectorName()
    {
        return "AnimationRecording";
    }
    
    protected override void OnRegisteringLocalServices()
    {
        m_serviceProvider.RegisterService<CharacterAvatarService>();
        m_serviceProvider.RegisterService<HairService>();
    }
    
    protected sealed override void StartOnState() 
    {
        StartCoroutine(Process());
    }
    
    protected override void UpdateOnState()
    {
        base.UpdateOnState();

        // Needs at least one camera setup and a Camera component on this object.
        CameraSetup camSetup = m_cameraSetups[0];

        if (!string.IsNullOrEmpty(m_animationName))
        {
            for (int i = 1; i < m_cameraSetups.Length; ++i)
            {
                if (m_animationName.StartsWith(m_cameraSetups[i].filter))
                {
                    camSetup = m_cameraSetups[i];
                    break;
                }
            }
        }

        var camera = GetComponent<Camera>();

        // The blend factor is per frame. At 60 fps and a time scale of 1 it is about 0.0167 × 10 ≈
        // 0.17, so the camera covers roughly a sixth of the remaining distance each frame.
        float t = LordeRix.Time.getDeltaTime(TimeChannel.GAME_UNSCALED) * 10f * m_timeScale;
        transform.position = Vector3.Lerp(transform.position, camSetup.position, t);
        camera.orthographicSize = Mathf.Lerp(camera.orthographicSize, camSetup.orthographicSize, t);

    }
}
