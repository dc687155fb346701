/*
 * Shows a status icon and an optional "new" badge on a button, based on its lock type and
 * completion flag. It also greys out or hides chosen images when the button is not enabled.
 * Setting Lock, Complete or Enabled re-runs Refresh. Awake finds or creates the status image,
 * fills the grey-out list when none is set, and reads the initial lock state from LockBank when a
 * FALockedButtonController is present, then refreshes. RefreshLockStatus recomputes the lock type
 * for a named lock.
 */
using LordeRix;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Button))]
public class UIButtonStatus : MonoBehaviour
{
	public enum LockType
	{
		NONE=0,
		GENERIC,
		VIDEO,
		NEW
	}

	[SerializeField]
	private Image ButtonStatus;

	[SerializeField]
	private Image NewUnlock;

	[SerializeField]
	private LockType m_lockType;
	public LockType Lock
	{
		get
		{
			return m_lockType;
		}
		set
		{
			m_lockType = value;
			Refresh();
		}
	}

	[SerializeField]
	private bool m_complete;
	public bool Complete
	{
		get
		{
			return m_complete;
		}
		set
		{
			m_complete = value;
			Refresh();
		}
	}

	[SerializeField]
	private bool m_enabled = true;
	public bool Enabled
	{
		get
		{
			return m_enabled;
		}
		set
		{
			m_enabled = value;
			Refresh();
		}
	}

    //Set any components that we are certain we do not want to grey out here
	[SerializeField]
	private Image[] DisableImages;
	[SerializeField]
	private Image[] GreyOutImages;

	void Awake()
	{
		if (!ButtonStatus)
		{
			Transform buttonStatusTrans = this.transform.Find("ButtonStatus");
            if (!buttonStatusTrans)
            {
                // When no child named ButtonStatus exists, one is instantiated from the Resources
                // prefab and anchored 75% across and 10% up the button.
                GameObject buttonStatusPrefab = Resources.Load("Prefabs/UI/ButtonStatus") as GameObject;
                GameObject newButtonStatusRef = GameObject.Instantiate(buttonStatusPrefab);
                newButtonStatusRef.name = "ButtonStatus";
                buttonStatusTrans = newButtonStatusRef.transform;
                buttonStatusTrans.SetParent(this.transform, false);

                RectTransform rt = buttonStatusTrans as RectTransform;
                rt.anchorMin = new Vector2(0.75f, 0.1f);
                rt.anchorMax = new Vector2(0.75f, 0.1f);
            }
			
			ButtonStatus = buttonStatusTrans.GetComponent<Image>();
		}

		if (!NewUnlock)
		{
			Transform NewUnlockTrans = this.transform.Find("NewUnlock");
			if (NewUnlockTrans != null)
			{
				NewUnlock = NewUnlockTrans.GetComponent<Image>();
			}
		}

		// With both lists empty, every active Image under the button, including the button's own
		// Image, is tinted grey when it is disabled.
		if (DisableImages.Length == 0 && GreyOutImages.Length == 0)
		{
			GreyOutImages = GetComponentsInChildren<Image>();
		}

		FALockedButtonController lockButton = GetComponent<FALockedButtonController>();
		if (lockButton)
		{
			m_lockType = LockType.NONE;
			LockBank.LockInfo lockin = LockBank.GetInstance().GetLockInfo(lockButton.m_lockName);
			// Only a lock that is both locked and temporarily locked marks the button here;
			// otherwise it stays NONE, and Awake never sets NEW.
			if (lockin != null && lockin.Locked && lockin.IsTempLocked())
			{
				m_lockType = (lockin.RewardVideo) ? LockType.VIDEO : LockType.GENERIC;
			}
		}

		Refresh();
	}
	
	// Call this when refreshing preview thumbnails when the unlocked flag has changed
	public void RefreshLockStatus(string lockName)
	{
		m_lockType = LockType.NONE;
		LockBank.LockInfo lockin = LockBank.GetInstance().GetLockInfo(lockName);
		bool locked = LockBank.GetInstance().IsLocked(lockName);
		bool newUnlock = LockBank.GetInstance().IsNewUnlock(lockName);
		if (lockin != null)
        {
            // Locked takes priority over a new unlock; a lock unknown to LockBank leaves the type
            // as NONE.
            if (locked)
            {
                m_lockType = (lockin.RewardVideo) ? LockType.VIDEO : LockType.GENERIC;
            }
            else if (newUnlock)
            {
                m_lockType = LockType.NEW;
            }
			
		}
        Refresh();

	}

	[ContextMenu("Refresh")]
	private void Refresh()
	{
		if (ButtonStatus)
		{
			// Precedence: Complete shows a tick over any lock. A lock shows the video icon when a
			// reward video ad is ready, and the padlock otherwise. NEW shows only the badge.
			ButtonStatus.enabled = Complete || Lock != LockType.NONE;
			if (Complete)
			{
				ButtonStatus.GetComponent<UISpriteSetter>().SetSprite("Icon_Tick");
				ButtonStatus.enabled = true;

				if (NewUnlock != null)
					NewUnlock.enabled = false;
			}
			else if (Lock == LockType.GENERIC || Lock == LockType.VIDEO)
			{
				ButtonStatus.GetComponent<UISpriteSetter>().SetSprite((Lock == LockType.VIDEO && FSAd.IsAdReady(FlowStateType.AD_REWARDVIDEO)) ? "Icon_Video" : "Icon_Lock");
				ButtonStatus.enabled = true;

				if (NewUnlock != null)
					NewUnlock.enabled = false;
			}
			else if (Lock == LockType.NEW)
			{
				if (NewUnlock != null)
					NewUnlock.enabled = true;

				ButtonStatus.enabled = false;
			}
			else
			{
				if (NewUnlock != null)
					NewUnlock.enabled = false;

				ButtonStatus.enabled = false;
			}
		}

		for (int i = 0; i < DisableImages.Length; i++)
		{
			DisableImages[i].enabled = Enabled;
		}
		
		for(int i = 0; i < GreyOutImages.Length; i++)
		{
			GreyOutImages[i].canvasRenderer.SetColor(Enabled ? Color.white : Color.grey);
		}

		UIButtonAnimation buttonAnimation = GetComponent<UIButtonAnimation>();
		if(buttonAnimation)
		{
			// Disabling UIButtonAnimation also runs its OnDisable, which clears the attract
			// animation.
			buttonAnimation.enabled = Enabled;
		}
	}
}
