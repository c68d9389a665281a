using System.Collections.Generic;
using UnityEngine;

namespace Alvedex
{
	/**
	* Utility class to evaluate objectives described as a Dictionary{string,object}
	**/
	public class ObjectiveHelper
	{

		/**
		* Determines if the objective is met or not
		* @param The key and values of the objective as a Dictionary{string,object}
		* @return A ObjectiveResult representing the have/needed amounts
		**/
		public static ObjectiveResult EvaluateObjective(Dictionary<string, object> objective)
		{
			ObjectiveResult result = null;

			if(objective != null)
			{
				string type = DictParserUtil.ParseType(objective);

				switch(type)
				{
					case "statValue":   	result = EvaluateStatValue(objective);   	break;
					// Unknown types log an error and return null, so callers must handle a null
					// result.
					default:			    Debug.LogError("Unknown objective type " + type);	break;
				}
			}
			return result;
		}

		private static ObjectiveResult EvaluateStatValue(Dictionary<string, object> objective)
		{
			BigInteger needAmount = DictParserUtil.ParseBigInt(objective);
			string statType       = DictParserUtil.ParseStatType(objective);
			string statName       = DictParserUtil.ParseStatName(objective);

			BigInteger haveAmount = null;
			if(statType == "gameplay")
			{
				haveAmount = GameplayStatManager.instance.GetGameplayStatValue(statName);
			}
			else
			{
				haveAmount = UserManager.instance.GetSavedStatValue(statType, statName);
			}

			return new ObjectiveResult 
			{
				haveAmount = haveAmount != null ? haveAmount.Clone() : new BigInteger(0),
				requiredAmount = needAmount.Clone()
			};
		}
	}

	/**
	 * Wrapper of data for a selected objective
	 */
	public class ObjectiveResult
	{
		BigInteger m_haveAmount;
		BigInteger m_requiredAmount;

		public ObjectiveResult() { }

		public BigInteger haveAmount
		{
			get
			{
				return m_haveAmount;
			}
			set
			{
				m_haveAmount = ( value != null ) ? value : new BigInteger(0);
			}
		}

		public BigInteger requiredAmount
		{
			get
			{
				return m_requiredAmount;
			}
 			set
			{
				m_requiredAmount = ( value != null ) ? value : new BigInteger(0);
			}
		}
	}
}
