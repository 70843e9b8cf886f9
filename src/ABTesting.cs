using System;
using System.Collections.Generic;

/// <summary>
/// Main class for handling calls to the A/B testing back-end, and retrieving A/B test variables.
/// </summary>
public class ABTesting
{
	private static ABTesting s_instance;
	private Dictionary<ABVarTypes, ABVariable> m_abVarsDict = new Dictionary<ABVarTypes, ABVariable>();

	private string DEV_lastDPLog = "No decision points queried this session.";

	/// <summary>
	/// The A/B variables that can change at any DecisionPoint.
	/// The handling code depends on enum value ordinals, as such, don't change the order of variables without a manual check.
	///
	/// Placeholder vars have been added here that will match the DecisionPoints for submission testing
	/// </summary>
	public enum ABVarTypes
	{
		currencyIAPSet,
		reloadRate_example,
		string_example,
	}

	/// <summary>
	/// Decision point definitions.
	/// Add new decision points here, with each one representing a different value that can be set for AB Variables.
	/// </summary>
	public enum DecisionPoints
	{
		RefreshIAPs,	// For UX validation
		Example1,		// For submission
		Example2		// For submission
	}

	/// <summary>
	/// Lazily created and not thread-safe; Init must be called to fill the variables.
	/// </summary>
	public static ABTesting GetInstance()
	{
		if (s_instance == null)
		{
			s_instance = new ABTesting();
		}
		return s_instance;
	}

	/// <summary>
	/// Initialize the Ab testing system.
	/// NOTE: All variables enabled here must be handled inside DecisionPointHit itself.
	/// </summary>
	public void Init()
	{
		// Any exception while building the variables is swallowed, leaving the dictionary empty,
		// so TryGetABValue then returns false.
		try
		{
			// Each ABVariable registers save handlers on construction, so calling Init again
			// registers them again.
			m_abVarsDict = new Dictionary<ABVarTypes, ABVariable>
			{
				{ ABVarTypes.currencyIAPSet, new ABVariable(ABVarTypes.currencyIAPSet.ToString(), FreebladeIAPs.CurrencyIAPSets.GroupA) },
				{ ABVarTypes.reloadRate_example, new ABVariable(ABVarTypes.reloadRate_example.ToString(), 1) },
				{ ABVarTypes.string_example, new ABVariable(ABVarTypes.string_example.ToString(), "default") },
			};
		}
		catch (System.Exception)
		{
		}
	}

	/// <summary>
	/// Attempts to get the AB Variable associated with the specified type (ABVarTypes) and convert it to the object type passed in.
	/// If the specified variable does not exist, this method will return false.
	/// </summary>
	public bool TryGetABValue<T>(ABVarTypes abVariable, out T outValue) where T : System.IConvertible
	{
		if (m_abVarsDict.ContainsKey(abVariable))
		{
			ABVariable var = m_abVarsDict[abVariable];
			return var.GetValueAsType<T>(out outValue);
		}

		outValue = default(T);
		return false;
	}

	/// <summary>
	/// Convenience method for triggering the Decision Point we use for IAP refreshes (used for UX validation).
	/// </summary>
	public void RefreshIAPs()
	{
		DecisionPointHit(DecisionPoints.RefreshIAPs);
	}

	/// <summary>
	/// Example AB call, using an AB Variable change handler and no params.
	/// </summary>
	public void DecisionPointWithHandler(Action<bool, ABVariable> handler)
	{
		DecisionPointHit(DecisionPoints.Example1, null, handler, ABVarTypes.reloadRate_example);
	}

	/// <summary>
	/// Example AB call, using params from within the decisionpoint and no AB Variable handler
	/// </summary>
	public void DecisionPointWithParams(Dictionary<string, object> paramsToSend)
	{
		DecisionPointHit(DecisionPoints.Example2, paramsToSend);
	}

	// Private process that handles calling Engage and executing the given code when done.
	private void DecisionPointHit(DecisionPoints dp, Dictionary<string, object> sendParams = null, Action<bool, ABVariable> varChangeHandler = null, ABVarTypes? variableToHandleChange = null)
	{
		// Skipped silently when DeltaDNA is not initialised; no handler is called.
		if (!DeltaDNA.Singleton<DeltaDNA.DDNA>.Instance.IsInitialised)
		{
			return;
		}

		// The callback runs asynchronously, and the decision point's enum name is the name sent to
		// Engage.
		DeltaDNA.Singleton<DeltaDNA.DDNA>.Instance.RequestEngagement(dp.ToString(), sendParams, (response) =>
		{
			// Log the time and decision point name.
			DEV_lastDPLog = DateTime.Now.ToString() + " Name: " + dp.ToString();

			// Check response is valid.
			if (response != null && response.ContainsKey("parameters"))
			{
				// Log if this was the cached response or not
				bool isCachedResponse = response.ContainsKey("isCachedResponse") && response["isCachedResponse"].ToString().ToLower() == "true";
				DEV_lastDPLog += (!isCachedResponse) ? " (response from server)" : " (response from cache)";

				// Cast the parameters dictionary to the correct type.
				var parameters = (Dictionary<string, object>)response["parameters"];

				bool requestedVarUpdated = false;
				ABVariable requestedVar = null;

				// If we actually have parameters, handle them!
				// Otherwise, log the response with no params (control group, campaigns ended, or no campaigns or criteria match for this player)
				if (parameters.Count == 0)
				{
					DEV_lastDPLog += "\nEmpty params. Either no Engage campaigns at this DP, or we did not qualify, or we were put in the control group.";
				}
				else
				{
					DEV_lastDPLog += "\nParams: { ";

					// Go through each parameter and try to handle it.
					foreach (KeyValuePair<string, object> parameter in parameters)
					{
						DEV_lastDPLog += "{" + parameter.Key + ", " + parameter.Value.ToString();

						// Check to make sure this exists in our A/B variables enum first.
						// In case it fails, log it for analysis (because this may be a lost opportunity by the game designers)
						string parameterKey = parameter.Key;
						// Parameter keys must match the enum names exactly, including case.
						if (Enum.IsDefined(typeof(ABVarTypes), parameterKey))
						{
							// Grab the actual enum variable value for this variable and get its current value
							var abVariable = (ABVarTypes)Enum.Parse(typeof(ABVarTypes), parameterKey);
							// Keys defined in the enum but missing from the dictionary, for
							// example after Init failed, throw here.
							string previousValue = m_abVarsDict[abVariable].CurrentValue;

							// Now set the value of the variable.
							m_abVarsDict[abVariable].SetValueFromObject(parameter.Value);

							// If this AB Var was registered as the one that needed change handling, check if it's value changed or not.
							if (variableToHandleChange.HasValue && variableToHandleChange.Value == abVariable)
							{
								requestedVar = m_abVarsDict[abVariable];
								// The comparison is done as strings, so "1" and "1.0" count as a
								// change.
								requestedVarUpdated = !String.Equals(previousValue, m_abVarsDict[abVariable].CurrentValue);
							}
						}
						else
						{
							DEV_lastDPLog += "(unhandled)";
						}

						DEV_lastDPLog += "}, ";
					}
					DEV_lastDPLog += " }";
				}

				// Call the variable change handler (if one exists).
				if (varChangeHandler != null)
				{
					// Called even when the watched variable was absent from the response, with
					// false and null.
					varChangeHandler(requestedVarUpdated, requestedVar);
				}
			}
			else
			{
				DEV_lastDPLog += " - No params received.";
			}
		});
	}

	/// <summary>
	/// DEV ONLY: Placeholder for the AB Testing log; currently returns an empty string.
	/// </summary>
	public string DEBUG_GetLog()
	{
		string log = string.Empty;
		return log;
	}

}
