/*
 * Bundles a callback with the request data, key and message it belongs to, plus two flags. In both
 * constructors needMask defaults to true and justOne to false.
 */
using System;
using SimpleJson;

public class CallBackItem
{
	public Action<JsonObject, JsonObject> callback2;
	public Action<JsonObject> callback;
	public JsonObject data;
	public string requestKey;
	public JsonObject msg;
	public bool justOne;
	public bool needMask = true;
	
	/// <summary>
	/// Each constructor sets one callback delegate and nulls the other, so which field is non-null
	/// shows whether the one-argument or two-argument form was given.
	/// </summary>
	public CallBackItem(Action<JsonObject> callback, JsonObject data, string requestKey, JsonObject msg, bool needMask=true, bool justOne=false)
	{
		callback2 = null;
		this.callback = callback;
		this.data = data;
		this.requestKey = requestKey;
		this.msg = msg;
		this.needMask = needMask;
		this.justOne = justOne;
	}

	public CallBackItem(Action<JsonObject, JsonObject> callback2, JsonObject data, string requestKey, JsonObject msg,bool needMask=true, bool justOne=false)
	{
		this.callback2 = callback2;
		callback = null;
		this.data = data;
		this.requestKey = requestKey;
		this.msg = msg;
		this.needMask = needMask;
		this.justOne = justOne;
	}
}
