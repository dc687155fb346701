/*
 * Global director for the app. It adds its own services to the base registration, including game,
 * PSDK, stats, ads, music, analytics, textures, IAP, inventory and Facebook. On start it loads
 * four audio banks, applies the saved mute preference and turns off multi-touch.
 */
using LordeRix;
using UnityEngine;

namespace LordeRix
{
    public sealed class SpookGlobalDirector : GlobalDirector
    {
        public SpookGlobalDirector()
        {
        }

        protected override void OnStartAddServicesState()
        {
            // The base registration runs first, and the services below are added to it.
            base.OnStartAddServicesState();

            m_serviceProvider.RegisterService<GameService>();
            m_serviceProvider.RegisterService<PSDKService>();
            m_serviceProvider.RegisterService<StatService>();
            m_serviceProvider.RegisterService<AdService>();
            m_serviceProvider.RegisterService<MusicService>();
            m_serviceProvider.RegisterService<AnalyticsService>();
            m_serviceProvider.RegisterService<CustomisableTextureService>();
            // IAPService is registered as an instance built with a purchase handler, unlike the
            // type-only registrations around it.
            m_serviceProvider.RegisterService(new IAPService(new IAPUnlockPurchaseHandler()));
            m_serviceProvider.RegisterService<PlayerInventory>();
            m_serviceProvider.RegisterService<FacebookService>();
        }

        protected override void StartOnState()
        {
            AudioService audioService = GlobalDirector.Service<AudioService>();

            audioService.LoadAudioBank("Audio/Banks/AudioBank_Ambient");
            audioService.LoadAudioBank("Audio/Banks/AudioBank_Music");
            audioService.LoadAudioBank("Audio/Banks/AudioBank_SFX");
            audioService.LoadAudioBank("Audio/Banks/AudioBank_UI");

            // The persistent flag "preference_audio_mute" selects MUTED when set and UNMUTED
            // otherwise. This requires GameService to have a loaded game.
            bool isMuted = GlobalDirector.Service<GameService>().GetGame().GetPersistentFlag("preference_audio_mute");
            AudioMuteMode audioMuteMode = isMuted ? AudioMuteMode.MUTED : AudioMuteMode.UNMUTED;
            audioService.SetMuteMode(audioMuteMode);

            Input.multiTouchEnabled = false;
        }
    }
}
