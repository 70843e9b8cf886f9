/*
 * Runs a persistent, single-instance dialog queue: static QueueDialog calls add entries, and
 * Update opens one dialog at a time, waits out an entry's delay first, fades a blur or solid
 * background in and out, and stores the result of a closed dialog. When the last queued dialog
 * closes, it also ends the current intervention in PTInterventionSystem. A modal operation holds
 * the background up on its own, and Update leaves the background alone while the operation lasts.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PTUIDialogManager : MonoBehaviour
{
    public void Awake()
    {
        print("Awaken PTUIDialogManager");
        // The first instance to wake becomes the shared one and survives scene loads; instances
        // that wake later are not used by the static methods.
        if (s_instance == null)
        {
            s_instance = this;
            DontDestroyOnLoad(this);
        }
    }

    public static bool IsReady()
    {
        return (s_instance != null);
    }

    private void Update()
    {
        if (s_instance != null)
        {
            if (m_activeDialog == null)
            {
                PTUIDialogQueueEntry entry = null;

                // A parked delayed entry is handled before the queue, so later entries wait behind
                // it.
                if (m_delayedEntry != null)
                {
                    m_delayTime += RealTime.deltaTime;
                    if (m_delayTime > m_delayedEntry.m_delay)
                    {
                        entry = m_delayedEntry;
                        m_delayedEntry = null;
                    }
                }
                else if (m_dialogQueue.Count > 0)
                {
                    entry = m_dialogQueue.Dequeue();
                    // A delayed entry is parked instead of opened, and the background of the
                    // current mode is shown at zero alpha. The dialog opens on the first frame
                    // where the summed frame times exceed the delay; for example, a delay of 0.5
                    // opens once the total passes 0.5.
                    if (entry.m_delay > 0)
                    {
                        m_delayedEntry = entry;
                        entry = null;
                        m_delayTime = 0;
                        if (m_mode == BackgroundMode.Blur)
                        {
                            m_backgroundBlur.gameObject.SetActive(true);
                            m_backgroundBlur.ZeroAlpha();
                        }
                        else
                        {
                            m_backgroundSolid.gameObject.SetActive(true);
                            m_backgroundSolid.ZeroAlpha();
                        }
                    }
                }

                if (entry != null)
                {
                    PTUIDialogDefinition dialogRequest = entry.m_definition;
                    // A definition entry opens the dialog its definition carries and passes the
                    // definition in; a plain entry opens its dialog with no arguments.
                    if(dialogRequest != null)
                    {
                        m_activeDialog = dialogRequest.GetDialog();
                        m_activeDialog.Open(dialogRequest);
                    }
                    else if(entry.m_dialog != null)
                    {
                        m_activeDialog = entry.m_dialog;
                        m_activeDialog.Open();
                    }

                    // The chosen background fades in and the other fades out if it is visible;
                    // during a modal operation the background is left as it is.
                    if (!m_modalOperation  && m_activeDialog != null)
                    {
                        if (m_mode == BackgroundMode.Blur)
                        {
                            m_backgroundBlur.FadeIn();
                            if (m_backgroundSolid.IsVisible())
                            {
                                m_backgroundSolid.FadeOut();
                            }
                        }
                        else
                        {
                            m_backgroundSolid.FadeIn();
                            if (m_backgroundBlur.IsVisible())
                            {
                                m_backgroundBlur.FadeOut();
                            }
                        }
                    }
                }
            }

            // Closing is found by polling, and the result is kept after the dialog reference is
            // dropped, so GetResult still returns it.
            if (m_activeDialog != null && !m_activeDialog.IsOpen())
            {
                m_result = m_activeDialog.GetResult();
                m_activeDialog = null;
                // The background fade and the end of the intervention happen only when nothing
                // else is queued, so a chain of queued dialogs keeps one background and one
                // intervention running.
                if (m_dialogQueue.Count == 0)
                {
                    if (!m_modalOperation)
                    {
                        if(m_mode == BackgroundMode.Solid)
                        {
                            m_backgroundSolid.FadeOut();
                        }
                        else
                        {
                            m_backgroundBlur.FadeOut();
                        }
                    }
                    PTInterventionSystem.EndIntervention();
                }
            }
        }
    }

    public enum BackgroundMode
    {
        None,
        Solid,
        Blur
    };

    /// <summary>
    /// Every static method here assumes an instance exists, which IsReady reports. A definition
    /// without a dialog is given the default dialog.
    /// </summary>
    public static void QueueDialog(PTUIDialogDefinition request, BackgroundMode mode = BackgroundMode.Blur, float delay = 0)
    {
        if(request.GetDialog() == null)
        {
            request.SetDialog(s_instance.m_defaultDialog);
        }
        PTUIDialogQueueEntry entry = new PTUIDialogQueueEntry(request, delay);
        s_instance.m_dialogQueue.Enqueue(entry);
        // The mode is one shared value that each queue call overwrites and that is read when the
        // next dialog opens or closes, so the last call's mode applies. Example: queuing A with
        // Blur and then B with Solid before A opens gives A a solid background.
        s_instance.m_mode = mode;
    }

    public void CloseCurrentDialog()
    {
        if (m_activeDialog != null)
        {
            m_activeDialog.Close();
        }
    }

    public static void QueueDialog(PTUIDialogBase dialog, BackgroundMode mode = BackgroundMode.Blur, float delay = 0)
    {
        PTUIDialogQueueEntry entry = new PTUIDialogQueueEntry(dialog, delay);
        s_instance.m_dialogQueue.Enqueue(entry);
        s_instance.m_mode = mode;
    }

    public static bool IsDialogActive()
    {
        // A parked delayed entry counts as active even though no dialog is open yet.
        return ((s_instance.m_delayedEntry != null) ||
                (s_instance.m_activeDialog != null && s_instance.m_activeDialog.IsOpen()));
    }

    public static bool IsDialogQueued()
    {
        return (s_instance.m_dialogQueue.Count > 0);
    }

    public static bool IsDialogActiveOrQueued()
    {
        return IsDialogActive() || IsDialogQueued();
    }

    public static int GetResult()
    {
        // This is -1 until the first dialog closes, and after that the result of the most recently
        // closed dialog.
        return s_instance.m_result;
    }

    public static PTUIDialogBase GetActiveDialog()
    {
        return s_instance.m_activeDialog;
    }

    public static void StartModalOperation()
    {
        s_instance.m_modalOperation = true;
        if(s_instance.m_mode == BackgroundMode.Blur)
        {
            s_instance.m_backgroundBlur.FadeIn();
        }
        else
        {
            s_instance.m_backgroundSolid.FadeIn();
        }
    }

    public static void EndModalOperation()
    {
        s_instance.m_modalOperation = false;
        if (s_instance.m_dialogQueue.Count == 0)
        {
            if(s_instance.m_mode == BackgroundMode.Blur)
            {
                s_instance.m_backgroundBlur.FadeOut();
            }
            else
            {
                s_instance.m_backgroundSolid.FadeOut();
            }
        }
    }

    public static PTUIDialogBase GetListedDialog(string dialogName)
    {
        // Matches on the object name and returns the first match, or null if none matches.
        PTUIDialogBase result = s_instance.m_externallyReferencedDialogs.Find(x => x.name == dialogName);
        return result;
    }

    public static PTUIDialogDefinition GetListedDialogDef(string dialogDefName)
    {
        PTUIDialogDefinition result = s_instance.m_externallyReferencedDialogDefs.Find(x => x.name == dialogDefName);
        return result;
    }

    public static void SetBackgroundMaxAlpha(float maxAlpha)
    {
        s_instance.m_backgroundSolid.SetMaxAlpha(maxAlpha);
    }

    public static PTUIDefaultDialog GetDefaultDialog()
    {
        return s_instance.m_defaultDialog;
    }

    private static PTUIDialogManager s_instance = null;

    private PTUIDialogBase m_activeDialog = null;
    private bool m_modalOperation;
    private PTUIDialogQueueEntry m_delayedEntry = null;
    private float m_delayTime = 0.0f;

    private Queue<PTUIDialogQueueEntry> m_dialogQueue = new Queue<PTUIDialogQueueEntry>();

    [SerializeField] private PTUIDialogBoxBackground m_backgroundBlur = null;
    [SerializeField] private PTUIDialogBoxBackground m_backgroundSolid = null;
    [SerializeField] private PTUIDefaultDialog       m_defaultDialog = null;

    private int m_result = -1;
    private BackgroundMode m_mode = BackgroundMode.Blur;

    [SerializeField] private List<PTUIDialogBase> m_externallyReferencedDialogs = null;
    [SerializeField] private List<PTUIDialogDefinition> m_externallyReferencedDialogDefs = null;

    /// <summary>
    /// Each entry carries either a definition or a dialog, with the other set to null; Update
    /// checks the definition first.
    /// </summary>
    private class PTUIDialogQueueEntry
    {
        public PTUIDialogQueueEntry(PTUIDialogDefinition def, float delay = 0)
        {
            m_definition = def;
            m_dialog = null;
            m_delay = delay;
        }

        public PTUIDialogQueueEntry(PTUIDialogBase dlg, float delay = 0)
        {
            m_definition = null;
            m_dialog = dlg;
            m_delay = delay;
        }

        public PTUIDialogDefinition m_definition;
        public PTUIDialogBase m_dialog;
        public float m_delay;
    }
}
