using System;
using System.Collections;
using Alsanor.DiamondDash.Backend;
using Alsanor.DiamondDash.Backend.Calls;
using Alsanor.DiamondDash.Commands;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.Utils.Coroutines;
using Alsanor.DiamondDash.GameResources;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.Services;
using Alsanor.DiamondDash.Services.Social.Facebook;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class BackendTests : PlayerTest
	{
		private Backend _backend;
		private MainPlayer _player;
		private CommandFactory _factory;
		private CoroutineRunner _runner;

		public BackendTests()
		{
			UseServerStandIn();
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
			bool resumed = false;
			_runner.StartCoroutine(Then(_backend.Request(call, timeout), () => resumed = true));
			return () => resumed;
		}

		private static IEnumerator Then(IEnumerator wait, Action done)
		{
			yield return wait;
			done();
		}

		[Fact]
		public void CallIsSentToTheServerAndItsWaiterResumesWithTheParsedResponse()
		{
			var call = new BuyLifeCall(10, 3);
			Func<bool> resumed = Request(call);
			Assert.Equal(1, _backend.QueueCount);
			Assert.True(PlayerLoop.RunUntil(resumed, 60));
			Assert.False(call.IsError);
			Assert.Equal(200, call.Response.ResponseCode);
			Assert.Equal(8, call.ParseResponse().Lifes); // 5 + 3
			Assert.Equal(0, _backend.QueueCount);
		}

		[Fact]
		public void OfflineCallsAreMergedKeptAcrossARestartAndSentOnceOnline()
		{
			UnityEngine.Application.internetReachability = NetworkReachability.NotReachable;
			var first = new BuyLifeCall(10, 2);
			Func<bool> firstResumed = Request(first);
			Func<bool> secondResumed = Request(new BuyLifeCall(10, 2));
			Assert.Equal(1, _backend.QueueCount);
			PlayerLoop.Run(90);
			Assert.True(firstResumed() && secondResumed() && first.Response.WasMerged);

			Restart();
			Assert.Equal(1, _backend.QueueCount);
			PlayerLoop.Run(30);
			Assert.Equal(1, _backend.QueueCount);
			UnityEngine.Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			Assert.True(PlayerLoop.RunUntil(() => _backend.QueueCount == 0, 600));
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
			Assert.False(discardedResumed() || keptResumed());
			Assert.True(PlayerLoop.RunUntil(() => discardedResumed() && keptResumed(), 600));
			Assert.True(discarded.Response.IsTimeout && kept.Response.IsTimeout);
			Assert.Equal(1, _backend.QueueCount);
		}
	}
}
