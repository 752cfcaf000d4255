/*
 * Creates commands, injects their dependencies and gives each one this factory, so commands can
 * create further commands the same way. The generic Get needs a parameterless constructor, and the
 * Type overload rejects types that are not BaseCommand.
 */
using System;
using UnityEngine;
using Alsanor.DiamondDash.Foundation.Injection;

namespace Alsanor.DiamondDash.Foundation.Commands
{
	public class CommandFactory
	{
		private readonly Injector _injector;

		public CommandFactory(Injector injector)
		{
			_injector = injector;
		}

		/// <summary>
		/// Creates a new command instance of type <typeparamref name="T"/> and injects dependencies.
		/// </summary>
        public virtual T Get<T>() where T : BaseCommand, new()
		{
			T command = new T();
			_injector.Inject(command);
			// Assigned after injection, so the factory reference is set on the command before Get
			// returns it.
			command.CommandFactory = this;
			return command;
		}

		public virtual BaseCommand Get(Type type)
		{
			if(typeof(BaseCommand).IsAssignableFrom(type))
			{
				// Activator.CreateInstance needs a public parameterless constructor and throws for
				// abstract types, such as BaseCommand itself.
				object command = Activator.CreateInstance(type);
				_injector.Inject(command);
				BaseCommand baseCommand = command as BaseCommand;
				baseCommand.CommandFactory = this;
				return baseCommand;
			}

			throw new UnityException("Trying to get " + type + " from CommandFactory and it's not a BaseCommand!");
		}
	}
}
