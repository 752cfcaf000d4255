/*
 * Tests of the backend request queue, run against the server set by UseServerStandIn on the player
 * loop. Each test gets a fresh instance, so the constructor saves a new device id and Start builds
 * a new injector, coroutine runner, Backend and MainPlayer. Tests start coroutines that wait on
 * calls and advance the loop with PlayerLoop.Run or RunUntil. They then check the call's response,
 * the queue count or the player's state. Restart resets the loop and rereads PlayerPrefs, so a
 * queue persisted there can be checked across a new start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Alsanor.DiamondDash.Backend;
using Alsanor.DiamondDash.Backend.Calls;
using Alsanor.DiamondDash.Backend.Calls.WeeklyTournament;
using Alsanor.DiamondDash.Commands;
using Alsanor.DiamondDash.CoreGame.Models;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.Utils.Coroutines;
using Alsanor.DiamondDash.GameResources;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.Services;
using Alsanor.DiamondDash.Services.Social.Facebook;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class BackendTests : PlayerTest
	{
		/// <summary>
		/// These four fields are set by Start and replaced on each Restart; tests read them only
		/// through these fields.
		/// </summary>
		private Backend _backend;
		private MainPlayer _player;
		private CommandFactory _factory;
		private CoroutineRunner _runner;

		public BackendTests()
		{
			UseServerStandIn();
			// Reachable by default so calls are sent. The offline test sets NotReachable to keep
			// them queued and then sets it back.
			UnityEngine.Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			PlayerPrefs.SetString("ddu_device_id", Guid.NewGuid().ToString("N")); // a server player of its own
			PlayerPrefs.Save();
			Start();
		}

		// Binds what Backend needs as Application.BindApplication does, then initializes as InitializeSubsystemsAsyncCommand.
		private void Start()
		{
			var injector = new Injector(null);
			_factory = new CommandFactory(injector);
			injector.Bind(new AppVersionService());
			injector.Bind(_runner = new GameObject("Application").AddComponent<CoroutineRunner>());
			injector.Bind(_factory);
			injector.Bind<IBackend>(_backend = new Backend(string.Empty));
			injector.Bind<IMainPlayer>(_player = new MainPlayer());
			injector.Bind<IFacebookIntegrationService>(new FacebookIntegrationService());
			injector.Bind<IFacebookManager>(new FacebookManager());
			injector.PostBindings();
			_backend.Initialize();
			_player.Initialize();
		}

		// A new start of the player: objects gone, PlayerPrefs read back from disk.
		private void Restart()
		{
			PlayerLoop.Reset();
			PlayerPrefs.Reload();
			Start();
		}

		// Starts a coroutine waiting on the request, as the game's commands do; tells whether it resumed.
		private Func<bool> Request(BackendCall call, TimeoutBehaviourType timeout = TimeoutBehaviourType.Wait)
		{
			// The returned closure reads this captured flag each time, so it can be handed to
			// RunUntil as its stop condition.
			bool resumed = false;
			// The flag is set by the continuation passed to Then, so it stays false while the
			// request is pending.
			_runner.StartCoroutine(Then(_backend.Request(call, timeout), () => resumed = true));
			return () => resumed;
		}

		[Fact]
		public void CallIsSentToTheServerAndItsWaiterResumesWithTheParsedResponse()
		{
			var call = new BuyLifeCall(10, 3);
			Func<bool> resumed = Request(call);
			// The call is queued at once, before any frame runs.
			Assert.Equal(1, _backend.QueueCount);
			Assert.True(PlayerLoop.RunUntil(resumed, 60));
			Assert.False(call.IsError);
			Assert.Equal(200, call.Response.ResponseCode);
			Assert.Equal(8, call.ParseResponse().Lifes); // 5 + 3
			// The answered call has left the queue.
			Assert.Equal(0, _backend.QueueCount);
		}

		[Fact]
		public void OfflineCallsAreMergedKeptAcrossARestartAndSentOnceOnline()
		{
			UnityEngine.Application.internetReachability = NetworkReachability.NotReachable;
			var first = new BuyLifeCall(10, 2);
			Func<bool> firstResumed = Request(first);
			Func<bool> secondResumed = Request(new BuyLifeCall(10, 2));
			// Two calls of the same type give one queue entry: the second was merged into the
			// first.
			Assert.Equal(1, _backend.QueueCount);
			PlayerLoop.Run(90);
			// Both waiters resume while offline, and the response says it was merged.
			Assert.True(firstResumed() && secondResumed() && first.Response.WasMerged);

			Restart();
			// The merged entry survives the restart, so the queue was persisted in PlayerPrefs.
			Assert.Equal(1, _backend.QueueCount);
			PlayerLoop.Run(30);
			// Still offline after the restart, so nothing is sent.
			Assert.Equal(1, _backend.QueueCount);
			UnityEngine.Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			Assert.True(PlayerLoop.RunUntil(() => _backend.QueueCount == 0, 600));
			// The two merged calls of 2 lives each make the 4.
			Assert.Equal(9, _player.Lives.Amount); // the server's 5 + 4, applied from the merge's answer
		}

		[Fact]
		public void TimedOutCallsAreMarkedAndDiscardedOnlyWhereTheySaySo()
		{
			var discarded = new TestTimeoutCall(true);
			var kept = new TestTimeoutCall(true);
			Func<bool> discardedResumed = Request(discarded, TimeoutBehaviourType.DiscardFromQueue);
			Func<bool> keptResumed = Request(kept, TimeoutBehaviourType.KeepInQueue);
			PlayerLoop.Run(120);
			// Neither waiter has resumed yet after these frames.
			Assert.False(discardedResumed() || keptResumed());
			Assert.True(PlayerLoop.RunUntil(() => discardedResumed() && keptResumed(), 600));
			Assert.True(discarded.Response.IsTimeout && kept.Response.IsTimeout);
			// Both calls time out, but only the KeepInQueue call stays in the queue.
			Assert.Equal(1, _backend.QueueCount);
		}

		// A call to a path of the test's choosing.
		private sealed class PathCall : BackendCall
		{
			private readonly string _path;

			public PathCall(string path) { _path = path; }

			public override string BasePath { get { return _path; } }

			public override bool Mergable { get { return false; } }
		}

		[Fact]
		public void RequestUrlSignsTheQueuedTimestampUserAndBodyAlsoAfterARestart()
		{
			var container = new BackendCallContainer(new BuyLifeCall(10, 2)) { SendTimestamp = new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc) };
			string body = container.ConvertCallToJson();
			string url = container.GetRequestUrl("user", container, body);
			// The signature covers the timestamp in Unix seconds, the user and the body,
			// concatenated in that order.
			string signature = BackendSignatureProvider.GenerateRequestSignature("1577836800user" + body);
			Assert.Equal("https://backend.example/game/use_currency?timestamp=1577836800&signature=" + signature + "&api_version=2.2", url);
			// The signature holds neither '+' nor '/', characters that change meaning in a query
			// string.
			Assert.DoesNotContain('+', signature);
			Assert.DoesNotContain('/', signature);
			// A different user gives a different signature, so the user is part of the signed
			// input.
			Assert.NotEqual(signature, BackendSignatureProvider.GenerateRequestSignature("1577836800other" + body));
			// As Backend keeps its queue: the restored call is sent with the same signed URL.
			var settings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.All };
			// TypeNameHandling.All writes type names, so the call comes back as its concrete class
			// and produces the same body and URL.
			var restored = JsonConvert.DeserializeObject<BackendCallContainer>(JsonConvert.SerializeObject(container, settings), settings);
			Assert.Equal(url, restored.GetRequestUrl("user", restored, restored.ConvertCallToJson()));
		}

		[Fact]
		public void MergeKeepsNonMergeableCallsDropsAnEmptyMergeAndCarriesLevelAndXp()
		{
			// The merge carries the player's level and experience as they are when it runs.
			_player.SetLevel(7);
			_player.SetExperience(1234);
			var merge = _factory.Get<MergeBackendCallsCommand>();
			var setup = new GameSetupCall();
			BackendCallContainers merged = merge.RunMergeCalls(new BackendCallContainers
			{
				new BackendCallContainer(setup),
				new BackendCallContainer(new BuyLifeCall(10, 2)),
				new BackendCallContainer(new MissionCurrencySpendCall(ResourceType.Coins, 30)),
				new BackendCallContainer(new WeeklyTournamentStartOfRoundCall(new List<BoostType>(), false)), // takes no life
			});
			var call = Assert.IsType<MergeCall>(merged[0].Call);
			// The non-mergeable setup call is kept, after the MergeCall that replaces the
			// mergeable calls.
			Assert.Same(setup, merged[1].Call);
			// BuyLifeCall(10, 2) gives LivesDelta 2 and GoldDelta -10. The coin spend gives
			// CoinsDelta -30, and the round start adds one round played.
			Assert.Equal((7, 1234L, 2, -10, -30, 1), (call.CurrentLevel, call.CurrentXp, call.LivesDelta, call.GoldDelta, call.CoinsDelta, call.RoundsPlayedDelta));
			Assert.Equal(TimeoutBehaviourType.KeepInQueue, merged[0].TimeoutBehaviour);
			// An EventsCall alone leaves the merge with nothing to carry, so it is dropped and
			// only the setup call remains.
			Assert.Same(setup, Assert.Single(merge.RunMergeCalls(new BackendCallContainers { new BackendCallContainer(setup), new BackendCallContainer(new EventsCall()) })).Call);
		}

		[Fact]
		public void HttpErrorsAndRefusedPurchaseConfirmationsEndTheirCalls()
		{
			var unknown = new PathCall("/nowhere");
			var apple = new AppleConfirmPurchaseCall(DateTime.UtcNow, "receipt", 1, "EUR", "1.0", "0.99", "gold_1", "t1");
			var android = new AndroidPaymentCall("0.99", "1.0", "EUR", new AndroidPaymentCall.Receipt { SignedData = "data", Signature = "sig" }, "user");
			var facebook = new FacebookConfirmPurchaseCall("t2");
			// All four calls are requested together, and each waiter is tracked separately.
			List<Func<bool>> resumed = new BackendCall[] { unknown, apple, android, facebook }.Select(c => Request(c)).ToList();
			Assert.True(PlayerLoop.RunUntil(() => resumed.All(r => r()), 120));
			Assert.True(unknown.IsError && unknown.Response.ResponseCode == 404);
			Assert.True(apple.IsError);
			Assert.Equal(AppleConfirmBaseCall.ResponseStatus.Error, apple.GetResponseStatus());
			Assert.Equal(AndroidPaymentCall.Status.Rejected, android.ParseResponse().Status);
			Assert.Null(facebook.ParseResponse().TransactionId);
			// Errors and refusals end their calls; none is left in the queue.
			Assert.Equal(0, _backend.QueueCount);
		}

		[Fact]
		public void InvalidJsonIsAnErrorAndAnUnreachableServerKeepsTheCallQueued()
		{
			AnswerNextRequestWith("not json!");
			var invalid = new GameSetupCall();
			Assert.True(PlayerLoop.RunUntil(Request(invalid), 60));
			// Unparsable text makes the call an error, and the raw text stays readable in the
			// response.
			Assert.True(invalid.IsError && invalid.Response.Text == "not json!");

			var queued = new GameSetupCall();
			Func<bool> resumed = Request(queued);
			PlayerLoop.Run(60);
			Assert.False(resumed());
			// After the invalid answer no server answers, so the second call stays queued and its
			// waiter does not resume.
			Assert.Equal(1, _backend.QueueCount);
			UseServerStandIn();
			// Once the server is set again, the same queued call is sent and finishes without
			// error.
			Assert.True(PlayerLoop.RunUntil(resumed, 600));
			Assert.False(queued.IsError);
		}
	}
}
