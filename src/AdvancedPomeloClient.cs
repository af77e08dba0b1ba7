using System;
using Pomelo.DotNetClient;
using SimpleJson;

/// <summary>
/// Customize PomeloClient to capture exception when connect filed.
/// </summary>
public class AdvancedPomeloClient : PomeloClient {
	
	private Action<string> onUnableConnectAction;
	private Action<string> onLoseConnectAction;

	/// <summary>
	/// loseConnAct, when given, is called once the connection closes.
	/// </summary>
	public AdvancedPomeloClient(string host, int port, Action<string> unableConnAct, Action<string> loseConnAct) : base(host, port) {
		onUnableConnectAction = unableConnAct;
		onLoseConnectAction = loseConnAct;
		on("disconnect", data => { if (onLoseConnectAction != null) onLoseConnectAction("disconnect"); });
	}
	
	/// <summary>
	/// Hides the base connect; exceptions are passed to the unable-to-connect action and reported
	/// as false instead of thrown.
	/// </summary>
	public bool connect(JsonObject user, Action<JsonObject> handshakeCallback) {
		try {
			base.connect(user, handshakeCallback);
			return true; // connect succeeded
		} catch(Exception e) {
			onUnableConnectAction(e.ToString());
			return false; // connect failed
		}
	}
}
