/*
 * Evaluates prerequisite rules, stored as string-keyed dictionaries, against live game state, and
 * builds display text for them. CheckPrerequisites requires every rule in a list to pass.
 * CheckPrerequisite dispatches on the parsed type to one private check. That check reads its
 * parameters through DictParserUtil and compares them with the matching manager's current value,
 * and unknown types log an error and fail. HasPrerequisite and GetPrerequisites filter a list by
 * type, while LocalizePrerequisite turns a rule into a "prereq_" localization key plus replacement
 * values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Alvedex
{
	/** 
 	 * Utility class to determine if a prerequisite is met
 	 **/
	public class PrerequisiteHelper
	{
		/**
		 * Determines if the prereq exists
		 * @param The prereqs to check
		 * @param The type of prereq to look for
		 * @return True if it exists.
		 **/
		public static bool HasPrerequisite(List<Dictionary<string, object>> prereqs, string type)
		{
			List<Dictionary<string, object>> typePrereqs = GetPrerequisites(prereqs, type);
			// True only for at least one match, because GetPrerequisites returns null rather than
			// an empty list when nothing matches.
			return (typePrereqs != null && typePrereqs.Count > 0);
		}

		/**
		 * Gets all the prerequisites of a certain type
		 * @param The prereqs to check
		 * @param The type of prereq to look for
		 * @return A list of the prereqs of that type
		 **/
		public static List<Dictionary<string,object>> GetPrerequisites(List<Dictionary<string,object>> prereqs, string type)
		{
			// Stays null until the first match, so callers get null for a null list or for no
			// match of the type.
			List<Dictionary<string, object>> typePrereqs = null;
			if(prereqs != null)
			{
				foreach(Dictionary<string, object> prereq in prereqs)
				{
					string prereqType = DictParserUtil.ParseType(prereq);
					if(prereqType == type)
					{
						if(typePrereqs == null)
						{
							typePrereqs = new List<Dictionary<string, object>>();
						}
						typePrereqs.Add(prereq);
					}
				}
			}
			return typePrereqs;
		}

		/**
		 * Determines if our character passes a list of prereqs
		 **/
		public static bool CheckPrerequisites(List<Dictionary<string, object>> prereqs)
		{
			// A null or empty list passes, null entries are skipped, and the loop stops at the
			// first failing rule.
			bool hasAllPrereqs = true;
	
			if(prereqs != null)
			{
				foreach(Dictionary<string, object> prereq in prereqs)
				{
					if(prereq != null && !CheckPrerequisite(prereq))
					{
						hasAllPrereqs = false;
						break;
					}
				}
			}

			return hasAllPrereqs;
		}

		/**
		 * Determines if our character passes the prerequisite
		 * 
		 * @param	prereq	The prerequisite key/values
		 **/
		public static bool CheckPrerequisite(Dictionary<string, object> prereq)
		{
			// Defaults to false, so a null prereq or an unknown type fails.
			bool pass = false;

			if(prereq != null)
			{
				string type = DictParserUtil.ParseType(prereq);
				
				switch(type)
				{
					case "start":                   	pass = CheckStart(prereq);                    	break;
					case "end":                     	pass = CheckEnd(prereq);                      	break;        
					case "disabled":                	pass = CheckDisabled(prereq);                 	break;
					case "platform":                	pass = CheckPlatform(prereq);                 	break;
					case "counter":                 	pass = CheckCounter(prereq);                  	break;
					case "flag":                    	pass = CheckFlag(prereq);                     	break;
					case "timer":                   	pass = CheckTimer(prereq);                    	break;
					case "statValue":               	pass = CheckStatValue(prereq);                	break;
					case "hasUpgrade":              	pass = CheckHasUpgrade(prereq);               	break;
					case "hasTrait":                	pass = CheckHasTrait(prereq);                 	break;
					case "hasAlignment":            	pass = CheckHasAlignment(prereq);             	break;
					case "investmentAmount":        	pass = CheckInvestmentAmount(prereq);         	break;
					case "alignmentInvestmentAmount":	pass = CheckAlignmentInvestmentAmount(prereq);	break;
					case "stafferAmount":           	pass = CheckStafferAmount(prereq);            	break;
					case "prestigeAmount":          	pass = CheckPrestigeAmount(prereq);           	break;
					case "candidateLevel":          	pass = CheckCandidateLevel(prereq);           	break;
					case "candidateGender":         	pass = CheckCandidateGender(prereq);          	break;
					case "trophyAmount":            	pass = CheckTrophyAmount(prereq);             	break;
					case "endorsementAmount":       	pass = CheckEndorsementAmount(prereq);        	break;
					default:                        	Debug.LogError("Unknown prerequisite type " + type);	break;
				}
			}

			return pass;
		}

		private static bool CheckStart(Dictionary<string, object> prereq)
		{
			bool pass = false;
			int date = DictParserUtil.ParseDate(prereq);

			// Inclusive: a date of 1000 passes once serverTime reaches 1000.
			if(date <= TimeManager.instance.serverTime)
			{
				pass = true;
			}

			return pass;
		}

		private static bool CheckEnd(Dictionary<string, object> prereq)
		{
			bool pass = false;
			int date  = DictParserUtil.ParseDate(prereq);

			// Also inclusive: with a date of 1000 the rule still passes at serverTime 1000 and
			// fails from 1001 on.
			if(date >= TimeManager.instance.serverTime)
			{
				pass = true;
			}

			return pass;
		}

		private static bool CheckDisabled(Dictionary<string, object> prereq)
		{
			// A true value means disabled, so the rule fails; false lets it pass.
			bool disabled = DictParserUtil.ParseBool(prereq);
			return !disabled;
		}

		private static bool CheckPlatform(Dictionary<string, object> prereq)
		{
			bool pass = false;
			RuntimePlatform runtimePlatform     = SystemInfoHelper.platform;
			List<string> platformPrereqValues   = DictParserUtil.ParseList<string>(prereq);

			// A null platform list fails on every platform.
			if(platformPrereqValues != null)
			{
				// && binds tighter than ||, so each test pairs the runtime platform with its own
				// listed name; any platform not named here fails.
				if(runtimePlatform == RuntimePlatform.Android     && platformPrereqValues.Contains("Android")     ||
					runtimePlatform == RuntimePlatform.IPhonePlayer && platformPrereqValues.Contains("IPhonePlayer") ||
					//The "OnlineWebPlayer" is the runtime platform for Kongregate, so I search for "WebPlayer" instead
					runtimePlatform.ToString().Contains("WebPlayer") && platformPrereqValues.Contains("WebPlayer"))
				{
						pass = true;
				}
			}

			return pass;
		}

		private static bool CheckCounter(Dictionary<string, object> prereq)
		{
			bool pass  = false;
			string id  = DictParserUtil.ParseString(prereq);
			int amount = DictParserUtil.ParseInt(prereq);
			bool pos   = DictParserUtil.ParseBool(prereq);
			
			int count  = UserManager.instance.GetCounter(id);
			// pos picks the direction: with amount 3 and count 3, a positive rule passes and a
			// negative one fails, so the two are exact complements.
			pass = pos ? (count >= amount) : (count < amount);
			
			return pass;
		}

		private static bool CheckFlag(Dictionary<string, object> prereq)
		{
			bool pass   = false;
			string id   = DictParserUtil.ParseString(prereq);
			bool target = DictParserUtil.ParseBool(prereq);

			bool flag   = UserManager.instance.GetFlag(id);
			// Passes when the stored flag equals the wanted value, so a rule can also require a
			// flag to be false.
			pass        = ( target == flag );

			return pass;
		}

		private static bool CheckTimer(Dictionary<string, object> prereq)
		{
			bool pass  = false;
			string id  = DictParserUtil.ParseString(prereq);
			int amount = DictParserUtil.ParseInt(prereq);
			bool pos   = DictParserUtil.ParseBool(prereq);

			int timer  = UserManager.instance.GetTimer(id);
			// dueTime is the stored timer value plus the amount. A
			// positive prerequisite needs a timer that is set (above zero) and whose value plus
			// the amount has been reached. For example, a timer of 1000 and an amount of 60 pass
			// once the server time is 1060 or later.
			int dueTime = timer + amount;
			int date   = TimeManager.instance.serverTime;
			// The negative rule is the exact complement: it passes while the timer is 0 or not yet
			// due, for example timer 1000, amount 60 and server time 1059.
			pass       = pos ? ((timer > 0) && !(dueTime > date)) : ((timer == 0) || (dueTime > date));

			return pass;
		}

		private static bool CheckStatValue(Dictionary<string, object> prereq)
		{
			bool pass             = false;
			BigInteger needAmount = DictParserUtil.ParseBigInt(prereq);
			string statType       = DictParserUtil.ParseStatType(prereq);
			string statName       = DictParserUtil.ParseStatName(prereq);

			BigInteger haveAmount = null;
			// Stats of type "gameplay" come from GameplayStatManager; any other type is a saved
			// user stat looked up by type and name. A null value fails the check below.
			if(statType == "gameplay")
			{
				haveAmount = GameplayStatManager.instance.GetGameplayStatValue(statName);
			}
			else
			{
				haveAmount = UserManager.instance.GetSavedStatValue(statType, statName);
			}

			if((haveAmount != null) && (haveAmount >= needAmount))
			{
				pass = true;
			}

			return pass;
		}

		private static bool CheckHasUpgrade(Dictionary<string, object> prereq)
		{
			string id = DictParserUtil.ParseString(prereq);
			return UpgradeManager.instance.HasCompletedUpgrade(id);
		}

		private static bool CheckHasTrait(Dictionary<string, object> prereq)
		{
			string id = DictParserUtil.ParseString(prereq);
			return TraitsManager.instance.HasSelectedTrait(id);
		}

		private static bool CheckHasAlignment(Dictionary<string, object> prereq)
		{
			string id = DictParserUtil.ParseString(prereq);
			
			// The literal id "any" asks whether any alignment is held at all, instead of a
			// specific one.
			if (id == "any")
			{
				return CandidateManager.instance.HasAnyAlignment();
			}
			
			return CandidateManager.instance.HasAlignment(id);
		}

		private static bool CheckInvestmentAmount(Dictionary<string, object> prereq)
		{
			// The investment id comes from ParseInvestment, not ParseString as in the other
			// id-based checks.
			string id = DictParserUtil.ParseInvestment(prereq);
			int haveAmount = InvestmentManager.instance.GetInvestmentAmount(id);
			int needAmount = DictParserUtil.ParseInt(prereq);

			return (haveAmount >= needAmount);
		}

		private static bool CheckAlignmentInvestmentAmount(Dictionary<string, object> prereq)
		{
			string id      = DictParserUtil.ParseString(prereq);
			int needAmount = DictParserUtil.ParseInt(prereq);
			int haveAmount = 0;
			
			// "all" compares the total of all investments. Any other id is taken as one alignment,
			// and the amounts of its investment configs are summed; for example items at 3 and 4
			// give 7, which passes a need of 5. A null config list leaves the sum at 0.
			if (id == "all")
			{
				haveAmount = InvestmentManager.instance.GetAllInvestmentsAmount();
			}
			else
			{
				List<InvestmentItemConfig> itemConfigs = InvestmentManager.instance.GetInvestmentConfigsByAlignment(new List<string>{id});
				
				if(itemConfigs != null)
				{
					foreach(InvestmentItemConfig itemConfig in itemConfigs)
					{
						haveAmount += InvestmentManager.instance.GetInvestmentAmount(itemConfig.name);
					}
				}
			}
			
			return (haveAmount >= needAmount);
		}

		private static bool CheckStafferAmount(Dictionary<string, object> prereq)
		{
			BigInteger needAmount = DictParserUtil.ParseBigInt(prereq);
			// Compares as BigInteger against the "staffers" gameplay stat.
			return ( GameplayStatManager.instance.GetGameplayStatValue("staffers") >= needAmount );
		}

		private static bool CheckPrestigeAmount(Dictionary<string, object> prereq)
		{
			BigInteger needAmount = DictParserUtil.ParseBigInt(prereq);
			return ResourceManager.instance.HasResourceAmount("Prestige", needAmount);
		}

		private static bool CheckCandidateLevel(Dictionary<string, object> prereq)
		{
			int needAmount = DictParserUtil.ParseInt(prereq);
			return ( CandidateManager.instance.GetCandidateLevel() >= needAmount );
		}

		private static bool CheckCandidateGender(Dictionary<string, object> prereq)
		{
			string needGender = DictParserUtil.ParseString(prereq);
			return ( CandidateManager.instance.GetGender() == needGender );
		}

		private static bool CheckTrophyAmount(Dictionary<string, object> prereq)
		{
			int needAmount = DictParserUtil.ParseInt(prereq);
			return TrophyManager.instance.currTrophies >= needAmount;
		}

		private static bool CheckEndorsementAmount(Dictionary<string, object> prereq)
		{
			string endorsementId = DictParserUtil.ParseString(prereq);
			int needAmount = DictParserUtil.ParseInt(prereq);

			return EndorsementManager.instance.GetEndorsementAmount(endorsementId) >= needAmount;
		}
		
		/**
		  * Produces display text for a key/value prerequisite
		  **/
		public static string LocalizePrerequisite(Dictionary<string,object> prereq)
		{
			// Stays empty for a null prereq.
			string text = string.Empty;

			if(prereq != null)
			{
				string type        = DictParserUtil.ParseType(prereq);
				// The base key is "prereq_" plus the type, for example "prereq_hasUpgrade"; some
				// cases below append a suffix before the lookup.
				string prereqKey   = "prereq_" + type;
				var replacements   = new Dictionary<string, string>();
				
				switch(type)
				{
					// These types take no replacements, so their text is the localized key alone.
					case "start": case "end": case "disabled": case "platform": case "counter": case "flag": case "timer": case "statValue": 
						break;

					case "hasUpgrade":
						string upgradeId     = DictParserUtil.ParseString(prereq);
						// Names are looked up by prefixing the id, so upgrade id x uses key
						// "upgrade_title_x".
						string upgradeName   = LocalizationManager.instance.GetText("upgrade_title_" + upgradeId);
						replacements.Add("upgrade", upgradeName);
						break;
					
					case "hasTrait":
						string traitId       = DictParserUtil.ParseString(prereq);
						string traitName     = LocalizationManager.instance.GetText("trait_title_" + traitId);
						replacements.Add("trait", traitName);
						break;
					
					case "hasAlignment":
						string alignmentKey  = DictParserUtil.ParseString(prereq);
						replacements.Add("alignment", AlignmentUtil.GetLocalizedAlignmentName(alignmentKey));
						break;
						
						case "investmentAmount":
						string invId     = DictParserUtil.ParseInvestment(prereq);
						int invAmount    = DictParserUtil.ParseInt(prereq);
						replacements.Add("investment", InvestmentManager.instance.GetLocalizedName(invId));
						// The custom format "#,###,###" groups digits with the current culture's
						// separator, for example 1234567 becomes "1,234,567" under comma grouping.
						replacements.Add("amount", invAmount.ToString("#,###,###"));
						break;

					case "alignmentInvestmentAmount":
                        string invAlignmentKey = DictParserUtil.ParseString(prereq);						int alignmentInvAmount = DictParserUtil.ParseInt(prereq);
						if (invAlignmentKey == "all")
						{
							// The "all" form switches to key
							// "prereq_alignmentInvestmentAmount_all" and supplies no alignment
							// replacement.
							prereqKey += "_all";
						}
						else
						{
							replacements.Add("alignment", AlignmentUtil.GetLocalizedAlignmentName(invAlignmentKey));
						}
						replacements.Add("amount", alignmentInvAmount.ToString("#,###,###"));
						break;
					
					case "stafferAmount":
						BigInteger stafferAmount = DictParserUtil.ParseBigInt(prereq);
						// BigInteger amounts are shown through BigIntegerUtil.Abbreviate rather
						// than digit grouping.
						replacements.Add("amount", BigIntegerUtil.Abbreviate(stafferAmount));
						break;
					
					case "prestigeAmount":
						BigInteger minAmount = DictParserUtil.ParseBigInt(prereq);
						replacements.Add("amount", BigIntegerUtil.Abbreviate(minAmount));
						break;
						
					case "candidateLevel":
						int desiredLevel = DictParserUtil.ParseInt(prereq);

						// The level is shown both as a localized seat name and as a plain number.
						string seatName  = CandidateManager.instance.GetSeatNameLocalized(desiredLevel);
						replacements.Add("seatName", seatName);
						replacements.Add("seatNumber", desiredLevel.ToString());
						break;

					case "candidateGender":
						string gender = DictParserUtil.ParseString(prereq);
						replacements.Add("gender", LocalizationManager.instance.GetText("gender_name_" + gender));
						break;

					case "trophyAmount":
						int trophyAmount = DictParserUtil.ParseInt(prereq);
						replacements.Add("amount", trophyAmount.ToString("#,###,###"));
						break;

					case "endorsementAmount":
						string endorsementId = DictParserUtil.ParseString(prereq);
						int endorsementAmount = DictParserUtil.ParseInt(prereq);

						// Exactly 1 picks "_singular"; every other amount, 0 included, picks
						// "_plural".
						prereqKey += (endorsementAmount == 1 ? "_singular" : "_plural");

						replacements.Add("endorsement", LocalizationManager.instance.GetText("endorsement_name_" + endorsementId));
						replacements.Add("amount", endorsementAmount.ToString("#,###,###"));
						break;
					
					default:
						// An unknown type logs an error but still falls through to a lookup of
						// "prereq_" plus that type, with no replacements.
						Debug.LogError("Unknown prerequisite type " + type);
						break;
				}
				text = LocalizationManager.instance.GetText(prereqKey, replacements);
			}
		
			return text;
		}
	}
}
