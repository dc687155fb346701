/*
 * Shows one customer character frozen at a chosen point of a chosen animation, with on-screen
 * labels. SetCharacter rebuilds the avatar, poses it from the Animation and AnimationTime
 * properties, and then writes back what it actually used. UpdateOnState only copies those
 * properties into the labels.
 */
using TMPro;
using UnityEngine;
using Spine;

public class AnimationRender : LordeRix.LocalDirector
{
    [SerializeField] private TextMeshProUGUI m_character;
    [SerializeField] private TextMeshProUGUI m_animation;

    public Characters CharacterType { get; set; }
    public CharacterAvatar Avatar { get; set; }
    public string Animation { get; set; }
    public float AnimationTime { get; set; }

    protected override string GetDirectorName()
    {
        return "AnimationRender";
    }

    protected override void OnRegisteringLocalServices()
    {
        m_serviceProvider.RegisterService<CharacterAvatarService>();
        m_serviceProvider.RegisterService<CharacterAnimationService>();
        m_serviceProvider.RegisterService<HairService>();
    }

    protected sealed override void StartOnState()
    {
        SetCharacter(Characters.ARI);
    }

    protected sealed override void UpdateOnState()
    {
        if (Avatar == null)
        {
            m_character.text = null;
            m_animation.text = null;
        }
        else
        {
            m_character.text = CharacterUtils.CharacterToDisplayName(CharacterType);
            m_animation.text = Animation;
        }
    }

    public void SetCharacter(Characters in_characterType)
    {
        var avatarService = GetService<CharacterAvatarService>();
        avatarService.DestroyAllAvatars();

        Character character = Character.LoadCustomerCharacter(in_characterType);
        CharacterAvatar avatar = avatarService.CreateAvatar(character);

        // Both the component and the animation state are set to a time scale of 0, so the pose
        // stays fixed at the track time set below.
        avatar.SkeletonAnim.timeScale = 0;

        var skeleton = avatar.SkeletonAnim.Skeleton;
        var state = avatar.SkeletonAnim.AnimationState;

        var animations = skeleton.Data.Animations.Items;

        Spine.Animation animation = animations[0];
        // If the requested name is empty or not found, the first animation of the skeleton is
        // used.
        if (!string.IsNullOrEmpty(Animation))
            animation = System.Array.Find(animations, anim => anim.Name == Animation) ?? animation;

        state.ClearTracks();
        state.TimeScale = 0;

        TrackEntry track = state.SetAnimation(0, animation, false);
        // AnimationTime is a fraction of the animation length; 0.5 on a 2-second animation poses
        // the frame at 1 second.
        track.TrackTime = track.AnimationEnd * AnimationTime;

        CharacterType = in_characterType;
        Avatar = avatar;
        // The stored name is the one actually played, which may be the fallback.
        Animation = animation.Name;
    }
}
