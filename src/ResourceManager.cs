/*
 * Keeps the player's buy-amount choice and reads and writes per-user resource totals held as
 * BigInteger values in the current user's resources dictionary. Initialize loads and clamps the
 * saved buy index. ChangeBuyAmount cycles the index and notifies subscribers. GetResource turns a
 * missing user or key into zero. ModifyResource writes the new total back and, for gains only,
 * raises "resource_" saved stats and, for "Points", election progress.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Alvedex;

public class ResourceManager : MonoBehaviourSingleton<ResourceManager>
{
    public delegate void BuyAmountUpdatedDelegate(int amount);
    public event BuyAmountUpdatedDelegate buyAmountUpdatedCallbacks;

    public const int BUY_MAX = -1;

    /// <summary>
    /// buyIndex points into this list and is persisted, so reordering or inserting entries changes
    /// what a saved index means. The last entry is BUY_MAX (-1), not a count.
    /// </summary>
    private static List<int> buyAmounts = new List<int>() { 1, 10, 25, 100, BUY_MAX };

    public bool initialized
    {
        get;
        private set;
    }

    public int buyIndex
    {
        get;
        private set;
    }

    public int buyAmount
    {
        get;
        private set;
    }

    public void SetDirty()
    {

    }

    public IEnumerator Initialize()
    {
        if( !initialized )
        {
            buyIndex = UserGameSettingsManager.instance.buyAmountIndex;
            // A saved index outside 0..Count-1 is clamped and written back. For example, a stored
            // 7 becomes 4 and a stored -2 becomes 0, so buyAmounts[buyIndex] stays in range.
            int checkBuyIndex = Mathf.Clamp( buyIndex, 0, buyAmounts.Count - 1 );
            if( checkBuyIndex != buyIndex )
            {
                buyIndex = checkBuyIndex;
                UserGameSettingsManager.instance.buyAmountIndex = checkBuyIndex;
            }
            buyAmount = buyAmounts[buyIndex];

            initialized = true;
            yield return null;
        }
        else
        {
            Debug.LogWarning( GetType().Name + " is already initialized." );
            yield break;
        }
    }

    /// <summary>
    /// The flag is cleared first because Initialize does nothing while initialized is true. The
    /// zeroed saved index gives buyAmount 1 afterwards.
    /// </summary>
    public IEnumerator Reset()
    {
        initialized = false;
        UserGameSettingsManager.instance.buyAmountIndex = 0;
        yield return StartCoroutine( Initialize() );
    }

    /// <summary>
    /// Null or empty input counts as affordable. Otherwise the loop stops at the first resource
    /// whose total is below the requested amount.
    /// </summary>
    public bool HasResourceAmounts( Dictionary<string, BigInteger> amounts )
    {
        bool hasAmount = true;
        if( amounts != null && amounts.Count > 0 )
        {
            foreach( string resourceType in amounts.Keys )
            {
                if( !HasResourceAmount( resourceType, amounts[resourceType] ) )
                {
                    hasAmount = false;
                    break;
                }
            }
        }

        return hasAmount;
    }

    public bool HasResourceAmount( string resourceType, BigInteger amount )
    {
        return GetResource( resourceType ) >= amount;
    }

    /// <summary>
    /// Returns the user's own dictionary, so a caller's edits change the user's data. Returns null
    /// when there is no user.
    /// </summary>
    public Dictionary<string, BigInteger> GetResources()
    {
        Dictionary<string, BigInteger> resources = null;
        UserModel user = UserManager.instance.GetUser();
        if( user != null )
        {
            resources = user.resources;
        }

        return resources;
    }

    public BigInteger GetResource( string resourceType )
    {
        BigInteger resourceValue = null;

        UserModel user = UserManager.instance.GetUser();
        if( user != null )
        {
            // On a missing key, TryGetValue leaves resourceValue null, and the check below
            // replaces it with zero, so callers never get null.
            user.resources.TryGetValue( resourceType, out resourceValue );
        }

        if( resourceValue == null )
        {
            resourceValue = new BigInteger( 0 );
        }

        return resourceValue;
    }

    private void SetResource( string resourceType, BigInteger resourceValue )
    {
        UserModel user = UserManager.instance.GetUser();
        if( user != null )
        {
            user.resources[resourceType] = resourceValue;
        }
    }

    /// <summary>
    /// With subtract set, each value is negated, so every call takes ModifyResource's non-positive
    /// path and records no stats.
    /// </summary>
    public void ModifyResources( Dictionary<string, BigInteger> deltas, List<string> statsSuffixes, bool subtract = false )
    {
        if( deltas != null && deltas.Count > 0 )
        {
            foreach( KeyValuePair<string, BigInteger> delta in deltas )
            {
                if( subtract )
                {
                    ModifyResource( delta.Key, -delta.Value, statsSuffixes );
                }
                else
                {
                    ModifyResource( delta.Key, delta.Value, statsSuffixes );
                }
            }
        }
    }

    public void ModifyResource( string resourceType, BigInteger delta, List<string> statsSuffixes = null )
    {
        BigInteger resourceValue = GetResource( resourceType );
        BigInteger newResourceValue = resourceValue + delta;
        SetResource( resourceType, newResourceValue );

        // A delta of 0 or less still changes the total but skips stats, election progress and
        // SetDirty. For "Points" with suffix "_x", a delta of 5 adds 5 to both "resource_Points"
        // and "resource_Points_x".
        if( delta > 0 )
        {
            UserManager.instance.ModifySavedStat( "resource_" + resourceType, delta );

            if( statsSuffixes != null )
            {
                foreach( string statsSuffix in statsSuffixes )
                {
                    if( string.IsNullOrEmpty( statsSuffix ) )
                    {
                        continue;
                    }

                    UserManager.instance.ModifySavedStat( "resource_" + resourceType + statsSuffix, delta );
                }
            }

            if( resourceType == "Points" )
            {
                CandidateManager.instance.ModifyElectionProgress( delta );
            }

            SetDirty();
        }
    }

    public void ChangeBuyAmount()
    {
        buyIndex++;
        // The index wraps after the last entry: from 4 (BUY_MAX) it returns to 0, giving an amount
        // of 1.
        if( buyIndex >= buyAmounts.Count )
        {
            buyIndex = 0;
        }

        UserGameSettingsManager.instance.buyAmountIndex = buyIndex;
        buyAmount = buyAmounts[buyIndex];

        if( buyAmountUpdatedCallbacks != null )
        {
            buyAmountUpdatedCallbacks( buyAmount );
        }
    }

    /// <summary>
    /// Adds delta into resources in place, inserting keys that are not yet present. Nothing happens
    /// if either dictionary is null.
    /// </summary>
    public static void AccumulateResources( Dictionary<string, BigInteger> resources, Dictionary<string, BigInteger> delta )
	{
		if( resources != null && delta != null )
		{
			foreach( string resourceType in delta.Keys )
			{
                if( resources.ContainsKey( resourceType ) )
                {
                    resources[resourceType] += delta[resourceType];
                }
                else
                {
                    resources.Add( resourceType, delta[resourceType] );
                }
			}
		}
	}

    private static void _debug( string message )
    {
    }
}
