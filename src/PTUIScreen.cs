/*
 * Base component for one UI screen, run through a lifecycle of Inactive, FadingIn, Active,
 * ExitPending and FadingOut by PTUIScreenManager. InternalInit hides the screen and gathers the
 * PTTweener components under it. InternalEnter plays those tweeners forward or skips them to their
 * end. InternalBeginExit plays them backward or resets them, and InternalExit hides the screen
 * again. Whether the screen is fading is worked out from the tweeners alone, and InternalProcess
 * promotes FadingIn to Active once they stop. Each Internal method calls a matching virtual hook
 * so subclasses can react without touching the state handling.
 */
using UnityEngine;
using System.Collections.Generic;

public class PTUIScreen : MonoBehaviour
{
	/// <summary>
	/// FindTweeners checks every transform for this tag, and only tagged objects contribute their
	/// PTTweener components.
	/// </summary>
	private const string k_strTweenerTag = "UIScreenTweener";

	public string ScreenName = "<Unnamed>";

	/// <summary>
	/// This state is read and written both here and by the screen manager through GetState and
	/// SetState; the manager sets ExitPending, for example.
	/// </summary>
	protected PTUIScreenState m_eScreenState;
	/// <summary>
	/// InternalInit fills this list, and every fade decision in this class loops over it.
	/// </summary>
	protected List<PTTweener> m_Tweeners = new List<PTTweener>();
	protected GameObject m_screenRoot;
	/// <summary>
	/// Holds the tween value of the last active tweener still running, or 1 or 0 once all have
	/// stopped, depending on the state.
	/// </summary>
	protected float m_fadeValue; // Cached fade value

	//==================================================================================================
	public virtual void InternalInit()
	{
		// The screen root is this object itself, so hiding it here keeps the screen invisible
		// until InternalEnter shows it.
		m_screenRoot = gameObject;
		m_screenRoot.SetActive(false);
		// Clearing before the search stops a second InternalInit call from adding every tweener
		// twice.
		m_Tweeners.Clear();
		FindTweeners(m_screenRoot.transform);
	}

	//==================================================================================================
	public virtual void InternalProcess(float fTimeStep)
	{
		if (m_eScreenState == PTUIScreenState.FadingIn)
		{
			// FadingIn becomes Active only when no active tweener is still running. A screen with
			// no tweeners becomes Active on its first process call.
			if (!IsFading())
			{
				// The ScreenEntered trigger fires once per entry, because after this the state is
				// no longer FadingIn.
				PTInterventionSystem.CheckTriggers(ScreenName, PTUIInterventionTriggerPoint.ScreenEntered);
				m_eScreenState = PTUIScreenState.Active;
			}
		}

		// The subclass hook runs every frame in every state.
		Process(fTimeStep);
	}
	
	//==================================================================================================
	public virtual void InternalEnter(PTUIScreenActivate eScreenActivate)
	{
		m_screenRoot.SetActive(true);
		// With SkipFadeIn the state is set to Active before Enter runs, so the hook already sees
		// the final state. The tweeners jump to their end, and InternalProcess never sees
		// FadingIn, so ScreenEntered is not fired from there.
		if (eScreenActivate == PTUIScreenActivate.SkipFadeIn)
		{
			m_eScreenState = PTUIScreenState.Active;
			Enter();

			for (int i=0; i<m_Tweeners.Count; ++i)
			{
				PTTweener tween = m_Tweeners[i];
				tween.Skip();
				tween.enabled = true;
			}
		}
		else
		{
			// On the normal path Play(true) runs the tweeners forward, and InternalProcess later
			// turns FadingIn into Active.
			m_eScreenState = PTUIScreenState.FadingIn;
			Enter();

			for (int i=0; i<m_Tweeners.Count; ++i)
			{
				PTTweener tween = m_Tweeners[i];
				tween.Play(true);
				tween.enabled = true;
			}
		}
	}
	
	//==================================================================================================
	public virtual void InternalBeginExit(PTUIScreenActivate eScreenActivate, PTUIScreen nextScreen)
	{
		// The state is set to FadingOut before the hook runs. The manager waits for IsFading to
		// turn false before it calls InternalExit.
		m_eScreenState = PTUIScreenState.FadingOut;
		BeginExit(eScreenActivate);

		for (int i=0; i<m_Tweeners.Count; ++i)
		{
			PTTweener tween = m_Tweeners[i];
			// SkipFadeOut resets each tweener instead of playing it backward, so nothing is left
			// tweening and the manager can finish the exit on its next update.
			if (eScreenActivate == PTUIScreenActivate.SkipFadeOut)
			{
				tween.Reset();
			}
			else
			{
				tween.Play(false);
			}
		}	
	}
	
	//==================================================================================================
	public virtual void InternalExit(PTUIScreenActivate eScreenActivate)
	{
		// The root is hidden before the Exit hook runs, and the state becomes Inactive only after
		// that hook.
		m_screenRoot.SetActive(false);
		Exit();
		m_eScreenState = PTUIScreenState.Inactive;
	}

	//==================================================================================================
	private void FindTweeners(Transform t)
	{
		// The recursion below continues whether or not this object is tagged, so tagged objects
		// nested under untagged ones are still found. One tagged object can contribute several
		// tweeners.
		if (t.tag == k_strTweenerTag)
		{
			PTTweener[] pTweenerArray = t.GetComponents<PTTweener>();
			for (int i = 0; i < pTweenerArray.Length; i++)
				m_Tweeners.Add( pTweenerArray[i]);
		}

		int count = t.childCount;
		for (int i = 0; i < count; ++i)
		{
			FindTweeners(t.GetChild(i));
		}
	}

	//==================================================================================================
	public bool IsFading()
	{
		// Get fade state		
		bool bIsFading = false;
		// Tweeners on objects inactive in the hierarchy are ignored. If several are running,
		// m_fadeValue ends up with the value of the last one in list order.
		for (int i=0; i<m_Tweeners.Count; ++i)
		{
			PTTweener tween = m_Tweeners[i];
			if (tween.gameObject.activeInHierarchy && tween.IsTweening())
			{
				bIsFading = true;
				m_fadeValue = tween.GetTweenValue();
			}
		}
		
		// When animations have stopped, return values based on state
		if (!bIsFading)
		{
			if (m_eScreenState == PTUIScreenState.ExitPending)
			{
				m_fadeValue = 1.0f;
			}
			if (m_eScreenState == PTUIScreenState.Active)
			{
				m_fadeValue = 1.0f;
			}
			if (m_eScreenState == PTUIScreenState.FadingIn)
			{
				m_fadeValue = 1.0f;
			}
			if (m_eScreenState == PTUIScreenState.FadingOut)
			{
				m_fadeValue = 0.0f;
			}
		}
		return bIsFading;
	}

	//==================================================================================================
	public float GetFadeValue()
	{
		// IsFading is called only to refresh m_fadeValue, and its result is discarded.
		IsFading();
		return m_fadeValue;
	}

	//==================================================================================================
	public virtual bool CanProcessInput()
	{
		// Input is refused during fade in, exit pending and fade out.
		bool bCanProcessInput = m_eScreenState == PTUIScreenState.Active;
		return bCanProcessInput;
	}

	//==================================================================================================
	public string GetName()
	{
		return ScreenName;
	}
	
	//==================================================================================================
	public PTUIScreenState GetState()
	{
		return m_eScreenState;
	}

	//==================================================================================================
	public void SetState(PTUIScreenState eState)
	{
		// No transition is checked here; the manager uses this to move an Active screen to
		// ExitPending.
		m_eScreenState = eState;
	}


	//==================================================================================================
	// Optional sub-class methods
	//==================================================================================================
	public virtual void Init()
	{
	}
	
	//==================================================================================================
	public virtual void Deinit()
	{
	}

	//==================================================================================================
	public virtual void Process(float fTimeStep)
	{
	}
	
	//==================================================================================================
	public virtual void Enter()
	{
	}
	
	//==================================================================================================
	public virtual void BeginExit(PTUIScreenActivate eScreenActivate)
	{
	}


	//==================================================================================================
	public virtual void Exit()
	{
	}

	//==================================================================================================
	public virtual void BeginEnter()
	{
	}
}
