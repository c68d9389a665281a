/*
 * Handles Kongregate kred purchases and product catalogs. Product lists are fetched through
 * PlayFab cloud scripts, each returned item is turned into a KongregateProduct by the converter
 * registered on that class, and outcomes are broadcast through static events. Purchases run
 * JavaScript in the host page through Application.ExternalEval, which reports back by calling
 * SendMessage on the object named 'KongregateKredsManager' with method OnPurchaseProductResult.
 * Initialize is a coroutine that ends only after OnKongregateAPILoaded has been called and a
 * product request has completed, whether it succeeded or not. Every cloud script call carries the
 * parameters built by GetCloudScriptParameters.
 */
using PlayFab;
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Events;
using Alvedex;

/// <summary>
/// The attribute is what lets TypeDescriptor.GetConverter in OnRequestProductDataResult find
/// KongregateProductTypeConverter.
/// </summary>
[TypeConverter(typeof(KongregateProductTypeConverter))]
public class KongregateProduct{
	public string name;
	public string game_title;
	public string description;
	public int id;
	public int game_id;
	public string identifier;
	public string image_url;
	public int price;
	public List<string> tags;
	
	public KongregateProduct(){}

	/// <summary>
	/// Every value becomes a string: numbers through ToString, and tags as JSON text. For example,
	/// tags ["a","b"] become the string ["a","b"], and null tags become "null".
	/// </summary>
	public Dictionary<string, string> ToDictionary(){
		Dictionary<string, string> dict = new Dictionary<string, string>{ 
			{"identifier", identifier},
			{"description", description},
			{"name", name},
			{"game_title", game_title},
			{"id", id.ToString()},
			{"game_id", game_id.ToString()},
			{"image_url", image_url},
			{"price", price.ToString()},
			{"tags", JsonConvert.SerializeObject(tags)}
		};

		return dict;
	}
}

public class KongregateProductTypeConverter : TypeConverter{
	public KongregateProductTypeConverter() {}

	/// <summary>
	/// Only Dictionary&lt;string, object&gt; is added as a source here. JObject input is handled in
	/// ConvertFrom when the converter is called directly, as OnRequestProductDataResult does.
	/// </summary>
	public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType){
		if(sourceType == typeof(Dictionary<string, object>))
			return true;
		return base.CanConvertFrom(context, sourceType);
	}
	
	public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType){
		if(destinationType == typeof(Dictionary<string, object>))
			return true;
		return base.CanConvertTo(context, destinationType);
	}

	/// <summary>
	/// A JObject is first turned into a dictionary. Every key is indexed directly, so an item
	/// missing any field throws KeyNotFoundException. Convert.ToInt32 accepts the long values
	/// Json.NET produces for integers. Tags may be a JArray or a List&lt;string&gt;; any other type
	/// leaves tags null. Input that is neither shape falls through to the base converter, which
	/// throws NotSupportedException.
	/// </summary>
	public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value){
		Dictionary<string, object> dict = null;
		if (value is JObject)
			dict = ((JObject)value).ToObject<Dictionary<string,object>>();
		else
			dict = value as Dictionary<string,object>;
		
		if(dict != null)
		{
			KongregateProduct product = new KongregateProduct{
				name = dict["name"] as string,
				game_title = dict["game_title"] as string,
				description = dict["description"] as string,
				id = Convert.ToInt32(dict["id"]),
				game_id = Convert.ToInt32(dict["game_id"]),
				identifier = dict["identifier"] as string,
				image_url = dict["image_url"] as string,
				price = Convert.ToInt32(dict["price"]),
				tags = dict["tags"] is JArray ? ((JArray)dict["tags"]).ToObject<List<string>>() : dict["tags"] as List<string>
			};

			return product;
		}
		return base.ConvertFrom(context, culture, value);
	}
	
	public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType){
		return base.ConvertTo(context, culture, value, destinationType);
	}
}

public class KongregateKredsManager : MonoBehaviourSingleton<KongregateKredsManager> {
	public const string KREDS_SPRITE_NAME = "kred_single";

	public static event Action<List<KongregateProduct>> productListReceivedEvent;
	public static event Action<string> productListRequestFailedEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<string> purchaseSuccessfulEvent;
	public static event Action<List<KongregateProduct>> unusedProductListReceivedEvent;

	public bool initialized {get; private set;}

	/// <summary>
	/// Both flags are polled by Initialize and are only ever set to true.
	/// </summary>
	private bool m_KongApiInitialized = false;
	private bool m_KongProductsReceived = false;
	/// <summary>
	/// Filled by OnRequestProductDataResult. The identifier lookups read it, so they need a product
	/// response to have arrived first.
	/// </summary>
	private List<KongregateProduct> m_products;

	void Awake (){
		// Keeping the object across scene loads keeps the SendMessage target for purchase
		// callbacks alive.
		DontDestroyOnLoad(gameObject);
	}

    /// <summary>
    /// Polls every 0.2 seconds. If OnKongregateAPILoaded is never called or no product request
    /// completes, the coroutine never finishes.
    /// </summary>
    public IEnumerator Initialize(){
		while(!m_KongApiInitialized){
			yield return new WaitForSeconds(0.2f);
		}

		while(!m_KongProductsReceived){
			yield return new WaitForSeconds(0.2f);
		}
		
		initialized = true;

		yield return null;
	}

	public void OnKongregateAPILoaded(){
		m_KongApiInitialized = true;
	}

	public void PurchaseProduct(string productId){
		// In the editor the purchase is reported as successful at once, without contacting
		// Kongregate.
		if(PlatformUtil.isEditor){
			OnPurchaseProductResult("SUCCESS");
		} else {
		// The id is escaped as a single-quoted JavaScript string literal, so abc becomes 'abc'
		// inside the array, and a null id becomes ''. Doubled braces keep string.Format from
		// reading the JavaScript braces as placeholders.
		Application.ExternalEval(string.Format(@"kongregate.mtx.purchaseItems([{0}], function(result){{
		      var status = result.success ? 'SUCCESS' : 'FAIL';
		      // Fire the callback in the Unity code
		      kongregateUnitySupport.getUnityObject().SendMessage('KongregateKredsManager', 'OnPurchaseProductResult', status);
		  	}});", JsonConvert.ToString(productId ?? string.Empty, '\'')));
		}
	}

	public void OnPurchaseProductResult(string status){
		// Only the exact text "SUCCESS" counts as success; "FAIL" or anything else raises
		// purchaseFailedEvent.
		if(status.Equals("SUCCESS")){
			purchaseSuccessfulEvent(string.Empty);
		} else {
			purchaseFailedEvent("Purchase failed, not able to finalize purchase");
		}
	}

	public void RequestProductData(string[] productIds){
		// Put simply, the cloud script runs everywhere except in the editor while playing as a
		// guest. In that case an empty list is reported and the request is marked complete.
		if(!PlatformUtil.isEditor
			|| (PlatformUtil.isEditor && !MonoBehaviourSingleton<KongregateManager>.instance.isGuest))
			MonoBehaviourSingleton<PlayFabManager>.instance.RunCloudScript("getWebProducts", GetCloudScriptParameters(), OnRequestProductDataResult, OnRequestProductDataError);
		else {
			productListReceivedEvent(new List<KongregateProduct>());
			m_KongProductsReceived = true;
		}
	}

	private void OnRequestProductDataResult(Dictionary<string, object> results){
		m_products = new List<KongregateProduct>();
		// A null result or one without "items" is treated as a failure.
		bool setItems = results != null && results.ContainsKey("items");

		if(setItems){
			object itemsDict = results["items"];
			// Serializing and deserializing again turns each item into a JObject, which is a shape
			// the converter accepts.
			string str = JsonConvert.SerializeObject(itemsDict);
			List<object> items = JsonConvert.DeserializeObject<List<object>>(str);

			TypeConverter converter = TypeDescriptor.GetConverter(typeof(KongregateProduct));
			foreach(object obj in items){
				KongregateProduct product = converter.ConvertFrom(obj) as KongregateProduct;
				m_products.Add(product);
			}

			// An empty item list is reported as a failure, not as an empty catalog.
			if(m_products.Count > 0)
				productListReceivedEvent(m_products);
			else
				productListRequestFailedEvent("Could not retrieve kongregate products");
		} else {
			productListRequestFailedEvent("Could not retrieve kongregate products");
		}
		
		// The request is marked complete whether it succeeded or failed, so Initialize can finish.
		m_KongProductsReceived = true;
	}

	private void OnRequestProductDataError(PlayFabError error){
		productListRequestFailedEvent("Could not retrieve kongregate products");
		m_KongProductsReceived = true;
	}

	public void RequestUnusedProductData(){
		MonoBehaviourSingleton<PlayFabManager>.instance.RunCloudScript("getUnusedWebProducts", GetCloudScriptParameters(), OnRequestUnusedProductDataResult, OnRequestUnusedProductDataError);
	}

	private void OnRequestUnusedProductDataResult(Dictionary<string, object> results){
		List<KongregateProduct> unusedProducts = new List<KongregateProduct>();
		bool setItems = results != null && results.ContainsKey("items");

		if(setItems){
			object itemsDict = results["items"];
			string str = JsonConvert.SerializeObject(itemsDict);
			List<object> items = JsonConvert.DeserializeObject<List<object>>(str);

			foreach(object obj in items){
				Dictionary<string, object> itemDictionary = null;
				if (obj is JObject)
					itemDictionary = ((JObject)obj).ToObject<Dictionary<string,object>>();
				else
					itemDictionary = obj as Dictionary<string,object>;

				// Entries without an identifier are skipped. Identifiers are matched against
				// m_products, so an id missing from the catalog adds a null entry.
				if(itemDictionary.ContainsKey("identifier")){
					KongregateProduct unusedProduct = GetKongregateProductWithId(itemDictionary["identifier"].ToString());
					unusedProducts.Add(unusedProduct);
				}
			}

			// No event fires when nothing was found.
			if(unusedProducts.Count > 0)
				unusedProductListReceivedEvent(unusedProducts);
		}
	}

	private void OnRequestUnusedProductDataError(PlayFabError error){}

	public void ProvisionRewards(Dictionary<string, object> parameters, UnityAction<bool, Dictionary<string, object>> callback){
		// The lambdas carry the caller's callback through to the result and error handlers.
		MonoBehaviourSingleton<PlayFabManager>.instance.RunCloudScript("provisionRewards", GetCloudScriptParameters(parameters), (Dictionary<string, object> result) => { OnProvisionRewardsResult (result, callback); }, (PlayFabError error) => { OnProvisionRewardsError (error, callback); });
	}

	private void OnProvisionRewardsResult(Dictionary<string, object> result, UnityAction<bool, Dictionary<string, object>> callback){
		if(callback != null){
			callback(true, result);
		}
	}

	private void OnProvisionRewardsError(PlayFabError error, UnityAction<bool, Dictionary<string, object>> callback){
		if(callback != null){
			// On failure the callback gets false plus the PlayFab error code as an int and the
			// error message.
			callback(false, new Dictionary<string, object>{{"ErrorCode", (int)error.Error},{"ErrorMessage", error.ErrorMessage}});
		}
	}

	/// <summary>
	/// Returns an IAPProduct built from the string dictionary of the first product with a matching
	/// identifier, or null when none matches.
	/// </summary>
	private IAPProduct GetIAPProductWithId(string identifier){
		IAPProduct result = null;
		foreach(KongregateProduct product in m_products){
			if(product.identifier.Equals(identifier))
			{
				result = new IAPProduct(product.ToDictionary());
				break;
			}
		}
		
		return result;
	}

	private KongregateProduct GetKongregateProductWithId(string identifier){
		KongregateProduct result = null;
		foreach(KongregateProduct product in m_products){
			if(product.identifier.Equals(identifier))
			{
				result = product;
				break;
			}
		}
		
		return result;
	}

	/// <summary>
	/// gameId is always sent, and kid and token are sent only for non-guest users. Caller
	/// parameters are added last with Add, so a duplicate key such as "gameId" throws
	/// ArgumentException instead of overwriting the value.
	/// </summary>
	public Dictionary<string, object> GetCloudScriptParameters(Dictionary<string, object> parameters = null){
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add("gameId", MonoBehaviourSingleton<KongregateManager>.instance.gameId);

		if(!MonoBehaviourSingleton<KongregateManager>.instance.isGuest){
			dict.Add("kid", MonoBehaviourSingleton<KongregateManager>.instance.userId);
			dict.Add("token", MonoBehaviourSingleton<KongregateManager>.instance.authToken);
		}

		if(parameters != null && parameters.Count > 0){
			foreach(KeyValuePair<string, object> pair in parameters){
				dict.Add(pair.Key, pair.Value);
			}
		}

		return dict;
	}
}
