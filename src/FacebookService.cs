using System.Collections.Generic;
using UnityEngine;

#if (UNITY_ANDROID || UNITY_IPHONE || UNITY_STANDALONE_OSX || UNITY_EDITOR)
using Facebook.Unity;
#endif

using LordeRix;

public class FacebookService : Service
{
    public enum MediaType
    {
        PHOTO,
        VIDEO,
    }

    private enum SharingResult
    {
        NONE,
        SUCCESS,
        ERROR,
        CANCELLED,
    }

    private bool m_initComplete;
    private System.Action m_postLoginSuccessAction;
    private FlowState m_waitingScreenState;
    private bool m_waitingShown;
    private SharingResult m_sharingResult;

    public FacebookService()
    {
        Initialise();
    }

#region Behaviour
    public override bool IsServiceReady()
    {
        return m_initComplete;
    }

    private void Initialise()
    {
        m_initComplete = false;
        if (!FB.IsInitialized)
        {
            FB.Init(OnInitialised);
        }
        else
        {
            OnInitialised();
        }
    }

    private void OnInitialised()
    {
        m_initComplete = true;
        if (FB.IsInitialized)
        {
            FB.ActivateApp();
        }
    }

    public void Share(MediaType mediaType, string text, string mediaPath)
    {
        if (FB.IsLoggedIn && HasRequiredPermissions())
        {
            switch (mediaType)
            {
                case MediaType.PHOTO:
                    SharePhoto(text, mediaPath);
                    break;
                case MediaType.VIDEO:
                    ShareVideo(text, mediaPath);
                    break;
            }
        }
        else
        {
            switch (mediaType)
            {
                case MediaType.PHOTO:
                    m_postLoginSuccessAction = () => {
                        SharePhoto(text, mediaPath);
                    };
                    break;
                case MediaType.VIDEO:
                    m_postLoginSuccessAction = () => {
                        ShareVideo(text, mediaPath);
                    };
                    break;
            }

            FB.LogInWithPublishPermissions(
                new List<string>(){"publish_actions"},
                OnLoginComplete);
        }
    }

    private void OnLoginComplete(ILoginResult result)
    {
        if (result.Cancelled)
        {
            return;
        }

        if (!string.IsNullOrEmpty(result.Error))
        {
            FlowService flow = LocalDirector.GetInstance().GetService<FlowService>();
            flow.PushState(new FSOkDialog("TITLE_FAILED", "TEXT_FAIL_GENERIC"));

            return;
        }

        if (HasRequiredPermissions())
        {
            if (m_postLoginSuccessAction != null)
            {
                m_postLoginSuccessAction();
                m_postLoginSuccessAction = null;
            }
        }
        else
        {
            FlowService flow = LocalDirector.GetInstance().GetService<FlowService>();
            flow.PushState(new FSOkDialog("TITLE_FAILED", "TEXT_FAIL_GENERIC"));
        }
    }

    private void SharePhoto(string text, string mediaPath)
    {
        m_waitingScreenState = new FSWaitingScreen();
        FlowService flow = LocalDirector.GetInstance().GetService<FlowService>();
        flow.PushState(m_waitingScreenState);

        var wwwForm = new WWWForm();
        byte[] imageData = RuntimeFileUtils.ReadFromBinaryFile(mediaPath, RuntimeFileUtils.Location.ABSOLUTE);

        wwwForm.AddBinaryData("image", imageData);
        wwwForm.AddField("caption", text);

        FB.API("me/photos", HttpMethod.POST, OnSharingComplete, wwwForm);
    }

    private void ShareVideo(string text, string mediaPath)
    {
        m_waitingScreenState = new FSWaitingScreen();
        FlowService flow = LocalDirector.GetInstance().GetService<FlowService>();
        flow.PushState(m_waitingScreenState);

        var wwwForm = new WWWForm();
        byte[] videoData = RuntimeFileUtils.ReadFromBinaryFile(mediaPath, RuntimeFileUtils.Location.ABSOLUTE);

        wwwForm.AddBinaryData(System.IO.Path.GetFileName(mediaPath), videoData);
        wwwForm.AddField("title", GlobalDirector.Service<LocalisationService>().GetLocalisedText("BRAND_NAME"));
        wwwForm.AddField("description", text);

        FB.API("me/videos", HttpMethod.POST, OnSharingComplete, wwwForm);
    }

    private void OnSharingComplete(IGraphResult result)
    {
        if (result.Cancelled)
        {
            m_sharingResult = SharingResult.CANCELLED;
            return;
        }

        if (!string.IsNullOrEmpty(result.Error))
        {
            m_sharingResult = SharingResult.ERROR;
            return;
        }

        m_sharingResult = SharingResult.SUCCESS;
    }

    public override void ServiceUpdate()
    {
        if (m_waitingScreenState != null)
        {
            if (m_waitingScreenState.GetCurrentState() == FlowStateFSM.State.ACTIVE)
            {
                if (m_sharingResult != SharingResult.NONE)
                {
                    m_waitingShown = true;
                    FlowService flow = LocalDirector.GetInstance().GetService<FlowService>();
                    flow.PopState();
                }
            }
            else if (m_waitingShown &&
                     m_waitingScreenState.GetCurrentState() == FlowStateFSM.State.DISMISSED &&
                     LocalDirector.GetInstance().GetService<FlowService>().IsReadyForStateChange())
            {
                switch (m_sharingResult)
                {
                    case SharingResult.SUCCESS:
                        {
                            FlowService flow = LocalDirector.GetInstance().GetService<FlowService>();
                            flow.PushState(new FSOkDialog("TITLE_SUCCESS", "TEXT_SHARE_SUCCESS"));
                        }
                        break;
                    case SharingResult.ERROR:
                        {
                            FlowService flow = LocalDirector.GetInstance().GetService<FlowService>();
                            flow.PushState(new FSOkDialog("TITLE_FAILED", "TEXT_FAIL_GENERIC"));
                        }
                        break;
                    case SharingResult.NONE:
                    case SharingResult.CANCELLED:
                    default:
                        break;
                }

                m_waitingShown = false;
                m_waitingScreenState = null;
                m_sharingResult = SharingResult.NONE;
            }
        }
    }
#endregion

    //Helper functions
    private bool HasRequiredPermissions()
    {
        if (AccessToken.CurrentAccessToken == null)
        {
            return false;
        }

        var permissions = AccessToken.CurrentAccessToken.Permissions;
        foreach (string perm in permissions)
        {
            if (perm == "publish_actions")
            {
                return true;
            }
        }

        return false;
    }
}
