/*
 * Tests the injection, command, coroutine, timeout and signal layers in isolation. Each test wires
 * its own injectors or game objects instead of starting the app. Commands come from a
 * CommandFactory built over an Injector, whose lookups fall back to a parent context's injector.
 */
using System.Collections;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.Signals;
using Alsanor.DiamondDash.Foundation.Utils.Coroutines;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class FoundationTests : PlayerTest
	{
		private class Settings { }

		private class Clock { }

		/// <summary>
		/// Keeps its injected field private in a base class, so a test can tell whether injection
		/// reaches fields declared above the concrete type.
		/// </summary>
		private abstract class BaseProbeCommand : BaseCommand
		{
			[Inject] private Settings _settings;

			public Settings InheritedSettings { get { return _settings; } }
		}

		private class ProbeCommand : BaseProbeCommand
		{
			[Inject] public Clock Clock;

			[Inject] public Injector Injector { get; set; }

			public CommandFactory Factory { get { return CommandFactory; } }
		}

		private class WaitingCommand : AsyncCommand
		{
			public bool Finished;

			public override IEnumerator Run()
			{
				yield return new WaitForSeconds(0.5f);
				yield return Nested();
				Finished = true;
			}

			private IEnumerator Nested()
			{
				yield return null;
			}
		}

		private class ParentContext : Context
		{
			public ParentContext(Context parent) : base(parent) { }
		}

		[Fact]
		public void CommandFromFactoryIsInjectedFromItsInjectorAndTheParent()
		{
			var root = new ParentContext(null);
			var child = new ParentContext(root);
			var settings = new Settings();
			var clock = new Clock();
			// Settings are bound on the root only, so resolving them through the child's injector
			// shows that the lookup climbs to the parent.
			root.Injector.Bind(settings);
			child.Injector.Bind(clock);
			var factory = new CommandFactory(child.Injector);

			ProbeCommand command = factory.Get<ProbeCommand>();

			Assert.Same(clock, command.Clock);
			Assert.Same(settings, command.InheritedSettings);
			Assert.Same(child.Injector, command.Injector);
			Assert.Same(factory, command.Factory);
			Assert.NotSame(command, factory.Get<ProbeCommand>());
			Assert.IsType<ProbeCommand>(factory.Get(typeof(ProbeCommand)));
		}

		[Fact]
		public void UnresolvableTypeAndNonCommandAreRefused()
		{
			var factory = new CommandFactory(new Injector(null));

			// Neither Settings nor Clock is bound on this bare injector, so building the command
			// fails; a type that is not a command fails with a different exception.
			Assert.Throws<InjectorException>(() => factory.Get<ProbeCommand>());
			Assert.Throws<UnityException>(() => factory.Get(typeof(Settings)));
		}

		[Fact]
		public void PostBindingsInjectsBoundInstances()
		{
			var injector = new Injector(null);
			var command = new ProbeCommand();
			// The command is bound before its dependencies. PostBindings injects afterwards, so
			// binding order does not matter.
			injector.Bind(command);
			injector.Bind(new Settings());
			injector.Bind(new Clock());

			injector.PostBindings();

			Assert.NotNull(command.Clock);
			Assert.NotNull(command.InheritedSettings);
		}

		[Fact]
		public void AsyncCommandRunsToItsEndOnTheCoroutineRunner()
		{
			var runner = new GameObject("Runner").AddComponent<CoroutineRunner>();
			var injector = new Injector(null);
			injector.Bind(runner);
			var command = new CommandFactory(injector).Get<WaitingCommand>();

			command.ExecuteAsync();
			PlayerLoop.Run(20);
			// At a sixtieth of a second per frame, twenty frames are a third of a second, still
			// inside the half-second wait.
			Assert.False(command.Finished);

			Assert.True(PlayerLoop.RunUntil(() => command.Finished, 40));
		}

		[Fact]
		public void TimeoutStartedAgainFromItsActionIsReplacedByALaterStart()
		{
			var timeout = new GameObject("Timeout").AddComponent<TimeoutBehaviour>();
			// The first timeout fires at 0.1 seconds, and its action starts a 100-second one that
			// the one-second start below must replace.
			timeout.StartTimeoutRoutine(0.1f, waited => timeout.StartTimeoutRoutine(100f, again => { }));
			PlayerLoop.Run(30);
			int fired = 0;
			timeout.StartTimeoutRoutine(1f, waited => fired++);
			PlayerLoop.Run(50); // five sixths of a second
			Assert.Equal(0, fired);
			// Seventy frames in all are about 1.17 seconds, past the one-second timeout.
			PlayerLoop.Run(20);
			Assert.Equal(1, fired);
		}

		[Fact]
		public void SignalReachesPersistentListenersEveryTimeAndOnceListenersOnce()
		{
			var signal = new Signal();
			int always = 0, once = 0;
			System.Action onAlways = () => always++;
			signal.AddListener(onAlways);
			// The same delegate is added twice, yet the count of 2 after two dispatches shows it
			// runs once per dispatch.
			signal.AddListener(onAlways);
			signal.AddListenerOnce(() => once++);

			signal.Dispatch();
			signal.Dispatch();

			Assert.Equal(2, always);
			Assert.Equal(1, once);
			// A single removal stops the listener despite the double add.
			signal.RemoveListener(onAlways);
			signal.Dispatch();
			Assert.Equal(2, always);
		}
	}
}
