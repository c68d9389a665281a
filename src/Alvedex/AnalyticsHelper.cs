/*
 * Sends game analytics and purchase tracking through the Kongregate API. Generic events go through
 * TrackEvent, which calls the event's PackData to fill its data dictionary. While SessionManager
 * is not initialized, the event is held in a static queue instead of being sent. The first
 * TrackEvent after initialization sends the queued events in arrival order, then the new one. The
 * typed wrappers for FPS, error, navigation and tutorial events only build a table name and a
 * field dictionary, while the purchase methods skip the queue and call the API's start and finish
 * purchase calls directly.
 */
using Kongregate.Api;
using Kongregate.Api.Analytics;
using Kongregate.Api.Statistics;
using System.Collections.Generic;
using UnityEngine;

namespace Alvedex
{
	public class AnalyticsHelper
	{
		public static string NAV_ACTION_DISMISSED  = "dismissed";
		public static string NAV_ACTION_CLICKED    = "clicked";
		public static string NAV_ACTION_IMPRESSION = "impression";

		/// <summary>
		/// Holds events tracked before the session is ready. It is shared by every caller and
		/// emptied only inside TrackEvent. Events are already packed when queued, so their data
		/// reflects the moment of tracking, not the moment of sending.
		/// </summary>
		private static Queue<AnalyticsEvent> m_queuedEvents = new Queue<AnalyticsEvent>();

		private static void InternalLog(string type, Dictionary<string, object> data)
		{
		}

		/// <summary>
		/// Maps a resource type to its stat key prefix; for example "Points" gives "soft_currency",
		/// and callers append "_change". Any other type, including null (which matches no case),
		/// returns an empty string, which callers test with IsNullOrEmpty to skip that resource.
		/// </summary>
		public static string GetStatKeyForResourceType(string resourceType)
		{
			string statKey = string.Empty;
			switch(resourceType)
			{
				case "Prestige":	statKey = "soft_currency_2";	break;
				case "Points":		statKey = "soft_currency";		break;
				case "Premium":		statKey = "hard_currency";		break;
			}
			return statKey;
		}

		public static void TrackAppInitialized()
		{
			// The "loaded" stat is submitted only if KongregateManager already reports
			// initialized; otherwise only a warning is logged, and nothing here retries the
			// submission later.
			if (KongregateManager.instance.initialized)
			{
				KongregateAPI api = KongregateAPI.GetAPI();
				api.Stats.Submit("loaded", 1);

				InternalLog("TrackAppInitialized", null);
			}
			else
			{
				Debug.LogWarning("KongregateManager is not initialized yet.");
			}
		}

		public static void TrackEvent(AnalyticsEvent analyticsEvent)
		{
			if (analyticsEvent != null)
			{
				// PackData runs once per call, before the event is queued or sent. Subclasses add
				// keys with Dictionary.Add, which throws on a duplicate key, so the same event
				// object should not be passed here twice.
				analyticsEvent.PackData();

				// Readiness here is judged by SessionManager, not by KongregateManager as in
				// TrackAppInitialized.
				if (SessionManager.instance.initialized)
				{
					//send any queued events if we have them
					KongregateAPI api = KongregateAPI.GetAPI();
					if(m_queuedEvents != null && m_queuedEvents.Count > 0)
					{
						// Drains the whole queue before the current event, so events reach the API
						// in the order they were tracked; null entries are dropped.
						while(m_queuedEvents.Count > 0)
						{
							AnalyticsEvent evt = m_queuedEvents.Dequeue();
							if(evt != null)
							{
								api.Analytics.AddEvent(evt.tableName, evt.data);
							}
						}
					}

					//send current evt
					api.Analytics.AddEvent(analyticsEvent.tableName, analyticsEvent.data);
				}
				else
				{
					//queue event until we're ready
					m_queuedEvents.Enqueue(analyticsEvent);
				}

				InternalLog(analyticsEvent.tableName, analyticsEvent.data);
			}
		}

		/// <summary>
		/// A null data dictionary is allowed here, because PackData replaces it with an empty one
		/// before sending.
		/// </summary>
		public static void TrackEvent(string tableName, Dictionary<string, object> data)
		{
			AnalyticsEvent analyticsEvent = new AnalyticsEvent
			{
				tableName = tableName,
				data = data
			};

			TrackEvent(analyticsEvent);
		}

		public static void TrackFPSEvent(string eventType, string minFPS, string avgFPS)
		{
			TrackEvent("fps", new Dictionary<string, object>
			{
				{ "event", eventType },
				{ "avg_fps", avgFPS },
				{ "min_fps", minFPS }
			});
		}

		public static void TrackErrorEvent(string category, string message)
		{
			TrackEvent("error", new Dictionary<string, object>
			{
				{ "category", category },
				{ "message", message }
			});
		}

		/// <summary>
		/// content is optional; when omitted, the nav_element_content field is still sent, with a
		/// null value.
		/// </summary>
		public static void TrackNavActionEvent(string origin, string navElementName, string subNavElementName, string result, string content = null)
		{
			TrackEvent("nav_actions", new Dictionary<string, object>
			{
				{ "origin", origin },
				{ "nav_element_name", navElementName },
				{ "sub_nav_element_name", subNavElementName },
				{ "result", result },
				{ "nav_element_content", content }
			});
		}

		public static void TrackTutorialEvent (string type, string description, int step, bool isFinal = false)
		{
			TrackEvent("tutorial_step_ends", new Dictionary<string, object>
			{
				{ "tutorial_type", type },
				{ "description", description },
				{ "step_number", step },
				{ "is_final", isFinal }
			});
		}

		/// <summary>
		/// Reports the start of a purchase straight to the API, outside the queue, with the
		/// bundle's analytics type, discount and the given context; quantity defaults to 1.
		/// </summary>
		public static void TrackStartPurchase(IAPBundleConfig bundleConfig, string context, int quantity = 1)
		{
			var info = new Dictionary<string, object>
			{
				{ "type",					bundleConfig.analyticsType },
				{ "discount_percent",		bundleConfig.discount      },
				{ "context_of_offer",		context					   }
			};

			KongregateAPI api = KongregateAPI.GetAPI();
			api.Analytics.StartPurchase(bundleConfig.productId, quantity, info);

			AnalyticsHelper.InternalLog("StartPurchase " + bundleConfig.productId, info);
		}

		public static void TrackSuccessfulPurchase(IAPBundleConfig bundleConfig, IAPPurchase purchase)
		{
			var info = new Dictionary<string, object>
			{
				{ "type",					bundleConfig.analyticsType },
				{ "discount_percent",		bundleConfig.discount      },
				{ "context_of_offer",		purchase.context		   }
			};

			//add a pair of "status of resource change" pairs for every resource gained
			var allResources = RewardHelper.GetAllResourceRewardAmounts(bundleConfig.rewards);
			// Each reward resource whose type maps to a stat key adds a field holding the amount
			// as a string, for example 50 Premium gives hard_currency_change = "50". Null amounts
			// and unmapped types are skipped.
			if(allResources != null)
			{
				foreach(KeyValuePair<string, BigInteger> kvp in allResources)
				{
					if( kvp.Value != null )
					{
						string statKey = GetStatKeyForResourceType(kvp.Key);
						if(!string.IsNullOrEmpty(statKey))
						{
							info.Add(statKey + "_change", kvp.Value.ToString());
						}
					}
				}
			}

			KongregateAPI api = KongregateAPI.GetAPI();
			// Sends the purchase's receipt data and validation code with the "SUCCESS" status and
			// the fields built above.
			api.Analytics.FinishPurchase("SUCCESS", purchase.purchaseData, info, purchase.validationCode);

			AnalyticsHelper.InternalLog("FinishPurchase " + bundleConfig.productId, info);
		}

		public static void TrackFailedPurchase(string reason)
		{
			var info = new Dictionary<string, object>
			{
				{ "fail_reason", reason }
			};

			KongregateAPI api = KongregateAPI.GetAPI();
			// A plain failure has no purchase object, so the finish call is made without receipt
			// data or a validation code.
			api.Analytics.FinishPurchase("FAIL", null, info);

			AnalyticsHelper.InternalLog("FinishPurchase FAIL", info);
		}

		public static void TrackReceiptFailedPurchase(IAPPurchase purchase, string reason)
		{
			var info = new Dictionary<string, object>
			{
				{ "fail_reason", reason }
			};

			KongregateAPI api = KongregateAPI.GetAPI();
			// Unlike TrackFailedPurchase, the purchase's receipt data and validation code are
			// still sent, with the "RECEIPT_FAIL" status.
			api.Analytics.FinishPurchase("RECEIPT_FAIL", purchase.purchaseData, info, purchase.validationCode);

			AnalyticsHelper.InternalLog("FinishPurchase RECEIPT_FAIL", info);
		}
	}

	/**
	 * Event data wrapper
	 **/
	public class AnalyticsEvent
	{
		public string tableName;
		public Dictionary<string, object> data;

		public AnalyticsEvent() { }

		/// <summary>
		/// Guarantees data is non-null, so overrides can add keys right after calling
		/// base.PackData.
		/// </summary>
		public virtual void PackData()
		{
			if(data == null)
			{
				data = new Dictionary<string, object>();
			}
		}
	}

	/**
	 * Economic balance event data wrapper
	 */
	public class EconomyAnalyticsEvent : AnalyticsEvent
	{
		public string type;
		public string summary;
		public string context;

		public Dictionary<string, BigInteger> resourcesSnapshot { get; private set; }
		public int endorsementPointsSnapshot { get; private set; }

		/// <summary>
		/// Resource and endorsement values are read when the event is built, and PackData reports
		/// the difference at tracking time. The event therefore has to be created before the
		/// transaction it describes and tracked after it.
		/// </summary>
		public EconomyAnalyticsEvent()
		{
			tableName = "economy_transactions";

			//take a snapshot of my resources so i can calculate changes later...
			var resources = ResourceManager.instance.GetResources();
			// If GetResources returns null, resourcesSnapshot stays null and PackData adds only
			// the endorsement delta.
			if(resources != null)
			{
				resourcesSnapshot = new Dictionary<string, BigInteger>();
				foreach(KeyValuePair<string, BigInteger> kvp in resources)
				{
					resourcesSnapshot.Add(kvp.Key, kvp.Value.Clone());
				}
			}

			//take a snapshot of my endorsements, too.
			endorsementPointsSnapshot = EndorsementManager.instance.GetAvailablePoints();
		}

		public override void PackData()
		{
			base.PackData();

			//add all analytics data
			data.Add("type", type);
			// type, summary and context are sent as the caller set them, and are null if left
			// unset.
			data.Add("resources_summary", summary);
			data.Add("context_of_offer", context);

			//add all resource deltas
			if(resourcesSnapshot != null)
			{
				foreach(KeyValuePair<string, BigInteger> kvp in resourcesSnapshot)
				{
					if( kvp.Value != null )
					{
						string resourceType = kvp.Key;
						string statKey = AnalyticsHelper.GetStatKeyForResourceType(resourceType);
						if(!string.IsNullOrEmpty(statKey))
						{
							//	determine how much the resource has changed since the opening of the store
							//  and add it to the analytics data
							BigInteger previousVal = kvp.Value;
							BigInteger currentVal = ResourceManager.instance.GetResource(resourceType);
							// Example: a Points snapshot of 100 and a current value of 250 give
							// soft_currency_change = "150"; spending gives a negative value.
							BigInteger change = currentVal - previousVal;
							data.Add(statKey + "_change", change.ToString());
						}
					}
				}
			}

			//add delta for endorsements
			var currentPoints = EndorsementManager.instance.GetAvailablePoints();
			// Endorsement points are ints, so this delta is sent as a number, unlike the string
			// resource deltas; a snapshot of 5 and a current value of 3 give -2.
			var points = currentPoints - endorsementPointsSnapshot;
			data.Add("soft_currency_3_change", points);
		}
	}

	/**
	 * Analytics data wrapper to define "play_prestige" events
	 */
	public class PlayPrestigeAnalyticsEvent : AnalyticsEvent
	{
		public string type;
		public string prestigeCurrencyChange;

		public PlayPrestigeAnalyticsEvent() 
		{
			this.tableName = "play_prestige";
		}

		/// <summary>
		/// Sends the prestige change exactly as the caller's string, plus the candidate level and
		/// alignment read at packing time, not at construction.
		/// </summary>
		public override void PackData()
		{
			base.PackData();

			data.Add("type", type);
			data.Add("soft_currency_2_change", prestigeCurrencyChange);
			data.Add("max_level", CandidateManager.instance.GetCandidateLevel());
			data.Add("alignment_names", CandidateManager.instance.GetAlignment());
		}
	}
}
