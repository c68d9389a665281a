/*
 * Builds the common property dictionary for analytics, reading live balances, saved stats and
 * candidate data when the game is ready. Each live read is saved as JSON in PlayerPrefs under
 * "commonProps". When the game is not ready, the last saved copy is returned instead, so
 * properties exist before loading finishes. device_quality is added last on both paths.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

namespace Alvedex
{
	public class KongregateCommonPropsHelper
	{
		public static Dictionary<string, object> GetCommonProps ()
		{
			Dictionary<string, object> commonProps = null;

			//Game loaded, just read its current values and store them
			if( GameManager.IsReady() )
			{
				// BigInteger balances and saved stats are stored as strings through ToString,
				// while endorsement points and candidate values go in as their getters return
				// them.
				commonProps = new Dictionary<string, object>()
				{
					{ "hard_currency_balance"      , ResourceManager.instance.GetResource("Premium").ToString() },
					{ "soft_currency_2_balance"    , ResourceManager.instance.GetResource("Prestige").ToString() },
					{ "soft_currency_3_balance"    , EndorsementManager.instance.GetAvailablePoints()            },
					{ "soft_currency_3_spent"      , EndorsementManager.instance.spentPoints                     },
					{ "soft_currency_3_earned"     , EndorsementManager.instance.totalPoints                     },
					{ "num_reclaim"                , UserManager.instance.GetSavedStatAllValue("endorsement_reclaims").ToString() },
					{ "current_num_reclaim"        , UserManager.instance.GetSavedStatGameValue("endorsement_reclaims").ToString() },
					{ "num_endorsement"            , EndorsementManager.instance.GetAllEndorsementAmounts()      },
					{ "candidate_alignment"        , CandidateManager.instance.GetAlignment()                    },
					{ "candidate_gender"           , CandidateManager.instance.GetGender()                       },
					{ "candidate_level"            , CandidateManager.instance.GetCandidateLevel()               },
					{ "current_num_prestige"       , UserManager.instance.GetSavedStatLifeValue("retire").ToString()         },
					{ "num_prestige"               , UserManager.instance.GetSavedStatAllValue("retire").ToString()          },
					{ "num_super_prestige"         , UserManager.instance.GetSavedStatAllValue("reincarnate").ToString()     }
				};

				//will save it into player prefs for those cases when we get them while the
				//game is not yet loaded
				SetCommonPropsInPlayerPrefs(commonProps);
			}
			//We need to recover the info from player prefs
			else
			{
				// Values restored from JSON come back as Json.NET's own types, for example whole
				// numbers as long, rather than the types the live path stored.
				commonProps = GetCommonPropsFromPlayerPrefs();
			}

			//We finally always add this one, because it doesn't depende on the game
			if(commonProps == null) commonProps = new Dictionary<string, object>();
			commonProps["device_quality"] = (int)QualitySettingsHelper.GetCurrentDeviceQuality();

			return commonProps;
		}

		private static Dictionary<string, object> GetCommonPropsFromPlayerPrefs()
		{
			Dictionary<string, object> commonProps = null;
			// PlayerPrefs.GetString returns an empty string when the key is absent, which leaves
			// the result null.
			string serializedCommonProps = PlayerPrefs.GetString("commonProps");

			if (!string.IsNullOrEmpty(serializedCommonProps))
			{
				try
				{
					commonProps = JsonConvert.DeserializeObject<Dictionary<string, object>>(serializedCommonProps);
				}
				catch(Exception e)
				{
					// A corrupt saved string is logged and yields null instead of throwing to the
					// caller.
					Debug.LogException(e);
				}
			}

			return commonProps;
		}

		private static void SetCommonPropsInPlayerPrefs(Dictionary<string, object> commonProps)
		{
			PlayerPrefs.SetString("commonProps", JsonConvert.SerializeObject(commonProps));
			// Save writes the prefs to disk immediately instead of waiting for a normal
			// application exit.
			PlayerPrefs.Save();
		}

		public static void RefreshCommonPropsInPlayerPrefs()
		{
			// GetCommonProps saves the live dictionary before device_quality is added, so saving
			// its result again here stores a copy that includes device_quality. When the game is
			// not ready, this rewrites the restored copy.
			SetCommonPropsInPlayerPrefs(GetCommonProps());
		}
	}
}
