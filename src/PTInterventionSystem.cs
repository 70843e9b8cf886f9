/*
 * Runs one global intervention flow: Init stores a set of interventions, CheckTriggers starts at
 * most one whose trigger point, screen and conditions match, and CheckCompletion completes at most
 * one whose completion point and screen match. All state is static, and s_currentIntervention acts
 * as a lock: both scans run only while it is null, and EndIntervention or ClearIntervention sets
 * it back to null. Callers drive the flow by calling these methods at trigger points such as
 * PostScreenLoading, ScreenExit and Refresh.
 */
using UnityEngine;

public class PTInterventionSystem
{
    //===== Static Fields =====================================================

    static TalroLor s_Log = TalroLor.Create("Interventions");

    /// <summary>
    /// Set only by CheckTriggers when an intervention starts, and reset to null by
    /// ClearIntervention.
    /// </summary>
    static string s_triggeringScreenID = null;

    static PTUIIInterventionData s_data = null;
    static PTUIIIntervention s_currentIntervention = null;

    /// <summary>
    /// One-shot flag: the next PostScreenLoading check closes the current callout and resets the
    /// flag.
    /// </summary>
    static bool s_clearArrowOnScreenTrans = false;

    public delegate bool CheckIntervention(string data);
    public delegate void DoIntervention(string dataString, PTUIIInterventionData data, bool alreadyTriggered);

    //===== Static Methods ========================================================

    public static void Log(string message)
    {
    }

    public static void Init(PTUIIInterventionData interventionData)
    {
        s_data = interventionData;
        // With no interventions, s_data becomes null, which turns every check in this class into a
        // no-op.
        if(s_data.GetInterventionCount() > 0)
        {
            s_data.GetIntervention(0).SetUpCheckAndActionFunctions();
        }
        else
        {
            s_data = null;
        }
    }

    public static void ResetToInitialState()
    {
        if (s_data != null)
        {
            s_data.Reset();
        }
    }

    public static void ClearArrowOnNextScreenTransition()
    {
        s_clearArrowOnScreenTrans = true;
    }

    public static void CheckTriggers(string strScreenID, PTUIInterventionTriggerPoint triggerPoint)
    {
        bool dummyInterruptScreenTransition = false;
        CheckTriggers(strScreenID, triggerPoint, out dummyInterruptScreenTransition);
    }

    public static void CheckTriggers(string strScreenID, PTUIInterventionTriggerPoint triggerPoint, out bool interruptScreenTransition)
    {
        interruptScreenTransition = false;

        if (triggerPoint == PTUIInterventionTriggerPoint.PostScreenLoading)
        {
            if (s_clearArrowOnScreenTrans)
            {
                s_clearArrowOnScreenTrans = false;
                TutorialCallOut.CloseCurrent();
            }
        }

        if (s_data != null)
        {
            if (s_currentIntervention == null)
            {
                // Interventions are scanned in index order, so when several match, the
                // lowest-index one whose conditions pass wins and the loop stops.
                for (int i = 0; i < s_data.GetInterventionCount(); ++i)
                {
                    PTUIIIntervention intervention = s_data.GetIntervention(i);
                    if (intervention.IsCompleted())
                    {
                        continue;
                    }

                    // Immediate interventions match at any trigger point and screen; the others
                    // need the same trigger point and either the exact screen name or Any.
                    // Example: a PostScreenLoading intervention for screen Shop starts on
                    // CheckTriggers("Shop", PostScreenLoading), but not on a Refresh call for
                    // Shop.
                    if (intervention.GetTriggerPoint() == PTUIInterventionTriggerPoint.Immediate || (intervention.GetTriggerPoint() == triggerPoint && (intervention.GetTriggerScreen() == strScreenID || intervention.GetTriggerScreen() == "Any")))
                    {
                        if (intervention.CheckTriggerConditions())
                        {
                            s_triggeringScreenID = strScreenID;
                            s_currentIntervention = intervention;
                            // The out value is set before BeginIntervention runs, so it reports
                            // the intervention's setting even if the action fails and the
                            // intervention is ended at once.
                            interruptScreenTransition = intervention.InterruptsScreenTransition();
                            BeginIntervention();
                            if (interruptScreenTransition)
                            {
                                Log("--- (...interrupts screen flow.)");
                            }

                            break;
                        }
                    }
                }
            }
        }
    }

    public static void BeginIntervention()
    {
        if (s_currentIntervention != null)
        {
            Log("---PTUIInterventionSystem: BeginIntervention(): " + s_currentIntervention.DebugName());
            // The key is read before the action runs, and it is recorded only when the action
            // reports success.
            string intervKey = s_currentIntervention.GetUniqueIdentifier();
            if (s_currentIntervention.TriggerActionNow(s_data))
            {
                PTAnalytics.GetInstance().RecordEvent_Intervention(intervKey);
            }
            else
            {
                Log("---BeginIntervention(): ... intervention triggered and returned false, so ending now.");
                EndIntervention();
            }
        }
    }

    public static void BeginIntervention(PTUIIIntervention intervention)
    {
        Log("---PTUIInterventionSystem: BeginIntervention(intervention): Setting current and beginning intervention: " + (intervention != null ? intervention.DebugName() : string.Empty));
        // This overload skips trigger matching and conditions and leaves the triggering screen
        // unchanged; passing null simply clears the current intervention.
        s_currentIntervention = intervention;
        BeginIntervention();
    }

    public static bool CheckCompletion(string nextOrCurrentScreen, PTUIInterventionTriggerPoint triggerPoint, string previousScreen = "")
    {
        if(s_data != null)
        {
            if (s_currentIntervention == null)
            {
                for(int i = 0; i < s_data.GetInterventionCount(); ++i)
                {
                    PTUIIIntervention intervention = s_data.GetIntervention(i);
                    if(intervention.IsCompleted())
                    {
                        continue;
                    }

                    bool strictMatch = false;
                    bool nextMatch = false;
                    bool exitMatch = false;
                    if(intervention.GetCompletionPoint() == PTUIInterventionTriggerPoint.Immediate)
                    {
                        strictMatch = true;
                    }
                    else
                    {
                        // A ScreenExit completion point is matched when the next screen finishes
                        // loading, by comparing against previousScreen. Example: leaving Shop for
                        // Home calls CheckCompletion("Home", PostScreenLoading, "Shop"), which
                        // sets exitMatch for an intervention that completes on ScreenExit of Shop.
                        if (intervention.GetCompletionPoint() == triggerPoint &&
                            (intervention.GetCompletionScreen() == nextOrCurrentScreen || intervention.GetCompletionScreen() == "Any"))
                        {
                            nextMatch = true;
                        }
                        else if (triggerPoint == PTUIInterventionTriggerPoint.PostScreenLoading &&
                            intervention.GetCompletionPoint() == PTUIInterventionTriggerPoint.ScreenExit &&
                            (intervention.GetCompletionScreen() == previousScreen || intervention.GetCompletionScreen() == "Any"))
                        {
                            exitMatch = true;
                        }
                    }

                    if (strictMatch || nextMatch || exitMatch)
                    {
                        if (intervention.CheckCompletionConditions())
                        {
                            // Only the first passing intervention is completed per call, and
                            // completing it does not change s_currentIntervention.
                            CompleteIntervention(intervention);
                            return true;
                        }
                    }
                }
            }
        }

        return false;
    }

    public static void CompleteIntervention(PTUIIIntervention toComplete)
    {
        if (toComplete != null)
        {
            toComplete.TriggerCompletion();
        }
    }

    public static void EndIntervention()
    {
        if(s_currentIntervention != null)
        {
            ClearIntervention();
        }
    }

    public static void ClearIntervention()
    {
        s_currentIntervention = null;
        s_triggeringScreenID = null;
    }

    public static string GetTriggeringScreen()
    {
        return s_triggeringScreenID;
    }

    public static void Refresh()
    {
        // Triggers are checked first, so if one starts here, the completion check that follows
        // finds a current intervention and does nothing; exitMatch cannot occur because the point
        // is Refresh rather than PostScreenLoading.
        CheckTriggers(PTUIScreenManager.GetInstance().GetCurrentScreen().GetName(), PTUIInterventionTriggerPoint.Refresh);
        CheckCompletion(PTUIScreenManager.GetInstance().GetCurrentScreen().GetName(), PTUIInterventionTriggerPoint.Refresh, string.Empty);
    }

    public static PTUIIInterventionData GetInterventionData()
    {
        return s_data;
    }
}
