/*
 * Checks the SDK handshake in a Player process (the region list and a first request carrying the
 * sso token) and, in process, a purchase whose callback reports it unpaid and is then cleared.
 */
using com.unity3d.player;
using UnityEngine;
using Xunit;

// The platform SDK's Java side (stand-in) and the game's handling of its callbacks. In-process engine users share one collection.
[Collection("Engine")]
public class SdkTests
{
	[Fact]
	public void LoginHandshakeShowsRegionListAndEnterSendsTheSdkToken()
	{
		GameServer server = Play.NewServer();
		string output = Play.Run(server, Play.NewDataDir(), "wait 2\nscreen\n" + StartTests.Enter);
		server.Stop();
		Assert.Contains("label " + StartTests.Dyn + "SelectServerPane/Center/TweenTransform/CurrentServerButton/Label = Test Server", output);
		lock (server.Requests)
			Assert.Equal("Index.getKey &klsso=sso-1001-test", server.Requests[0]);
	}

	[Fact]
	public void PayAnswersUnpaid()
	{
		Play.InitEngine();
		NetworkManager nm = new GameObject("NetworkManager").AddComponent<NetworkManager>();
		int code = 0;
		string msg = null;
		nm.ReqCallback = (c, m) => { code = c; msg = m; };
		UnityPlayer.currentActivity.Purchase("crystal_60");
		// Five engine frames give the purchase callback time to arrive before the asserts.
		for (int i = 0; i < 5; i++)
			EngineHost.Frame();
		Assert.Equal(-1, code);
		Assert.Equal("not paid", msg);
		Assert.Null(nm.ReqCallback);
	}
}
