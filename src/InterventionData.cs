/*
 * Holds lists of interventions, story scenes and popups read from an XML resource, and persists
 * each intervention's Done state in a key-value store. The constructor hands Load and Save to
 * GameData as save-game handlers. Each Done flag is stored as a bit indexed by the intervention's
 * SaveID under "Intervention.Flags". A few extra named booleans live in the static
 * ExtraSavedFlags. After loading, PostLoad resolves interventions whose conditions are marked
 * AsAbove or AsBelow by scanning for the nearest entry with conditions of its own. Only a
 * completion-condition scan registers a dependency.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

public class InterventionData : PTXmlResource, PTUIIInterventionData
{
    public List<Intervention> InterventionList;
    public List<StoryScene> StorySceneList;
    public List<InterventionPopup> PopupList;
    
    public InterventionData() : base()
    {
        // Load and Save are bound to this instance, so the handlers read and write this object's
        // InterventionList.
        GameData.GetInstance().RegisterSaveGameHandlers(Load, Save);
    }

    /// <summary>
    /// Static, so one set of extra flags is shared by every InterventionData and is loaded and
    /// saved together with the Done bits.
    /// </summary>
    public static MiscSavedFlags ExtraSavedFlags = new MiscSavedFlags();

    public override void PostLoad()
    {
        base.PostLoad();

        for (int i = 0; i < InterventionList.Count; i++)
        {
            Intervention intervention = InterventionList[i];
            // The first entry has nothing above it and the last has nothing below it, so those
            // scans are skipped. AsAbove wins over AsBelow because the checks use else-if.
            bool firstLine = i == 0;
            bool lastLine = i == InterventionList.Count - 1;

            if (intervention.TriggerConditions.AsAbove)
            {
                if (!firstLine)
                {
                    FindConditionsAboveOrBelow(i, true, -1);
                }
            }
            else if (intervention.TriggerConditions.AsBelow)
            {
                if (!lastLine)
                {
                    FindConditionsAboveOrBelow(i, true, 1);
                }
            }

            if (intervention.CompletionConditions.AsAbove)
            {
                if (!firstLine)
                {
                    FindConditionsAboveOrBelow(i, false, -1);
                }
            }
            else if (intervention.CompletionConditions.AsBelow)
            {
                if (!lastLine)
                {
                    FindConditionsAboveOrBelow(i, false, 1);
                }
            }
        }
    }

    /// <summary>
    /// Walks from startPos in steps of dir and takes the first entry whose chosen conditions are
    /// neither AsAbove nor AsBelow. For example, with four entries where entry 2's completion is
    /// AsAbove, entry 1 is also AsAbove and entry 0 is concrete, entry 0 registers entry 2 as a
    /// completion dependent. A chain of relative entries therefore resolves to one concrete entry.
    /// If none is found, nothing is registered.
    /// </summary>
    private void FindConditionsAboveOrBelow(int startPos, bool lookAtTriggers, int dir)
    {
        Intervention sourceIntervention = InterventionList[startPos];
        int startLine = startPos + dir;
        int numLines = InterventionList.Count;

        Intervention foundIntervention = null;

        // Checking both ends keeps the walk inside the list for either dir, -1 or +1.
        for (int i = startLine; i >= 0 && i < numLines; i += dir)
        {
            Intervention intervention = InterventionList[i];
            ConditionsData conditions = lookAtTriggers ? intervention.TriggerConditions : intervention.CompletionConditions;
            if (conditions.AsAbove == false && conditions.AsBelow == false)
            {
                foundIntervention = intervention;
                break;
            }
        }

        if (foundIntervention != null)
        {
            // Register it as a dependancy of the conditions above...
            if (!lookAtTriggers)
            {
                // Register that the above trigger is dependent on our conditions
                foundIntervention.RegisterAsCompletionDependent(sourceIntervention);
            }
        }
    }

    /// <summary>
    /// The getter is fixed and the setter discards its value, so the attribute always reads
    /// "InterventionData" whatever the XML holds.
    /// </summary>
    [XmlAttribute("Type")]
    public string Type {
        get { return "InterventionData"; }
        set {  }
    }
    
    public int GetInterventionCount()
    {
        return InterventionList.Count;
    }
    
    public PTUIIIntervention GetIntervention(int index)
    {
        return InterventionList[index];
    }

    public PTUIIIntervention GetIntervention(string data)
    {
        // List.Find returns the first entry whose ActionData equals data, or null if none match.
        return InterventionList.Find(x => x.ActionData == data);
    }

    /// <summary>
    /// Clears only the Done flags; ExtraSavedFlags keeps its values.
    /// </summary>
    public void Reset()
    {
        for (int i = 0; i < InterventionList.Count; i++)
        {
            InterventionList[i].Done = false;
        }
    }

    public void Load(PTKeyValueStore kvs)
    {
        for (int i = 0; i < InterventionList.Count; i++)
        {
            // Every intervention's Done is overwritten from the store, keyed by its SaveID within
            // the shared flag set.
            InterventionList[i].Done = kvs.GetBitFlag("Intervention.Flags", InterventionList[i].SaveID);
        }

        ExtraSavedFlags.Load(kvs);
    }

    public void Save(PTKeyValueStore kvs)
    {
        for (int i = 0; i < InterventionList.Count; i++)
        {
            kvs.SetBitFlag("Intervention.Flags", InterventionList[i].SaveID, InterventionList[i].Done);
        }

        ExtraSavedFlags.Save(kvs);
    }


    public class MiscSavedFlags
    {
        /// <summary>
        /// Each stored key is Prefix plus the flag's save ID.
        /// </summary>
        private const string Prefix = "Intervention.Extra.";

        private const string WargearCalloutSaveID = "WGCarapCall";

        public bool NewCarapaceWeaponCalloutSeen = false;

        public MiscSavedFlags()
	    {

	    }

        public void Load(PTKeyValueStore kvs)
        {
            NewCarapaceWeaponCalloutSeen = kvs.GetBool(Prefix + WargearCalloutSaveID, false);
        }

        public void Save(PTKeyValueStore kvs)
        {
            kvs.SetBool(Prefix + WargearCalloutSaveID, NewCarapaceWeaponCalloutSeen);
        }

    }
}
